/*
 * Builds shop item lists from the game's JSON item data and carries out purchases of boosts, koi
 * and fish slots. Initialise fills _shopItemDatas through InitialiseShopItems, which keeps only
 * live shop entries that the overridable IsShopItem accepts, so each subclass picks its own
 * category. A triggered item goes through ItemTriggered into PurchaseItem. PurchaseItem checks
 * reachability, buys through GameShopClass by item id, raises boost counts and shows a follow-up
 * alert. The alert handlers push a screen and then rewrite the navigator stack to MainMenu plus
 * that screen.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using System.Collections.Generic;

using lib.utils;
using lib.locale;

public class ScreenShopCategoryBaseClass : ScreenPanelListClass
{
	/// <summary>
	/// Shop entries shown by this screen; subclasses may rebuild or replace this list.
	/// </summary>
	protected List<ListItemDataShopItemClass> _shopItemDatas;

	protected override void Initialise ()
	{
		_shopItemDatas = InitialiseShopItems ();

		base.Initialise ();
	}

	protected virtual List<ListItemDataShopItemClass> InitialiseShopItems()
	{
		JSONNode itemDataNode = GameClass.Obj.ItemData["items"];
		List<ListItemDataShopItemClass> shopData = new List<ListItemDataShopItemClass> ();

		for (int index = 0; index < itemDataNode.Count; ++index) {
			JSONNode dataNode = itemDataNode [index];

			// An entry is kept only when shop is 1, live is 1 and IsShopItem accepts it, so with
			// the base IsShopItem the result is an empty list.
			if (dataNode ["shop"].AsInt == 1) {
				if (dataNode ["live"].AsInt != 1) {
					continue;
				}
				
				if (IsShopItem (dataNode)) {
					ListItemDataShopItemClass shopItem = new ListItemDataShopItemClass ();
					
					shopItem.Id = dataNode ["id"].Value;
					shopItem.Price = dataNode ["price"].AsInt;
					shopItem.Icon = GetIconTexture(dataNode);
					// Localised with the key IDS_ITEM_LABEL_ plus the id, with the JSON label as
					// the default text; for example, id BS1 gives the key IDS_ITEM_LABEL_BS1.
					shopItem.Label = Loc.T (dataNode ["label"].Value, "IDS_ITEM_LABEL_" + (string)dataNode ["id"], null);
					shopItem.Duration = dataNode ["duration"].AsInt;
					shopItem.Increase = dataNode ["increase"].AsInt;
					
					shopData.Add(shopItem);
				}
			}
		}

		return shopData;
	}

	/// <summary>
	/// Category filter for InitialiseShopItems; the base rejects every entry, so subclasses
	/// override it to choose their items.
	/// </summary>
	protected virtual bool IsShopItem (JSONNode inItemData)
	{
		return false;
	}

	/// <summary>
	/// Returns null when the entry has no image key; otherwise loads the named sprite from the
	/// zkassets bundle.
	/// </summary>
	protected Sprite GetIconTexture (JSONNode inItemData)
	{
		Sprite iconTexture = null;
		
		if (inItemData.ContainsKey ("image")) {
			iconTexture = AssetBundles.AssetBundleManager.LoadSprite("zkassets", inItemData ["image"].Value, false);
		}
		
		return iconTexture;
	}

	/// <summary>
	/// Entry point from a list item; it passes the item's data, as shop data, to the data overload,
	/// which subclasses may override.
	/// </summary>
	protected virtual void ItemTriggered (ListItemBaseClass inItem)
	{
		ItemTriggered (inItem.Data as ListItemDataShopItemClass);
	}

	protected virtual void ItemTriggered (ListItemDataShopItemClass inItemData)
	{
		PurchaseItem (inItemData);
	}

	/// <summary>
	/// Returns false before any purchase when the device reports no internet, after showing the
	/// no-connection alert. An empty id, or an id not listed in the switch, buys nothing.
	/// </summary>
	protected bool PurchaseItem (ListItemDataShopItemClass inItemData)
	{
		bool succeeded = false;

		if (Application.internetReachability == NetworkReachability.NotReachable) {
			GameController.Obj.screenNavigator.ShowNoInternetReachabilityAlert (null);
			return false;
		}

		if (inItemData.Id != string.Empty) {
			switch (inItemData.Id) {
				case "BS1":
				case "BA1":
				case "BS2":
				case "BA2":
				case "BS3":
				case "BA3":
				case "BS4":
				case "BA4":
					// Boosts use normal delivery, and no extra data is sent with them.
					succeeded = GameShopClass.BuyItem (inItemData.Id, null, inItemData.Price, -1, ServerInterfaceClass.DeliveryType.Normal);
					if (succeeded) {
						// Each boost tier adds a fixed count: tier 1 adds 1, tier 2 adds 3, tier 3
						// adds 10 and tier 4 adds 30. For example, buying BA3 raises BoostAgility
						// by 10.
						if (inItemData.Id == "BS1") {
							GameClass.Obj.GameData.BoostSpeed += 1;
						} else if (inItemData.Id == "BA1") {
							GameClass.Obj.GameData.BoostAgility += 1;
						} else if (inItemData.Id == "BS2") {
							GameClass.Obj.GameData.BoostSpeed += 3;
						} else if (inItemData.Id == "BA2") {
							GameClass.Obj.GameData.BoostAgility += 3;
						} else if (inItemData.Id == "BS3") {
							GameClass.Obj.GameData.BoostSpeed += 10;
						} else if (inItemData.Id == "BA3") {
							GameClass.Obj.GameData.BoostAgility += 10;
						} else if (inItemData.Id == "BS4") {
							GameClass.Obj.GameData.BoostSpeed += 30;
						} else if (inItemData.Id == "BA4") {
							GameClass.Obj.GameData.BoostAgility += 30;
						}

						string messageText;
						string boostString;
						string messageTitle = Loc.T("Purchase successful", "IDS_PURCHASE_SUCCESSFUL_TITLE", null);
						ScreenNavigator navigator = GameController.Obj.screenNavigator;
						
						// When the player came from the pond or fish details screen, a plain
						// confirmation is shown; from anywhere else the player is offered the fish
						// list, where boosts are applied.
						if (navigator.CheckPreviousScreenType(typeof(ScreenPondClass)) || navigator.CheckPreviousScreenType(typeof(ScreenFishDetailsClass))) {
							boostString = GetBoostString(inItemData.Id);
							
							messageText = Loc.T("You have bought " + boostString + ".", "IDS_BOOST_PURCHASED_MESSAGE", boostString);
							AlertManager.ShowAlertOk (messageText, messageTitle, AlertClass.Type.ALERT_SUCCESS);
						} else {
							messageText = Loc.T("Your boosts can be applied to a Koi from the Koi Details screen. Would you like to select a fish and apply now?", "IDS_APPLY_BOOST_MESSAGE", null);
							AlertManager.ShowAlertYesNo (messageText, messageTitle, AlertClass.Type.ALERT_SUCCESS,
								                           yesGotoFishListButton_triggeredHandler, noButton_triggeredHandler);
						}
					}

					break;

				case "NKO":
				case "NRK":
				case "CKO":
				case "CRK":
					// Koi purchases send the pattern index after a bar as extra data, so pattern 7
					// gives "|7", and they use guaranteed delivery.
					succeeded = GameShopClass.BuyItem (inItemData.Id, "|" + inItemData.PatternIndex, inItemData.Price, -1, ServerInterfaceClass.DeliveryType.Guaranteed);
					if (succeeded) {
						// A successful purchase while the server is offline only gets an
						// acknowledgement that delivery will follow; otherwise the player is
						// offered a move to the Inbox.
						if (GameClass.Obj.ServerIsOffline) {
							AlertManager.ShowAlertOk (Loc.T ("There is no connection to the Server at the moment. Your new Koi will be delivered as soon as we get a connection again.", "IDS_BUY_KOI_NO_CONNECTION_MESSAGE", null), null, AlertClass.Type.ALERT_INFO);
						} else {
							AlertManager.ShowAlertYesNo (Loc.T ("Your new koi will be delivered to your Inbox. Would you like to go to your Inbox now?", "IDS_BUY_KOI_GOTO_INBOX_MESSAGE", null), null, AlertClass.Type.ALERT_SUCCESS,
							                           yesGotoInboxButton_triggeredHandler, noButton_triggeredHandler);
						}
					}
					
					break;

				case "SLT":
					// The fish slot purchase passes the current slot count along with the price;
					// on success, the OK alert leads to the fish list.
					if (GameShopClass.BuyFishSlot(inItemData.Price, GameClass.Obj.GameData.FishSlotCount)) {
						string messageText = Loc.T("You now have an additional free slot in your Koi List.", "IDS_BUY_SLOT_GOTO_KOI_LIST_MESSAGE", null);
						AlertManager.ShowAlertOk (messageText, null, AlertClass.Type.ALERT_SUCCESS, yesGotoFishListButton_triggeredHandler);
					}
				
					break;
			}
		}

		return succeeded;
	}

	/// <summary>
	/// Returns the localised name of a boost id, passing the count as the argument for the shared
	/// plural keys; an unknown id gives ???.
	/// </summary>
	protected string GetBoostString(string inID)
	{
		switch (inID) {
			case "BS1":
				return Loc.T("1 Speed Boost", "IDS_ONE_SPEED_BOOST", null);

			case "BA1":
				return Loc.T("1 Agility Boost", "IDS_ONE_AGILITY_BOOST", null);
		
			case "BS2":
				return Loc.T("3 Speed Boosts", "IDS_MANY_SPEED_BOOSTS", "3");
		
			case "BA2":
				return Loc.T("3 Agility Boosts", "IDS_MANY_AGILITY_BOOSTS", "3");
		
			case "BS3":
				return Loc.T("10 Speed Boosts", "IDS_MANY_SPEED_BOOSTS", "10");
		
			case "BA3":
				return Loc.T("10 Agility Boosts", "IDS_MANY_AGILITY_BOOSTS", "10");
		
			case "BS4":
				return Loc.T("30 Speed Boosts", "IDS_MANY_SPEED_BOOSTS", "30");
		
			case "BA4":
				return Loc.T("30 Agility Boosts", "IDS_MANY_AGILITY_BOOSTS", "30");

			default:
				return "???";
		}
	}

	/// <summary>
	/// Pushes first and then calls RewriteStack, so the fish list is shown with only MainMenu
	/// recorded beneath it.
	/// </summary>
	protected void yesGotoFishListButton_triggeredHandler ()
	{
		GameController.Obj.screenNavigator.Push ("FishList");
		GameController.Obj.screenNavigator.RewriteStack (new[] { "MainMenu", "FishList" });
	}
	
	/// <summary>
	/// Empty handler used for the No button.
	/// </summary>
	protected void noButton_triggeredHandler ()
	{
	}

	protected void yesGotoPondButton_triggeredHandler ()
	{
		// When the game data context is not a GeneticsClass, a current fish is chosen if none is
		// set, before the pond is pushed.
		GeneticsClass genetics = GameClass.Obj.GameData.Context as GeneticsClass;

		if (genetics == null) {
			GameClass.Obj.GameData.UpdateCurrentFishIfNone ();
		}

		GameController.Obj.screenNavigator.Push ("Pond");
		GameController.Obj.screenNavigator.RewriteStack (new[] { "MainMenu", "Pond" });
	}

	protected void yesGotoInboxButton_triggeredHandler ()
	{
		GameController.Obj.screenNavigator.Push("Inbox");
		GameController.Obj.screenNavigator.RewriteStack(new[] {"MainMenu", "Inbox"});
	}
}
