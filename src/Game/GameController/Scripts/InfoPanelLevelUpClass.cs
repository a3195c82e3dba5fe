/*
 * A fish-specific info panel for a level up with ability points to spend. Unlike most panels, its
 * trigger skips the base trigger and only calls the pond's fish detail handler.
 */
using UnityEngine;
using lib.locale;
using AssetBundles;

public class InfoPanelLevelUpClass : InfoPanelClass
{
	public override bool IsFishSpecific { get { return true; } }

	protected override Sprite PanelIconTexture { get { return AssetBundleManager.LoadSprite("zkassets", "panelIconLevelUp", false); } }

	protected override string PanelTitleText { get { return Loc.T("Level up", "IDS_INFO_PANEL_LEVEL_UP"); } }

	protected override string PanelDescriptionText { get { return Loc.T("Spend your new ability points.", "IDS_INFO_PANEL_LEVEL_UP_MSG"); } }

	// the pond opens the koi's details and takes this panel away
	protected override void TriggerInfoPanel()
	{
		PondClass.Obj.GotoFishDetailScreenHandler();
	}
}
