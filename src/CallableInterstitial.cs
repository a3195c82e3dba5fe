/*
 * Fetches a full-screen image chosen by the server, caches its bytes, and fades it in and out over
 * the UI, with progress tracked in _currentState. LoadInterstitialData builds a request that lists
 * the files already cached and starts LoadImageAndStack. That coroutine either builds the sprite
 * and sets IsLoaded within three seconds, or resets and raises OnFailedToLoadEvent.
 * TryShowInterstitial then fades the image in at once or after loading. While the image is fully
 * shown, Update turns a tap into a fade-out, and when that finishes everything is reset and
 * OnHideCompleteEvent is raised.
 */
using lib.netsim;
using lib.utils;
using net.jLib.Extensions;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(UnityEngine.UI.Image))]
public class CallableInterstitial : EasyMonoBehaviour
{
    public delegate void CallableInterstitialEventHandler();

    public EventHandler OnShowInterstitial;

    public CallableInterstitial.CallableInterstitialEventHandler OnHideCompleteEvent;

    public CallableInterstitial.CallableInterstitialEventHandler OnFailedToLoadEvent;

    [UnityEngine.SerializeField]
    protected EasyMonoBehaviour _uiRectGroup;

    [UnityEngine.SerializeField]
    protected GameObject _closeButton;

    /// <summary>
    /// Set in Awake, so it refers to the most recently awakened instance.
    /// </summary>
    public static CallableInterstitial Obj;

    private UnityEngine.UI.Image _uiImage;

    private global::CallableInterstitial.InterstitialState _currentState;

    /// <summary>
    /// Cache entries are named with this prefix plus the filename the server returns; the same
    /// prefix is used to list them for the request.
    /// </summary>
    public const string IN_HOUSE_INTERSTITIAL_PREFIX = "server_ihi_";

    private Tween _tween;

    private string _url;

    private WWW _urlData;

    private Texture2D _interstitialTexture;

    /// <summary>
    /// Filled from a response header after a successful load and copied into
    /// StackProcessor.ScreenStack when the image itself is tapped; it stays null if the header was
    /// absent.
    /// </summary>
    private string _screenStackString;

    private string _adTypeID;

    /// <summary>
    /// Set by TryShowInterstitial during loading; the coroutine consumes and clears it once the
    /// image is ready.
    /// </summary>
    private bool _showOnLoaded;

    private const float TWEEN_FADE_IN_DURATION = 0.8f;

    private const float TWEEN_FADE_OUT_DURATION = 0.6f;

    private const float LOAD_TIMEOUT_DURATION = 3f;

    private const string STATUS_KEY = "status";

    private const string FILENAME_KEY = "zkfilename";

    private const string CONTENT_LENGTH_KEY = "content-length";

    private const string STACK_KEY = "zkstack";

    private const string AD_KEY = "zkAdType";

    /// <summary>
    /// True while loading or fading, but false when the image is loaded and waiting, and also when
    /// it is fully shown.
    /// </summary>
    public bool IsVisibleOrLoading
    {
        get
        {
            return this._currentState == global::CallableInterstitial.InterstitialState.IsFadingIn || this._currentState == global::CallableInterstitial.InterstitialState.IsFadingOut || this._currentState == global::CallableInterstitial.InterstitialState.IsLoading;
        }
    }

    public global::CallableInterstitial.InterstitialState State
    {
        get
        {
            return this._currentState;
        }
    }

    private void Awake()
    {
        CallableInterstitial.Obj = this;
        this._uiImage = base.GetComponent<UnityEngine.UI.Image>();
    }

    private void Start()
    {
        if (DeviceDetailsClass.Obj != null && DeviceDetailsClass.Obj.ContentScaleFactor == 2)
        {
            this._closeButton.GetComponent<UnityEngine.UI.Image>().sprite = UnityEngine.Resources.Load<Sprite>("closeButtonUp_2x");
        }
    }

    public void LoadInterstitialData(string inUid, int inScaleFactor)
    {
        // The cached names are joined with a percent-encoded pipe; a reply whose content-length is
        // zero or absent is then served from the cache under the returned filename.
        string[] cachedFilenamesByPrefix = LSGCache.GetCachedFilenamesByPrefix(CallableInterstitial.IN_HOUSE_INTERSTITIAL_PREFIX, true);
        this._url = string.Concat(new object[]
        {
            ServerInterfaceClass.RootURL,
            "GetInterstitial.php?csf=",
            inScaleFactor,
            "&uid=",
            inUid,
            "&lng=",
            lib.locale.Loc.Language,
            "&cachedFiles=",
            string.Join("%7C", cachedFilenamesByPrefix)
        });
        if (this._url != null)
        {
            this._urlData = new WWW(this._url);
            // Set before the coroutine starts so that TryShowInterstitial can defer a show while
            // the request runs.
            this._currentState = global::CallableInterstitial.InterstitialState.IsLoading;
            base.StartCoroutine(this.LoadImageAndStack(this._urlData, 3f));
        }
    }

