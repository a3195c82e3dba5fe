/*
 * Behaves like the rewards popup it extends, except that every fade starts 0.0009 seconds later
 * than requested.
 */
using UnityEngine;
using UnityEngine.UI;
using lib.utils;
using System.Collections;


public class PopupDragonCollectionRewardsClass : PopupRewardsClass {

	protected override IEnumerator Fade(float inTargetAlpha, float inDelay, float inTransitionDuration, Common.Transitions inTransition, PopupFadeCompleteEventHandler inOnComplete) {
		return base.Fade(inTargetAlpha, inDelay + 0.0009f, inTransitionDuration, inTransition, inOnComplete);
	}
}
