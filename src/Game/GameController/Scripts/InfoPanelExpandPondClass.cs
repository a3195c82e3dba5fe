/*
 * Tied to the current koi through IsFishSpecific, so a controller reset that clears fish-specific
 * panels removes it. Tapping sets the koi's destination to the last symbol in the decoration
 * manager's list, and does nothing if there is no manager, no list or no symbol.
 */
using UnityEngine;
using lib.locale;
using AssetBundles;

// the gems are crafted: tapping sends the koi to the portal symbol
public class InfoPanelExpandPondClass : InfoPanelClass
{
	public override bool IsFishSpecific { get { return true; } }

	protected override Sprite PanelIconTexture { get { return AssetBundleManager.LoadSprite("zkassets", "panelIconExpandPond", false); } }

	protected override string PanelTitleText { get { return Loc.T("Expand the pond", "IDS_INFO_PANEL_EXPAND_POND"); } }

	protected override string PanelDescriptionText { get { return Loc.T("Swim to the symbol with your gems.", "IDS_INFO_PANEL_EXPAND_POND_MSG"); } }

	protected override void TriggerInfoPanel()
	{
		base.TriggerInfoPanel();
		DecoratorManagerClass decorations = PondClass.Obj.DecorationManager;
		if (decorations != null && decorations.Symbols != null && decorations.Symbols.Count > 0)
		{
			PondClass.Obj.SetFishDestination(decorations.Symbols[decorations.Symbols.Count - 1]);
		}
	}
}
