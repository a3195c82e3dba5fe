/*
 * An info panel asking the player to log in and keep the game; tapping runs the base trigger, then
 * opens the account login popup in save mode.
 */
using UnityEngine;
using lib.locale;
using AssetBundles;

public class InfoPanelAccountLoginClass : InfoPanelClass
{
	protected override Sprite PanelIconTexture { get { return AssetBundleManager.LoadSprite("zkassets", "panelIconAccountLogin", false); } }

	protected override string PanelTitleText { get { return Loc.T("Save Your Game", "IDS_LOGIN_POPUP_SAVE_TITLE"); } }

	protected override string PanelDescriptionText { get { return Loc.T("Log in to keep your koi safe.", "IDS_INFO_PANEL_ACCOUNT_LOGIN_MSG"); } }

	protected override void TriggerInfoPanel()
	{
		base.TriggerInfoPanel();
		PopupAccountLoginClass.ShowInSaveMode();
	}
}
