/*
 * Boots the game through a coroutine started from Awake. It publishes itself as the static Obj,
 * takes over the event system, and moves UI and root objects from an additively loaded scene into
 * the "main" scene. It then configures analytics and in-app purchasing, reporting progress through
 * LoadingScreenEvent before raising OnAwakeCoroutineCompleted. The screen navigator and popup
 * manager are looked up only when GameClass raises StartGameEvent, so GetPopup and screenNavigator
 * depend on that having happened. Each frame Update records the last click, recovers from input
 * left disabled too long, and drives the game, audio and ads.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// Assigned at the start of AwakeCoroutine, so it stays null until this component has woken.
    /// </summary>
    public static GameController Obj;
    public const int InternalWidth = 570;
    public const int InternalHeight = 760;
    /// <summary>
    /// Caps the time one frame adds to the input-disabled accumulator, so a single long stall
    /// counts as at most 0.05 seconds.
    /// </summary>
    public const float MAX_TRANSITION_DT = 0.05f;
    public static LoadingScreenEventHandler LoadingScreenEvent;
    public static System.EventHandler OnAwakeCoroutineCompleted;

    public Canvas ScreenCanvas;//Screens like map, shop, collection, etc
    public Canvas PopupCanvas;//Pop-ups "taking control of the screen"
    public Canvas AlertCanvas;
    [SerializeField] PondClass _pondObj = null;
    [SerializeField] IAP _iapObj = null;
    [SerializeField] GoogleAnalyticsV4 _googleAnalyticsObj = null;
    [SerializeField] EventSystem _inputSystem = null;
    /// <summary>
    /// Grows in Update while input is disabled and is compared against
    /// _inputDisabledExpectedDuration plus two seconds.
    /// </summary>
    float _inputDisabledTimeAccumulator = 0f;
    float _inputDisabledExpectedDuration = 0f;
    string _guiFrameString = string.Empty;
    Vector3 _lastTouchPosition;
    ScreenNavigator _screenNavigator;
    PopupManagerClass _popupManager;
    GameClass _game;
    DecoratorManagerClass _decorationManager;

    void Awake()
    {
        // Awake cannot yield, so setup runs as a coroutine; this lets it yield a frame after each
        // loading screen progress report.
        StartCoroutine(AwakeCoroutine());
    }

    IEnumerator AwakeCoroutine()
    {
        Obj = this;

        // Makes this scene's EventSystem the current one, so enabling or disabling _inputSystem
        // controls UI input.
        if (EventSystem.current != _inputSystem)
        {
            EventSystem.current = _inputSystem;
        }

        SceneManager.SetActiveScene(gameObject.scene);
        

        _game = GameClass.Obj;
        PondClass.Initialise(_pondObj);

        //the 'main' scene is used here as destination scene for game objects from the additively loaded scene
        var mainScene = SceneManager.GetSceneByName("main");
        foreach(var target in MainSceneAdditiveLoadHelper.ScreenCanvasChildrenVariants)
        {
            //Store the current parameters/settings of the target related to its parent
            //the intended purpose of this operation is to set a new parent of a RectTransform in such a way that the RectTransform keeps these parameters/settings
            Vector2 anchoredPosition = target.anchoredPosition;
            Vector3 anchoredPosition3D = target.anchoredPosition3D;
            Vector2 anchorMax = target.anchorMax;
            Vector2 anchorMin = target.anchorMin;
            Vector2 offsetMax = target.offsetMax;
            Vector2 offsetMin = target.offsetMin;
            Vector2 pivot = target.pivot;
            Vector2 sizeDelta = target.sizeDelta;
            Vector3 localPosition = target.localPosition;
            Quaternion localRotation = target.localRotation;
            Vector3 localScale = target.localScale;

            //unparent target before moving it to another scene
            target.SetParent(null);

            // Only root objects can be moved between scenes, which is why the target was
            // unparented first.
            SceneManager.MoveGameObjectToScene(target.gameObject, mainScene);

            //move the target back from the old parent to the new parent
            target.SetParent(ScreenCanvas.transform);

            //re-apply the stored parameter values
            target.anchoredPosition = anchoredPosition;
            target.anchoredPosition3D = anchoredPosition3D;
            target.anchorMax = anchorMax;
            target.anchorMin = anchorMin;
            target.offsetMax = offsetMax;
            target.offsetMin = offsetMin;
            target.pivot = pivot;
            target.sizeDelta = sizeDelta;
            target.localPosition = localPosition;
            target.localRotation = localRotation;
            target.localScale = localScale;
        }

        foreach (var target in MainSceneAdditiveLoadHelper.RootLevelGameObjectVariants)
        {
            if (target.transform.parent == null)//if parent is null then its a root level game object
            {
                SceneManager.MoveGameObjectToScene(target, mainScene);
            }
        }

        // The moved objects now belong to the main scene, so they survive unloading the additive
        // one.
        MainSceneAdditiveLoadHelper.UnloadAdditiveScene();

        // A platform interface error is passed to HandleError and setup then carries on.
        string platformInterfaceError = PlatformInterfaceClass.Error;

        if (!string.IsNullOrEmpty(platformInterfaceError))
        {
            GameClass.HandleError(platformInterfaceError, false);
        }

        //Analytics
        string analyticsID = "UA-00000000-1";

        // Android and iOS share one tracking code, while other platforms get a separate one.
        _googleAnalyticsObj.androidTrackingCode = analyticsID;
        _googleAnalyticsObj.IOSTrackingCode = analyticsID;
        _googleAnalyticsObj.otherTrackingCode = "UA-00000000-2";
        _googleAnalyticsObj.productName = "ZenKoi";
        _googleAnalyticsObj.bundleIdentifier = Application.bundleIdentifier;
        _googleAnalyticsObj.bundleVersion = Version;
        _googleAnalyticsObj.dispatchPeriod = 5;
        _googleAnalyticsObj.sampleFrequency = 100;
        _googleAnalyticsObj.logLevel = GoogleAnalyticsV4.DebugMode.VERBOSE;
        _googleAnalyticsObj.anonymizeIP = false;
        _googleAnalyticsObj.UncaughtExceptionReporting = false;
        _googleAnalyticsObj.sendLaunchEvent = false;
        _googleAnalyticsObj.dryRun = false;
        _googleAnalyticsObj.sessionTimeout = 1800;//if they're gone for more than 30 mins, consider that a new session
        _googleAnalyticsObj.enableAdId = true;

        //IAP
        IAP.Initialise(_iapObj);

        if (LoadingScreenEvent != null)
        {
            // Progress 0 and 1 bracket this phase; each report is followed by one yielded frame so
            // the loading screen can redraw.
            LoadingScreenEvent(LoadingPhase.GAME_CONTROLLER_AWAKE, 0f);
            yield return null;
        }

        _game.Deactivated = false;

        float startTime = 0f;
        float elapsedTime = 0f;
        startTime = Time.realtimeSinceStartup;
        // The sprite load is timed with real time rather than game time, and the duration is
        // written to the log.
        AssetBundles.AssetBundleManager.LoadSprite("zkassets", "panelIconCollectionAlert", false);
        elapsedTime = Time.realtimeSinceStartup - startTime;
        Debug.Log("Finished loading asset carpeMobileUI->panelIconCollectionAlert in " + elapsedTime + " seconds");

        _decorationManager = new DecoratorManagerClass();

        _game.InitialiseAnalytics();
        
        if (LoadingScreenEvent != null)
        {
            LoadingScreenEvent(LoadingPhase.GAME_CONTROLLER_AWAKE, 1f);
            yield return null;
        }

        // Removing before adding keeps the handler subscribed exactly once even if this runs
        // again.
        GameClass.Obj.StartGameEvent -= StartGameHandler;
        GameClass.Obj.StartGameEvent += StartGameHandler;

        if (OnAwakeCoroutineCompleted != null)
        {
            // Raised last, after every setup step and the StartGameEvent subscription are done.
            OnAwakeCoroutineCompleted(this, System.EventArgs.Empty);
        }
    }
    
    void OnApplicationPause(bool pauseStatus)
    {
        // Pausing marks the game deactivated and runs a communications check; resuming only clears
        // the flag.
        _game.Deactivated = pauseStatus;
        if (pauseStatus)
        {
            GameClass.Obj.CommunicationsTickCheck();
        }
    }

    void OnApplicationQuit()
    {
        _game.Deactivated = true;
        // Runs the communications check before the process is killed.
        GameClass.Obj.CommunicationsTickCheck();
        System.Diagnostics.Process.GetCurrentProcess().Kill();
    }

    /// <summary>
    /// Waits inNumFramesToWait frames (zero means no wait). If an interstitial is visible or
    /// loading, clearing is deferred until it hides or fails to load.
    /// </summary>
    public IEnumerator WaitAndClearLoadingScreen(int inNumFramesToWait)
    {
        for(int i = 0; i < inNumFramesToWait; i++)
            yield return null;

        if (CallableInterstitial.Obj != null && CallableInterstitial.Obj.IsVisibleOrLoading)
        {
            CallableInterstitial.Obj.OnHideCompleteEvent += ClearLoadingScreenAndTryProcessStack;
            CallableInterstitial.Obj.OnFailedToLoadEvent += ClearLoadingScreenAndTryProcessStack;
        }
        else
        {
            GameClass.Obj.ClearLoadingScreen();
            StackProcessor.TryProcessScreenStack();
        }
    }

    private void ClearLoadingScreenAndTryProcessStack()
    {
        // Both events are unsubscribed here, so the clearing runs once, whichever event fires
        // first.
        CallableInterstitial.Obj.OnHideCompleteEvent -= ClearLoadingScreenAndTryProcessStack;
        CallableInterstitial.Obj.OnFailedToLoadEvent -= ClearLoadingScreenAndTryProcessStack;
        GameClass.Obj.ClearLoadingScreen();
        StackProcessor.TryProcessScreenStack();
    }
    void StartGameHandler(object Sender, System.EventArgs e)
    {
        GameClass.CurrentCStep = 7;
        GameClass.Obj.StartGameEvent -= StartGameHandler;
        _lastTouchPosition = new Vector3(10f, 10f);
        _screenNavigator = ScreenCanvas.GetComponent<ScreenNavigator>();
        _popupManager = PopupCanvas.GetComponent<PopupManagerClass>();
        _popupManager.Initialise();
    }

    /// <summary>
    /// The accumulator is not reset here; Update keeps adding to it while the EventSystem is
    /// disabled.
    /// </summary>
    public void DisableInput(float inExpectedDuration)
    {
        _inputDisabledExpectedDuration = inExpectedDuration;
        _inputSystem.enabled = false;
        AndroidBackButtonHandler.IsInputEnabled = false;
    }

    public void EnableInput()
    {
        // Resetting the accumulator lets the next DisableInput start timing from zero.
        if(_inputDisabledTimeAccumulator != 0f)
        {
            _inputDisabledTimeAccumulator = 0f;
        }
        _inputSystem.enabled = true;
        AndroidBackButtonHandler.IsInputEnabled = true;
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))//Left mouse click
        {
            _lastTouchPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        }

        if (!_inputSystem.enabled)
        {
            // With an expected duration of 1, input is forced back on once the accumulator exceeds
            // 3; at the 0.05 cap per frame that takes more than 60 frames.
            if(_inputDisabledTimeAccumulator > _inputDisabledExpectedDuration + 2f)
            {
                EnableInput();
                GameClass.HandleError("Input disabled for too long without re-enabling. This shouldn't be happening. Expected duration:" + _inputDisabledExpectedDuration, true);
            }
            else
            {
                _inputDisabledTimeAccumulator += Mathf.Min(Time.deltaTime, MAX_TRANSITION_DT);
            }
        }

        _game.FrameUpdate();

        // Audio advances by the frame time clamped to Unity's maximum delta time.
        AudioClass.AdvanceTime(Mathf.Min(Time.deltaTime, Time.maximumDeltaTime));

        // AdsManager may not exist, so ads are updated only when it does.
        if (AdsManager.Obj != null)
        {
            AdsManager.Obj.FrameUpdate(GameClass.Obj.InternetReachable);
        }
    }

    public void DebugAppend(string line)
    {
        // Builds up a newline-separated text buffer, one appended line per call.
        _guiFrameString = _guiFrameString + "\n" + line;
    }

    public Vector3 LastTouchPosition
    {
        get { return _lastTouchPosition; }
    }

    public GoogleAnalyticsV4 Analytics
    {
        get { return _googleAnalyticsObj; }
    }

    public ScreenNavigator screenNavigator
    {
        get { return _screenNavigator; }
    }

    /// <summary>
    /// Forwards to the popup manager, which is set only by StartGameHandler.
    /// </summary>
    public PopupBaseClass GetPopup(string inName)
    {
        return _popupManager.GetPopup(inName);
    }

    public PopupBaseClass GetPopup(System.Type inType)
    {
        return _popupManager.GetPopup(inType);
    }

    public DecoratorManagerClass DecorationManager
    {
        get { return _decorationManager; }
    }

    public void GenericButtonClickHandler()
    {
        AudioClass.PlayAudioGroup("button");
    }

    public static string Version
    {
        get {return "1.10.9"; }
    }

}
