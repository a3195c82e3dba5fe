// Stands in for the Google Mobile Ads (AdMob) Unity plugin, v3 API: a machine without the ad service, so no ad
// ever loads (LoadAd raises OnAdFailedToLoad with "No fill"). Only a test's own RewardBasedVideoAd.LoadForTest()
// makes a rewarded video load, and Show() then plays it through to its reward.
using System;

namespace GoogleMobileAds.Api
{
	public enum AdPosition
	{
		Top,
		Bottom
	}

	public enum Gender
	{
		Unknown,
		Male,
		Female
	}

	public class AdSize
	{
		public static readonly AdSize SmartBanner = new AdSize();
	}

	public class AdRequest
	{
		private AdRequest()
		{
		}

		public class Builder
		{
			/// <summary>
			/// The Builder methods ignore their arguments and Build returns an empty request,
			/// unlike the plugin, which puts keywords, gender, the child-directed tag and extras
			/// into the request.
			/// </summary>
			public Builder AddKeyword(string keyword)
			{
				return this;
			}

			public Builder SetGender(Gender gender)
			{
				return this;
			}

			public Builder TagForChildDirectedTreatment(bool tagForChildDirectedTreatment)
			{
				return this;
			}

			public Builder AddExtra(string key, string value)
			{
				return this;
			}

			public AdRequest Build()
			{
				return new AdRequest();
			}
		}
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message { get; set; }
	}

	public class Reward : EventArgs
	{
		public string Type { get; set; }
		public double Amount { get; set; }
	}

	internal static class NoAds
	{
		public const string NoFill = "No fill";

		public static void Fail(object inSender, EventHandler<AdFailedToLoadEventArgs> inHandler)
		{
			if (inHandler != null)
			{
				inHandler(inSender, new AdFailedToLoadEventArgs { Message = NoFill });
			}
		}
	}

	public class BannerView
	{
		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdClosed;
		public event EventHandler<EventArgs> OnAdLeavingApplication;

		public BannerView(string adUnitId, AdSize adSize, AdPosition position)
		{
		}

		public void LoadAd(AdRequest request)
		{
			// Fails at once inside LoadAd, unlike the plugin, which reports the load result later.
			NoAds.Fail(this, OnAdFailedToLoad);
		}

		public void Show()
		{
		}

		public void Hide()
		{
		}

		public void Destroy()
		{
		}
	}

	public class InterstitialAd
	{
		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<EventArgs> OnAdClosed;
		public event EventHandler<EventArgs> OnAdLeavingApplication;

		public InterstitialAd(string adUnitId)
		{
		}

		public void LoadAd(AdRequest request)
		{
			NoAds.Fail(this, OnAdFailedToLoad);
		}

		public bool IsLoaded()
		{
			return false;
		}

		public void Show()
		{
		}

		public void Destroy()
		{
		}
	}

	public class RewardBasedVideoAd
	{
		private static RewardBasedVideoAd _instance;
		private bool _loaded;

		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<EventArgs> OnAdStarted;
		public event EventHandler<Reward> OnAdRewarded;
		public event EventHandler<EventArgs> OnAdClosed;
		public event EventHandler<EventArgs> OnAdLeavingApplication;

		private RewardBasedVideoAd()
		{
		}

		public static RewardBasedVideoAd Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new RewardBasedVideoAd();
				}
				return _instance;
			}
		}

		public void LoadAd(AdRequest request, string adUnitId)
		{
			if (_loaded)
			{
				Raise(OnAdLoaded);
			}
			else
			{
				NoAds.Fail(this, OnAdFailedToLoad);
			}
		}

		public bool IsLoaded()
		{
			return _loaded;
		}

		public void Show()
		{
			if (!_loaded)
			{
				return;
			}
			_loaded = false;
			Raise(OnAdOpening);
			Raise(OnAdStarted);
			if (OnAdRewarded != null)
			{
				// The reward is always one "pearls", unlike the plugin, where the type and amount
				// come from the ad unit's settings.
				OnAdRewarded(this, new Reward { Type = "pearls", Amount = 1 });
			}
			Raise(OnAdClosed);
		}

		// Test hook: one video loads, as if the ad network had filled the request.
		public void LoadForTest()
		{
			_loaded = true;
			Raise(OnAdLoaded);
		}

		private void Raise(EventHandler<EventArgs> inHandler)
		{
			if (inHandler != null)
			{
				inHandler(this, EventArgs.Empty);
			}
		}
	}
}
