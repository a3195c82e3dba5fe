/*
 * An angelfish prey that cannot be stuck on, moves between wandering, running and screaming by its
 * distance to the predator, and caps its speed on each move. The cap follows a piecewise-linear
 * curve sampled from the dash clip's normalised time. Seeing a predator while wandering sets
 * _isDashing and starts that clip, and DashAnimationComplete clears it; while it is set the fish
 * cannot go back to wandering.
 */
using UnityEngine;
using lib.utils;

public class PreyAngelClass : PreyBaseClass
{
	protected static float[] SpeedCurvePosition = new float[] { 0f, .2f, .35f, 1f };
	protected float[] SpeedCurveValues = null;

	public override void Initialise(PondClass inPond, int inType, SimpleJSON.JSONNode inData)
	{
		base.Initialise(inPond, inType, inData);

		AllowToStickOn = false;
	}

	private bool _isDashing;
	
	private void OnDisable()
	{
		_isDashing = false;
	}

	protected override void RunTimeReset()
	{
		base.RunTimeReset();
		// Entry i pairs with SpeedCurvePosition[i]: it holds normal speed, drops to a fifth of
		// normal, peaks at fastest and returns to normal.
		SpeedCurveValues = new float[] { 
			_attributes.speed_normal,
			0.2f*_attributes.speed_normal, 
			_attributes.speed_fastest, 
			_attributes.speed_normal 
		};

		InitialBehavior(2f * Mathf.PI);
	}

	protected override void UpdateStatus(float inElapsedSeconds)
	{
		if (_status == (int) PreyStatus.WANDERING) {
			if (CanSeePredator()) {
				if (_vFromFishToPrey.length <= _attributes.distance_fatal)
				{
					StatusChangedTo((int)PreyStatus.SCREAMING);
				} else {
					StatusChangedTo((int)PreyStatus.RUNNING);
				}
				if (!_isDashing) {
					_isDashing = true;
					_animation.Play("Angelfish_swim_faster");
				}
			}
		} else if (_status == (int) PreyStatus.RUNNING) {
			if (_vFromFishToPrey.length <= _attributes.distance_fatal)
			{
				StatusChangedTo((int)PreyStatus.SCREAMING);
			}
			else if (_vFromFishToPrey.length > _attributes.distance_detect && !_isDashing)
			{
				StatusChangedTo((int)PreyStatus.WANDERING);
			}
		} else if (_status == (int) PreyStatus.SCREAMING) {
			// While dashing, a fish beyond detect range stays screaming or running.
			if (_vFromFishToPrey.length > _attributes.distance_detect && !_isDashing) {
				StatusChangedTo((int)PreyStatus.WANDERING);
			} else if (_vFromFishToPrey.length > _attributes.distance_fatal) {
				StatusChangedTo((int)PreyStatus.RUNNING);
			}
		}
	}

	public void DashAnimationComplete()
	{
		_isDashing = false;
		_animation.Play("Angelfish_swim");
	}

	protected override void PerformMove(float inElapsedSeconds, float inCurrentTick)
	{
		_v.x += _a.x * inElapsedSeconds;
		_v.y += _a.y * inElapsedSeconds;
		_speed =  _v.length;
		float currentSpeed = CurrentSpeed();
		LimitSpeed(currentSpeed);
	}

	private float CurrentSpeed()
	{
		int index = 0;
		if (_animation.IsPlaying("AngelfishAnimation")){
			return SpeedCurveValues[0];
		}

		float normalisedTime = _animation["Angelfish_swim_faster"].normalizedTime % 1f;
		// Time mod 1 is below 1, so the loop stops by index 3 at the latest.
		while(normalisedTime > SpeedCurvePosition[index]){
			index++;
		}
		float x0 = SpeedCurvePosition[(index == 0)? index : index-1];
		float x1 = SpeedCurvePosition[index];
		// At time 0 the index stays 0 and x0 equals x1, so h is 0 rather than a division by zero.
		// At time .275 the index is 2 and h is .5, giving the midpoint between a fifth of normal
		// speed and fastest speed.
		float h = (x1 <= x0)? 0f : (normalisedTime - x0) / (x1 - x0);
		float y0 = SpeedCurveValues[(index == 0)? index : index-1];
		float y1 = SpeedCurveValues[index];
		float y = y0 + h*(y1-y0);
		return y;
	}
}