    /// <summary>
    /// Shows at once when loaded; while loading it only records inShowOnLoaded, so passing false
    /// cancels an earlier deferred show. In any other state the call does nothing.
    /// </summary>
    public void TryShowInterstitial(bool inShowOnLoaded)
    {
        if (global::CallableInterstitial.InterstitialState.IsLoaded == this._currentState)
        {
            this.Show();
        }
        else if (global::CallableInterstitial.InterstitialState.IsLoading == this._currentState)
        {
            this._showOnLoaded = inShowOnLoaded;
        }
    }

    /// <summary>
    /// Listeners hear OnShowInterstitial before the fade starts; FadeTo moves IsLoaded to
    /// IsFadingIn.
    /// </summary>
    private void Show()
    {
        if (this.OnShowInterstitial != null)
        {
            this.OnShowInterstitial(this, EventArgs.Empty);
        }
        this.FadeTo(1f, 0.8f, lib.utils.Common.Transitions.EASE_IN);
    }

    /// <summary>
    /// Returns to Idle and frees the texture and the request, but leaves the tween and the image's
    /// sprite as they are. It runs after each failed load and each finished fade-out, so every
    /// showing needs a fresh LoadInterstitialData.
    /// </summary>
    public void RunTimeReset()
    {
        base.StopAllCoroutines();
        this._currentState = global::CallableInterstitial.InterstitialState.Idle;
        this._showOnLoaded = false;
        if (this._interstitialTexture != null)
        {
            UnityEngine.Object.Destroy(this._interstitialTexture);
            this._interstitialTexture = null;
        }
        if (this._urlData != null)
        {
            this._urlData.Dispose();
            this._urlData = null;
        }
        this._url = null;
        this._screenStackString = null;
        this._adTypeID = null;
    }

    private void DismissInterstitial()
    {
        this.FadeTo(0f, 0.6f, lib.utils.Common.Transitions.LINEAR);
    }

    /// <summary>
    /// Polls once per frame, adding Time.deltaTime toward the timeout; at 60 frames per second, 3
    /// seconds is about 180 polls.
    /// </summary>
    private System.Collections.IEnumerator LoadImageAndStack(WWW inUrl, float inTimeout)
    {
        float secondsSinceStartedLoad = 0f;
        bool failedToLoad = true;
        for (;;)
        {
            secondsSinceStartedLoad += Time.deltaTime;
            if (secondsSinceStartedLoad > inTimeout)
            {
                break;
            }
            if (inUrl.isDone)
            {
                Match match = null;
                if (inUrl.responseHeaders.ContainsKey("status"))
                {
                    // A 4xx code anywhere in the status header, or any WWW error, counts as
                    // failure.
                    match = Regex.Match(inUrl.responseHeaders["status"], "4\\d\\d");
                }
                bool flag = (match != null && !string.IsNullOrEmpty(match.Value)) || inUrl.error != null;
                if (!flag)
                {
                    int num = 0;
                    if (inUrl.responseHeaders.ContainsKey("content-length"))
                    {
                        // int.Parse throws if this header is not an integer.
                        num = int.Parse(inUrl.responseHeaders["content-length"]);
                    }
                    string filename = null;
                    // Without a filename header no texture is taken and the load fails.
                    if (inUrl.responseHeaders.ContainsKey("zkfilename"))
                    {
                        filename = inUrl.responseHeaders["zkfilename"];
                        // A nonzero length means the image came in the body; it is cached only if
                        // it decodes wider than 8 pixels. Otherwise the cached copy is used, with
                        // the same width check.
                        if (num != 0)
                        {
                            Texture2D texture = inUrl.texture;
                            if (texture != null && texture.width > 8)
                            {
                                if (!string.IsNullOrEmpty(filename))
                                {
                                    LSGCache.WriteIntoLSGCache(CallableInterstitial.IN_HOUSE_INTERSTITIAL_PREFIX + filename, inUrl.bytes);
                                }
                                this._interstitialTexture = texture;
                            }
                        }
                        else if (!string.IsNullOrEmpty(filename))
                        {
                            Texture2D texture2 = LSGCache.GenerateTexture2DFromCache(CallableInterstitial.IN_HOUSE_INTERSTITIAL_PREFIX + filename);
                            if (texture2 != null && texture2.width > 8)
                            {
                                this._interstitialTexture = texture2;
                            }
                        }
                        if (this._interstitialTexture != null)
                        {
                            failedToLoad = false;
                            this._currentState = global::CallableInterstitial.InterstitialState.IsLoaded;
                            Rect sourceRect = new Rect(0f, 0f, (float)this._interstitialTexture.width, (float)this._interstitialTexture.height);
                            // The sprite covers the whole texture and has a centred pivot.
                            this._uiImage.sprite = Sprite.Create(this._interstitialTexture, sourceRect, Vector2.one * 0.5f);
                            // A deferred show runs before the stack and ad-type headers are read;
                            // Show does not use them.
                            if (this._showOnLoaded)
                            {
                                this._showOnLoaded = false;
                                this.Show();
                            }
                            if (inUrl.responseHeaders.ContainsKey("zkstack"))
                            {
                                this._screenStackString = inUrl.responseHeaders["zkstack"];
                            }
                            if (inUrl.responseHeaders.ContainsKey("zkAdType"))
                            {
                                this._adTypeID = inUrl.responseHeaders["zkAdType"];
                            }
                        }
                    }
                }
                break;
            }
            yield return null;
        }
        // Reached on timeout, on an error response, or when no usable texture was found.
        if (failedToLoad)
        {
            this.RunTimeReset();
            if (this.OnFailedToLoadEvent != null)
            {
                this.OnFailedToLoadEvent();
            }
        }
        yield break;
    }

