/*
 * The pond screen's header bar. It slides out of view and back, passes prey-hint calls to a child
 * component, and binds the level gauge to the fish's genetics. Show and Hide set the header
 * buttons, the Android back flag and the pond's info and gem-crafting UI, then call Move. Move
 * tweens the y position and blocks input while the header moves. On Show, input returns at 70%
 * progress; on Hide, at completion. Initialise must run first, because it records the shown
 * position from the current y.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using lib.utils;

public class ScreenPondHeaderClass : EasyMonoBehaviour
{
    /// <summary>
    /// Made interactable or not as a group by Show and Hide.
    /// </summary>
    [SerializeField]
    private Button[] _headerButtons;

    private const int HEADER_HEIGHT = 50;
    private const float ANIMATE_SECONDS = 1.0f;
    /// <summary>
    /// Hiding adds this to the shown y, and it also sets the speed: a full move of 62 takes
    /// ANIMATE_SECONDS.
    /// </summary>
    private const int RETRACT_HEIGHT = 62;

    private LevelGaugeClass _levelGauge;
    private HeaderPreyHintClass _preyHint;

    private float _extendedPosition;
    /// <summary>
    /// Created on the first animated move, then reset and reused.
    /// </summary>
    private Tween _moveTween = null;

    public void Initialise()
    {
        _levelGauge = GetComponentInChildren<LevelGaugeClass>();

        _preyHint = GetComponentInChildren<HeaderPreyHintClass>();
        _preyHint.Initialise();

        InitialiseGauges();
        // Whatever y holds now counts as the shown position, so Initialise should run while the
        // header is shown.
        _extendedPosition = y;
    }

    public void InitialiseGauges()
    {
        // The gauge is optional, and it is bound only when the pond has a fish.
        if (_levelGauge != null && PondClass.Obj.Fish != null)
        {
            _levelGauge.genetics = PondClass.Obj.Fish.Genetics;
        }
    }

    public LevelGaugeClass LevelGauge
    {
        get { return _levelGauge; }
    }

    public void DelayedChoosePreyHint(float inDelaySeconds = 1.0f)
    {
        _preyHint.DelayedChoosePreyHint(inDelaySeconds);
    }

    public void ChoosePreyHint()
    {
            _preyHint.ChoosePreyHint();
    }

    public void Hide(bool inInstant = false)
    {
        SetHeaderButtonsInteractable(false);

        if (PondClass.Obj.InfoPanelController != null)
        {
            PondClass.Obj.InfoPanelController.UiVisible = false;
        }

        if (PondClass.Obj.GemCraftingButtonController != null)
        {
            PondClass.Obj.GemCraftingButtonController.UiVisible = false;
        }

        // An inactive header snaps to the hidden position instead of tweening. Show has no such
        // check.
        Move(!gameObject.activeInHierarchy || inInstant, false, Common.Transitions.EASE_IN);
    }

    public void Show(bool inInstant = false)
    {
        SetHeaderButtonsInteractable(true);

        if (PondClass.Obj.InfoPanelController != null)
        {
            PondClass.Obj.InfoPanelController.UiVisible = true;
        }

        if (PondClass.Obj.GemCraftingButtonController != null)
        {
            PondClass.Obj.GemCraftingButtonController.UiVisible = true;
        }

        Move(inInstant, true, Common.Transitions.EASE_OUT);
    }

    private void SetHeaderButtonsInteractable(bool inIsInteractable)
    {
        for (var i = _headerButtons.Length - 1; i >= 0; --i)
        {
            _headerButtons[i].interactable = inIsInteractable;
        }

        // The Android back button is enabled only while the header buttons are.
        AndroidBackButtonHandler.IsBackButtonEnabled = inIsInteractable;
    }

    void Move(bool inInstant, bool show, Common.Transitions inTransition)
    {
        // Shown means _extendedPosition, and hidden means 62 added to it.
        var targetY = show ? _extendedPosition : _extendedPosition + RETRACT_HEIGHT;

        if (inInstant)
        {
            y = targetY;
            return;
        }

        // The duration scales with distance: a full 62 takes 1 s, 31 takes 0.5 s, and already
        // being in place gives 0.
        var duration = Mathf.Abs(targetY - y) / RETRACT_HEIGHT * ANIMATE_SECONDS;
        GameController.Obj.DisableInput(duration);
        if (_moveTween != null)
        {
            _moveTween.Deactivate();
            // A move started mid-tween restarts the existing tween from the current y.
            _moveTween.RunTimeReset(this, duration, inTransition);
        }
        else
        {
            _moveTween = new Tween(this, duration, inTransition, true);
        }

        _moveTween.moveY(targetY);
        _moveTween.Activate();

        if (show)
        {
            // The handler unsubscribes itself once progress passes 0.7, so input returns before
            // the header fully arrives.
            _moveTween.OnUpdate += EnableInputAfterProgressReached;
        }
        else
        {
            // On hide, input returns only when the tween completes.
            _moveTween.OnComplete += (a, b) =>
                GameController.Obj.EnableInput();
        }
    }

    private void EnableInputAfterProgressReached(object sender, EventArgs e)
    {
        Tween tween = sender as Tween;
        // Checked each update. The first update past 70% enables input and removes this handler.
        if (tween.progress > 0.7f)
        {
            tween.OnUpdate -= EnableInputAfterProgressReached;
            GameController.Obj.EnableInput();
        }
    }
    
    public void UpdatePreyHint(int inPreyId, int inAccumulated, int inRowIndex, bool inFirst, bool inVisible = true)
    {
            _preyHint.UpdatePreyHint(inPreyId, inAccumulated, inRowIndex, inFirst, inVisible);
    }

    public void ShowGameName()
    {
        _preyHint.ShowGameName();
    }

    void LevelGaugeTriggeredHandler()
    {
        // The fish's genetics become the context for the detail screen, which is pushed with a
        // slide.
        GameClass.Obj.GameData.Context = PondClass.Obj.Fish.Genetics;
        GameController.Obj.screenNavigator.Push("ShowFishDetail");
    }
}
