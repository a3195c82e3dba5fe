using System;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using lib.locale;
using lib.dialogue;
using lib.utils;

public class ScreenLoadingClass : MonoBehaviour
{
	[SerializeField] private Canvas _alertCanvas;
	[SerializeField] private Image _loadingScreenBg;
	[SerializeField] private Slider _progressBar;
	[SerializeField] private Text _displayText;
	[SerializeField] private Image _fillImage; // these are for 2x deduplication
	[SerializeField] private Image _bgImage;
	[SerializeField] private UnityDeeplinks _unityDeepLink;

	private const int TOTAL_LOAD_TIME_UNITS = 10000;
	private Dictionary<LoadingPhase, int> _loadTimesRatios;
	private Dictionary<LoadingPhase, float> _progress;
	public static ScreenLoadingClass Obj;

	private bool _waitForInterstitialComplete = false;
	private bool _stopTrackingTimeSinceStartLoad = false;

	private const string NUM_SLOW_LOADS_KEY = "numSlowLoads";

	public ScreenLoadingClass()
	{
		// these values don't have to be ratios of the work done, just estimations, so long as they add up to 10,000 (representing 100%)
		_loadTimesRatios = new Dictionary<LoadingPhase, int>{
			{LoadingPhase.LOADING_ASSET_BUNDLE, 500}, // we can't update the progress bar while loading asset bundles because they're loaded synchronously
			{LoadingPhase.LOAD_MAIN_SCENE, 4500}, // this is really across multiple MB which all happen synchronously, so they need a lot of time
			{LoadingPhase.GAME_CONTROLLER_AWAKE, 300},
			{LoadingPhase.LOADING_AUDIO, 1200}, // 600KB is quite a lot to load
			{LoadingPhase.LOADING_SERVER_ASSETS, 500},
			{LoadingPhase.DOWNLOADING_PONDDATA_JSON, 200},
			{LoadingPhase.DOWNLOADING_GEMSDATA_JSON, 200},
			{LoadingPhase.DOWNLOADING_LOC, 200},
			{LoadingPhase.DOWNLOADING_ITEMDATA_JSON, 200},
			{LoadingPhase.DOWNLOADING_GAMESERVICESDATA_JSON, 200},
			{LoadingPhase.PROGRESS_BAR_OFFSET, 2000}, // this is actually retrieving and parsing the above data
		};
	}

	void Awake()
	{
		Obj = this;
		_progress = new Dictionary<LoadingPhase, float>();

		LoadingPhase[] array = Enum.GetValues(typeof(LoadingPhase)) as LoadingPhase[];
		int total = 0;
		foreach (LoadingPhase p in array)
		{
			_progress.Add(p, 0);
			total += _loadTimesRatios[p];
		}

		ZKGameInitialiser.ScreenLoadingEvent += LoadingScreenEventHandler;
		ZKGameInitialiser.InitialiseGame();

		if (DeviceDetailsClass.Obj.ContentScaleFactor == 2)
		{
			_loadingScreenBg.sprite = Resources.Load<Sprite>("loadingScreen_2x");

			// these are only used as images for this screen, so we can load them as 2x versions
			Sprite twoX = Resources.Load<Sprite>("circle_2x");
			_fillImage.sprite = twoX;
			_bgImage.sprite = twoX;
		}

		AlertManager.OnAlertWithButtonShown += new EventHandler(StopTrackingTimeSinceLoad);

		GameClass.LoadingScreenEvent += LoadingScreenEventHandler;

		GameController.LoadingScreenEvent += LoadingScreenEventHandler;

		Loc.OnLoadSuccess += OnLocLoadedHandler;
	}

	void OnLocLoadedHandler()
	{
		Loc.OnLoadSuccess -= OnLocLoadedHandler;
		LoadingScreenEventHandler(LoadingPhase.DOWNLOADING_LOC, 1f);
	}

