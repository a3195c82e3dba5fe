/*
 * Lists collector's koi patterns in the shop and shows the dragon points box while the screen is
 * active. The patterns come from the collectorsKoi entries of the pond data, and each is paired
 * with its mask from the player's fish collection. Choosing a pattern moves on to the random koi
 * screen only when its data is marked unlocked; otherwise a not-enough-dragon-points alert
 * appears.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using lib.locale;

public class ScreenShopChooseCollectorsPatternClass : ScreenShopChoosePatternBaseClass
{
	protected override void Initialise ()
	{
		_headerTitle = Loc.T("Collector's Koi", "IDS_SHOP_COLLECTORS_KOI_HEADER", null);
		
		base.Initialise ();
	}

	public override void SetActive(bool inActive)
	{
		base.SetActive (inActive);

		if (inActive) {
			// Shows the dragon points box, which the normal pattern screen hides.
			if (!_dragonPointsBox.gameObject.activeSelf) {
				_dragonPointsBox.gameObject.SetActive(true);
			}
		}
	}
	
	protected override bool IsCollectorsPattern()
	{
		return true;
	}

	/// <summary>
	/// Accepts a pattern only if some collectorsKoi entry names its index.
	/// </summary>
	protected override bool ShouldIncludeInShop(int patternIndex, uint patternMask)
	{
		// Only show collectors fish.
		JSONNode colKoiNode = GameClass.Obj.PondData["collectorsKoi"];
		
		for (int index = 0; index < colKoiNode.Count; index++) {
			if (colKoiNode[index]["pattern"].AsInt == patternIndex) {
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// Replaces the base index-range scan: items follow collectorsKoi order, skip
	/// ShouldIncludeInShop filtering, and each pattern index must lie within FishCollection.
	/// </summary>
	protected override List<ListItemDataShopItemClass> RefreshShopItems()
	{
		List<ListItemDataShopItemClass> dataList = new List<ListItemDataShopItemClass> ();
		
		GameDataClass gameData = GameClass.Obj.GameData;
		uint[] mask = gameData.FishCollection;
		
		JSONNode collectorsKoiNode = GameClass.Obj.PondData["collectorsKoi"];

		for (int index = 0; index < collectorsKoiNode.Count; index++) {
			int patternIndex = collectorsKoiNode[index]["pattern"].AsInt;
			uint patternMask = mask[patternIndex];

			ListItemDataShopItemClass item = new ListItemDataShopItemClass ();
			item.PatternIndex = patternIndex;
			item.PatternData = patternMask;
			item.IsCollectorsPattern = IsCollectorsPattern();
			dataList.Add (item);
		}
		
		return dataList;
	}

	protected override void ItemTriggered (ListItemDataShopItemClass inItemData)
	{
		if (inItemData.IsUnlocked) {
			base.ItemTriggered (inItemData);
		} else {
			AlertManager.ShowAlertOk (Loc.T ("You do not have enough Dragon Points.", "IDS_NOT_ENOUGH_DRAGON_POINTS_ALERT", null),
				null, AlertClass.Type.ALERT_STOP);
		}
	}
}