    /// <summary>
    /// Acts only while the image is fully shown. Any touch or left-button press is raycast at
    /// Input.mousePosition, and only the topmost hit counts; other hits are ignored. Dismissing
    /// moves the state to IsFadingOut, so a held touch dismisses only once.
    /// </summary>
    private void Update()
    {
        if (this._currentState == global::CallableInterstitial.InterstitialState.HasFadedInFully && (UnityEngine.Input.touchCount != 0 || UnityEngine.Input.GetMouseButtonDown(0)))
        {
            PointerEventData pointerEventData = new PointerEventData(UnityEngine.EventSystems.EventSystem.current);
            pointerEventData.position = UnityEngine.Input.mousePosition;
            List<RaycastResult> list = new List<RaycastResult>();
            UnityEngine.EventSystems.EventSystem.current.RaycastAll(pointerEventData, list);
            if (list.Count > 0)
            {
                if (list[0].gameObject == this._closeButton)
                {
                    this.CloseButtonTriggeredHandler();
                }
                else if (list[0].gameObject == base.gameObject)
                {
                    // Tapping the image reports value 1 and hands the response's screen stack to
                    // StackProcessor before fading out; the close button reports 0.
                    this.TrySendAnalytics(1L);
                    global::StackProcessor.ScreenStack = this._screenStackString;
                    this.DismissInterstitial();
                }
            }
        }
    }

    private void TrySendAnalytics(long inValue)
    {
        if (GameController.Obj.Analytics != null)
        {
            GameController.Obj.Analytics.LogEvent("Interstitial", this._adTypeID, string.Empty, inValue);
        }
    }

    /// <summary>
    /// Fades out in any state, but only a fully shown interstitial changes state here and later
    /// raises OnHideCompleteEvent.
    /// </summary>
    public void CloseButtonTriggeredHandler()
    {
        this.TrySendAnalytics(0L);
        this.DismissInterstitial();
    }

    /// <summary>
    /// Reuses one tween, deactivating it and resetting its duration and transition. Only
    /// HasFadedInFully and IsLoaded change state and attach a completion handler; in any other
    /// state the fade runs with no state change.
    /// </summary>
    private void FadeTo(float inAlpha, float inDuration, lib.utils.Common.Transitions inTransition)
    {
        if (this._tween != null)
        {
            this._tween.Deactivate();
            this._tween.RunTimeReset(this._uiRectGroup, inDuration, inTransition);
        }
        else
        {
            this._tween = new Tween(this._uiRectGroup, inDuration, inTransition, true);
        }
        this._tween.fadeTo(inAlpha);
        if (this._currentState == global::CallableInterstitial.InterstitialState.HasFadedInFully)
        {
            this._currentState = global::CallableInterstitial.InterstitialState.IsFadingOut;
            this._tween.OnComplete += this.HidingTweenCompleteHandler;
        }
        else if (this._currentState == global::CallableInterstitial.InterstitialState.IsLoaded)
        {
            this._currentState = global::CallableInterstitial.InterstitialState.IsFadingIn;
            this._tween.OnComplete += this.OnFadeInComplete;
        }
        this._tween.Activate();
    }

    private void OnFadeInComplete(object sender, EventArgs e)
    {
        // Removes itself so the shared tween does not call it again when fading out.
        this._tween.OnComplete -= this.OnFadeInComplete;
        this._currentState = global::CallableInterstitial.InterstitialState.HasFadedInFully;
    }

    private void HidingTweenCompleteHandler(object sender, EventArgs e)
    {
        this._tween.OnComplete -= this.HidingTweenCompleteHandler;
        // The reset happens before the event so listeners see Idle and can start a new load.
        this.RunTimeReset();
        if (this.OnHideCompleteEvent != null)
        {
            this.OnHideCompleteEvent();
        }
    }

    /// <summary>
    /// Normal cycle: Idle, IsLoading, IsLoaded, IsFadingIn, HasFadedInFully, IsFadingOut, then back
    /// to Idle through RunTimeReset; a failed load goes straight back to Idle.
    /// </summary>
    public enum InterstitialState
    {
        Idle,
        IsLoading,
        IsLoaded,
        IsFadingIn,
        HasFadedInFully,
        IsFadingOut
    }
}
