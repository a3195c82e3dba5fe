/*
 * Wraps a GoogleMobileAdsManager behind a process-wide instance reached through Obj, and forwards
 * its reward-video, interstitial and banner calls and callbacks. The first construction creates
 * the inner manager and wires its events to this class's public delegates. Each forwarding lambda
 * reads the delegate only when the event fires, so handlers added after construction are still
 * reached. Video load results also drive a static flag that tells callers whether a failure may
 * come from a missing storage permission.
 */
using System;
using System.Collections.Generic;
using lib.utils;
using lib.defs;
using init_ex_c;

public class AdsManager
{
	/// <summary>
	/// Set by the first constructor call only; Obj returns it and later constructions leave it
	/// unchanged.
	/// </summary>
	private static AdsManager _obj = null ;

	private GoogleMobileAdsManager _googleMobileAdsManager ;

	public EventHandler OnVideoRewarded;
	public EventHandler OnVideoLoaded;
	public VideoFailedToLoadHandler OnVideoFailedToLoad;
	public EventHandler OnVideoOpening;
	public EventHandler OnVideoClosed;

	public EventHandler OnInterstitialAboutToOpen ;
	public EventHandler OnInterstitialClosed ;

	public EventHandler OnBannerLoaded;

	/// <summary>
	/// Static, so it is shared by all instances. A qualifying load failure sets it and the next
	/// successful video load clears it.
	/// </summary>
	private static bool _videoAdsFailedPotentiallyCuzOfPermissions = false ;

	public AdsManager
	(
		string inUserTag,
		Dictionary<string, object> inParameters
	) {

		// A second construction returns here, so that instance never gets an inner manager and its
		// events stay unwired.
		if ( _obj != null )
		{
			return ;
		}

		_obj = this ;

		_googleMobileAdsManager = new GoogleMobileAdsManager ( inUserTag, inParameters ) ;

		_googleMobileAdsManager.OnVideoRewarded += ( object o, EventArgs e ) =>
		{
			if ( OnVideoRewarded != null )
			{
				OnVideoRewarded ( o, e ) ;
			}
		} ;

		_googleMobileAdsManager.OnVideoLoaded += OnVideoAdLoadedHandler ;
		_googleMobileAdsManager.OnVideoFailedToLoad += OnVideoFailedToLoadHandler ;

		_googleMobileAdsManager.OnVideoClosed += ( object o, EventArgs e ) =>
		{
			if ( OnVideoClosed != null )
			{
				OnVideoClosed ( o, e ) ;
			}
		} ;

		_googleMobileAdsManager.OnInterstitialClosed += ( object o, EventArgs e ) =>
		{
			if ( OnInterstitialClosed != null )
			{
				OnInterstitialClosed ( o, e ) ;
			}
		} ;

		_googleMobileAdsManager.OnInterstitialAboutToOpen += ( object o, EventArgs e ) =>
		{
			if ( OnInterstitialAboutToOpen != null )
			{
				OnInterstitialAboutToOpen ( o, e ) ;
			}
		} ;

		_googleMobileAdsManager.OnBannerLoaded += ( object o, EventArgs e ) =>
		{
			if ( OnBannerLoaded != null )
			{
				OnBannerLoaded ( o, e ) ;
			}
		} ;
	} // c'tor

	public static AdsManager Obj
	{
		get
		{
			return _obj ;
		}
	}

	/// <summary>
	/// Skips the call while there is no inner manager. The online flag is passed through unchanged
	/// each frame.
	/// </summary>
	public void FrameUpdate ( bool inIsOnline )
	{
		if ( _googleMobileAdsManager != null )
		{
			_googleMobileAdsManager.FrameUpdate ( inIsOnline ) ;
		}
	} // FrameUpdate

	public void ForceLoadRewardVideo()
	{
		_googleMobileAdsManager.ForceLoadRewardVideo() ;
	}

