using System;
using System.Collections.Generic;
using GoogleMobileAds.Api;
using UnityEngine;

public class GoogleMobileAdsManager
{
    private enum RewardVideoStatus { Idle, Loading, Loaded }
    private float _rewardedVideoInterval;

    private const float REWARD_VIDEO_FAILED_INTERVAL = 30.0f;

    public EventHandler OnVideoRewarded;   // Event raised when video view rewards player
    public EventHandler OnVideoLoaded;     // Event raised when a video has just loaded

    private const string ERROR_CODE_INTERNAL_ERROR = "Internal error";
    private const string ERROR_CODE_INVALID_REQUEST = "Invalid request";
    private const string ERROR_CODE_NETWORK_ERROR = "Network Error";
    private const string ERROR_CODE_NO_FILL = "No fill";

    public VideoFailedToLoadHandler OnVideoFailedToLoad;   // Event raised when video ad failed to load
    public EventHandler OnVideoOpening;    // Event raised when rewarded video is starting
    public EventHandler OnVideoClosed;   // Event raised when rewarded video has ended, player should return to game.

    public EventHandler OnInterstitialAboutToOpen;    // Event raised when an interstitial ad is about to be shown.
    public EventHandler OnInterstitialClosed;  // Event raised when an interstitial ad is closed

    public EventHandler OnBannerLoaded;// Event raised when a banner ad has just been loaded.

    BannerView _bannerView;
    private InterstitialAd _interstitial;
    private RewardBasedVideoAd _rewardVideo;

    private string _bannerUnitId;
    private string _interstitialUnitId;
    private string _rewardVideoUnitId;

    private float _nextRewardVideoLoadTime;

    private bool _failedToLoadAd;
    private bool _bannerAvailable;
    private bool _videoViewRewarded;
    private bool _justOpenedRewardVideo;
    private bool _justLoadedRewardVideo;
    private AdRequestError _videoFailedError;
    private bool _justFailedToLoadRewardVideo;
    private bool _justClosededRewardVideo;
    private bool _justClosedInterstitial;
    private RewardVideoStatus _rewardVideoState;

    private string _adsExtraUserTag;

    public GoogleMobileAdsManager(string inUserTag, Dictionary<string, object> inParameters)
    {
        this._adsExtraUserTag = inUserTag;

        // Get rewarded video cooldown time
        this._rewardedVideoInterval = 180;
        if (inParameters.ContainsKey("rewardedVideoInterval"))
            this._rewardedVideoInterval = (float)inParameters["rewardedVideoInterval"];

        this._bannerUnitId = "YOUR_BANNER_AD_UNIT_ID";
        this._interstitialUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID";


        // Get reward video ad ID for android (not IOS).
        if (inParameters.ContainsKey("AdMobRewardVideoUnitIdAndroid"))
        {
            this._rewardVideoUnitId = (string)inParameters["AdMobRewardVideoUnitIdAndroid"];
        }
        else
        {
            GameClass.HandleError("inParameters key: \"AdMobRewardVideoUnitIdAndroid\" not found. Defaulting to live Android Ad unit ID.", true);
            this._rewardVideoUnitId = "YOUR_REWARDED_VIDEO_AD_UNIT_ID";
        }

        this._rewardVideo = RewardBasedVideoAd.Instance;

        // Rewarded video event handling
        this._rewardVideo.OnAdLoaded += HandleRewardVideoLoaded;
        this._rewardVideo.OnAdFailedToLoad += this.HandleRewardVideoFailedToLoad;
        this._rewardVideo.OnAdOpening += this.HandleRewardVideoOpened;
        this._rewardVideo.OnAdStarted += this.HandleRewardVideoStarted;
        this._rewardVideo.OnAdRewarded += this.HandleRewardVideoRewarded;
        this._rewardVideo.OnAdClosed += this.HandleRewardVideoClosed;
        this._rewardVideo.OnAdLeavingApplication += this.HandleRewardVideoLeftApplication;
    }

