/*
 * Controls the gem crafting button on the pond screen. It pulses the button, shows or hides it,
 * overlays an offline symbol, and plays an energy-ball animation from the fish to the button each
 * time the current fish's gems raise PREY_EATEN. Initialise must run first, because it caches the
 * button, its EasyMonoBehaviour, the popup and the image that the other members use. When the
 * ball's tween completes, the ball goes back to a pool and the button pulses with a repeat count
 * chosen by GemsNeedToBeCrafted.
 */
using UnityEngine;
using lib.utils;
using AssetBundles;
using UnityEngine.UI;
using System;

public class GemCraftingButtonControllerClass : MonoBehaviour 
{
    private const float GEM_BUTTON_POND_SCREEN_OFFSET_X = 12f;                // the pixel distance between the gem button and the right side of the screen
    private const float GEM_BUTTON_POND_SCREEN_OFFSET_Y = 12f;               // the pixel distance between the gem button and the bottom of the screen
    private const float GEM_BUTTON_WIDTH = 66f;
    private const float GEM_BUTTON_HEIGHT = 66f;

    private PondClass _screenPond;
    private PopupLevelUnlockClass _popupGemCraftingScreen;
    private Image _gemButtonImage;

    GeneticsClass _currentFishGenetics;
    private Button _gemButton;
    private EasyMonoBehaviour _easyButton;
    private Tween _gemButtonScaleTween;
    private bool _gameplayVisible;
    private bool _uiVisible;
    private Pool<EasyMonoBehaviour> _energyBallPool;
    /// <summary>
    /// Origin passed to TransformPoint to get the fish's world position; _temp is a reused scratch
    /// vector.
    /// </summary>
    private Vector3 _zero;
    private Vector3 _temp;

    /// <summary>
    /// Set only through GemsNeedToBeCrafted, and read after each energy ball lands to choose the
    /// pulse repeat count.
    /// </summary>
    private bool _gemsNeedToBeCraftedSoPulsateTheGemButtonContinuously;
    private bool _showingOfflineSymbol;
    private UnityEngine.GameObject _offlineSymbol;

    public void Initialise(PondClass inScreenPond)
    {
        _screenPond = inScreenPond;
        // Goes through the setter so the new fish's PREY_EATEN subscription is made.
        CurrentFish = _screenPond.Fish;

        _energyBallPool = new Pool<EasyMonoBehaviour>();
        _zero = new Vector3();

        _gemButton = base.gameObject.GetComponent<Button>();
        _easyButton = base.gameObject.GetComponent<EasyMonoBehaviour>();
        // Adds EasyMonoBehaviour when it is missing, because the scale tweens and x/y positioning
        // work through it.
        if (_easyButton == null)
        {
            _easyButton = base.gameObject.AddComponent<EasyMonoBehaviour>();
        }

        _popupGemCraftingScreen = GameController.Obj.GetPopup("LevelUnlock").GetComponent<PopupLevelUnlockClass>();

        _gemButtonImage = _gemButton.gameObject.GetComponent<Image>();
    }

    public FishControlClass CurrentFish
    {
        set
        {
            // A null fish or unchanged genetics leaves the current subscription untouched.
            // Otherwise the old handler is detached before the new one is attached, so only one
            // fish drives the effect at a time.
            if (value != null && value.Genetics != _currentFishGenetics)
            {
                if (_currentFishGenetics != null)
                {
                    _currentFishGenetics.Gems.PREY_EATEN -= new EventHandler(GemPreyEaten);
                    _currentFishGenetics = null;
                }

                if (value != null && value.Genetics != null)
                {
                    _currentFishGenetics = value.Genetics;
                    _currentFishGenetics.Gems.PREY_EATEN += new EventHandler(GemPreyEaten);
                }
            }
        }
    }

    public void GemButtonTriggered()
    {
        PondClass.Obj.GemButtonTriggered();
        _popupGemCraftingScreen.Show(0.401f);
        AudioClass.Play("Zen_UI_Gem");
        ResetButtonPulsing();
    }

    private void GemPreyEaten(object sender, EventArgs e)
    {
        PlayGemPreyEatenEffect(); 
    }

    private void PlayGemPreyEatenEffect()
    {
        // A pooled ball is reused when one is available; otherwise a new one is built with its
        // sprite, parented to the screen pond and added to the pool.
        EasyMonoBehaviour energyBall = _energyBallPool.Get();
        if(energyBall == null)
        {
            energyBall = new GameObject().AddComponent<EasyMonoBehaviour>();
            energyBall.gameObject.name = "PreyEatenEnergyBall";

            Image sprite = energyBall.gameObject.AddComponent<Image>();
            sprite.sprite = AssetBundleManager.LoadSprite("zkassets", "energyBall");

            energyBall.transform.SetParent(ScreenPondClass.Obj.transform);
            energyBall.scaleXY = 0.5f;

            _energyBallPool.Add(energyBall, true);
        }

        energyBall.gameObject.SetActive(true);

        // Converts the fish's world origin to the screen pond's local space after subtracting the
        // camera's local x and y, so the ball starts where the fish is drawn.
        _temp = _screenPond.Fish.transform.TransformPoint(_zero);
        Transform cameraTransform = Camera.main.transform;
        _temp.x -= cameraTransform.localPosition.x;
        _temp.y -= cameraTransform.localPosition.y;
        _temp = ScreenPondClass.Obj.transform.InverseTransformPoint(_temp);
        energyBall.SetXY(_temp.x , _temp.y);

        // X moves linearly and Y eases in over the same second, so the ball travels a curved path
        // to the button; only the X tween carries the completion handler.
        Tween t1 = new Tween(energyBall, 1.0f, lib.utils.Common.Transitions.LINEAR, true);
        t1.moveX(GemCraftingButton.transform.localPosition.x);
        t1.OnComplete += new EventHandler(OnPlayGemPreyEatenEffectComplete);
        t1.Activate();

        Tween t2 = new Tween(energyBall, 1.0f, lib.utils.Common.Transitions.EASE_IN, true);
        t2.moveY(GemCraftingButton.transform.localPosition.y);
        t2.Activate();
    }

