/*
 * Shows the purchase screen for one koi pattern, with a common and a rare random koi option. On
 * activation it reads the chosen pattern from GameData.Context, which the pattern list screens
 * set, and fills the labels, colour swatches and fish preview. ButtonFactory prices each option
 * from the item data and counts how many colours of that kind the player holds. A button press
 * checks pearls and asks for confirmation; on yes, it buys through the shared PurchaseItem path.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using System.Collections;

using lib.utils;
using lib.locale;

public class ScreenShopRandomKoiClass : ScreenShopCategoryBaseClass
{
	[SerializeField]
	private Text _fishPatternLabel;
	[SerializeField]
	private Text _koiPatternLabel;
	[SerializeField]
	private Text _commonColorsLabel;
	[SerializeField]
	private Text _commonColorsNameLabel;
	[SerializeField]
	private Text _commonColorsPriceLabel;
	[SerializeField]
	private Text _commonColorsCountLabel;
	[SerializeField]
	private Text _rareColorsLabel;
	[SerializeField]
	private Text _rareColorsNameLabel;
	[SerializeField]
	private Text _rareColorsPriceLabel;
	[SerializeField]
	private Text _rareColorsCountLabel;
	[SerializeField]
	private RipplingButtonClass _commonKoiButton;
	[SerializeField]
	private RipplingButtonClass _rareKoiButton;
	[SerializeField]
	private FishAnimationClass _fish;
	[SerializeField]
	private Image[] _spotColors;

	/// <summary>
	/// The pattern chosen on the previous screen, read from GameData.Context.
	/// </summary>
	private ListItemDataShopItemClass _patternDetails;
	private string _patternName;
	/// <summary>
	/// Holds the pending purchase between the button press and the confirmation callback.
	/// </summary>
	private ListItemDataShopItemClass _purchaseDetailsObject;
	
	public override void SetActive (bool inActive)
	{
		base.SetActive (inActive);
		
		if (inActive) {
			_patternDetails = (ListItemDataShopItemClass)GameClass.Obj.GameData.Context;
			_headerTitle = _patternDetails.IsCollectorsPattern ? 
				Loc.T("Collector's Koi", "IDS_SHOP_COLLECTORS_KOI_HEADER", null) : Loc.T("Random Koi", "IDS_SHOP_RANDOM_KOI_HEADER", null);
			// _headerProperties is updated directly when present, because the title depends on the
			// context set for this activation.
			if (_headerProperties != null) {
				_headerProperties.text = _headerTitle;
			}

			_koiPatternLabel.text = Loc.T("Koi Pattern ", "IDS_LABEL_PATTERN_NAME", null);
			_patternName = FishNamesClass.PatternName(_patternDetails.PatternIndex);
			_fishPatternLabel.text = _patternName;
			
			_commonColorsLabel.text = Loc.T("Possible common colours", "IDS_LABEL_POSSIBLE_COMMON_COLOURS", null);
			_rareColorsLabel.text = Loc.T("Possible rare colours", "IDS_LABEL_POSSIBLE_RARE_COLOURS", null);
			
			// _spotColors needs at least as many images as SPOT_COLOURS has entries.
			for (int i = 0; i < GeneticsClass.SPOT_COLOURS.Length; i++) {
				_spotColors[i].color = GeneticsClass.SPOT_COLOURS[i];
			}

			_fish.Initialise (_patternDetails.PatternIndex, 0, 3, false, false, true, 0f);

			ButtonFactory(false, _commonKoiButton, _commonColorsPriceLabel, _commonColorsCountLabel);
			ButtonFactory (true, _rareKoiButton, _rareColorsPriceLabel, _rareColorsCountLabel);
		}
	}

	private void ButtonFactory (bool isRare, RipplingButtonClass inButton, Text inPriceText, Text inCountText)
	{
		ListItemDataShopItemClass purchaseDetails = GetPurchaseDetails(isRare);
		inPriceText.text = purchaseDetails.Price + string.Empty;
		
		// Rare colours are counted from the high four bits of each byte of the mask, and common
		// colours from the low four bits.
		int colorCount = Common.NumberOfSetBits(_patternDetails.PatternData & (isRare ? 0xF0F0F0F0u : 0x0F0F0F0Fu));
		int colorTotal;
		
		// The totals are the possible combinations: base colours times 4 for common, and base
		// colours times the spot colours beyond the first 4 for rare. For example, 5 base and 8
		// spot colours give 20 for each.
		if (isRare) {
			colorTotal = GeneticsClass.BASE_COLOURS.Length * (GeneticsClass.SPOT_COLOURS.Length - 4);
			_rareColorsNameLabel.text = Loc.T("Random rare " + _patternName, "IDS_BTN_BUY_RANDOM_RARE", _patternName);
		} else {
			colorTotal = GeneticsClass.BASE_COLOURS.Length * 4;
			_commonColorsNameLabel.text = Loc.T("Random common " + _patternName, "IDS_BTN_BUY_RANDOM_COMMON", _patternName);
		}
		
		inCountText.text = colorCount + "/" + colorTotal;

		// The delegate captures this button, so the handler can tell rare from common.
		inButton.RippleEndEvent = delegate { RandomKoiButtonTriggeredHandler(inButton); };
	}

	/// <summary>
	/// Maps collector or normal, and rare or common, to CRK, CKO, NRK or NKO. It returns the first
	/// live shop entry with that id, carrying the pattern index, or null if no entry matches.
	/// </summary>
	private ListItemDataShopItemClass GetPurchaseDetails (bool isRare)
	{
		JSONNode itemDataNode = GameClass.Obj.ItemData["items"];

		string targetItemId;

		if (_patternDetails.IsCollectorsPattern) {
			targetItemId = isRare ? "CRK" : "CKO";
		} else {
			targetItemId = isRare ? "NRK" : "NKO";
		}
		
		for (int index = 0; index < itemDataNode.Count; ++index) {
			JSONNode dataNode = itemDataNode [index];
			if (dataNode ["shop"].AsInt == 1) {
				if (dataNode ["live"].AsInt != 1)
					continue;

				if (dataNode ["id"].Value == targetItemId) {
					return new ListItemDataShopItemClass { Id = targetItemId, Price = dataNode ["price"].AsInt, PatternIndex = _patternDetails.PatternIndex };
				}
			}
		}

		return null;
	}

	public void RandomKoiButtonTriggeredHandler (Button inButton)
	{
		bool rare = false;
		
		if (inButton == _rareKoiButton) {
			rare = true;
		}
		
		_purchaseDetailsObject = GetPurchaseDetails(rare);
		GameDataClass gameData = GameClass.Obj.GameData;
		
		// With too few pearls, the player gets the buy-pearls prompt for the shortfall; for
		// example, a price of 50 with 30 pearls asks for 20.
		if (gameData.PremiumCurrency < _purchaseDetailsObject.Price) {
			GameShopClass.NotEnoughPearlsAskBuyPearls(_purchaseDetailsObject.Price - gameData.PremiumCurrency);
		} else {
			if (rare) {
				AlertManager.ShowAlertYesNo(Loc.T("You are about to purchase a random rare " + _patternName + ".\nThe colour combination given will be random.\nDo you wish to proceed?",
				                          "IDS_CONFIRM_BUY_RANDOM_RARE", _patternName),
				                            Loc.T("Random rare " + _patternName, "IDS_BTN_BUY_RANDOM_RARE", _patternName), AlertClass.Type.ALERT_INFO, yesPurchased_triggeredHandler, noButton_triggeredHandler);
			} else {
				AlertManager.ShowAlertYesNo(Loc.T("You are about to purchase a random common " + _patternName + ".\nThe colour combination given will be random.\nDo you wish to proceed?",
				                          "IDS_CONFIRM_BUY_RANDOM_COMMON", _patternName),
				                            Loc.T("Random common " + _patternName, "IDS_BTN_BUY_RANDOM_COMMON", _patternName), AlertClass.Type.ALERT_INFO, yesPurchased_triggeredHandler, noButton_triggeredHandler);
			}
		}
	}
	
	/// <summary>
	/// Sends the stored details into ItemTriggered, which reaches PurchaseItem and its koi branch.
	/// </summary>
	protected void yesPurchased_triggeredHandler ()
	{
		ItemTriggered (_purchaseDetailsObject);
	}

	/// <summary>
	/// This screen has no list to fill.
	/// </summary>
	protected override IEnumerator RefreshListItems (float inDelayTime)
	{
		yield break;
	}
}
