/*
 * Shows a list of koi patterns that leads to the random koi purchase screen. SetActive rebuilds
 * the list data on every activation through RefreshShopItems. RefreshShopItems scans the player's
 * fish collection masks over an index range and lets subclasses filter them with
 * ShouldIncludeInShop. RefreshListItems then fills the list one item at a time, reusing existing
 * items and creating collector or normal prefabs as needed. Choosing an item stores its data in
 * GameData.Context for the ShopRandomKoi screen.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;

using lib.utils;
using lib.locale;

public class ScreenShopChoosePatternBaseClass : ScreenShopCategoryBaseClass
{
	// Override the Active method just to know when to repopulate (reinitialise) the list.
	public override void SetActive(bool inActive)
	{
		base.SetActive (inActive);
		
		if (inActive) {
			_shopItemDatas = RefreshShopItems();
		}
	}

	protected override IEnumerator RefreshListItems (float inDelayTime)
	{
		// Subtracting one CONSTANTDELAY here makes the first item appear at inDelayTime; each
		// later item then follows one CONSTANTDELAY after the previous one.
		yield return new WaitForSeconds(inDelayTime - CONSTANTDELAY);
		
		int dataCount = 0;
		int maxCount = _shopItemDatas.Count;
		
		while (dataCount < maxCount) {
			yield return new WaitForSeconds (CONSTANTDELAY);
			
			// Existing list items are reused by swapping in new data; new items are created only
			// past the current count.
			if (ListCollection.Count > dataCount) {
				ListCollection.ReplaceData (dataCount, _shopItemDatas[dataCount]);
				ListCollection.ShowItem (dataCount, true);
			} else {
                ListItemRandomKoiBaseClass newItem;

                if (_shopItemDatas[dataCount].IsCollectorsPattern) {
                    newItem = PrefabInstantiator.Obj.MakeListItemRandomCollectorsKoi().GetComponent<ListItemRandomKoiCollectorsClass>();
                } else {
                    newItem = PrefabInstantiator.Obj.MakeListItemRandomNormalKoi().GetComponent<ListItemRandomKoiBaseClass>();
                }

				newItem.transform.SetParent(ListCollection.transform, false);
				newItem.Data = _shopItemDatas[dataCount];
				// newItem is declared inside the loop, so each delegate triggers its own item.
				newItem.GetComponent<RipplingButtonClass>().RippleEndEvent = 
                    delegate { ItemTriggered((ListItemBaseClass)newItem); };

				ListCollection.AddItem(newItem);
			}

			++dataCount;
		}
	}

	/// <summary>
	/// Returns null because SetActive builds the list.
	/// </summary>
	protected override List<ListItemDataShopItemClass> InitialiseShopItems()
	{
		return null;
	}

	protected virtual List<ListItemDataShopItemClass> RefreshShopItems()
	{
		List<ListItemDataShopItemClass> dataList = new List<ListItemDataShopItemClass> ();

		GameDataClass gameData = GameClass.Obj.GameData;
		uint[] mask = gameData.FishCollection;
		// Collector patterns run from firstCollectorsSkinIndex to the last mask, and normal
		// patterns run from 0 to one below that index. For example, an index of 20 with 30 masks
		// gives 20–29 for collectors and 0–19 for normal patterns.
		int firstCollectorIndex = GameClass.Obj.PondData["firstCollectorsSkinIndex"].AsInt;
		int minCount = IsCollectorsPattern () ? firstCollectorIndex : 0;
		int maxCount = IsCollectorsPattern () ? mask.Length - 1 : (firstCollectorIndex - 1);

		for (int index = minCount; index <= maxCount; index++) {
			uint patternMask = mask[index];

			if (ShouldIncludeInShop(index, patternMask)) {
				ListItemDataShopItemClass item = new ListItemDataShopItemClass ();
				item.PatternIndex = index;
				item.PatternData = patternMask;
				item.IsCollectorsPattern = IsCollectorsPattern();
				dataList.Add (item);
			}
		}

		return dataList;
	}
	
	protected override void ItemTriggered (ListItemDataShopItemClass inItemData)
	{
		// Put the context onto the GameData so it's easily accessible for the new screen.
		GameClass.Obj.GameData.Context = inItemData;
		GameController.Obj.screenNavigator.Push("ShopRandomKoi");
	}
	
	protected virtual bool IsCollectorsPattern ()
	{
		return false;
	}

	protected virtual bool ShouldIncludeInShop (int patternIndex, uint patternMask)
	{
		return false;
	}
}
