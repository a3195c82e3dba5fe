using UnityEngine;
using lib.locale;
using AssetBundles;

// the koi's agility boost ran out and boosts are left: open the koi's details to use another
public class InfoPanelBoostAgilityAgainClass : InfoPanelClass
{
	public override bool IsFishSpecific { get { return true; } }

	protected override Sprite PanelIconTexture { get { return AssetBundleManager.LoadSprite("zkassets", "panelIconAgilityBoost", false); } }

	protected override string PanelTitleText { get { return Loc.T("Agility Boost", "IDS_SHOP_AGILITY_BOOST_HEADER"); } }

	protected override string PanelDescriptionText { get { return Loc.T("Tap to boost again.", "IDS_INFO_PANEL_BOOST_AGAIN_MSG"); } }

	protected override void TriggerInfoPanel()
	{
		base.TriggerInfoPanel();
		GameClass.Obj.GameData.Context = PondClass.Obj.Fish.Genetics;
		GameController.Obj.screenNavigator.Push("FishDetails");
	}
}