    private void OnPlayGemPreyEatenEffectComplete(object sender, EventArgs e)
    {
        Tween t = (Tween)sender;

        EasyMonoBehaviour c = t.Target;
        c.gameObject.SetActive(false);
        _energyBallPool.Release(c);

        // While gems need crafting, the pulse is restarted with repeat count 0; otherwise it is
        // restarted with 1.
        PulsateGemCraftingButton(_gemsNeedToBeCraftedSoPulsateTheGemButtonContinuously ? 0 : 1);
    }

    private void PulsateGemCraftingButton(int inRepeatCount = 1)
    {
        if (_gemButton != null)
        {
            // The old scale tween is stopped first so that two tweens never drive the button scale
            // at once.
            if (_gemButtonScaleTween != null)
            {
                _gemButtonScaleTween.Deactivate();
                _gemButtonScaleTween = null;
            }

            _gemButtonScaleTween = new Tween(_easyButton, 0.5f, lib.utils.Common.Transitions.EASE_OUT_BOUNCE, true);
            _gemButtonScaleTween.repeatDelay = 2.0f;
            // Each pulse starts the button at 1.25 scale and bounces it back to 1.0 over 0.5 s,
            // with 2 s between repeats.
            _easyButton.scaleX = 1.25f;
            _easyButton.scaleY = 1.25f;
            _gemButtonScaleTween.scaleTo(1.0f);
            _gemButtonScaleTween.repeatCount = inRepeatCount;

            _gemButtonScaleTween.Activate();
        }
    }

    public void ResetButtonPulsing()
    {
        // A pulse already under way gets repeatCount 1 so it can play out; one that has not
        // started is stopped and the scale is reset to 1 at once.
        if (_gemButtonScaleTween != null && !_gemButtonScaleTween.isComplete)
        {
            if (_gemButtonScaleTween.currentTime > 0.0f)
            {
                _gemButtonScaleTween.repeatCount = 1;
            }
            else
            {
                _gemButtonScaleTween.Deactivate();
                _easyButton.scaleXY = 1.0f;
            }
        }
    }

    public bool GemsNeedToBeCrafted
    {
        set
        {
            // Only a change of value acts, so setting true repeatedly does not restart the pulse.
            if (value != _gemsNeedToBeCraftedSoPulsateTheGemButtonContinuously)
            {
                _gemsNeedToBeCraftedSoPulsateTheGemButtonContinuously = value;
                if (_gemsNeedToBeCraftedSoPulsateTheGemButtonContinuously)
                {
                    PulsateGemCraftingButton(0);
                }
                else
                {
                    ResetButtonPulsing();
                }
            }
        }
    }

    public Button GemCraftingButton
    {
        get { return _gemButton;  }
    }

    public bool GameplayVisible
    {
        set
        {
            _gameplayVisible = value;
            // The image shows only when both flags are true. Both start false, so the button stays
            // hidden until both setters have been called with true.
            _gemButtonImage.enabled = _uiVisible && _gameplayVisible;

            // Any change to gameplay visibility hides the offline symbol.
            if (ShowingOfflineSymbol)
            {
                ShowingOfflineSymbol = false;
            }
        }
    }

    public bool UiVisible
    {
        set
        {
            _uiVisible = value;
            _gemButtonImage.enabled = _uiVisible && _gameplayVisible;
        }
    }

    public bool ShowingOfflineSymbol
    {
        get
        {
            return _showingOfflineSymbol;
        }

        set
        {
            // Also enters when asked to show while the symbol has not been built yet.
            if (_showingOfflineSymbol != value || _offlineSymbol == null && value == true)
            {
                _showingOfflineSymbol = value;
                // Built once, on first use, under the button's parent at the button's position, at
                // half scale and 0.3 alpha; later calls only toggle it.
                if (_showingOfflineSymbol && _offlineSymbol == null)
                {
                    _offlineSymbol = new GameObject();
                    var easyMonBehaviorScript = _offlineSymbol.AddComponent<EasyMonoBehaviour>();
                    easyMonBehaviorScript.transform.SetParent(_easyButton.transform.parent);
                    easyMonBehaviorScript.SetXY(_easyButton.x , _easyButton.y);
                    Image sprite = _offlineSymbol.AddComponent<Image>();
                    sprite.sprite = AssetBundleManager.LoadSprite("zkassets", "wifi-off");
                    easyMonBehaviorScript.scaleXY = 0.5f;
                    easyMonBehaviorScript.alpha = 0.3f;
                }

				_offlineSymbol.SetActive(_showingOfflineSymbol);
			}

        }
    }
}
