/*
 * Shows either a promoted pack or the pearl shop, and an empty promotion id selects the pearl
 * shop's icon and texts. Initialise takes the pack image name and the promotion id. If that call
 * has not run by Start, Start makes it with empty values, which gives the plain pearl shop panel.
 * Tapping opens the get-pearls popup with the panel's promotion id, empty or not.
 */
using System;
using UnityEngine;
using lib.locale;
using AssetBundles;

// the store has opened: a pack on promotion, or else the pearl shop itself, is advertised
public class InfoPanelPromotionPackClass : InfoPanelClass
{
	private string _packImage = String.Empty;
	private string _promotionId = String.Empty;
	private bool _initialised;

	public void Initialise(string inPackImage, string inPromotionId)
	{
		_packImage = inPackImage;
		_promotionId = inPromotionId;
		_initialised = true;
		base.Initialise();
	}

	private void Start()
	{
		if (!_initialised)
		{
			Initialise(String.Empty, String.Empty);
		}
	}

	/// <summary>
	/// Only the promotion id decides this; an empty pack image with a promotion id still takes the
	/// offer branch.
	/// </summary>
	private bool HasPromotion
	{
		get { return !String.IsNullOrEmpty(_promotionId); }
	}

	protected override Sprite PanelIconTexture { get { return AssetBundleManager.LoadSprite("zkassets", HasPromotion ? _packImage : "pearls-smallHandful", false); } }

	protected override string PanelTitleText
	{
		get { return HasPromotion ? Loc.T("Special offer", "IDS_INFO_PANEL_SPECIAL_OFFER") : Loc.T("Pearls", "IDS_SHOP_GET_PEARLS_HEADER"); }
	}

	protected override string PanelDescriptionText
	{
		get { return HasPromotion ? Loc.T("A pack is on offer for a short time.", "IDS_INFO_PANEL_SPECIAL_OFFER_MSG") : Loc.T("The pearl shop is open.", "IDS_INFO_PANEL_STORE_OPEN_MSG"); }
	}

	protected override void TriggerInfoPanel()
	{
		base.TriggerInfoPanel();
		PopupGetPearlsClass popup = (PopupGetPearlsClass)PopupManagerClass.Obj.GetPopup(typeof(PopupGetPearlsClass));
		popup.SetPromotionId(_promotionId);
		popup.Show(0.401f);
	}
}
