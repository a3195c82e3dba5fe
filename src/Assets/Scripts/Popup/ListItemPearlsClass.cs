/*
 * Drives one row of the pearls shop list, which is either an in-app purchase product or a
 * rewarded-video offer, chosen by the item data's Type. Initialise caches the parent list control.
 * RunTimeReset then reads the pearls item data to set up the banner or countdown, the icon, the
 * tap action and the price and description layout. Video rows subscribe to the ads manager's
 * loaded, opening and failed events, which switch the button between enabled and waiting states
 * and update the status text; OnDestroy removes those subscriptions. A once-per-second coroutine
 * rewrites the time-left label for offers and asks the list control to recheck products once the
 * offer has ended.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using System.Collections;
using lib.utils;
using lib.locale;
using lib.rest;
using AssetBundles;

public class ListItemPearlsClass : ListItemBaseClass
{
    /// <summary>
    /// Asset bundle checked first for shop icons by name; the zkassets bundle and a default pearls
    /// sprite are the fallbacks.
    /// </summary>
    public const string ZK_SHOP_ASSET_BUNDLE_NAME = "server_zkshop";

    /// <summary>
    /// Chooses which status text a video row shows: READY_TO_WATCH hides the text, and the other
    /// two show a localized message.
    /// </summary>
    private enum VideoStatus
    {
        READY_TO_WATCH,
        PERMISSIONS_REQUIRED,
        WAITING_FOR_VIDEO
    }

    [SerializeField]
    private Text _timeLeftLabel;
    [SerializeField]
    private Image _timeLeftLabelBackground;
    [SerializeField]
    private Image _videoAds;
    [SerializeField]
    private Image _imageIAP;
    [SerializeField]
    private Text _bannerLabel;
    [SerializeField]
    private Image _bannerBackground;
    [SerializeField]
    private Image _redDot;
    [SerializeField]
    private Text _textName;
    [SerializeField]
    private Text _textDescription;
    [SerializeField]
    private Text _textLongDescription;
    [SerializeField]
    private Text _localPrice;
    [SerializeField]
    private Text _longPriceOrVideoStatusText; //This field may contain long localized pricing info, or it may show the state of videos as they become available.
    [SerializeField]
    private GameObject _sparkles;
    [SerializeField]
    private EasyMonoBehaviour _buttonGlow;

    /// <summary>
    /// These purchase fields are only filled in the inAppPurchase branch of RunTimeReset;
    /// _productId starts empty, so the offer check in AdvanceTime fails until it is set.
    /// </summary>
    private string _productDescription;
    private string _productId = string.Empty;
    private int _storePearlQuantity;
    private int _userFlag;

    /// <summary>
    /// Read-only views of the pearl amount and user flag copied from the item data for purchase
    /// rows; they stay zero for video rows.
    /// </summary>
    public int StorePearlQuantity { get { return _storePearlQuantity; } }

    public int UserFlag { get { return _userFlag; } }

    /// <summary>
    /// Promotion end time on the server clock, compared against GameClass.Obj.ServerTimeNow in
    /// RunTimeReset and AdvanceTime.
    /// </summary>
    protected int _latestValidServerTime;
    /// <summary>
    /// Set from the banner branch of RunTimeReset; when it is false, PlaySparkles destroys the
    /// sparkles object rather than hiding it.
    /// </summary>
    protected bool _shouldDrawSparkles;

    /// <summary>
    /// Once an incentivisedAds reset sets this, it stays true; it decides the FadeIn path and
    /// whether OnDestroy unsubscribes from the ads manager.
    /// </summary>
    private bool _isVideoItem;
    /// <summary>
    /// Remembered so that FadeIn can restore the button's enabled state, because FadeIn for video
    /// rows does not call the base fade.
    /// </summary>
    private bool _videoButtonShouldBeActive;
    /// <summary>
    /// Kept so the countdown loop can stop itself, and so FadeIn knows a countdown was started and
    /// can start a new one.
    /// </summary>
    private IEnumerator _timerCoroutine;
    /// <summary>
    /// Found on the parent in Initialise, so Initialise must run before RunTimeReset's purchase
    /// branch, FadeIn or RefreshItemPanel use it.
    /// </summary>
    private ListControlGetPearlsClass _listControl;

    // Use this for initialization
    public override void Initialise()
    {
        base.Initialise();
        //Set a reference to the controller for the use of its methods
        _listControl = transform.parent.GetComponent<ListControlGetPearlsClass>();
    }

    public override void RunTimeReset()
    {
        if (_data != null)
        {
            ListItemDataPearlsClass data = (ListItemDataPearlsClass)_data;
            // A value of -1 marks a row with no expiry. Otherwise the countdown only starts while
            // the end time is still ahead, for example an end of 5000 with a server time of 4000.
            if (data.LatestValidServerTime != -1)
            {
                _latestValidServerTime = data.LatestValidServerTime;
                int serverNow = GameClass.Obj.ServerTimeNow;
                if (serverNow < _latestValidServerTime)
                {
                    //Start the item timer
                    StartCoroutine(_timerCoroutine = AdvanceTime());
                }
            }

            if (!string.IsNullOrEmpty(data.Banner))
            {

                //The banner background can become an action button.
                //Therefore, the button here needs to know whether the custom label has a percentage extra replacement. 
                //The XML format, and the Loc class, do not allow for variable strings unfortunately, so we have to do it manually.
                if (data.PercentageExtra != null)
                {
                    string setString = Loc.T(data.Banner, data.BannerId, data.PercentageExtra);
                    _bannerLabel.text = setString.Replace("{0:percentageExtra}", data.PercentageExtra);
                }
                else
                {
                    _bannerLabel.text = Loc.T(data.Banner, data.BannerId);
                }
                // Showing a banner hides the countdown background and the red dot, so a row shows
                // either the banner or the countdown, not both.
                _bannerLabel.gameObject.SetActive(true);
                _bannerBackground.gameObject.SetActive(true);
                _timeLeftLabelBackground.gameObject.SetActive(false);
                _redDot.gameObject.SetActive(false);
                // Only purchase rows with a banner get sparkles; any other banner row destroys its
                // sparkles object in PlaySparkles.
                _shouldDrawSparkles = data.Type == "inAppPurchase";
                PlaySparkles();
            }
            else
            {
                _bannerBackground.gameObject.SetActive(false);
                _bannerLabel.gameObject.SetActive(false);
                // True when the end time is now or later: an end of 5000 at a server time of 5000
                // gives 0 > -1, so the badge shows. An end of -1 with any positive server time
                // gives a negative difference, which hides it.
                if ((data.LatestValidServerTime - GameClass.Obj.ServerTimeNow) > -1)
                {
                    _timeLeftLabelBackground.gameObject.SetActive(true);
                    _redDot.gameObject.SetActive(true);
                }
                else
                {
                    _timeLeftLabelBackground.gameObject.SetActive(false);
                    _redDot.gameObject.SetActive(false);
                }
            }

            //Setup the icon
            if (data.Icon != null)
            {
                // A sprite already held by the data wins and skips every bundle lookup.
                _imageIAP.sprite = data.Icon;
            }
            else
            {
                // Icon fallback order: the shop bundle variant if it is loaded and holds the named
                // asset, then the same name from zkassets, then the default pearls sprite when
                // neither produced one.
                bool imageLoaded = false;
                if (!string.IsNullOrEmpty(data.IconName))
                {
                    if (AssetBundleManager.IsAssetBundleVariantLoaded(ZK_SHOP_ASSET_BUNDLE_NAME) &&
                        AssetBundleManager.DoesAssetBundleVariantContainAsset(ZK_SHOP_ASSET_BUNDLE_NAME, data.IconName))
                    {
                        // This call writes into _imageIAP itself rather than returning a sprite,
                        // so the branch counts as loaded as soon as the call is made.
                        AssetBundleManager.LoadSpriteVariantIntoImage(ZK_SHOP_ASSET_BUNDLE_NAME, data.IconName, _imageIAP);
                        imageLoaded = true;
                    }
                    else
                    {
                        Sprite imageIAPSprite = AssetBundleManager.LoadSprite("zkassets", data.IconName);
                        if (imageIAPSprite != null)
                        {
                            _imageIAP.sprite = imageIAPSprite;
                            imageLoaded = true;
                        }
                    }
                }
                if (!imageLoaded)
                {
                    _imageIAP.sprite = AssetBundleManager.LoadSprite("zkassets", "pearls-smallHandful");
                }
            
            }

            if (data.Type == "incentivisedAds")
            {
                if (!_isVideoItem)
                {
                    _isVideoItem = true;
                }
                // The button starts enabled only when a reward video is already available;
                // otherwise the permission check below may still enable it.
                _videoButtonShouldBeActive = AdsManager.Obj.RewardVideoAvailable();
                // Removing each handler before adding it keeps one subscription per handler,
                // however many times RunTimeReset runs on this row.
                AdsManager.Obj.OnVideoLoaded -= ActivateRewardVideoButton;
                AdsManager.Obj.OnVideoLoaded += ActivateRewardVideoButton;
                AdsManager.Obj.OnVideoOpening -= DeactivateRewardVideoButton;
                AdsManager.Obj.OnVideoOpening += DeactivateRewardVideoButton;
                VideoStatus statusToSet;
                if (_videoButtonShouldBeActive)
                {
                    statusToSet = VideoStatus.READY_TO_WATCH;
                }
                else if (AdsManager.DidVideoAdsFailPotentiallyCuzOfPermissions &&
                         !NoodlePermissionGranter.IsPermissionGranted(NoodlePermissionGranter.NoodleAndroidPermission.WRITE_EXTERNAL_STORAGE))
                {
                    // The button is enabled with no video loaded so that a tap can walk the user
                    // through the storage permission request in OnRewardVideoListItemTriggered.
                    _videoButtonShouldBeActive = true;
                    statusToSet = VideoStatus.PERMISSIONS_REQUIRED;
                }
                else
                {
                    statusToSet = VideoStatus.WAITING_FOR_VIDEO;
                }
                UpdateVideoStatusText(statusToSet);
                AdsManager.Obj.OnVideoFailedToLoad -= RewardVideoFailedToLoadHandler;
                AdsManager.Obj.OnVideoFailedToLoad += RewardVideoFailedToLoadHandler;
                // Tapping a video row runs OnRewardVideoListItemTriggered when the ripple
                // animation ends.
                GetComponent<RipplingButtonClass>().RippleEndEvent = OnRewardVideoListItemTriggered;
                _videoAds.gameObject.SetActive(true);
                _localPrice.gameObject.SetActive(false);
                _textLongDescription.gameObject.SetActive(false);
                _textName.text = Loc.T("Earn Pearls", "IDS_INFO_PANEL_EARN_PEARLS");
                _textDescription.text = "(" + Loc.T("Watch videos", "IDS_INFO_PANEL_EARN_PEARLS_DESCRIPTION") + ")";
            }
            else if (data.Type == "inAppPurchase")
            {
                // Stored so that the tap handler, the glow check in FadeIn and the offer test in
                // AdvanceTime all read the same product id.
                _productId = data.Identifier.ToString();
                // The lambda reads the _productId field at tap time, so it uses the id from the
                // latest reset, then passes this row's gameObject to the store's save call.
                GetComponent<RipplingButtonClass>().RippleEndEvent = () =>
                {
                    InAppPurchaseStore.BuyConsumable(_productId);
                    InAppPurchaseStore.SavePearlQuantityAndUserFlagToPlayerPref(gameObject);
                };

                _productDescription = data.Description;
                _storePearlQuantity = data.PearlAmount;
                _userFlag = data.UserFlag;

                // The list control's ItemPriceLength picks the layout: 7 gets the compact short
                // layout, and 8 or more gets the long one.
                if (_listControl.ItemPriceLength < 8)
                {
                    SetShortPriceAndDescription(data.Price, _productDescription);
                }
                else
                {
                    SetLongPriceAndDescription(data.Price, _productDescription);
                }
            }
            else
            {
                // Any Type other than incentivisedAds or inAppPurchase is reported as an error,
                // and the row keeps whatever it showed before.
                GameClass.HandleError("ListItemPearlsClass::RunTimeReset, Client trying to load an invalid type item from item data Json", true);
            }
        }
    }

    //This method shows or hides the video status message for the given status
    private void UpdateVideoStatusText(VideoStatus inStatus)
    {
        // The status text is only changed for rows set up as video rows, because the same field
        // shows the long price on purchase rows.
        if (_isVideoItem)
        {
            bool shouldShowStatus = true;
            string messageToSet = string.Empty;
            switch (inStatus)
            {
                case VideoStatus.READY_TO_WATCH:
                    shouldShowStatus = false;
                    break;
                case VideoStatus.PERMISSIONS_REQUIRED:
                    messageToSet = Loc.T("Permission Required", "IDS_PERMS_REQUIRED");
                    break;
                case VideoStatus.WAITING_FOR_VIDEO:
                    messageToSet = Loc.T("Waiting for video", "IDS_WAITING_FOR_VIDEO");
                    break;
                default:
                    break;
            }
            // The field is hidden for READY_TO_WATCH and shown for the other statuses; its text is
            // left unchanged while hidden.
            _longPriceOrVideoStatusText.gameObject.SetActive(shouldShowStatus);
            if (shouldShowStatus)
            {
                _longPriceOrVideoStatusText.text = messageToSet;
            }
        }
    }

    //This method sets the glow on this item if it is being offered as a promotion
    private void GlowImageUpdate(bool inSetGlow)
    {
        if (_buttonGlow != null)
        {
            _buttonGlow.gameObject.SetActive(inSetGlow);
            if (inSetGlow)
            {
                ButtonGlowPulser.PulseButtonGlow(_buttonGlow);
                // Clearing the selected id means later FadeIn calls no longer match this product,
                // so the glow shows once per selection.
                _listControl.SelectedGlowingPromotionId = string.Empty;
            }
        }
    }

    /// <summary>
    /// Falls back to the default pearls sprite and reports the loader's URL and error text.
    /// </summary>
    private void ImageLoadErrorHandler(object o, System.EventArgs e)
    {
        URLLoader loader = (URLLoader)o;
        _imageIAP.sprite = AssetBundleManager.LoadSprite("zkassets", "pearls-smallHandful");
        GameClass.HandleError("Shop image failed to download multiple times. Url: " + loader.www.url + " Error: " + loader.www.error, true);
    }

    /// <summary>
    /// Builds a full-texture sprite with a centred pivot from the downloaded texture.
    /// </summary>
    private void ImageLoadCompleteHandler(object o, System.EventArgs e)
    {
        URLLoader loader = (URLLoader)o;
        Texture2D tex = loader.www.texture as Texture2D;
        _imageIAP.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
    }

    public bool IsEnabled
    {
        set
        {
            // The fade only runs on an active object, but interactable is set either way. An
            // enabled row fades to full alpha and a disabled row to half.
            if (gameObject.activeInHierarchy)
            {
                Tween valueTween = new Tween(this, FADEDELAY, Common.Transitions.LINEAR, true);
                if (value)
                {
                    valueTween.fadeTo(1.0f);
                }
                else
                {
                    valueTween.fadeTo(0.5f);
                }
                valueTween.Activate();
            }
            GetComponent<RipplingButtonClass>().interactable = value;
        }
    }

    private void PlaySparkles()
    {
        if (_shouldDrawSparkles)
        {
            if (_sparkles)
                _sparkles.SetActive(true);
        }
        else
        {
            // The object is destroyed rather than hidden; Unity's overloaded bool test above then
            // reads false for it, so later calls skip it.
            Destroy(_sparkles);
        }
    }

    public void SetShortPriceAndDescription(string inString, string inDescriptionString)
    {
        // The short layout keeps the price in _localPrice and clears the long price text, which
        // SetShortDescription then hides.
        _longPriceOrVideoStatusText.text = string.Empty;
        _localPrice.text = inString;
        //Use last IndexOf when string separated with "("
        //Example:
        //400 Pearls (add discount example)
        //(350 pearls + 50 trial pearls)
        string[] descriptionSeparated = _productDescription.Split(new char[] { '(' });
        // Splits the stored _productDescription at '(': '400 Pearls (350 + 50 trial)' gives the
        // title '400 Pearls ' and the description '(350 + 50 trial)'. With no '(' the description
        // is empty, and any text after a second '(' is dropped.
        SetShortDescription(descriptionSeparated.Length > 1 ? "(" + descriptionSeparated[1] : string.Empty, descriptionSeparated[0]);
    }

    public void SetLongPriceAndDescription(string inString, string inDescriptionString)
    {
        _localPrice.text = string.Empty;
        // The long layout moves the price into the shared long text field and blanks _localPrice.
        _longPriceOrVideoStatusText.text = inString;

        //Use last IndexOf when string separated with "("
        //Example:
        //400 Pearls (add discount example)
        //(350 pearls + 50 trial pearls)
        string[] descriptionSeparated = _productDescription.Split(new char[] { '(' });
        // Uses the same '(' split as the short layout, feeding SetLongDescription.
        SetLongDescription(descriptionSeparated.Length > 1 ? "(" + descriptionSeparated[1] : string.Empty, descriptionSeparated[0]);
    }

    public void SetShortDescription(string inStringDescription, string inStringTitle)
    {
        _textName.text = inStringTitle;
        _textDescription.text = inStringDescription;
        _textLongDescription.text = string.Empty;
        // Hiding the long description and the long price text leaves only the name, the short
        // description and the price visible.
        _textLongDescription.gameObject.SetActive(false);
        _longPriceOrVideoStatusText.gameObject.SetActive(false);
    }

    public void SetLongDescription(string inStringDescription, string inStringTitle)
    {
        _textName.text = inStringTitle;
        _textLongDescription.text = inStringDescription;
        _textDescription.text = string.Empty;
        // Shows the long description in place of the short one and hides the compact price, which
        // the long text field now carries.
        _textDescription.gameObject.SetActive(false);
        _localPrice.gameObject.SetActive(false);
    }

	///<summary>Method that updates this item's custom label with the remaining time on this promotional item</summary>
	/// <returns>IEnumerator - outputs timer string to Timer text for display as the time adjusts remaining time left in the promotion</returns>
	private IEnumerator AdvanceTime()
	{
		while (true)
		{
            // Also update end times when promotions expired while the ListItems are visible
			try
			{							
				int serverNow = GameClass.Obj.ServerTimeNow;

                // Only products whose id contains 'offer' update the label; other rows loop every
                // second without changing it.
                if (_productId.Contains("offer"))
				{
					if (_latestValidServerTime > 0 && serverNow < _latestValidServerTime)
					{
						int diff = (_latestValidServerTime - serverNow);
						string timestr = Common.DelayToShortString(diff);

						// 86400 seconds is one day: with an end of 100000 and a server time of
						// 20000, the test is 20000 > 13600, so the emphasised text is used.
						if (serverNow > (_latestValidServerTime - 86400))
						{
							// Less than 24 hours left!
							_timeLeftLabel.text = Loc.T(timestr + " left!", "IDS_TIME_REMAINING_EMPHASIS", timestr);
						}
						else
						{
							// More than 24 hours left...
							_timeLeftLabel.text = Loc.T(timestr + " left", "IDS_TIME_REMAINING_NORMAL", timestr);
						}
					}
					else
					{
						// Once the end has passed, or when there is no positive end time, the
						// label shows a zero delay.
						string timestr = Common.DelayToShortString(0);
						_timeLeftLabel.text = Loc.T(timestr + " left!", "IDS_TIME_REMAINING_EMPHASIS", timestr);
						int endTimeDiff = _latestValidServerTime - serverNow;
						// Only an end time that has strictly passed triggers the product refresh;
						// stopping the stored coroutine ends this loop at its next yield.
						if (endTimeDiff < 0)
						{
							//Slight hack to check and refresh the iap items.
							RefreshItemPanel();
							StopCoroutine(_timerCoroutine);
						}
					}
				}
			}
			catch (System.Exception e)
			{
				// Any exception stops the countdown, so the same error is not reported every
				// second.
				StopCoroutine(_timerCoroutine);
				GameClass.HandleError("[ListItemPearlsClass::advanceTime] Error " + e.GetType() + ", " + e.Data + ", " + e.Message + ", " + e.StackTrace, false);
            }
			yield return new WaitForSeconds(1.0f);
		}
	}

	#region RewardVideoMethods

	/// <summary>Activates a 'rewarded' video button</summary>
	private void ActivateRewardVideoButton(object sender, System.EventArgs e)
	{
        // Runs when the ads manager reports a loaded video: the row fades back to full alpha and
        // becomes tappable.
        IsEnabled = true;
        _videoButtonShouldBeActive = true;
        UpdateVideoStatusText(VideoStatus.READY_TO_WATCH);
    }

    /// <summary>Informs the ads plugin to show a 'rewarded' video</summary>
    private void OnRewardVideoListItemTriggered()
    {
        // There are three outcomes: play a ready video, ask for the storage permission when it is
        // missing, or fall back to the waiting state when permission exists but no video is ready.
        bool videoAvailable = AdsManager.Obj.RewardVideoAvailable();
        if (videoAvailable)
        {
            AdsManager.Obj.TryShowRewardVideo();
        }
        else if (!NoodlePermissionGranter.IsPermissionGranted(NoodlePermissionGranter.NoodleAndroidPermission.WRITE_EXTERNAL_STORAGE))
        {
            // The callback clears itself first so it fires once. On a grant, the button goes to
            // waiting and a video load is forced, and the loaded event later re-enables it.
            NoodlePermissionGranter.PermissionRequestCallback = (bool granted) =>
            {
                NoodlePermissionGranter.PermissionRequestCallback = null;
                if (granted)
                {
                    DeactivateRewardVideoButton(this, null);
                    AdsManager.Obj.ForceLoadRewardVideo();
                }
            };
            // The permission request only starts after the user dismisses this explanation alert.
            AlertManager.ShowAlertOk(Loc.T("Zen Koi gives away free pearls when you watch video ads. On some devices, those ads need to be stored temporarily on the external memory card. For that to work, please allow Zen Koi permission to 'access photos, media and files'.", "IDS_PERMS_ALLOW_WRITE_EX_STORE"),
                                     Loc.T("Permission Required", "IDS_PERMS_REQUIRED"),
                                     AlertClass.Type.ALERT_INFO,
                                     () =>
                                     {
                                         NoodlePermissionGranter.GrantPermission(NoodlePermissionGranter.NoodleAndroidPermission.WRITE_EXTERNAL_STORAGE);
                                     });
        }
        else
        {
            DeactivateRewardVideoButton(this, null);
        }
	}

    private void RewardVideoFailedToLoadHandler(AdRequestError inError)
    {
        // Re-enables a visible, disabled row only when the failure may be a permission problem and
        // the storage permission is still missing, so that a tap can start the request.
        if (gameObject.activeInHierarchy && 
            AdsManager.DidVideoAdsFailPotentiallyCuzOfPermissions &&
            !GetComponent<RipplingButtonClass>().interactable && 
            !NoodlePermissionGranter.IsPermissionGranted(NoodlePermissionGranter.NoodleAndroidPermission.WRITE_EXTERNAL_STORAGE))
        {
            _videoButtonShouldBeActive = true;
            IsEnabled = true;
            UpdateVideoStatusText(VideoStatus.PERMISSIONS_REQUIRED);
        }
    }

    //Deactivates a 'rewarded' video button
    private void DeactivateRewardVideoButton(object sender, System.EventArgs e)
	{
        // Fades out only when the row is currently interactable, which avoids a repeat fade on an
        // already disabled row.
        if (GetComponent<RipplingButtonClass>().interactable)
        {
            IsEnabled = false;
        }
        UpdateVideoStatusText(VideoStatus.WAITING_FOR_VIDEO);
        _videoButtonShouldBeActive = false;
    }

    #endregion

    public override void FadeIn()
    {
        // Video rows skip the base fade and the glow, make the canvas group interactable and
        // restore the remembered enabled state.
        if (_isVideoItem) {
            GetComponent<CanvasGroup>().interactable = true;
            IsEnabled = _videoButtonShouldBeActive;
        }
        else
        {
            base.FadeIn();
            // Purchase rows glow when their product id matches the list control's selected
            // promotion.
            GlowImageUpdate(_productId == _listControl.SelectedGlowingPromotionId);
        }
        //IAP promotional items require an update time as they have an arbitrary expiry date
        if (_timerCoroutine != null)
        {
            // A countdown started earlier means this row has an expiry, so a fresh timer starts on
            // each fade in.
            StartCoroutine(_timerCoroutine = AdvanceTime());
        }
    }

    public void RefreshItemPanel()
    {
        // Hands the recheck of all products to the list control.
        _listControl.CheckAllProducts();
    }

    private void OnDestroy()
    {
        // Only video rows subscribed to these events, and the null check skips unsubscribing when
        // AdsManager.Obj is null.
        if (_isVideoItem && AdsManager.Obj != null)
        {
            AdsManager.Obj.OnVideoLoaded -= ActivateRewardVideoButton;
            AdsManager.Obj.OnVideoOpening -= DeactivateRewardVideoButton;
            AdsManager.Obj.OnVideoFailedToLoad -= RewardVideoFailedToLoadHandler;
        }
    }
}
