/*
 * Shows the scroll bar handle while it is dragged and fades it out afterward. Starting a drag
 * makes the handle opaque and cancels any pending fade coroutine or running tween. Ending a drag
 * starts a coroutine that waits, then tweens alpha to zero.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using lib.utils;
using lib.animation;
using lib.widgets;

public class ScrollBarFadingClass : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler,IPointerUpHandler {
    //=============//
    // CONSTANTS   //
    //=============//
    const float FADETIME = 0.5f;
    /// <summary>
    /// Wait after a drag ends before fading, so the handle is gone about 1.3 seconds after release.
    /// </summary>
    const float DELAYTIME = 0.8f;

    
    //=============//
    // VARIABLES   //
    //=============//
    [SerializeField] private EasyMonoBehaviour _handleImage;
    private Tween _alphaTween = null;
    /// <summary>
    /// Kept so a new drag can stop a fade that has not started yet.
    /// </summary>
    private IEnumerator _coroutine;

    //=============//
    // API METHODS //
    //=============//
    public void OnEnable() {
        _handleImage.alpha = 0;
    }

    public void OnBeginDrag(PointerEventData inEvent) {
        _handleImage.alpha = 1;
        if (_coroutine != null) {
            StopCoroutine(_coroutine);
            _coroutine = null;
        }

        // Stops a fade already in progress so it cannot pull alpha back down during the drag.
        if(_alphaTween != null) _alphaTween.Deactivate();
    }

    public void OnEndDrag(PointerEventData inEvent)
    {
        if (_handleImage.gameObject.activeInHierarchy)
        {
            StartCoroutine(_coroutine = FadeHandle());
        }
    }

    public void OnPointerDown(PointerEventData inEvent)
    {
    }

    public void OnDrag(PointerEventData inEvent) {
    }

    public void OnPointerUp(PointerEventData inEvent) {
    }

    //================//
    // HELPER METHODS //
    //================//
    IEnumerator FadeHandle() {
        yield return new WaitForSeconds(DELAYTIME);

        // The tween is built on the first fade and reset on later ones.
        if (_alphaTween == null)  _alphaTween = new Tween(_handleImage, FADETIME, Common.Transitions.LINEAR, true);
        else _alphaTween.RunTimeReset(_handleImage, FADETIME, Common.Transitions.LINEAR);

        _alphaTween.fadeTo(0);
        _alphaTween.Activate();
    }

}
