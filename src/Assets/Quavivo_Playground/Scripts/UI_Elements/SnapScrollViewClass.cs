/*
 * Snaps a horizontal ScrollRect to evenly spaced slots. ScrollWidth and ScrollCount must be set,
 * and FrameUpdate must be called every frame: it turns the content's x into a slot index and moves
 * x itself. While the user drags, it cancels every animation. After release it springs back inside
 * the bounds, or at low speed it starts an accelerator toward a slot.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using static lib.utils.Common;

namespace Zenfish.MiniGame
{
	public class SnapScrollViewClass : EasyMonoBehaviour, IBeginDragHandler, IEndDragHandler
	{
		[SerializeField]
		protected RectTransform ScrollRectObj;
		[SerializeField]
		protected RectTransform ScreenRefObj;
		private Tween _tween;
		
		private const float	FORCE_SCALE			= 555.0125f * 4;
		private const float ACCELERATION		= 1000;
		private float scrollPosition;
		private ScrollRect _scrollrect;
		public float inertiaDuration = 0.95f;
		public float contentOverflow;
		public float contentHeight;
		public float viewHeight;
		
		private float _scrollWidth;
		private int _scrollCount;
		
		private EasyMonoBehaviour _easyScrollRect;
		
		private bool _dragging;
		private AcceleratorClass _cachedAccelerator;
		private AcceleratorClass _activeAccelerator;
		private float elasticSpringBackTime = 0.5f;
		
		private void Awake ()
		{
			_scrollrect = GetComponent<ScrollRect> ();
			
			// The helper added to the content carries the x that the tween and the accelerator
			// move.
			_easyScrollRect = _scrollrect.content.gameObject.AddComponent<EasyMonoBehaviour> ();
			
			// One accelerator is reused, so each Setup replaces the earlier target and motion.
			_cachedAccelerator = new AcceleratorClass (1);
			
		}
		
		
		public void OnEndDrag (PointerEventData inEvent)
		{
			_dragging = false;
		}
		
		public void OnBeginDrag (PointerEventData inEvent)
		{
			_dragging = true;
		}
		
		public void Snap (Vector2 inPositionRatio)
		{
		}
		
		public void RunTimeReset ()
		{
			_scrollrect.StopMovement ();
			
			if (_tween != null) {
				_tween.Deactivate ();
				_tween = null;
			}
			if (_activeAccelerator != null) {
				_activeAccelerator = null;
			}
			
			_easyScrollRect.x = 0;
		}
		
		public float ScrollWidth {
			set {
				_scrollWidth = value;
			}
		}
		
		public int ScrollCount {
			set {
				_scrollCount = value;
			}
		}
		
		public void AccelerateToIndex (int inIndex)
		{
			float target = 0;
			if( _scrollCount > 1 ){
				// With 5 slots and a width of 800, index 1 gives a target of -200.
				target = -((float)inIndex / (float)(_scrollCount - 1)) * _scrollWidth;
			}
			
			_activeAccelerator = _cachedAccelerator;
			// Uses four times the normal acceleration, so a move on request settles faster than a
			// snap after release.
			_activeAccelerator.Setup (target, _easyScrollRect.x, _scrollrect.velocity.x, ACCELERATION * 4, 0);
			
			_scrollrect.StopMovement ();
		}

		public int FrameUpdate ()
		{

			// With no width set, there is nothing to measure, so index 0 is returned.
			if( _scrollWidth == 0 ){
				return 0;
			}

			// Slot 0 sits at x = 0 and the last slot at -_scrollWidth. With 5 slots, a width of
			// 800 and x = -300, this gives 1.5, which Mathf.Round rounds to 2.
			float scrollIndexFloat = -((float)_easyScrollRect.x / _scrollWidth) * (float)(_scrollCount - 1);

			if( scrollIndexFloat > _scrollCount-1 ){
				scrollIndexFloat = _scrollCount-1;
			}
			if( scrollIndexFloat < 0 ){
				scrollIndexFloat = 0;
			}
			int scrollIndex = (int)Mathf.Round( scrollIndexFloat );


			
			if (_dragging) {
				if (_tween != null) {
					_tween.Deactivate ();
					_tween = null;
				}
				if (_activeAccelerator != null) {
					_activeAccelerator = null;
				}
			} else if (_activeAccelerator != null) {
				if (_tween != null) {
					_tween.Deactivate ();
					_tween = null;
				}
				_easyScrollRect.x = _activeAccelerator.FrameUpdate ();
			} else {
				if (_easyScrollRect.x > 0) {
					if (_tween == null) {
						_scrollrect.StopMovement ();
						// Content pulled past slot 0 is eased back to 0.
						_tween = new Tween (_easyScrollRect, elasticSpringBackTime, Transitions.EASE_OUT, true);
						_tween.moveX (0);
						_tween.Activate ();
					}
				} else if (_easyScrollRect.x < - _scrollWidth) {
					if (_tween == null) {
						_scrollrect.StopMovement ();
						_tween = new Tween (_easyScrollRect, elasticSpringBackTime, Transitions.EASE_OUT, true);
						_tween.moveX (-_scrollWidth);
						_tween.Activate ();
					}
				} else {
					// The snap starts only once the ScrollRect's own speed falls below 200.
					if (Mathf.Abs (_scrollrect.velocity.x) < 200 && _activeAccelerator == null) {
						

						
						// get the origin position
						float positionX = 0;
						float positionStep = 0;
						if( _scrollCount > 1 ){
							positionX = -((float)scrollIndex / (float)(_scrollCount - 1)) * _scrollWidth;
							positionStep = _scrollWidth / (_scrollCount-1);
						}

						// The neighbouring slot is chosen by the sign of the velocity.
						float destinationX = _scrollrect.velocity.x > 0 ? positionX - positionStep : positionX + positionStep;

						_activeAccelerator = _cachedAccelerator;
						_activeAccelerator.Setup (positionX, _easyScrollRect.x, _scrollrect.velocity.x, ACCELERATION, 0);
						float diff1 = _activeAccelerator.TimeFromSetupToDestination;

						// The neighbour is kept only if it lies within the content's range and the
						// accelerator reaches it no later than the nearest slot. Otherwise Setup
						// runs again toward the nearest slot.
						if( destinationX <= 0 && destinationX >= -_scrollWidth ){

							_activeAccelerator.Setup (destinationX, _easyScrollRect.x, _scrollrect.velocity.x, ACCELERATION, 0);
							float diff2 = _activeAccelerator.TimeFromSetupToDestination;

							if( diff2 > diff1 ){
								_activeAccelerator.Setup (positionX, _easyScrollRect.x, _scrollrect.velocity.x, ACCELERATION, 0);
							}
						}


						// Stopping the ScrollRect's own inertia leaves the accelerator as the only
						// thing moving x.
						_scrollrect.StopMovement ();
					}
				}
			}

			return scrollIndex;
		}
	}
}
