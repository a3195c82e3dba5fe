/*
 * An info panel telling the player a friend sent a koi; tapping pushes the inbox screen and
 * rewrites the navigation stack to the main menu, then the inbox.
 */
using UnityEngine;
using lib.locale;
using AssetBundles;

public class InfoPanelNewGiftClass : InfoPanelClass
{
	protected override Sprite PanelIconTexture { get { return AssetBundleManager.LoadSprite("zkassets", "panelIconNewGift", false); } }

	protected override string PanelTitleText { get { return Loc.T("Inbox", "IDS_INBOX"); } }

	protected override string PanelDescriptionText { get { return Loc.T("A friend sent you a koi!", "IDS_INFO_PANEL_NEW_GIFT_MSG"); } }

	protected override void TriggerInfoPanel()
	{
		base.TriggerInfoPanel();
		GameController.Obj.screenNavigator.Push("Inbox");
		GameController.Obj.screenNavigator.RewriteStack(new string[] { "MainMenu", "Inbox" });
	}
}
