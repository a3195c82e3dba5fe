/*
 * Shows the boost shop; the agility-only and speed-only subclasses share it. The header is picked
 * from the exact runtime type, and only items whose category is s_boost or a_boost are listed.
 * Items are added to the list one at a time on a timer, reusing existing rows by index. Tapping an
 * item stores it in _lastItemData and asks for confirmation; on yes the purchase runs, the
 * counters refresh and the bought boost's counter pops up in scale. Going back to the pond while
 * still owning that screen's boost schedules a reminder panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using SimpleJSON;
using static lib.utils.Common;
using lib.locale;

public class ScreenShopBoostsClass : ScreenShopCategoryBaseClass
{
	/// <summary>
	/// Resting scale of the counter groups; the pop tween heads back to it, and hiding the screen
	/// resets the groups to it.
	/// </summary>
	private const float BOOST_GROUP_START_SCALE = 1f;
	/// <summary>
	/// Scale a counter jumps to on purchase before tweening back down.
	/// </summary>
	private const float BOOST_GROUP_BIG_SCALE = 1.4f;
	/// <summary>
	/// Set in ItemTriggered and read by the yes handler, since the alert callback takes no
	/// arguments.
	/// </summary>
	private ListItemDataShopItemClass _lastItemData;

	[SerializeField] protected Text _currentBoostLabel;
	[SerializeField] protected Text _moreBoostLabel;

	[SerializeField] private EasyMonoBehaviour _agilityBoostCountGroup;
	[SerializeField] private Text _agilityBoostCountText;
	[SerializeField] private EasyMonoBehaviour _speedBoostCountGroup;
	[SerializeField] private Text _speedBoostCountText;
	
	#region ScreenShopCategoryBaseClass overrides

	protected override void Initialise()
	{
		// Compares exact runtime types, so a further subclass of either boost screen would fall
		// through to the generic header.
		Type screenType = GetType();
		if (screenType == typeof(ScreenShopAgilityBoostClass))
		{
			_headerTitle = Loc.T("Agility Boost", "IDS_SHOP_AGILITY_BOOST_HEADER");
		}
		else if (screenType == typeof(ScreenShopSpeedBoostClass))
		{
			_headerTitle = Loc.T("Speed Boost", "IDS_SHOP_SPEED_BOOST_HEADER");
		}
		else
		{
			_headerTitle = Loc.T("Boosts", "IDS_SHOP_BOOSTS_HEADER");
		}
		
		base.Initialise();
		
		_moreBoostLabel.text = Loc.T("Get more boosts", "IDS_GET_MORE_BOOSTS_LABEL");
		_currentBoostLabel.text = Loc.T("Current Boosts", "IDS_CURRENT_BOOSTS_LABEL");

		// Make sure we can't scroll around so much if there aren't that many boosts.
		if (_shopItemDatas != null && _shopItemDatas.Count < 6)
		{
			// Fewer than 6 items (for example, 4) turns off vertical scrolling; passing true lets
			// GetComponentInChildren find an inactive ScrollRect too.
			GetComponentInChildren<ScrollRect>(true).vertical = false;
		}
	}

	public override void SetActive(bool inActive)
	{
		base.SetActive(inActive);

		// Counters are re-read from game data on each show. On hide, the groups go back to resting
		// scale so an unfinished pop does not carry into the next visit.
		if (inActive)
		{
			UpdateBoostCounts();
		}
		else
		{
			if (_agilityBoostCountGroup != null)
			{
				_agilityBoostCountGroup.scaleXY = BOOST_GROUP_START_SCALE;
			}
			
			if (_speedBoostCountGroup != null)
			{
				_speedBoostCountGroup.scaleXY = BOOST_GROUP_START_SCALE;
			}
		}
	}
	
	//============================================================================================================
	protected override IEnumerator RefreshListItems(float inDelayTime)
	{
		// Wait for a delay before populating the list for effect.	
		yield return new WaitForSeconds(inDelayTime - CONSTANTDELAY);
		
		// The first wait is inDelayTime less one CONSTANTDELAY because each pass waits
		// CONSTANTDELAY before its item, so the first item appears at inDelayTime and each later
		// one CONSTANTDELAY after the previous.
		for (int i = 0; i < _shopItemDatas.Count; ++i)
		{
			yield return new WaitForSeconds(CONSTANTDELAY);

			// Rows are reused by index: with 3 existing rows and 5 items, indices 0 to 2 get new
			// data and are shown again, while 3 and 4 create new rows.
			if (i == ListCollection.Count)
			{
				ListItemShopItemClass newItem = PrefabInstantiator.Obj.MakeListItemBoost().GetComponent<ListItemShopItemClass>();
				newItem.transform.SetParent(ListCollection.transform, false);
				newItem.Data = _shopItemDatas[i];
				// newItem is declared inside the loop, so each lambda captures its own row.
				newItem.GetComponent<RipplingButtonClass>().RippleEndEvent = () => ItemTriggered(newItem);
				ListCollection.AddItem(newItem);
			}
			else
			{
				ListCollection.ReplaceData(i, _shopItemDatas[i]);
				ListCollection.ShowItem(i);
			}
		}
	}
	
	//============================================================================================================
	protected override bool IsShopItem(JSONNode inItemData)
	{
		// Only the s_boost and a_boost categories count as items for this screen.
		string category = inItemData["category"].Value;
		return (category == "s_boost" || category == "a_boost");
	}
	
	//============================================================================================================
	public override void BackButtonTriggeredHandler()
	{
		ScreenNavigator screenNavigator = GameController.Obj.screenNavigator;
		
		// The reminder is scheduled only when going back to the pond screen, and only for the
		// boost type of the screen being left when the player still owns at least one.
		if (screenNavigator.CheckPreviousScreenType(typeof(ScreenPondClass)))
		{
			GameDataClass gd = GameClass.Obj.GameData;
			
			if (screenNavigator.activeScreen.GetType() == typeof(ScreenShopAgilityBoostClass))
			{
				if (gd.BoostAgility > 0)
				{
					// Prompt the user in 3 seconds time if they don't tap anything to bring up their boosts again.
					PondClass.Obj.InfoPanelController.InitialiseUniqueInfoPanel(typeof(InfoPanelBoostAgilityAgainClass), 3);
				}
			}
			
			if (screenNavigator.activeScreen.GetType() == typeof(ScreenShopSpeedBoostClass))
			{
				if (gd.BoostSpeed > 0)
				{
					// Prompt the user in 3 seconds time if they don't tap anything to bring up their boosts again.
					PondClass.Obj.InfoPanelController.InitialiseUniqueInfoPanel(typeof(InfoPanelBoostSpeedAgainClass), 3);
				}
			}
		}
		
		base.BackButtonTriggeredHandler();
	}
	#endregion
	
	protected override void ItemTriggered(ListItemDataShopItemClass inItemData)
	{
		_lastItemData = inItemData;
		string boostString = GetBoostString(inItemData.Id);
		// Nothing is bought until the player answers yes.
		AlertManager.ShowAlertYesNo(Loc.T("Buy " + boostString + "?", "IDS_BUY_BOOST_COMFIRMATION", boostString), null, AlertClass.Type.ALERT_INFO, yesBuyBoostButton_triggeredHandler);
	}

	private void yesBuyBoostButton_triggeredHandler()
	{
		// Counters and the animation update only when PurchaseItem reports success.
		bool success = PurchaseItem(_lastItemData);
		if (success)
		{
			UpdateBoostCounts();

			float nGrowthTime = 0.5f;
			// The item id prefix picks the counter: BS animates the speed group and BA the agility
			// group. An id with neither prefix, or a missing group, animates nothing.
			if (_lastItemData.Id.StartsWith("BS") && _speedBoostCountGroup != null)
			{
				// Pop up the counter a bit.
				Tween tween = new Tween(_speedBoostCountGroup, nGrowthTime, Transitions.LINEAR, true);
				// The target is set first, and the group jumps to 1.4 just before Activate, which
				// then runs the tween toward 1 over nGrowthTime (0.5).
				tween.scaleTo(BOOST_GROUP_START_SCALE);
				_speedBoostCountGroup.scaleXY = BOOST_GROUP_BIG_SCALE;
				tween.Activate();
			}
			
			if (_lastItemData.Id.StartsWith("BA") && _agilityBoostCountGroup != null)
			{
				// Pop up the counter a bit.
				Tween tween = new Tween(_agilityBoostCountGroup, nGrowthTime, Transitions.LINEAR, true);
				tween.scaleTo(BOOST_GROUP_START_SCALE);
				_agilityBoostCountGroup.scaleXY = BOOST_GROUP_BIG_SCALE;
				tween.Activate();
			}
		}
	}

	private void UpdateBoostCounts()
	{
		// Either counter text may be unassigned on a given screen; each one present shows the
		// current count from game data.
		if (_agilityBoostCountText != null)
		{
			_agilityBoostCountText.text = GameClass.Obj.GameData.BoostAgility.ToString();
		}
		
		if (_speedBoostCountText != null)
		{
			_speedBoostCountText.text = GameClass.Obj.GameData.BoostSpeed.ToString();
		}
	}
}
