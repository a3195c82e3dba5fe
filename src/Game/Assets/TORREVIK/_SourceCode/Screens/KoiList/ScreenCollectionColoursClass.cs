/*
 * Lists every colour combination for one koi pattern, marks which ones the player has collected,
 * and lets a collected colour be bought again as a clone. On activation, SetGameContext reads the
 * chosen pattern, its collection bitmask and its rarity from the game context, clears any matching
 * recently-completed flag and its alerts, and sets how many items to show. RefreshListItems then
 * fills the list one item per delay step, reusing existing items by index. A collected item's
 * clone button leads through a yes/no alert to yesCloneFishButton_triggeredHandler, which buys the
 * clone and can go on to the inbox.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static lib.utils.Common;
using lib.locale;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// All the colours that can exist with a given pattern.
/// </summary>
public class ScreenCollectionColoursClass : ScreenPanelListClass
{
	private int _patternIndex;
	/// <summary>
	/// Colour index of the item whose clone was last requested. ButtonTriggeredHandler stores it
	/// here because the alert's yes callback takes no arguments.
	/// </summary>
	private int _cloneColourIndex;
	/// <summary>
	/// Bit n set means the colour with index n (base * 8 + spot) has been collected for this
	/// pattern.
	/// </summary>
	private uint _patternMask;
	private bool _rare;
	private int _maxColourCombos;
	private bool _collectionRecentlyCompleted;
	
	public ScreenCollectionColoursClass():base() {}
	
	public override void SetActive(bool inActive)
	{
		if (inActive)
		{
			// The context is read before base.SetActive runs, so the header and the item count are
			// already set for this visit.
			SetGameContext();
			
			if (_headerProperties != null)
			{
				_headerProperties.text = _headerTitle;
			}
		}
		
		base.SetActive(inActive);
	}
	
	protected override void Initialise()
	{
		base.Initialise();
	}
	
	protected override IEnumerator RefreshListItems(float inDelayTime)
	{
		// The first wait is one CONSTANTDELAY shorter because the loop waits that long again
		// before the first item, so item 0 appears after exactly inDelayTime.
		yield return new WaitForSeconds(inDelayTime - CONSTANTDELAY);
		
		_nextAddListItemIndex = 0;
		
		while (_nextAddListItemIndex < _maxColourCombos)
		{
			yield return new WaitForSeconds(CONSTANTDELAY);
			
			// Maps the list position to a bit index with eight slots per base colour. For example,
			// with four BASE_COLOURS entries, position 5 gives base 1 and spot 1, or spot 5 when
			// rare. The colourIndex is then 9 or 13, and for a rare item bit 13 of the mask is
			// tested.
			int baseColour = (int) Mathf.Floor(_nextAddListItemIndex / GeneticsClass.BASE_COLOURS.Length);
			int spotColour = _nextAddListItemIndex % GeneticsClass.BASE_COLOURS.Length + (_rare ? 4 : 0);
			int colourIndex = baseColour * 8 + spotColour;
			bool collected = (_patternMask & (((long)0x01) << colourIndex)) != 0x00L;
			
			ListItemDataColourClass data = new ListItemDataColourClass(_patternIndex, colourIndex, collected);
			
			// Only a position one past the existing items gets a new item. Earlier positions reuse
			// the item already made there with new data, so reopening the screen for another
			// pattern does not duplicate items.
			if (_nextAddListItemIndex == ListCollection.Count)
			{
				CreateListItem(data);
			}
			else
			{
				ListCollection.ReplaceData(_nextAddListItemIndex, data);
				ListCollection.ShowItem(_nextAddListItemIndex);
			}
			
			_nextAddListItemIndex++;
		}
	}
	
	private void CreateListItem(ListItemDataColourClass inData)
	{
		ListItemCollectionColourClass newItem = PrefabInstantiator.Obj.MakeListItemCollectionColour().GetComponent<ListItemCollectionColourClass>();
		newItem.transform.SetParent(ListCollection.transform, false);
		newItem.Data = inData;
		
		// The listener captures this item and the handler reads its Data on each press, so it sees
		// whatever data the item holds at that moment.
		newItem.CloneButton.onClick.AddListener(() => {
			ButtonTriggeredHandler(newItem);
		});
		
		ListCollection.AddItem(newItem, false, true);
	}
	
	private void SetGameContext()
	{
		ListItemDataPatternClass contextData = (ListItemDataPatternClass) GameClass.Obj.GameData.Context;
		if (contextData != null)
		{
			_patternIndex = contextData.Index;
			_patternMask = contextData.PatternMask;
			_rare = contextData.Rare;
			
			_headerTitle = FishNamesClass.PatternName(_patternIndex);
			
			// Recently completed collections are keyed as pattern * 2, plus 1 for rare; for
			// example, pattern 3 rare is key 7.
			int recentlyCompletedIndex = GameClass.Obj.GameData.CollectionsRecentlyCompleted.IndexOf(_patternIndex * 2 + (_rare ? 1 : 0));
			_collectionRecentlyCompleted = recentlyCompletedIndex >= 0;
			
			if (_collectionRecentlyCompleted)
			{
				// Viewing the collection consumes its recently-completed flag and removes alert
				// panels for the same pattern and rarity. The loop walks backwards while removing.
				GameClass.Obj.GameData.CollectionsRecentlyCompleted.RemoveAt(recentlyCompletedIndex);
				
				InfoPanelControllerClass IPController = ScreenPondClass.Obj.InfoPanelController;
				List<InfoPanelClass> existingAlerts = IPController.GetAllInfoPanelsOfType(typeof(InfoPanelCollectionAlertClass));
				
				for (int i = existingAlerts.Count - 1; i >= 0; i--)
				{
					InfoPanelCollectionAlertClass existingAlert = existingAlerts[i] as InfoPanelCollectionAlertClass;
					if (existingAlert.PatternIndex == _patternIndex && existingAlert.Rare == _rare)
					{
						IPController.RemoveInfoPanel(existingAlert);
					}
				}
			}
		}
		else
		{
			// With no context, the pattern and mask are cleared, while _rare keeps its previous
			// value and still decides the item count below.
			_patternIndex = -1;
			_patternMask = 0x00;
			_headerTitle = string.Empty;
		}
		
		int numOfBaseCommon = 4;
		int numOfSpotRare = GeneticsClass.SPOT_COLOURS.Length - 4;
		// A common list uses 4 spot slots per base colour, and a rare list uses the spot colours
		// beyond the first four. For example, 4 base colours and 8 spot colours give 16 items
		// either way.
		_maxColourCombos = GeneticsClass.BASE_COLOURS.Length * (_rare ? numOfSpotRare : numOfBaseCommon);
	}
	
	//ButtonHandlers
	private void ButtonTriggeredHandler(ListItemCollectionColourClass inItem)
	{
		ListItemDataColourClass inData = (ListItemDataColourClass) inItem.Data;
			
		// Pressing an uncollected colour does nothing.
		if (inData.Collected)
		{
			int patternIndex = inData.PatternIndex;
			_cloneColourIndex = inData.ColourIndex;
			
			// Splits the stored index back into base and spot; for example, 13 gives base 1 and
			// spot 5.
			int baseIndex = (int) Mathf.Floor(_cloneColourIndex / 8);
			int spotIndex = _cloneColourIndex % 8;
			bool rareColour = (GeneticsClass.IsRareColour(spotIndex));
			
			List<GeneticsClass> FishList = GameClass.Obj.GameData.FishList;
			bool alreadyHasIt = false;
			for (int i = 0; i < FishList.Count; i++)
			{
				GeneticsClass fish = FishList[i];
				if (fish.ColourBaseIndex == baseIndex && fish.ColourSpotIndex == spotIndex && fish.SkinPatternIndex == patternIndex && !(fish.Ascended)) {
					// only a koi that has not ascended counts as already owned
					alreadyHasIt = true;
					break;
				}
			}
			
			// Both branches confirm with the same yes handler and differ only in wording and alert
			// type. A warning is shown when a non-ascended koi with this pattern and colour is
			// already owned.
			if (alreadyHasIt)
			{
				AlertManager.ShowAlertYesNo(Loc.T("You already have a Koi of this pattern and colour in your Koi list, are you sure you wish to buy another?",
				                                "IDS_CLONE_KOI_ALREADY_HAVE_ONE"),
				                            note: null,
				                            type: AlertClass.Type.ALERT_WARNING,
				                            yesMethod: yesCloneFishButton_triggeredHandler
				);
			}
			else
			{
				string itemLabel = (rareColour ? Loc.T("Clone rare Koi", "IDS_ITEM_LABEL_CLR") : Loc.T("Clone common Koi", "IDS_ITEM_LABEL_CLC"));
				AlertManager.ShowAlertYesNo(Loc.T("Clone this Koi?", "IDS_CLONE_KOI_COMFIRMATION"),
				                            note: itemLabel,
				                            type: AlertClass.Type.ALERT_INFO,
				                            yesMethod: yesCloneFishButton_triggeredHandler
				);
			}
		}
	}
	
	protected void yesCloneFishButton_triggeredHandler()
	{
		int baseIndex = (int) Mathf.Floor(_cloneColourIndex / 8);
		int spotIndex = _cloneColourIndex % 8;

		// The price depends only on the screen's rarity flag.
		int clonePriceGold = GameShopClass.ClonePrice(_rare);


		// Without network reachability, the purchase is not attempted.
		if(Application.internetReachability == NetworkReachability.NotReachable){
			GameController.Obj.screenNavigator.ShowNoInternetReachabilityAlert();
			return;
		}

		// The item code is CLR for rare and CLC for common, and the parameters read like |3|1|5
		// for pattern 3, base 1, spot 5. When BuyItem returns false, no alert is shown from here.
		bool hasEnoughGems = GameShopClass.BuyItem((_rare ? "CLR" : "CLC"), "|" + _patternIndex + "|" + baseIndex + "|" + spotIndex, clonePriceGold);
		
		if (hasEnoughGems)
		{
			if ((GameClass.Obj.ServerIsOffline))
			{
				AlertManager.ShowAlertOk(Loc.T("There is no connection to the Server at the moment. Your new Koi will be delivered as soon as we get a connection again.",
				                               "IDS_BUY_KOI_NO_CONNECTION_MESSAGE"),
				                         note: null,
				                         type: AlertClass.Type.ALERT_INFO
				);
			}
			else
			{
				AlertManager.ShowAlertYesNo(Loc.T("Your new koi will be delivered to your Inbox. Would you like to go to your Inbox now?",
				                                  "IDS_BUY_KOI_GOTO_INBOX_MESSAGE"),
				                            note: null,
				                            type: AlertClass.Type.ALERT_SUCCESS,
				                            yesMethod: yesGotoInboxButton_triggeredHandler
				);
			}
		}
	}
	
	protected void yesGotoInboxButton_triggeredHandler()
	{
		// The inbox is pushed first, then the stack is rewritten to just MainMenu and Inbox, which
		// drops the collection screens from it.
		GameController.Obj.screenNavigator.Push("Inbox");
		GameController.Obj.screenNavigator.RewriteStack(new string[]{"MainMenu", "Inbox"});
	}
}
