/*
 * Pearl shop popup. On top of the base fade, it initialises a product list and a currency header,
 * listens to the list's exit event while open, and delays each fade by 0.0003 seconds.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using lib.sbs;
using lib.locale;
using lib.utils;
using UnityEngine.Advertisements;


public class PopupGetPearlsClass : PopupBaseClass {

    #region MemberVariables
    [SerializeField] private ListControlGetPearlsClass _pearlsButtonListItems;
    [SerializeField] private HeaderPremiumCurrencyClass       _pearlsBox;
    [SerializeField] private Text                       _footerLabel;
    #endregion

    #region Common
    protected override void Initialise() {
        base.Initialise();

        _pearlsButtonListItems.Initialise();
        _pearlsBox.Initialise();

        _footerLabel.text = Loc.T("Any purchase will remove ads.", "IDS_SHOP_PEARLS_LABEL_FOOTER");
    }

    /// <summary>
    /// Raised by the list's ExitStore event; closes with the standard fade out.
    /// </summary>
    private void ExitStoreHandler(object o, EventArgs e) {
        StartHide(BACKGROUND_FADE_OUT_TIME);
    }

	protected override IEnumerator Fade(float inTargetAlpha, float inDelay, float inTransitionDuration, Common.Transitions inTransition, PopupFadeCompleteEventHandler inOnComplete) {
		return base.Fade(inTargetAlpha, inDelay + 0.0003f, inTransitionDuration, inTransition, inOnComplete);
	}
    #endregion

    #region Popup Base Class Overrides
    public override void Show(float inFadeTime = DEFAULT_FADE_IN_TIME){
        // Captured before base.Show activates the object, so the list is set up and ExitStore
        // subscribed only when opening from hidden, not on repeated Show calls while open.
        bool activeBeforeShown = isActiveAndEnabled;

        base.Show(inFadeTime);

        if (!activeBeforeShown) {
            _pearlsButtonListItems.ExitStore += ExitStoreHandler;
            _pearlsButtonListItems.ShowList(0.1f); //Must be called before CheckAllProducts();
			_pearlsButtonListItems.CheckAllProducts();
        } 
    }

    public override void StartHide(float inFadeTime = BACKGROUND_FADE_OUT_TIME) {
        // Unsubscribes before hiding, pairing with the subscription made in Show.
        _pearlsButtonListItems.ExitStore -= ExitStoreHandler;
        base.StartHide(inFadeTime);
    }
    #endregion

    #region Public Methods
    public void SetPromotionId(string inPromotionId) {
        _pearlsButtonListItems.SelectedGlowingPromotionId = inPromotionId;
    }
    #endregion
}
