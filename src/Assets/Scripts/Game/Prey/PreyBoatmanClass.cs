/*
 * A prey that sees all around and moves in dashes. Each cycle lasts turn_cooldown seconds, or 1 s
 * when that is 0. It opens with an accelerating stroke for 35% of the cycle, then glides with
 * drag. A new cycle starts on schedule, or at once when a flight begins, keeping the current
 * speed. A wandering prey picks a random new heading within about 108 degrees either way, and a
 * fleeing one heads straight away from the koi.
 */
using UnityEngine;
using SimpleJSON;

public class PreyBoatmanClass : PreyBaseClass
{
	private const float DASH_PART = 0.35f;
	private const float DRAG = 2.5f;
	private const float MAX_WANDER_TURN = Mathf.PI * 0.6f;

	private float _dashTime;

	protected override void RunTimeReset()
	{
		base.RunTimeReset();
		InitialBehavior(2f * Mathf.PI);
		_dashTime = 0f;
	}

	// skates in straight dashes: a stroke, a glide, then a new heading for the next stroke
	protected override void UpdateVelocity(float inElapsedSeconds, int inCurrentTick)
	{
		float cycle = TurnCooldown > 0f ? TurnCooldown : 1f;
		bool startFleeing = _status != (int)PreyStatus.WANDERING && _lastStatus != _status;
		_dashTime += inElapsedSeconds;

		if (startFleeing || _dashTime > cycle)
		{
			float speed = _v.length;
			if (_status == (int)PreyStatus.WANDERING)
			{
				_v.rotate((Random.value * 2f - 1f) * MAX_WANDER_TURN);
			}
			else
			{
				_v.Copy(_vFromFishToPrey).Normalize().Scale(speed);
			}
			_dashTime = 0f;
		}

		if (_dashTime < cycle * DASH_PART)
		{
			SetAcceleration(_attributes.acceleration);
			PerformMove(inElapsedSeconds, inCurrentTick);
		}
		else
		{
			// At 60 frames a second this drag removes about 4% of the speed each frame.
			_v.Scale(Mathf.Max(0.05f, 1f - DRAG * inElapsedSeconds));
			_speed = _v.length;
		}
		_lastStatus = _status;
	}
}