	// Use this for initialization
	void Start()
	{
		_displayText.text = Loc.T("Populating the pond...", "IDS_LOADING_MESSAGE");

		GameClass.ServerInitialiseFailedEvent += StopTrackingTimeSinceLoad;

		// don't show interstitial if we're navigating directly into a screen!
		if (CallableInterstitial.Obj != null && !UnityDeeplinks.HasDeeplink)
		{
			_waitForInterstitialComplete = true;
			CallableInterstitial.Obj.OnHideCompleteEvent += StopWaitingForInterstitial;
			CallableInterstitial.Obj.OnFailedToLoadEvent += StopWaitingForInterstitial;
			CallableInterstitial.Obj.LoadInterstitialData(PlatformInterfaceClass.Uid, DeviceDetailsClass.Obj.ContentScaleFactor); // this might fail if the loading screen has been removed
			CallableInterstitial.Obj.OnShowInterstitial += StopTrackingTimeSinceLoad;
		}
	}

	void StopTrackingTimeSinceLoad(object sender, EventArgs e)
	{

		GameClass.ServerInitialiseFailedEvent -= StopTrackingTimeSinceLoad;

		if (CallableInterstitial.Obj != null)
		{
			CallableInterstitial.Obj.OnShowInterstitial -= StopTrackingTimeSinceLoad;
		}

		AlertManager.OnAlertWithButtonShown -= StopTrackingTimeSinceLoad;
		_stopTrackingTimeSinceStartLoad = true;
	}

	//some of the load things are delayed,so this property is needed to check all screen and asset ready load 
	public bool ReadyToCloseLoadingScene
	{
		get { return (GetNumLoadedUnits() == TOTAL_LOAD_TIME_UNITS); }
	}

	void Update()
	{
		int numLoaded = GetNumLoadedUnits();

		// if the progress bar is halfway, we start checking for interstitials to actually show so that we can delay until something is ready to show!
		if (numLoaded >= TOTAL_LOAD_TIME_UNITS - _loadTimesRatios[LoadingPhase.PROGRESS_BAR_OFFSET] && numLoaded < TOTAL_LOAD_TIME_UNITS)
		{
			float progress = _progress[LoadingPhase.PROGRESS_BAR_OFFSET];
			if (progress < 0.5f || !_waitForInterstitialComplete) // the interstital is not yet showing, or there isn't one
			{
				// fake some progress - this corresponds to 10% of 10% (by default) - that goes down on each bar as it gets closer to full
				LoadingScreenEventHandler(LoadingPhase.PROGRESS_BAR_OFFSET, Mathf.Clamp01(progress + Mathf.Max(0.05f, 0.1f * (1f - progress))));

				if (GetNumLoadedUnits() == TOTAL_LOAD_TIME_UNITS)
				{
					// this will also try to check if we're ready to go to the main screen, since we just loaded it
					GameClass.Obj.CheckForDataAndAssetsLoadComplete();
				}
			}
		}

		// without an internet connection there is no point tracking slow loads
		if (_stopTrackingTimeSinceStartLoad == false && Application.internetReachability == NetworkReachability.NotReachable)
		{
			_stopTrackingTimeSinceStartLoad = true;
		}

		// handle long waits
		if (_stopTrackingTimeSinceStartLoad == false && Time.time > 45)
		{
			string incompletePhases = string.Empty;
			foreach (KeyValuePair<LoadingPhase, float> kvp in _progress)
			{
				if (kvp.Value < 1f)
				{
					incompletePhases += kvp.Key + ",";
				}
			}

			int numSlowLoads = PlayerPrefs.HasKey(NUM_SLOW_LOADS_KEY) ? PlayerPrefs.GetInt(NUM_SLOW_LOADS_KEY) + 1 : 1;
			PlayerPrefs.SetInt(NUM_SLOW_LOADS_KEY, numSlowLoads);
			int numSlowLoadsToTrackBeforeStoppingSendingData = 5;

			if (numSlowLoads <= numSlowLoadsToTrackBeforeStoppingSendingData && GameClass.Obj != null)
			{
				GameClass.HandleError("Loading screen incomplete phases after " + 45 + " seconds: " + incompletePhases + ", failed:" + numSlowLoads, true);
			}

			_stopTrackingTimeSinceStartLoad = true;
		}

		if (GameClass.Obj != null)
		{
			// manually let GameClass know we're active so it doesn't retry during loading
			GameClass.Obj.CheckForRetryDownloadData();
		}
	}

