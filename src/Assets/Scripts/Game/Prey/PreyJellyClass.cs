/*
 * A prey that sees all around, sets AllowToStickOn to false, and swims in pulses of 1.6 s. For the
 * first 30% of each pulse it accelerates as the base class does; for the rest it drifts while drag
 * slows it. The same phase squashes and stretches its drawing by up to 12%. Each reset starts at a
 * random phase, so jellies placed together do not pulse in step.
 */
using UnityEngine;
using SimpleJSON;

public class PreyJellyClass : PreyBaseClass
{
	private const float PULSE_SECONDS = 1.6f;
	private const float THRUST_PART = 0.3f;
	private const float DRAG = 1.5f;
	private const float PULSE_SCALE = 0.12f;

	private float _pulseTime;

	public override void Initialise(PondClass inPond, int inType, JSONNode inData)
	{
		base.Initialise(inPond, inType, inData);
		AllowToStickOn = false;
	}

	protected override void RunTimeReset()
	{
		base.RunTimeReset();
		InitialBehavior(2f * Mathf.PI);
		_pulseTime = Random.value * PULSE_SECONDS;
	}

	// a short push at the start of each pulse, then a slow drift
	protected override void PerformMove(float inElapsedSeconds, float inCurrentTick)
	{
		_pulseTime += inElapsedSeconds;
		if (PulsePhase < THRUST_PART)
		{
			base.PerformMove(inElapsedSeconds, inCurrentTick);
		}
		else
		{
			_v.Scale(Mathf.Max(0.05f, 1f - DRAG * inElapsedSeconds));
			_speed = _v.length;
		}
	}

	private float PulsePhase
	{
		get { return (_pulseTime % PULSE_SECONDS) / PULSE_SECONDS; }
	}

	public override void FrameRender()
	{
		float pulse = PULSE_SCALE * Mathf.Sin(PulsePhase * 2f * Mathf.PI);
		scaleX = 1f + pulse;
		scaleY = 1f - pulse;
		base.FrameRender();
	}
}
