/*
 * Builds and refreshes a store list of pearl offers from the game's pearls JSON, matched against
 * the products the in-app purchase service reports. Showing the list first completes setup: if the
 * store is open the items are built at once, otherwise setup waits for the store-open event while
 * a waiting alert is shown with ShowAlertIapUnavailable as its callback, which can end in
 * ExitStore. Each JSON group adds at most one item, the first entry that suits the device, and a
 * coroutine then adds or replaces list rows one by one. CheckAllProducts later rebuilds or
 * replaces the data when an offer has expired or the starter pack flag is set.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using DG.Tweening;
using lib.locale;
using lib.inGameStore;
using lib.utils;
using SimpleJSON;
using UnityEngine.Events;
using AssetBundles;

public class ListControlGetPearlsClass : ListCollectionBaseClass {
	/// <summary>
	/// Length of the longest localized price string seen so far; it only grows, for example prices
	/// "$0.99" and "$19.99" leave it at 6.
	/// </summary>
	[HideInInspector]
	private int _itemPriceLength;

	/// <summary>
	/// Raised by ExitStoreNow once the player dismisses the unavailable alert.
	/// </summary>
	public event EventHandler ExitStore;
	/// <summary>
	/// False until the first CheckAllProducts call finishes, so the rebuild check there is skipped
	/// on that first call.
	/// </summary>
	bool _hasInitialisedPearlsList;
	/// <summary>
	/// Null until setup completes, and TryToCompleteGetPearlsClassSetup returns early once it is
	/// set, so setup runs only once.
	/// </summary>
	List<ListItemDataPearlsClass> _listPearls;
	IEnumerator _showDistractor;

	#region Get Set

	string _selectedGlowingPromotionId = string.Empty;
	public string SelectedGlowingPromotionId {
		get { return _selectedGlowingPromotionId; }
		set { _selectedGlowingPromotionId = value; }
	}

	#endregion


	#region Setup

	public override void Initialise() {
		base.Initialise();
	}

    public override void ShowList(float inDelayTime = 0) {
		TryToCompleteGetPearlsClassSetup();
		base.ShowList(inDelayTime);
	}

	private void TryToCompleteGetPearlsClassSetup() {
		if (_listPearls != null) {
			return;
		}
		else if (IAP.Obj.StoreOpen) { 
			CompleteGetPearlsClassSetup();
		}
		else {
			// Both CompleteGetPearlsClassSetup and ShowAlertIapUnavailable remove this handler, so
			// the list is not built after the unavailable alert has been shown.
			IAP.Obj.StoreOpenEvent += CompleteGetPearlsClassSetup;
			AlertManager.ShowWaitingForServerAlert(null, ShowAlertIapUnavailable, 3f);
		}
	}

	void CompleteGetPearlsClassSetup() {
		IAP.Obj.StoreOpenEvent -= CompleteGetPearlsClassSetup;
		AlertManager.HideWaitingForServerAlert();
		List<ListItemDataPearlsClass> productItems = InitialiseProductItems();
		// StartCoroutine runs only up to the first 0.1 second wait, so _listPearls is set on the
		// next line before any row is touched.
		StartCoroutine(InitialisePearlsList(productItems));
		_listPearls = productItems;
		GameClass.Obj.GameData.SpecialOffersSeen = true;
	}

	void ShowAlertIapUnavailable() {
		IAP.Obj.StoreOpenEvent -= CompleteGetPearlsClassSetup;
		string messageIAPUnavailable;
		// The service's last error text is shown when there is one; otherwise a localized default
		// is used.
		if(string.IsNullOrEmpty(IAP.Obj.LastIapErrorMessage)) {
			messageIAPUnavailable = Loc.T ("In App Purchase data not available. Please try again in a few minutes.", "IDS_IAP_DATA_NOT_AVAILABLE_MESSAGE");
		}
		else{
			messageIAPUnavailable = IAP.Obj.LastIapErrorMessage;
		}

		string alertTitle = Loc.T ("In App Purchase not available", "IDS_IAP_UNAVAILABLE_TITLE");

		AlertManager.ShowAlertOk(
			messageIAPUnavailable,
			alertTitle,
			AlertClass.Type.ALERT_STOP,
			ExitStoreNow);
	}

	void ExitStoreNow() {
		if (ExitStore != null) {
			ExitStore(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Waits 0.1 s before each entry; when the list holds exactly i rows a new prefab row is
	/// appended, otherwise row i gets the new data. For example, with 3 rows and 5 products, rows 0
	/// to 2 are refilled and rows 3 and 4 are added; rows beyond the product count are left as they
	/// are.
	/// </summary>
	IEnumerator InitialisePearlsList(List<ListItemDataPearlsClass> inProductItems){
		for (int i = 0; i < inProductItems.Count; i++) {
			yield return new WaitForSeconds (0.1f);
			if (i == Count) {
				ListItemPearlsClass newItem = PrefabInstantiator.Obj.MakeListItemPearls().GetComponent<ListItemPearlsClass>();		
				newItem.transform.SetParent (transform, false);
				newItem.Data = inProductItems [i];
				AddItem(newItem);
			} else {
				ReplaceData (i, inProductItems [i]);
				ShowItem(i);
			}
		}
	}

	public int ItemPriceLength {
		get {
			return _itemPriceLength;
		}
	}

	#endregion

	#region JSON Management
	List<ListItemDataPearlsClass> InitialiseProductItems() {
		List<ListItemDataPearlsClass> inAppPurchases = RetrieveProductInfoFromJSON();
		return inAppPurchases;
	}

	/// <summary>
	/// Returns null when the product has no identifier; otherwise it copies the identifier and
	/// price, widens _itemPriceLength and fills the shared JSON fields.
	/// </summary>
	ListItemDataPearlsClass CreateInAppPurchaseItemObject(ProductClass inProduct, JSONNode inJsonData) {
		ListItemDataPearlsClass itemObject = new ListItemDataPearlsClass();
		if(!string.IsNullOrEmpty(inProduct.Identifier)) {
			itemObject.Identifier = inProduct.Identifier;
			itemObject.Price = inProduct.LocalizedPrice;
			if(inProduct.LocalizedPrice.Length > _itemPriceLength) {
				_itemPriceLength = inProduct.LocalizedPrice.Length;
			}

			CreateItemObjectCommon(inJsonData, itemObject);

			return itemObject;
		}

		return null;
	}

	/// <summary>
	/// Ad items get no Identifier or Price, only the fields read from the JSON.
	/// </summary>
	ListItemDataPearlsClass CreateIncentivisedAdItemObject(JSONNode inJsonData) {
		ListItemDataPearlsClass itemObject = new ListItemDataPearlsClass();
		CreateItemObjectCommon(inJsonData, itemObject);
		return itemObject;
	}

	/// <summary>
	/// Each child of the pearls node is a group of candidate entries tried in order. An entry
	/// qualifies when it suits the device and is either a matched purchase that passes the
	/// special-offer check or an incentivised ad with no matched product. A group with no
	/// qualifying entry adds nothing.
	/// </summary>
	List<ListItemDataPearlsClass> RetrieveProductInfoFromJSON() {
		JSONNode pearlsData = GameClass.Obj.GetItemDataPearls ();
		List<ListItemDataPearlsClass> returnItemsList = new List<ListItemDataPearlsClass>();

		for(int i=0; i< pearlsData.Count; i++) {
			JSONNode productsNode = pearlsData[i];

			for(int j=0; j<productsNode.Count; j++) {
				JSONNode productJsonData = productsNode[j];

				// Null for any entry whose type is not inAppPurchase, so ad entries always reach
				// the ad branch with a null product.
				ProductClass product  = GetProductByIdentifier(productJsonData);
				bool isSpecialOffer = false;
				if(product != null) {
					isSpecialOffer = GameShopClass.CheckSpecialOfferProductValid(productJsonData);				
				}

				bool isIncentivisedAd = productJsonData["type"].Value == "incentivisedAds";

				ListItemDataPearlsClass itemToAdd = null;
				if(GameShopClass.CheckValidForDevice(productJsonData)) {
					if(product != null && isSpecialOffer) {
						itemToAdd = CreateInAppPurchaseItemObject(product, productJsonData);
					}
					else if(isIncentivisedAd && product==null) {
						itemToAdd = CreateIncentivisedAdItemObject(productJsonData);
					}
				}

				if(itemToAdd != null) {
					returnItemsList.Add(itemToAdd);
					break; // Quit the for loop, since we found a successful Product, so we don't need to check the others
				}
			}
		}

		return returnItemsList;
	}

	public void CheckAllProducts() {
		bool canReplaceData = false;

		// InitialiseProductItems rebuilds the whole list from JSON on each call. When it now
		// yields more items than the list shows, full setup runs again and appends the missing
		// rows.
		if(Count < InitialiseProductItems().Count && _hasInitialisedPearlsList == true) {
			CompleteGetPearlsClassSetup();
		}

		if( _listPearls != null ) {
			for(int i=0; i< _listPearls.Count; i++) {
				// Items without validity_either keep the default of -1 and skip both checks below.
				if(_listPearls[i].LatestValidServerTime > 0) {
					int dataValidTimestamp = _listPearls[i].LatestValidServerTime;
					int nowTimestamp = GameClass.Obj.ServerTimeNow;
					// For example, an offer valid until 1000 is replaced once the server time
					// reads 1001.
					if(nowTimestamp > dataValidTimestamp) {
						canReplaceData = true;
						break;
					}

					// Only reached for items that have a validity time.
					if(GameClass.Obj.FlagStarterPackBought == true && _listPearls[i].Index == 5) {
						canReplaceData = true;
						break;
					}
				}
			}

			if(canReplaceData) {
				ReplacePearlData();
			}

		}

		_hasInitialisedPearlsList = true;
	}

	/// <summary>
	/// Copies the JSON fields shared by both item kinds; bannerId and percentageExtra are read only
	/// when a banner key exists.
	/// </summary>
	void CreateItemObjectCommon(JSONNode inJsonData, ListItemDataPearlsClass inItemObject) {
		inItemObject.Index = inJsonData["index"].AsInt;
		inItemObject.Type = inJsonData["type"].Value;
		inItemObject.IconName = inJsonData["image"].Value;
		inItemObject.Description = GetPearlsDescription(inJsonData);
		inItemObject.PearlAmount = inJsonData["quantity"].AsInt;
		inItemObject.UserFlag = inJsonData["userflag"].AsInt;

		if (inJsonData.ContainsKey("validity_either")) {
			inItemObject.LatestValidServerTime = GameShopClass.GetLatestValidServerTime (inJsonData ["validity_either"]);
		}

		if(inJsonData.ContainsKey("banner")) {
			inItemObject.Banner = inJsonData["banner"].Value;
			inItemObject.BannerId = inJsonData["bannerId"].Value;
			if(inJsonData.ContainsKey("percentageExtra")) {
				inItemObject.PercentageExtra = inJsonData["percentageExtra"].Value;
			}
		}
	}

	/// <summary>
	/// Builds "title body" text. For example, with quantity "50" and no descTitle, the body is the
	/// localized desc followed by " \n ", then {0:quantity} and {quantity} become 50 and a literal
	/// backslash-n becomes a newline. int.Parse throws if quantity is not an integer.
	/// </summary>
	public static string GetPearlsDescription(JSONNode inJsonData){
		int inIndex = inJsonData ["index"].AsInt;
		int inQuantity = int.Parse(inJsonData ["quantity"]);
		string descriptionQuantity = inQuantity.ToString();
		string descriptionBody = Loc.T (inJsonData ["desc"], "IDS_PEARLS_DESCRIPTION_" + inIndex, descriptionQuantity) + " \n ";
		if (inJsonData.ContainsKey ("descTitle")) {
			string descriptionTitleToLocalise = inJsonData ["descTitle"];
			string[] replacements = null;
			// The koi name is passed as a replacement only when the raw title holds the
			// placeholder; the Replace below also covers a localized title that still contains it.
			if(descriptionTitleToLocalise.IndexOf("{0:koiName}") >= 0) {
				replacements = new string[]{ FishNamesClass.PatternName(inJsonData["koi"].AsInt) };
			}
			string descriptionTitle = Loc.T (descriptionTitleToLocalise, "IDS_PEARLS_DESCRIPTION_" + inIndex + "_TITLE", replacements) + " ";
			descriptionBody = descriptionTitle + descriptionBody;
			descriptionBody = descriptionBody.Replace ("{0:koiName}", FishNamesClass.PatternName(inJsonData["koi"].AsInt));
		}
		descriptionBody = descriptionBody.Replace("{0:quantity}", descriptionQuantity).Replace("{quantity}", descriptionQuantity).Replace("\\n", "\n");
		return descriptionBody;
	}

	/// <summary>
	/// Refills rows 0 to n-1 in place from fresh JSON and shows them; it adds no new rows.
	/// </summary>
	public void ReplacePearlData() {
		List<ListItemDataPearlsClass> updatedValues = RetrieveProductInfoFromJSON();
		for (int i = 0; i < updatedValues.Count; i++) {
			ReplaceData (i, updatedValues [i]);
			ShowItem(i);
		}
		_listPearls = updatedValues;
	}

	/// <summary>
	/// Linear search of the service's product list by the entry's id; returns null for a
	/// non-purchase type, an empty product list or no match.
	/// </summary>
	public static ProductClass GetProductByIdentifier(JSONNode inJsonData) {
		if(inJsonData["type"].Value == "inAppPurchase") {
			string identifier = inJsonData["id"].Value;
			List<ProductClass> availableIAPs = IAP.Obj.Products;
			if(availableIAPs != null) {
				for(int i=0; i<availableIAPs.Count; i++) {
					ProductClass iapProduct = availableIAPs[i];
					if(iapProduct.Identifier == identifier) {
						return iapProduct;
					}
				}
			}
		}

		return null;
	}
	#endregion
}
