/*
 * A button that, when clicked, shows a child ripple image. The ripple grows to RippleScale while
 * fading to 0 over RippleTime, input is blocked for that time, and RippleEndEvent is raised on
 * completion. A static slot holds the button currently rippling, so starting a new ripple cancels
 * and hides the previous one. TriggerWithoutRippleEffect raises the same event at once with no
 * animation.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using lib.utils;
using AssetBundles;

public class RipplingButtonClass : Button
{
	// ==========================
	// Member Variables
	// ==========================
	public string RippleImageName;
	public Vector2 RippleImageOffset = Vector2.zero;
	public float RippleTime = 0.3f;
	public float RippleScale = 1.3f;
	private const Common.Transitions RIPPLE_TRANSITION_TYPE = Common.Transitions.EASE_OUT;

	[SerializeField] public UnityAction RippleEndEvent;

	/// <summary>
	/// The button whose ripple is playing. It is cleared when that ripple completes.
	/// </summary>
	private static RipplingButtonClass CurrentRipplingButton = null;
	private Tween _rippleTween = null;

	private RectTransform _rippleRect;
	private bool _isSquare;

	protected override void Start()
	{
		base.Start();
		
		// The setup below runs only in play mode.
		if (!Application.isPlaying) return;
		
		onClick.AddListener(TriggerRipple);
		
		if (GetComponent<GemCraftingButtonControllerClass>() == null && GetComponent<InfoPanelControllerClass>() == null)
		{
			// Removing before adding keeps the generic handler registered once. Buttons carrying
			// either of the two controller components skip it.
			onClick.RemoveListener(GameController.Obj.GenericButtonClickHandler);
			onClick.AddListener(GameController.Obj.GenericButtonClickHandler);
		}

		RectTransform buttonRect = GetComponent<RectTransform>();
		_rippleRect = PrefabInstantiator.Obj.MakeUiImage().GetComponent<RectTransform>();
		if (RippleImageName != null)
		{
			_rippleRect.GetComponent<Image>().sprite = AssetBundleManager.LoadSprite("zkassets", RippleImageName, false);
		}
		_rippleRect.transform.SetParent(transform);
		
		Vector3 anchor = _rippleRect.anchoredPosition3D;
		anchor.z = 0;
		_rippleRect.anchoredPosition3D = anchor;

		// The anchors stretch the ripple over the button, and the offsets below resize it from
		// there.
		_rippleRect.anchorMax = Vector2.one;
		_rippleRect.anchorMin = Vector2.zero;
		_rippleRect.pivot = buttonRect.pivot;

		Vector2 sizeDiff = Vector2.zero;
		
		// Square ripples extend the shorter side by half the difference on each edge. A 200×100
		// button gives sizeDiff (0, -50), so the ripple reaches 50 above and 50 below. IsSquare
		// must be set before Start for this to apply.
		if(_isSquare)
		{
			float val;
			if(buttonRect.sizeDelta.x > buttonRect.sizeDelta.y) 
			{
				val = (buttonRect.sizeDelta.x - buttonRect.sizeDelta.y) * -0.5f;
				sizeDiff = Vector2.up * val;
			}
			else 
			{
				val = (buttonRect.sizeDelta.y - buttonRect.sizeDelta.x) * -0.5f;
				sizeDiff = Vector2.right * val;
			}
		}

		_rippleRect.offsetMax = sizeDiff * -1 + RippleImageOffset;
		_rippleRect.offsetMin = sizeDiff + RippleImageOffset;
		

		_rippleTween = new Tween(_rippleRect.gameObject.GetComponent<EasyMonoBehaviour>(), RippleTime, RIPPLE_TRANSITION_TYPE, false);
		// The ripple stays invisible until TriggerRipple.
		_rippleTween.Target.alpha = 0;
	}

	// ==========================
	// Public Functions
	// ==========================
	public void TriggerRipple()
	{
		// Input is blocked for RippleTime and re-enabled by DestroyRippleObject when the tween
		// completes.
		GameController.Obj.DisableInput(RippleTime);
		if (CurrentRipplingButton != null)
		{
			Tween tween = CurrentRipplingButton.GetTween;
			tween.Deactivate();
			tween.Target.alpha = 0;
			tween = null;
		}

		_rippleTween.RunTimeReset(_rippleRect.gameObject.GetComponent<EasyMonoBehaviour>(), RippleTime, RIPPLE_TRANSITION_TYPE);
		_rippleTween.scaleTo(RippleScale);
		_rippleTween.fadeTo(0.0f);
		_rippleTween.OnComplete += DestroyRippleObject;

		// Restarts the ripple from full opacity and scale 1 before it grows and fades.
		_rippleTween.Target.alpha = 1;
		_rippleTween.Target.scaleXY = 1;
		_rippleTween.Activate();

		CurrentRipplingButton = this;
	}

	/// <summary>
	/// Completion handler. It does not destroy the ripple image; it frees the shared slot, restores
	/// input and raises RippleEndEvent.
	/// </summary>
	private void DestroyRippleObject(object sender, EventArgs e)
	{
		CurrentRipplingButton = null;
		GameController.Obj.EnableInput();
		if (RippleEndEvent != null)
			RippleEndEvent();
	}
	
	public void TriggerWithoutRippleEffect()
	{
		if(RippleEndEvent != null)
			RippleEndEvent();
	}

	// ==========================
	// Property Accessors
	// ==========================
	public Tween GetTween { get { return _rippleTween; } }
	public bool IsSquare { set { _isSquare = value;}}
}
