/*
 * Gives a three-layer plant an idle sway: the base sits in the plant holder, and the middle and
 * top layers each drift toward their own random offset. Each offset is eased over a random two to
 * three seconds, and the layers run separate timers so they move out of step. Initialise must run
 * before FrameUpdate, which the decoration manager calls each frame, and RunTimeReset clears the
 * tweens whenever the plant is reused.
 */
using UnityEngine;
using lib.utils;

public class DecorationThreeLayerPlantClass : DecorationClass
{
	[SerializeField]
	private GameObject middle;

	[SerializeField]
	private GameObject top;

	private EasyMonoBehaviour _middle;
	private EasyMonoBehaviour _top;

	private float _topTargetX;
	private float _topTargetY;
	private float _midTargetX;
	private float _midTargetY;

	private float _topSourceX;
	private float _topSourceY;
	private float _midSourceX;
	private float _midSourceY;

	private float _topElapsed = 0f;
	private float _midElapsed = 0f;

	private float _topDuration = 0f;
	private float _midDuration = 0f;

	private float _swayVarience;

	public DecorationThreeLayerPlantClass ()
	{

	}

	public override void Initialise ()
	{
		// Each layer's z is the gap between consecutive holder depths; holders at z 0, -10 and -20
		// give the middle and top layers a z of -10 each.
		Transform bottomHolder = PondClass.Obj.GetHolder(PondClass.eHolder.Plant).transform;
		Transform middleHolder = PondClass.Obj.GetHolder(PondClass.eHolder.MiddlePlant).transform;
		Transform topHolder = PondClass.Obj.GetHolder(PondClass.eHolder.TopPlant).transform;
		transform.SetParent (bottomHolder);

		base.Initialise ();
		_middle = middle.AddComponent<EasyMonoBehaviour> ();
		_top = top.AddComponent<EasyMonoBehaviour> ();
		_middle.z = middleHolder.localPosition.z - bottomHolder.localPosition.z;
		_top.z = topHolder.localPosition.z - middleHolder.localPosition.z;

		// Fixed here from scaleX, so later scale changes don't alter the sway; at scaleX 1.5 the
		// range is 10 and offsets fall in [-5, 5].
		_swayVarience = 15f / scaleX;
	}


	public override void RunTimeReset(DecoratorPlacementClass inPlacement)
	{
		base.RunTimeReset(inPlacement);

		// With both durations zero, the next FrameUpdate starts a fresh tween from the current
		// layer positions.
		_topTargetX = 0;
		_topTargetY = 0;
		_midTargetX = 0;
		_midTargetY = 0;

		_topSourceX = 0;
		_topSourceY = 0;
		_midSourceX = 0;
		_midSourceY = 0;

		_topElapsed = 0f;
		_midElapsed = 0f;

		_topDuration = 0f;
		_midDuration = 0f;
	}

	public void FrameUpdate(float inElapsedSeconds, int inCurrentTick)
	{
		if((x == 0) && (y == 0))
		{
			return;
		}
		
		if (!isActiveAndEnabled)
		{
			return;
		}

		// When a tween ends, that frame only picks a new source, target and duration without
		// moving the layer; easing resumes on the next frame.
		_topElapsed += inElapsedSeconds;
		_midElapsed += inElapsedSeconds;
		if (_topElapsed >= _topDuration)
		{
			_topSourceX = _top.x;
			_topSourceY = _top.y;
			_topTargetX = GetTweenLocation ();
			_topTargetY = GetTweenLocation ();
			_topElapsed = 0f;
			_topDuration = GetTweenDuration (); 
		} else {
			_top.x = Common.Transition (_topElapsed, _topSourceX, _topTargetX, _topDuration, Common.Transitions.EASE_IN_OUT);
			_top.y = Common.Transition (_topElapsed, _topSourceY, _topTargetY, _topDuration, Common.Transitions.EASE_IN_OUT);
		}

		if (_midElapsed >= _midDuration)
		{
			_midSourceX = _middle.x;
			_midSourceY = _middle.y;
			_midTargetX = GetTweenLocation ();
			_midTargetY = GetTweenLocation ();
			_midElapsed = 0f;
			_midDuration = GetTweenDuration ();
		} else {	
			_middle.x = Common.Transition (_midElapsed, _midSourceX, _midTargetX, _midDuration, Common.Transitions.EASE_IN_OUT);
			_middle.y = Common.Transition (_midElapsed, _midSourceY, _midTargetY, _midDuration, Common.Transitions.EASE_IN_OUT);
		}
	}

	private float GetTweenDuration()
	{
		// Always between 2 and 3 seconds.
		return Random.value + 2f;
	}

	private float GetTweenLocation()
	{
		// Random.value lies in [0, 1], so the offset falls within half of _swayVarience either
		// side of zero.
		return (Random.value - .5f) * _swayVarience;
	}

	public override float alpha
	{
		get{ 
			return _renderer.color.a;
		}
		set{
			// All three layers get the same clamped alpha, so the plant fades as one.
			Color tempColor = _renderer.color;
			tempColor.a = Mathf.Clamp01(value);
			_renderer.color = tempColor;
			tempColor = middle.GetComponent<SpriteRenderer>().color;
			tempColor.a = Mathf.Clamp01(value);
			middle.GetComponent<SpriteRenderer>().color = tempColor;
			tempColor = top.GetComponent<SpriteRenderer>().color;
			tempColor.a = Mathf.Clamp01(value);
			top.GetComponent<SpriteRenderer>().color = tempColor;
		}
	}
}