    /// <summary>
    /// Request the banner and interstitial video. 
    /// The rewarded video is considered to be a special case and loads separately in a timed loop
    /// </summary>
    public void LoadBannerAndInterstitial()
    {
        this.RequestBanner(AdPosition.Bottom);
        this.BannerHide();
        this.RequestInterstitial();
    }

    public void FrameUpdate(bool inIsOnline)
    {
        if (this._videoViewRewarded)
        {
            if (this.OnVideoRewarded != null)
                this.OnVideoRewarded(this, EventArgs.Empty);

            this._videoViewRewarded = false;
        }

        if (this._justLoadedRewardVideo)
        {
            if (this.OnVideoLoaded != null)
                this.OnVideoLoaded(this, EventArgs.Empty);

            this._justLoadedRewardVideo = false;
        }

        if (this._justFailedToLoadRewardVideo)
        {
            if (this.OnVideoFailedToLoad != null)
                this.OnVideoFailedToLoad(this._videoFailedError);

            this._justFailedToLoadRewardVideo = false;
        }

        if (this._justOpenedRewardVideo)
        {
            this._nextRewardVideoLoadTime = Time.time + this._rewardedVideoInterval;

            if (this.OnVideoOpening != null)
                this.OnVideoOpening(this, EventArgs.Empty);

            this._justOpenedRewardVideo = false;
        }
        else if (inIsOnline && Time.time > this._nextRewardVideoLoadTime && this._rewardVideoState == RewardVideoStatus.Idle)
        {
            this.LoadRewardVideo();
        }

        if (this._justClosededRewardVideo)
        {
            this._justClosededRewardVideo = false;
            if (this.OnVideoClosed != null)
                this.OnVideoClosed(this, EventArgs.Empty);
        }

        if (this._justClosedInterstitial)
        {
            this._justClosedInterstitial = false;

            // hook up event to broadcast the interstitial closed event
            if (this.OnInterstitialClosed != null)
                this.OnInterstitialClosed(this, EventArgs.Empty);
        }
    }

    #region Ad Request
    AdRequest createAdRequest(bool inIncludeTestDevices = true, Gender inGender = Gender.Unknown, bool inForChild = false, string inKeyword = "")
    {
        // Create an ad request.
        AdRequest.Builder request = new AdRequest.Builder();
        request.AddKeyword(inKeyword)
            .SetGender(inGender)
            .TagForChildDirectedTreatment(inForChild)
            .AddExtra("userId", this._adsExtraUserTag);

        return request.Build();
    }
    #endregion Ad Request

    #region Banner Ad Functions
    /// <summary>
    /// Request the banner ad.
    /// The ad will be loaded but may be hidden until we want to show it.
    /// </summary>
    /// <param name="inPos">Where on the screen to position the banner.</param>
    private void RequestBanner(AdPosition inPos = AdPosition.Bottom)
    {
        // Initialise the banner view if required.
        if (this._bannerView == null)
        {
            // set the ad unit ID, and set the position to be in the UI layout location specified.
            this._bannerView = new BannerView(this._bannerUnitId, AdSize.SmartBanner, inPos);

            // Add Event Handlers - you can add these to do whatever you want.
            this._bannerView.OnAdLoaded += this.HandleBannerAdLoaded;
            this._bannerView.OnAdFailedToLoad += this.HandleBannerAdFailedToLoad;
            this._bannerView.OnAdLoaded += this.HandleBannerAdOpened;
            this._bannerView.OnAdClosed += this.HandleBannerAdClosed;
            this._bannerView.OnAdLeavingApplication += this.HandleBannerAdLeftApplication;
        }

        if (!this._bannerAvailable)
        {
            this.BannerLoadAd();
        }
    }

    /// <summary>
    /// Make call to request delegate.
    /// Load the banner ad.
    /// </summary>
    public void BannerLoadAd()
    {
        this._bannerAvailable = false;
        this._failedToLoadAd = false;

        // Create an empty ad request for the banner.
        this._bannerView.LoadAd(this.createAdRequest(inIncludeTestDevices: true, inGender: Gender.Unknown, inForChild: false, inKeyword: string.Empty));
    }

