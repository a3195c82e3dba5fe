/*
 * Base behaviour for popups: it fades the CanvasGroup in and out, slides the listed buttons in
 * from alternating screen edges, drops the title into place, and pauses or resumes the pond while
 * popups are open. Show initialises once, then either snaps everything to its shown state or
 * starts the Fade and button coroutines. StartHide runs the reverse and ends in OnFadeOutComplete,
 * which resets positions and deactivates the object. Fade and the button coroutines share
 * _timeProgressed, so a fade that was cut short resumes from the point it had reached instead of
 * starting over. Subclasses hook in by overriding Initialise, Fade and the fade-complete
 * callbacks.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using lib.utils;

/// <summary>
/// The CanvasGroup must exist because canvasGroup fetches it lazily and every fade writes its
/// alpha.
/// </summary>
[RequireComponent (typeof (CanvasGroup))]
public class PopupBaseClass : MonoBehaviour {

    /// <summary>
    /// Slide-in timing in seconds: button i starts at 0.2 + 0.07 * i, so four buttons start at 0.2,
    /// 0.27, 0.34 and 0.41, and each slide lasts 0.4.
    /// </summary>
    private const float BUTTON_SLIDE_IN_TIME = 0.4f;
    private const float BUTTON_SLIDE_IN_START = 0.2f;
    private const float BUTTON_SLIDE_IN_DELAY = 0.07f;

    /// <summary>
    /// StartHide indexes this table by button position, so it needs one entry per button in
    /// _buttonList.
    /// </summary>
    private static float[] BUTTON_SLIDE_OUT_DELAY = { 0.0333f, 0.1333f, 0.2333f, 0.26667f}; //MAGIC NUMBER / MAX_BUTTONS = 4

    protected const float   DEFAULT_FADE_IN_TIME = 0.401f; // 0.401 >= 0.35s + (0.04f * 1.4f)
    protected const float   CHILD_FADE_OUT_TIME = 0.35f;
    protected const Common.Transitions CHILD_FADE_TRANSITION = Common.Transitions.EASE_OUT;

    protected const float   BACKGROUND_FADE_OUT_TIME = 0.402f; // 0.402 >= 0.34f + (0.2f * 0.4f) + 0.02f
    protected const Common.Transitions BACKGROUND_FADE_OUT_TRANSITION = Common.Transitions.LINEAR;

    [SerializeField] protected Text                     _title;
    [SerializeField] protected Text                     _subtitle;
    [SerializeField] protected RipplingButtonClass      _closeButton;
    protected HeaderPremiumCurrencyClass                _pearlBox;

    /// <summary>
    /// Order matters: even indices enter and leave on the left, odd ones on the right, and the
    /// index sets each button's delay.
    /// </summary>
    protected List<Button>                              _buttonList = new List<Button>();
    
    protected CanvasGroup                               _canvasGroup;
    protected delegate void PopupFadeCompleteEventHandler();

    private EasyMonoBehaviour                           _titleEasyMono;
    private float                                       _titleInPositionY;
    private float                                       _titleOutPositionY;

    /// <summary>
    /// Seconds already elapsed in the current or interrupted fade. Fade writes it, the button
    /// coroutines subtract it from their delays, and the fade-complete handlers reset it to 0.
    /// </summary>
    private float                                       _timeProgressed = 0f;
    /// <summary>
    /// Makes Initialise run only on the first Show, so its listeners are added only once.
    /// </summary>
    private bool										_hasInit = false;

    #region Public Methods
    protected virtual void Initialise() {
        _hasInit = true;

        if (_pearlBox != null) {
            _pearlBox.Initialise();
        }

        if (_title != null) {
            // The title needs an EasyMonoBehaviour so its alpha and y can be tweened, and one is
            // added if it is missing.
            _titleEasyMono = _title.GetComponent<EasyMonoBehaviour>();
            if (_titleEasyMono == null) {
                _titleEasyMono = _title.gameObject.AddComponent<EasyMonoBehaviour>();
            }

            // The authored y is the resting position, and the hidden position is offset from it,
            // e.g. by about 40 units for an internal height of 960.
            _titleInPositionY = _titleEasyMono.y;
            _titleOutPositionY = _titleInPositionY + (0.041667f * DeviceDetailsClass.Obj.InternalHeight); // 1/24
        }

        if (_closeButton != null) {
            // Hiding starts when the ripple animation ends, not on the click itself; the click
            // only reaches the shared click handler.
            _closeButton.RippleEndEvent = CloseButtonHandler;
            _closeButton.onClick.AddListener(GameController.Obj.GenericButtonClickHandler);
        }

        ResetPositionsAndAlphas();
    }

    /// <summary>
    /// Also makes sure every listed button has an EasyMonoBehaviour, which AnimateInButtons and the
    /// instant branch of Show fetch without a null check.
    /// </summary>
    private void ResetPositionsAndAlphas() {
        canvasGroup.alpha = 0f;

        if (_titleEasyMono != null) {
            _titleEasyMono.alpha = 0f;
            _titleEasyMono.y = _titleOutPositionY;
        }

        int numButtons = _buttonList.Count;
        for (int i = 0; i < numButtons; i++) {
            EasyMonoBehaviour easyComponent = _buttonList[i].GetComponent<EasyMonoBehaviour>();
            if (easyComponent == null) {
                easyComponent = _buttonList[i].gameObject.AddComponent<EasyMonoBehaviour>();
            }
            // One screen width to the left for even indices and to the right for odd ones: button
            // 0 left, 1 right, 2 left.
            easyComponent.x = (i % 2 == 0) ? -DeviceDetailsClass.Obj.InternalWidth : DeviceDetailsClass.Obj.InternalWidth;
        }
    }

    public virtual void Show(float inFadeTime = DEFAULT_FADE_IN_TIME) {
        // Activated first because coroutines can only be started on an active object.
        gameObject.SetActive(true);

        //If the popup hasn't been shown yet...
		if (!_hasInit) {
			Initialise();
		}

        PopupWillPauseGame();
        GameController.Obj.Analytics.LogScreen(gameObject.name);

        // Snaps to the shown state when no fade is wanted, or when a fade had progressed and alpha
        // already reads full. A popup that is already fully shown with _timeProgressed at 0
        // matches neither branch, so nothing moves.
        if (inFadeTime == 0f || (_timeProgressed != 0f && canvasGroup.alpha >= 1f)) {
            StopAllCoroutines();
            canvasGroup.alpha = 1;

            if (_titleEasyMono != null) {
                _titleEasyMono.y = _titleInPositionY;
                _titleEasyMono.alpha = 1;
            }

            int numButtons = _buttonList.Count;
            for (int i = numButtons - 1; i >= 0; i--) {
                _buttonList[i].GetComponent<EasyMonoBehaviour>().x = 0f;
            }

            OnFadeInComplete();
        } else if (canvasGroup.alpha < 1f) {
            // Stops earlier coroutines first so a running fade out or slide does not compete with
            // this fade in.
            StopAllCoroutines();

            int numButtons = _buttonList.Count;
            for (int i = 0; i < numButtons; i++) {
                StartCoroutine(AnimateInButtons(_buttonList[i], i, BUTTON_SLIDE_IN_START + (BUTTON_SLIDE_IN_DELAY * i), BUTTON_SLIDE_IN_TIME));
            }

            // The background fade has no delay, and OnFadeInComplete runs when it ends.
            StartCoroutine(Fade(1f, 0f, inFadeTime, Common.Transitions.EASE_IN, OnFadeInComplete));

            if (_titleEasyMono != null) {
                // The title animates only from the hidden state. Its alpha and y tween in parallel
                // over 0.3s, starting once inFadeTime has passed.
                if (_titleEasyMono.alpha == 0f) {
                    EasyMonoBehaviour titleEasyComponent = _title.GetComponent<EasyMonoBehaviour>();
                    Tween titleFadeInTween = new Tween(titleEasyComponent, 0.3f, Common.Transitions.EASE_IN, true);
                    titleFadeInTween.delay = inFadeTime;
                    titleFadeInTween.fadeTo(1f);
                    titleFadeInTween.Activate();

                    Tween titleMoveInTween = new Tween(titleEasyComponent, 0.3f, Common.Transitions.LINEAR, true);
                    titleMoveInTween.delay = inFadeTime;
                    titleMoveInTween.moveY(_titleInPositionY);
                    titleMoveInTween.Activate();
                }
            }

        }
    }

    public void ShowImmediate() {
        Show(0f);
    }

    /// <summary>
    /// Pauses the pond only when the pond screen is active and the popup manager reports at least
    /// one active popup.
    /// </summary>
    protected virtual void PopupWillPauseGame() {
        if (GameController.Obj.screenNavigator.activeScreen is ScreenPondClass && PopupManagerClass.Obj.NumActivePopups > 0) {
            PondClass.Paused = true;
        }
    }

    public virtual void StartHide(float inFadeTime = BACKGROUND_FADE_OUT_TIME) {
        // Stops any fade in or slide before the active check, so they stop even if the object is
        // inactive.
        StopAllCoroutines();

        if (isActiveAndEnabled) {

            // Finishes at once when no fade is wanted, or when a fade had progressed and alpha
            // already reads zero.
            if (inFadeTime == 0f || (_timeProgressed != 0f && canvasGroup.alpha <= 0f)) {
                OnFadeOutComplete();
            } else {

                int numButtons = _buttonList.Count;
                for (int i = 0; i < numButtons; i++) {
                    StartCoroutine(AnimateOutButtons(_buttonList[i], i, BUTTON_SLIDE_OUT_DELAY[i], CHILD_FADE_OUT_TIME));
                }

                // The background always fades over BACKGROUND_FADE_OUT_TIME; inFadeTime only
                // chooses between an instant and an animated hide.
                StartCoroutine(Fade(0f, 0f, BACKGROUND_FADE_OUT_TIME, Common.Transitions.LINEAR, OnFadeOutComplete));
            }
        }
    }

    public void HideImmediate() {
        StartHide(0f);
    }
    #endregion


    #region Common
    protected virtual void CloseButtonHandler() {
        StartHide(BACKGROUND_FADE_OUT_TIME);
    }

    protected virtual IEnumerator Fade(float inTargetAlpha, float inDelay, float inTransitionDuration, Common.Transitions inTransition, PopupFadeCompleteEventHandler inOnComplete) {
		// Blocks input for the remaining fade time, e.g. 0 + 0.401 - 0 = 0.401s for a fresh
		// default fade in; EnableInput below lifts the block when the loop ends.
		GameController.Obj.DisableInput(inDelay + inTransitionDuration - _timeProgressed);
        
		// The start alpha is fixed at the opposite extreme instead of being read from the group,
		// so a resumed fade follows the same curve.
		float startAlpha = inTargetAlpha == 1f ? 0f : 1f;

        // Moving the start back by _timeProgressed resumes an interrupted fade: if 0.2s of a
        // 0.401s fade were done, only the remaining 0.201s are played.
        float start = Time.time - _timeProgressed;
        float delayedStart = start + inDelay;
        float end = delayedStart + inTransitionDuration;

        float now = Time.time;

        while (now < end) {
            // Virtual time advances by at most 0.05s per frame, so a 0.3s frame hitch counts as
            // 0.05s and slows the fade instead of skipping most of it.
            now += Mathf.Min(Time.deltaTime, 0.05f);

			if (now > delayedStart) {
				_timeProgressed = now - delayedStart;
				canvasGroup.alpha = Common.Transition(_timeProgressed, startAlpha, inTargetAlpha, inTransitionDuration, inTransition);
			}
            
            yield return null;
        }

        // Sets the exact target, because the last eased sample can fall short of it.
        canvasGroup.alpha = inTargetAlpha;
        GameController.Obj.EnableInput();

        if (inOnComplete != null) {
            inOnComplete();
        }
    }

    protected virtual void OnFadeInComplete() {
        _timeProgressed = 0f;
    }

    /// <summary>
    /// Resets the elapsed time and the hidden positions, then deactivates the object. The pond is
    /// unpaused only when the pond screen is active and no popups remain.
    /// </summary>
    protected virtual void OnFadeOutComplete() {
        _timeProgressed = 0f;

        ResetPositionsAndAlphas();
        
        gameObject.SetActive(false);
        
        //Check if we should unpause the game.
        if (GameController.Obj.screenNavigator.activeScreen is ScreenPondClass && PopupManagerClass.Obj.NumActivePopups == 0) {
            PondClass.Paused = false;
        }
    }

    protected IEnumerator AnimateInButtons(Button inButton, int inButtonIndex, float inDelay, float inTransitionDuration) {
        // Time already spent by a resumed fade comes off the delay. If that goes below zero, the
        // overshoot shortens the slide, with a floor of 0: a delay of 0.2 with 0.3 elapsed gives a
        // delay of -0.1 and a 0.3s slide instead of 0.4s.
        inDelay -= _timeProgressed;
        
        if (inDelay < 0f) {
            inTransitionDuration += inDelay;
            if (inTransitionDuration < 0f) {
                inTransitionDuration = 0f;
            }
        }
        
        // Uses unscaled time, unlike Fade, so slides ignore Time.timeScale.
        float start = Time.unscaledTime;
        float delayedStart = start + inDelay;

        float end = delayedStart + inTransitionDuration;

        float now = start;

        // Get the components
        EasyMonoBehaviour easyComponent = inButton.GetComponent<EasyMonoBehaviour>();

        //Loop.
        while (now < end) {
            now = Time.unscaledTime;

            if (now > delayedStart) {
                float dt = now - delayedStart;
                float startX = (inButtonIndex % 2 == 0) ? -DeviceDetailsClass.Obj.InternalWidth : DeviceDetailsClass.Obj.InternalWidth;
                easyComponent.x = Common.Transition(dt, startX, 0f, inTransitionDuration, Common.Transitions.EASE_OUT);
            }
            yield return null;
        }

        // Lands exactly on 0 whatever the last eased sample was.
        easyComponent.x = 0f;
    }
    
    protected IEnumerator AnimateOutButtons(Button inButton, int inButtonIndex, float inDelay, float inTransitionDuration) {
        inDelay -= _timeProgressed;

        if (inDelay < 0f) {
            inTransitionDuration += inDelay;
            if (inTransitionDuration < 0f) {
                inTransitionDuration = 0f;
            }
        }

        float start = Time.unscaledTime;
        float delayedStart = start + inDelay;

        float end = delayedStart + inTransitionDuration;

        float now = start;

        // Get the components
        EasyMonoBehaviour easyComponent = inButton.GetComponent<EasyMonoBehaviour>();
        // Unlike the slide in, this adds the component if it is missing.
        if (easyComponent == null) {
            easyComponent = inButton.gameObject.AddComponent<EasyMonoBehaviour>();
        }

        //Loop.
        while (now < end) {
            now = Time.unscaledTime;

            if (now > delayedStart) {
                float dt = now - delayedStart;
                float endX = (inButtonIndex % 2 == 0) ? -DeviceDetailsClass.Obj.InternalWidth : DeviceDetailsClass.Obj.InternalWidth;
                easyComponent.x = Common.Transition(dt, 0f, endX, inTransitionDuration, Common.Transitions.EASE_OUT);
            }
            yield return null;
        }

        // Ends parked off screen on the button's own side, matching ResetPositionsAndAlphas.
        float slideOutToX = (inButtonIndex % 2 == 0) ? -DeviceDetailsClass.Obj.InternalWidth : DeviceDetailsClass.Obj.InternalWidth;
        easyComponent.x = slideOutToX;
    }

    /// <summary>
    /// Fetched once and cached; RequireComponent makes sure it exists.
    /// </summary>
    private CanvasGroup canvasGroup {
        get {
            if (_canvasGroup == null) {
                _canvasGroup = GetComponent<CanvasGroup>();
            }
            return _canvasGroup;
        }
    }

    public RipplingButtonClass CloseButton {
        get {
            return _closeButton;
        }
    }
    #endregion

}