	public bool RewardVideoAvailable()
	{
		return _googleMobileAdsManager.RewardVideoAvailable() ;
	}

	/// <summary>
	/// Does nothing when no video is ready. OnVideoOpening is raised before the show call, so its
	/// handlers run before the video starts.
	/// </summary>
	public void TryShowRewardVideo()
	{
		if ( RewardVideoAvailable() )
		{
			if ( OnVideoOpening != null )
			{
				OnVideoOpening ( this, EventArgs.Empty ) ;
			}
			_googleMobileAdsManager.RewardVideoShow() ;
		}
	} // TryShowRewardVideo

	public static bool DidVideoAdsFailPotentiallyCuzOfPermissions 
	{
		get { return _videoAdsFailedPotentiallyCuzOfPermissions ; }
	}

	private void OnVideoAdLoadedHandler ( object o, EventArgs e )
	{
		_videoAdsFailedPotentiallyCuzOfPermissions = false ;

		if ( OnVideoLoaded != null )
		{
			OnVideoLoaded ( o, e ) ;
		}
	} // OnVideoAdLoadedHandler

	/// <summary>
	/// Only failures other than NO_FILL and NETWORK_ERROR count, and only while
	/// WRITE_EXTERNAL_STORAGE is not granted. For example, an INTERNAL_ERROR without the permission
	/// sets the flag, while a NO_FILL leaves it as it was. The flag is never cleared here, only in
	/// the loaded handler. Subscribers are told about every failure either way.
	/// </summary>
	private void OnVideoFailedToLoadHandler ( AdRequestError inError )
	{
		if
		(
			inError != AdRequestError.NO_FILL
			&& inError != AdRequestError.NETWORK_ERROR
			&& !NoodlePermissionGranter.IsPermissionGranted
			(
				NoodlePermissionGranter.NoodleAndroidPermission.WRITE_EXTERNAL_STORAGE
				// Unity has been breaking Android apps (Zen Koi, Star Defence, it goes on and on)
				//  seemingly always when requesting permissions.
				// I've wasted so much time reading forums on this, for a result of adopting
				// the native Java permissions request flow.
			)
		) {
			_videoAdsFailedPotentiallyCuzOfPermissions = true ;
		}

		if ( OnVideoFailedToLoad != null )
		{
			OnVideoFailedToLoad ( inError ) ;
		}
	} // OnVideoFailedToLoadHandler

	public void LoadBannerAndInterstitial()
	{
		_googleMobileAdsManager.LoadBannerAndInterstitial() ;
	}

	public void BannerLoadAd()
	{
		_googleMobileAdsManager.BannerLoadAd() ;
	}

	public bool IsBannerAvailable()
	{
		return _googleMobileAdsManager.IsBannerAvailable() ;
	}

	public void BannerShow()
	{
		_googleMobileAdsManager.BannerShow() ;
	}

	public void BannerHide()
	{
		_googleMobileAdsManager.BannerHide() ;
	}

	public void BannerDestroy()
	{
		_googleMobileAdsManager.BannerDestroy() ;
	}

	public bool BannerFailedToLoad()
	{
		return _googleMobileAdsManager.BannerFailedToLoad() ;
	}

	/// <summary>
	/// Returns true only when an interstitial was ready and shown. Otherwise it requests one so
	/// that a later call can show it. It returns false, with no request made, when this instance
	/// has no inner manager.
	/// </summary>
	public bool ShowOrRequestInterstitial()
	{
		var ret = false ;
		if ( _googleMobileAdsManager != null )
		{
			if ( _googleMobileAdsManager.IsInterstitialAvailable() )
			{
				ret = true ;
				_googleMobileAdsManager.ShowInterstitial () ;
			}
			else
			{
				_googleMobileAdsManager.RequestInterstitial() ;
			}
		}
		else
		{
		}

		return ret ;
	} // ShowOrRequestInterstitial

} // AdsManager