    /// <summary>
    /// Show the banner ad slide in at position set when initialised.
    /// </summary>
    public void BannerShow()
    {
        // Make it visible.
        this._bannerView.Show();
    }

    /// <summary>
    /// Hide the banner ad slide off screen from position set when initialised.
    /// </summary>
    public void BannerHide()
    {
        // Hide the banner.
        this._bannerView.Hide();
    }

    /// <summary>
    /// Destroy the banner ad.
    /// </summary>
    public void BannerDestroy()
    {
        if (this._bannerView != null)
        {
            // Destroy the banner.
            this._bannerView.Destroy();
        }
    }

    public bool IsBannerAvailable()
    {
        return this._bannerAvailable;
    }

    public bool BannerFailedToLoad()
    {
        return this._failedToLoadAd;
    }

    #endregion Banner Ad Functions

    #region Interstitial Ad Functions

    /// <summary>
    /// Request the interstitial Ad and all its event handlers.
    /// The ad will remain invisible until we wish to show it.
    /// </summary>
    public void RequestInterstitial()
    {
        if (this._interstitial != null)
        {
            this._interstitial.Destroy();
            this._interstitial = null;
        }

        // Create an interstitial.
        this._interstitial = new InterstitialAd(this._interstitialUnitId);

        // Add Event Handlers, so we can see what's going on.
        this._interstitial.OnAdLoaded += this.HandleInterstitialLoaded;
        this._interstitial.OnAdFailedToLoad += this.HandleInterstitialFailedToLoad;
        this._interstitial.OnAdOpening += this.HandleInterstitialOpened;
        this._interstitial.OnAdClosed += this.HandleInterstitialClosed;
        this._interstitial.OnAdLeavingApplication += this.HandleInterstitialLeftApplication;

        // Create an empty ad request.
        this._interstitial.LoadAd(this.createAdRequest(inIncludeTestDevices: true, inGender: Gender.Unknown, inForChild: false, inKeyword: string.Empty));
    }

    /// <summary>
    /// Check the interstitial is available and then fire off the about-to-open event.
    /// Then show the interstitial.
    /// </summary>
    public void ShowInterstitial()
    {
        if (this.IsInterstitialAvailable())
        {
            // hook up event to broadcast the interstitial ad is about to open
            if (this.OnInterstitialAboutToOpen != null)
                this.OnInterstitialAboutToOpen(this, EventArgs.Empty);

            this._interstitial.Show();
        }
    }

    public bool IsInterstitialAvailable()
    {
        return (this._interstitial != null && this._interstitial.IsLoaded());
    }
    #endregion Interstitial Ad Functions

    #region Reward Video Ad Helpers
    public void ForceLoadRewardVideo()
    {
        if (this._rewardVideoState == RewardVideoStatus.Idle)
            this.LoadRewardVideo();
    }

    private void LoadRewardVideo()
    {
        this._videoFailedError = AdRequestError.UNKNOWN;
        this._rewardVideoState = RewardVideoStatus.Loading;

        // Load Reward Video ad
        this._rewardVideo.LoadAd(this.createAdRequest(inIncludeTestDevices: false, inGender: Gender.Unknown, inForChild: false, inKeyword: string.Empty), this._rewardVideoUnitId);
    }

    public void RewardVideoShow()
    {
        if (this._rewardVideo.IsLoaded())
        {
            this._rewardVideo.Show();
        }
    }

    public bool RewardVideoAvailable()
    {
        return (this._rewardVideoState == RewardVideoStatus.Loaded);
    }

    public RewardBasedVideoAd RewardVideo
    {
        get { return this._rewardVideo; }
    }
    #endregion Reward Video Ad Helpers

    #region Event Handler Functions
    #region Banner Ad Event Handler Functions
    /*
     * NOTE: Interstitial and Rewarded video ads handle events differently to the banner 
     * ads as they make use of more than just a basic unity event.
     * For example Interstitial requires fire and forget style, 
     * but with callbacks to code that may need to run both before and after the video is displayed.
     * And using the events to force a reload of the Interstitial ad right after one has just been displayed.
     * 
     * When it comes to rewardable video ads we keep track of when its streamed so we can 
     * uses events to pass the video stream status to the Rewards logic handling code but implemented as a 
     * state machine that is part of the next Frame Update.
     */

