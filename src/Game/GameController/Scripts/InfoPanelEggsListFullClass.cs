/*
 * An info panel warning that the eggs list is full; tapping pushes the egg list screen and
 * rewrites the navigation stack to the main menu, then the egg list.
 */
using UnityEngine;
using lib.locale;
using AssetBundles;

public class InfoPanelEggsListFullClass : InfoPanelClass
{
	protected override Sprite PanelIconTexture { get { return AssetBundleManager.LoadSprite("zkassets", "panelIconEggsListFull", false); } }

	protected override string PanelTitleText { get { return Loc.T("Eggs list full", "IDS_INFO_PANEL_EGGS_LIST_FULL"); } }

	protected override string PanelDescriptionText { get { return Loc.T("No mate will come if your eggs list is full.", "IDS_TEXT_RISER_EGGS_LIST_FULL"); } }

	protected override void TriggerInfoPanel()
	{
		base.TriggerInfoPanel();
		GameController.Obj.screenNavigator.Push("EggList");
		GameController.Obj.screenNavigator.RewriteStack(new string[] { "MainMenu", "EggList" });
	}
}
