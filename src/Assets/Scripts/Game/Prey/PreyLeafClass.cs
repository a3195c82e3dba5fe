/*
 * A prey that never changes status, so it always wanders and never flees, and it sets
 * AllowToStickOn to false. Every turn_cooldown seconds it picks a steady drift rate of up to a
 * quarter of turn_rate either way and curves by it each frame. Its drawing spins on its own at up
 * to 30 degrees a second, replacing the heading the base class draws.
 */
using UnityEngine;
using SimpleJSON;

public class PreyLeafClass : PreyBaseClass
{
	private const float DRIFT_PART = 0.25f;

	private float _drift;
	private float _spin;
	private float _spinDegrees;

	public override void Initialise(PondClass inPond, int inType, JSONNode inData)
	{
		base.Initialise(inPond, inType, inData);
		AllowToStickOn = false;
	}

	protected override void RunTimeReset()
	{
		base.RunTimeReset();
		_drift = 0f;
		_spin = (Random.value * 2f - 1f) * 30f;
		_spinDegrees = Random.value * 360f;
	}

	// a leaf does not see the koi: it only floats where the water takes it
	protected override void UpdateStatus(float inElapsedSeconds)
	{
	}

	protected override void UpdateVelocity(float inElapsedSeconds, int inCurrentTick)
	{
		_time_count_to_turn += inElapsedSeconds;
		if (_time_count_to_turn > TurnCooldown)
		{
			_drift = (Random.value * 2f - 1f) * _attributes.turn_rate * DRIFT_PART;
			_time_count_to_turn = 0f;
		}
		_v.rotate(_drift * inElapsedSeconds);
		SetAcceleration(_attributes.acceleration);
		PerformMove(inElapsedSeconds, inCurrentTick);
		_spinDegrees += _spin * inElapsedSeconds;
	}

	public override void FrameRender()
	{
		base.FrameRender();
		rotationDegrees = _spinDegrees;
	}
}