    public void HandleBannerAdLoaded(object sender, EventArgs args)
    {
        this._bannerAvailable = true;
        this._failedToLoadAd = false;

        if (this.OnBannerLoaded != null)
            this.OnBannerLoaded(this, null);
    }

    public void HandleBannerAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        this._failedToLoadAd = true;
    }

    public void HandleBannerAdOpened(object sender, EventArgs args)
    {
    }

    public void HandleBannerAdClosed(object sender, EventArgs args)
    {
    }

    public void HandleBannerAdLeftApplication(object sender, EventArgs args)
    {
    }
    #endregion Banner Ad Event Handler Functions

    #region Interstitial Ad Event Handler Functions
    public void HandleInterstitialLoaded(object sender, EventArgs args)
    {
    }

    public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
    }

    public void HandleInterstitialOpened(object sender, EventArgs args)
    {
    }

    public void HandleInterstitialClosed(object sender, EventArgs args)
    {
        this._justClosedInterstitial = true;

        // reload ad ready for next time it is needed.
        this.RequestInterstitial();
    }

    public void HandleInterstitialLeftApplication(object sender, EventArgs args)
    {
    }
    #endregion Interstitial Ad Event Handler Functions

    #region Reward Video Ad Event Handler Functions
    /// <summary>
    /// Flag the fact that the reward video has loaded.
    /// </summary>
    public void HandleRewardVideoLoaded(object sender, EventArgs args)
    {
        this._rewardVideoState = RewardVideoStatus.Loaded;
        this._justLoadedRewardVideo = true;
    }

    public void HandleRewardVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        this._nextRewardVideoLoadTime += REWARD_VIDEO_FAILED_INTERVAL;

        this._rewardVideoState = RewardVideoStatus.Idle;
        this._justFailedToLoadRewardVideo = true;

        this._videoFailedError = AdRequestError.UNKNOWN;
        if (args != null)
        {
            if (args.Message.Contains(GoogleMobileAdsManager.ERROR_CODE_INTERNAL_ERROR))
                this._videoFailedError = AdRequestError.INTERNAL_ERROR;
            else if (args.Message.Contains(GoogleMobileAdsManager.ERROR_CODE_INVALID_REQUEST))
                this._videoFailedError = AdRequestError.INVALID_REQUEST;
            else if (args.Message.Contains(GoogleMobileAdsManager.ERROR_CODE_NETWORK_ERROR))
                this._videoFailedError = AdRequestError.NETWORK_ERROR;
            else if (args.Message.Contains(GoogleMobileAdsManager.ERROR_CODE_NO_FILL))
                this._videoFailedError = AdRequestError.NO_FILL;
        }
    }

    /// <summary>
    /// Flag the fact that the reward video has opened / started.
    /// </summary>
    public void HandleRewardVideoOpened(object sender, EventArgs args)
    {
        this._justOpenedRewardVideo = true;
    }

    public void HandleRewardVideoStarted(object sender, EventArgs args)
    {
    }

    /// <summary>
    /// Flag the fact that the reward video has closed / ended.
    /// </summary>
    public void HandleRewardVideoClosed(object sender, EventArgs args)
    {
        this._rewardVideoState = RewardVideoStatus.Idle;
        this._justClosededRewardVideo = true;
    }

	/// <summary>
	/// Flag the fact that the reward video has been rewarded.
	/// </summary>
	/// <param name="sender">Sender.</param>
	/// <param name="args">Arguments.</param>
	public void HandleRewardVideoRewarded(object sender, Reward args)
	{
		this._videoViewRewarded = true;
	}

    public void HandleRewardVideoLeftApplication(object sender, EventArgs args)
    {
    }
    #endregion Reward Video Ad Event Handler Functions
    #endregion Event Handler Functions
}
