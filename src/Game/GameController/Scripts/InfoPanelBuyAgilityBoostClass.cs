using UnityEngine;
using lib.locale;
using AssetBundles;

// the koi's agility boost ran out and none are left: open the agility boost shop
public class InfoPanelBuyAgilityBoostClass : InfoPanelClass
{
	public override bool IsFishSpecific { get { return true; } }

	protected override Sprite PanelIconTexture { get { return AssetBundleManager.LoadSprite("zkassets", "panelIconAgilityBoost", false); } }

	protected override string PanelTitleText { get { return Loc.T("Agility Boost", "IDS_SHOP_AGILITY_BOOST_HEADER"); } }

	protected override string PanelDescriptionText { get { return Loc.T("Get more boosts", "IDS_GET_MORE_BOOSTS_LABEL"); } }

	protected override void TriggerInfoPanel()
	{
		base.TriggerInfoPanel();
		GameController.Obj.screenNavigator.Push("ShopAgilityBoost");
	}
}
