/*
 * An info panel inviting player feedback; tapping runs the base trigger, then has the game object
 * ask the player for feedback.
 */
using UnityEngine;
using lib.locale;
using AssetBundles;

public class InfoPanelPlayerFeedbackClass : InfoPanelClass
{
	protected override Sprite PanelIconTexture { get { return AssetBundleManager.LoadSprite("zkassets", "panelIconPlayerFeedback", false); } }

	protected override string PanelTitleText { get { return Loc.T("Please give us your feedback", "IDS_GIVE_US_FEEDBACK_TITLE"); } }

	protected override string PanelDescriptionText { get { return Loc.T("Tell us what you think.", "IDS_INFO_PANEL_FEEDBACK_MSG"); } }

	protected override void TriggerInfoPanel()
	{
		base.TriggerInfoPanel();
		GameClass.Obj.AskForPlayerFeedback();
	}
}
