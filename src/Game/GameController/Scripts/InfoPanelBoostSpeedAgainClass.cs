using UnityEngine;
using lib.locale;
using AssetBundles;

// the koi's speed boost ran out and boosts are left: open the koi's details to use another
public class InfoPanelBoostSpeedAgainClass : InfoPanelClass
{
	public override bool IsFishSpecific { get { return true; } }

	protected override Sprite PanelIconTexture { get { return AssetBundleManager.LoadSprite("zkassets", "panelIconSpeedBoost", false); } }

	protected override string PanelTitleText { get { return Loc.T("Speed Boost", "IDS_SHOP_SPEED_BOOST_HEADER"); } }

	protected override string PanelDescriptionText { get { return Loc.T("Tap to boost again.", "IDS_INFO_PANEL_BOOST_AGAIN_MSG"); } }

	protected override void TriggerInfoPanel()
	{
		base.TriggerInfoPanel();
		GameClass.Obj.GameData.Context = PondClass.Obj.Fish.Genetics;
		GameController.Obj.screenNavigator.Push("FishDetails");
	}
}
