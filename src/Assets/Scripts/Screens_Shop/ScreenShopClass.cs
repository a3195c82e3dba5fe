/*
 * Sets up the shop hub: a localised title and button labels, plus four buttons that push the
 * pearls, boosts, collector's koi and random koi screens when their ripple ends. The red dot image
 * is shown when the game data reports that special offers are visible.
 */
using UnityEngine;
using UnityEngine.UI;

using lib.locale;

public class ScreenShopClass : ScreenPanelBaseClass
{
	[SerializeField]
	protected RipplingButtonClass _shopPearlsButton;
	[SerializeField]
	protected RipplingButtonClass _shopBoostsButton;
	[SerializeField]
	protected RipplingButtonClass _shopCollectorsKoiButton;
	[SerializeField]
	protected RipplingButtonClass _shopRandomKoiButton;
	[SerializeField]
	protected Text _shopTitleLabel;
	[SerializeField]
	protected Text _shopPearlsButtonText;
	[SerializeField]
	protected Text _shopBoostsButtonText;
	[SerializeField]
	protected Text _shopCollectorsKoiButtonText;
	[SerializeField]
	protected Text _shopRandomKoiButtonText;
	[SerializeField]
	protected Image _redDotImage;
	
	protected override void Initialise ()
	{
		_headerTitle = Loc.T("Shop", "IDS_SHOP_HEADER", null);

		base.Initialise ();

		// The handlers are assigned rather than added, so running initialisation again still
		// leaves one handler per button.
		_shopPearlsButton.RippleEndEvent = delegate { GameController.Obj.screenNavigator.Push("ShopGetPearls"); };
		_shopBoostsButton.RippleEndEvent = delegate { GameController.Obj.screenNavigator.Push("ShopBoosts"); };
		_shopCollectorsKoiButton.RippleEndEvent = delegate { GameController.Obj.screenNavigator.Push("ShopChooseCollectorsPattern"); };
		_shopRandomKoiButton.RippleEndEvent = delegate { GameController.Obj.screenNavigator.Push("ShopChooseNormalPattern"); };
		
		_shopTitleLabel.text = Loc.T("Welcome to the Koi Shop", "IDS_SHOP_TITLE", null);
		_shopPearlsButtonText.text = Loc.T("Pearls", "IDS_SHOP_PEARLS_BUTTON_LABEL", null);
		_shopBoostsButtonText.text = Loc.T("Boosts", "IDS_SHOP_BOOSTS_BUTTON_LABEL", null);
		_shopCollectorsKoiButtonText.text = Loc.T("Collector's Koi", "IDS_SHOP_COLLECTORS_KOI_BUTTON_LABEL", null);
		_shopRandomKoiButtonText.text = Loc.T("Random Koi", "IDS_SHOP_RANDOM_KOI_BUTTON_LABEL", null);
		
		GameDataClass gameData = GameClass.Obj.GameData;
		
		// The dot is hidden only when it is active in the hierarchy; in every other case it is
		// left as it is.
		if (gameData.SpecialOffersRedDotVisible) {
			_redDotImage.gameObject.SetActive (true);
		} else if (_redDotImage.gameObject.activeInHierarchy) {
			_redDotImage.gameObject.SetActive (false);
		}
	}
}
