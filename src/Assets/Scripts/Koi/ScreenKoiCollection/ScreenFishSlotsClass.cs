using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using lib.locale;

public class ScreenFishSlotsClass : ScreenPanelListClass
{
	private int _currentAddingIndex = 0;
	private int _firstEmptySlot = -1;

	public override void SetActive(bool inActive)
	{
		base.SetActive(inActive);

		if (inActive)
		{
			// Showing the screen rebuilds from slot 0. Existing items are refilled in place,
			// because MakeOrRefreshListItem only creates an item when the index reaches the item
			// count.
			_currentAddingIndex = 0;
			_firstEmptySlot = -1;
			_nextAddListItemIndex = 0;

			if (GameClass.Obj.ServerPhp.WaitingForGuaranteedMessageResponse)
			{
				AlertManager.ShowWaitingForServerAlert(Loc.T("Getting the latest data...", "IDS_WFS_GET_GAME_START_DATA"));
			}
		}
	}

	protected override void Initialise()
	{
		_headerTitle = Loc.T("My Koi", "IDS_KOI_SLOTS_HEADER");

		base.Initialise();
	}

	/// This function inserts the new fish at the _firstEmptySlot index and resets the _firstEmptySlot to -1.  
	public void RefreshAfterNewFishAdded()
	{
		StopListCoroutine();

		// Resume from the first empty slot seen in the last pass so that slot and all after it are
		// refilled; otherwise continue where the last pass stopped.
		if (_firstEmptySlot != -1)
		{
			_currentAddingIndex = _firstEmptySlot;
			_firstEmptySlot = -1;
		}
		else
		{
			_currentAddingIndex = _nextAddListItemIndex;
		}

		StartListCoroutine(_initialDelay);
	}

	protected override IEnumerator RefreshListItems(float inDelayTime)
	{
		// Waiting here as this is called before the screen transition has completed
		float startDelay = inDelayTime - CONSTANTDELAY;
		yield return new WaitForSeconds(startDelay);

		GameDataClass gameData = GameClass.Obj.GameData;
		// Sorting by Fid keeps each fish at a stable index between passes, so items can be
		// replaced by index.
		List<GeneticsClass> fishSlotsData = gameData.FishList.OrderBy(o => o.Fid).ToList();
		_nextAddListItemIndex = _currentAddingIndex;
        

		// Indices below FishSlotCount are fish slots and index FishSlotCount is the unlock slot.
		// E.g. 3 slots, 2 fish: 0-1 fish, 2 empty (first empty), 3 unlock.
		while (_nextAddListItemIndex < gameData.FishSlotCount + 1)
		{
			yield return new WaitForSeconds(CONSTANTDELAY); // Adds a delay between each fish slot being updated

			ListItemDataFishSlotClass fishData = null;

			if (gameData.FishSlotCount > _nextAddListItemIndex)
			{
				if (fishSlotsData.Count > _nextAddListItemIndex)
				{
					fishData = new ListItemDataFishSlotClass(fishSlotsData[_nextAddListItemIndex]);
				}
				else // No fish data in that place
				{
					fishData = new ListItemDataFishSlotClass(null);
					// Only logs the first empty slot index
					if(_firstEmptySlot == -1)
					{
						_firstEmptySlot = _nextAddListItemIndex;
                    }
                }
			}
			else if (gameData.FishSlotCount == _nextAddListItemIndex) // Add the "unlock additional slot" slot here.
			{
				fishData = new ListItemDataFishSlotClass(null, false);
			}

			if (fishData != null)
			{
				MakeOrRefreshListItem(fishData);
				_nextAddListItemIndex++;
			}
		}

		// Track the index we just added
		_currentAddingIndex = _nextAddListItemIndex;
	}

	/// <summary>
	/// Creates a new ListItemFishSlot or refreshes an existing one.
	/// </summary>
	private void MakeOrRefreshListItem(ListItemDataFishSlotClass inData, bool inScrollToBottom = false)
	{
		// Items are only appended at the end, so the index must never run past the item count.
		if (_nextAddListItemIndex == ListCollection.Count) // Make a new one
		{
			// Adding
			ListItemFishSlotClass newItem = PrefabInstantiator.Obj.MakeListItemFishSlot().GetComponent<ListItemFishSlotClass>();
			newItem.transform.SetParent(ListCollection.transform, false);
			newItem.Data = inData;
			newItem.ButtonEvent.AddListener(() => this.ButtonTriggeredHandler(newItem));
			newItem.UnlockButtonTriggered = UnlockButtonTriggeredHandler;
			// Need to unhide them as well incase some of them were hidden
			ListCollection.AddItem(newItem, inScrollToBottom, true, null);
        }
		else
		{
			// Replacing
			ListCollection.ReplaceData(_nextAddListItemIndex, inData);
			ListCollection.ShowItem(_nextAddListItemIndex, true);
		}
	}

	private void ButtonTriggeredHandler(ListItemFishSlotClass inItem)
	{
		ListItemDataFishSlotClass data = (ListItemDataFishSlotClass)inItem.Data;

		// Empty and unlock slots carry null Genetics, so tapping them does nothing.
		if (data.Genetics != null)
		{
			GameClass.Obj.GameData.Context = data.Genetics;
			GameController.Obj.screenNavigator.Push("FishDetails");
		}
	}

	private void UnlockButtonTriggeredHandler()
	{
		AlertManager.ShowAlertYesNo(Loc.T("Would you like to buy an additional slot in your Koi List?", "IDS_BUY_SLOT_MESSAGE"), Loc.T("Buy Slot", "IDS_BUY_SLOT_TITLE"), AlertClass.Type.ALERT_INFO, BuyKoiSlotHandler, null, null);
	}

	private void BuyKoiSlotHandler()
	{
		int cost = GameShopClass.NextFishSlotPrice();

		if (GameShopClass.BuyFishSlot(cost, GameClass.Obj.GameData.FishSlotCount))
		{
			AlertManager.ShowAlertOk(Loc.T("You now have an additional free slot in your Koi List.", "IDS_NEW_SLOT_MESSAGE"   ), null, AlertClass.Type.ALERT_SUCCESS);

			// The unlock slot sits just before _nextAddListItemIndex. It becomes an empty fish
			// slot and a new unlock slot is appended. E.g. 3 slots: unlock at 3 turns empty, new
			// unlock at 4.
			int refreshIndex = _nextAddListItemIndex - 1;
			if (_firstEmptySlot == -1)
			{
				_firstEmptySlot = refreshIndex;
			}
			ListCollection.ReplaceData(refreshIndex, new ListItemDataFishSlotClass(null));
			MakeOrRefreshListItem(new ListItemDataFishSlotClass(null, false), true);
			_nextAddListItemIndex++;
			_currentAddingIndex++;
		}
	}
}
