/*
 * Two-button share prompt whose actions the caller supplies through the write-only OnShare and
 * OnContinue properties.
 */
using UnityEngine;
using UnityEngine.UI;
using lib.utils;

public class PopupShareClass : PopupBaseClass
{
	[SerializeField] private RipplingButtonClass _shareButton;
	[SerializeField] private RipplingButtonClass _continueButton;
	[SerializeField] private Text _shareText;
	[SerializeField] private Text _continueText;
	
	protected override void Initialise(){
		base.Initialise ();
		_shareText.text = lib.locale.Loc.T ("Share", "IDS_SHARE");
		_continueText.text = lib.locale.Loc.T ("Continue", "IDS_CONTINUE");
	}
	
	protected override System.Collections.IEnumerator Fade(float inTargetAlpha, float inDelay, float inTransitionDuration, Common.Transitions inTransition, PopupFadeCompleteEventHandler inOnComplete){
		// dirty hack to make sure the general popup fade always completes first
		return base.Fade(inTargetAlpha, inDelay + 0.0006f, inTransitionDuration, inTransition, inOnComplete);
	}
	
	/// <summary>
	/// Overridden with an empty body, so the base class's behaviour for this hook does not run for
	/// this popup.
	/// </summary>
	protected override void PopupWillPauseGame() {}

	/// <summary>
	/// Assigning replaces any earlier handler on the button rather than adding to it.
	/// </summary>
	public UnityEngine.Events.UnityAction OnShare{
		set{
			_shareButton.RippleEndEvent = value;
		}
	}
	
	public UnityEngine.Events.UnityAction OnContinue{
		set{
			_continueButton.RippleEndEvent = value;
		}
	}
}
