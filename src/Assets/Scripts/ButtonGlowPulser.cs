/*
 * Fades the given glow to transparent over 1.3 seconds with a reversing linear tween, giving a
 * pulse.
 */
using UnityEngine;
using lib.utils;

public static class ButtonGlowPulser
{
	public static void PulseButtonGlow(EasyMonoBehaviour inButtonGlow)
	{
		float buttonPulseDuration = 1.3f;
		Tween buttonPulse = new Tween(inButtonGlow, buttonPulseDuration, lib.utils.Common.Transitions.LINEAR, false);
		buttonPulse.fadeTo(0f);
		buttonPulse.reverse = true;
		buttonPulse.repeatCount = 0;
		buttonPulse.Activate();
	}

}
