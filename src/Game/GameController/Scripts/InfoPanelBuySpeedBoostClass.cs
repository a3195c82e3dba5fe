using UnityEngine;
using lib.locale;
using AssetBundles;

// the koi's speed boost ran out and none are left: open the speed boost shop
public class InfoPanelBuySpeedBoostClass : InfoPanelClass
{
	public override bool IsFishSpecific { get { return true; } }

	protected override Sprite PanelIconTexture { get { return AssetBundleManager.LoadSprite("zkassets", "panelIconSpeedBoost", false); } }

	protected override string PanelTitleText { get { return Loc.T("Speed Boost", "IDS_SHOP_SPEED_BOOST_HEADER"); } }

	protected override string PanelDescriptionText { get { return Loc.T("Get more boosts", "IDS_GET_MORE_BOOSTS_LABEL"); } }

	protected override void TriggerInfoPanel()
	{
		base.TriggerInfoPanel();
		GameController.Obj.screenNavigator.Push("ShopSpeedBoost");
	}
}