	public void LoadingScreenEventHandler(LoadingPhase inPhase, float inProgress)
	{
		if (_progress[inPhase] < 1f) // don't do any loading progress checking if we're already done
		{
			// never set progress for a phase over 1
			_progress[inPhase] = Mathf.Min(1f, inProgress);
			UpdateProgressBar();

			// if we're done with the content and a interstitial is already in place, wait a frame before showing the interstitial so it has a chance to appear
			if (inProgress == 1f && inPhase != LoadingPhase.PROGRESS_BAR_OFFSET && GetNumLoadedUnits() >= TOTAL_LOAD_TIME_UNITS - _loadTimesRatios[LoadingPhase.PROGRESS_BAR_OFFSET] && CallableInterstitial.Obj != null)
			{
				StartCoroutine(TryShowInterstitialAfterOneFrame());
			}
		}
	}

	IEnumerator TryShowInterstitialAfterOneFrame()
	{
		yield return null;
		CallableInterstitial.Obj.TryShowInterstitial(true); // just shows the interstitial if one is ready, before the continue stage
	}

	private void StopWaitingForInterstitial()
	{
		CallableInterstitial.Obj.OnHideCompleteEvent -= StopWaitingForInterstitial;
		CallableInterstitial.Obj.OnFailedToLoadEvent -= StopWaitingForInterstitial;
		_waitForInterstitialComplete = false;
	}

	int GetNumLoadedUnits()
	{
		int numLoaded = 0;
		foreach (KeyValuePair<LoadingPhase, float> kvp in _progress)
		{
			// add up all loaded steps so far
			if (kvp.Value >= 1)
			{
				numLoaded += _loadTimesRatios[kvp.Key];
			}
			else
			{
				numLoaded += (int)(_loadTimesRatios[kvp.Key] * kvp.Value);
			}
		}

		return numLoaded;
	}

	private void UpdateProgressBar()
	{
		int numLoadedUnits = GetNumLoadedUnits();
		float progress = (numLoadedUnits == TOTAL_LOAD_TIME_UNITS) ? 1 : ((float)numLoadedUnits) / ((float)TOTAL_LOAD_TIME_UNITS);
		_progressBar.value = progress;
	}

    public Canvas LoadingScreenCanvas {
        get {
            return _alertCanvas;
        }
    }

    public void YouAreAboutToDie()
    {
		// if everything succeeds after this, log to let us know we don't need to fix or investigate problems with major slow downs for people
		if (PlayerPrefs.HasKey(NUM_SLOW_LOADS_KEY))
		{
			GameClass.HandleError("Loading succeeded after " + PlayerPrefs.GetInt(NUM_SLOW_LOADS_KEY) + " slow loads.", true);
			PlayerPrefs.DeleteKey(NUM_SLOW_LOADS_KEY);
		}
		
		// must do this before unloading the asset
		Sprite s = _loadingScreenBg.sprite;
		_loadingScreenBg.sprite = null; // don't unload the texture in here, call the method directly, hence null
		Resources.UnloadAsset(s);
		
		Scene mainScene = SceneManager.GetSceneByName("main");

		for (int i = _alertCanvas.transform.childCount - 1; i >= 0; i--)
		{
			GameObject child = _alertCanvas.transform.GetChild(i).gameObject;
			// move directly to main, then it doesn't do any arrangement things we don't want, like scaling/positioning
			child.transform.SetParent(null);
			SceneManager.MoveGameObjectToScene(child, mainScene);

			child.transform.SetParent(GameController.Obj.AlertCanvas.transform);
			
			child.transform.localScale = Vector3.one;
			RectTransform rt = child.GetComponent<RectTransform>();
			rt.offsetMin = rt.offsetMax = Vector2.zero;
		}

		Obj = null;
    }

    public void ShowQuitAlert() {
       AlertManager.ShowAlertYesNo(Loc.T("Do you want to exit ZEN KOI?", "IDS_QUIT_GAME_MESSAGE", "ZEN KOI"), Loc.T("Quit Game?", "IDS_QUIT_GAME_TITLE"), AlertClass.Type.ALERT_WARNING, QuitGameAlertCloseHandler, null);
    }

    private void QuitGameAlertCloseHandler() {
      Application.Quit();
    }
}
