/*
 * Fades a full-screen circular gauge in or out at 0.5 alpha per second, so a full fade takes 2
 * seconds, and gives it a slight pulsing scale while visible. Show and Hide only set the fade
 * rate, and FrameUpdate must run each frame to apply it. In release mode FrameUpdate reports
 * exceptions instead of throwing. Hide does nothing unless its mode matches the one last passed to
 * Show.
 */
using UnityEngine;
using System;

public class FullScreenCircularGaugeClass : EasyMonoBehaviour
{
	public enum GaugeType
	{
		WOOING,
		HATCHING,
	}

	private const float NORMAL_SCALE = 0.85f;
	private Gauge _gauge;
	private float _alphaChangePerSecond;
	private float _elapsedSeconds;
	private bool _followCamera;
	private GaugeType _gaugeMode;

	public void Initialise()
	{
		_gauge = GetComponentInChildren<Gauge>(true);
		this.scaleXY = NORMAL_SCALE;
		this.alpha = 0.0f;
		_gaugeMode = GaugeType.HATCHING;
	}

	public void Show(GaugeType inGaugeMode)
	{
		_gaugeMode = inGaugeMode;
		_alphaChangePerSecond = 0.5f;
	}

	public void Hide(GaugeType inGaugeMode)
	{
		if(_gaugeMode == inGaugeMode)
		{
			_alphaChangePerSecond = -0.5f;
		}
	}

	public void HideImmediately()
	{
		_alphaChangePerSecond = 0.0f;
		_elapsedSeconds = 0.0f;
		this.alpha = 0.0f;
	}

	public bool Hiding { get { return _alphaChangePerSecond < 0.0f; } }

	public float Value
	{
		get { return _gauge.Value; }
		set { _gauge.Value = value; }
	}

	public void FrameUpdate()
	{
		if (DeviceDetailsClass.Obj.InReleaseMode == false)
		{
			advanceTime_call();
		}
		else
		{
			try
			{
				advanceTime_call();
			}
			catch (Exception e)
			{
				GameClass.HandleError("[catch OrbClass::advanceTime] Error " + e.GetType() + ", " + e.Data + ", " + e.Message + ", " + e.StackTrace, false);
			}
		}
	}

	public override float alpha
	{
		get { return base.alpha; }
		set
		{
			base.alpha = value;
			_gauge.alpha = value;
			// Deactivates the object at zero alpha and mirrors alpha onto the gauge.
			gameObject.SetActive(value > 0.0f);
		}
	}

	public bool visible { get { return alpha > 0.0f; } }

	private void advanceTime_call()
	{
		if (_gauge != null)
		{
			// Skips work when the gauge is fully hidden and not fading in, or fully shown and not
			// fading out.
			if (!visible && _alphaChangePerSecond <= 0.0)
			{
				return;
			}
			if (visible && alpha >= 1.0f && _alphaChangePerSecond >= 0.0f)
			{
				return;
			}
			// The step is capped at Time.maximumDeltaTime.
			float elapsedSeconds = Mathf.Min(Time.maximumDeltaTime, Time.deltaTime);
			_elapsedSeconds += elapsedSeconds;
			alpha = alpha + _alphaChangePerSecond * elapsedSeconds;
			if (alpha >= 1.0)
			{
				_alphaChangePerSecond = 0.0f;
				alpha = 1.0f;
			}
			else if (alpha <= 0.0)
			{
				_alphaChangePerSecond = 0.0f;
				alpha = 0.0f;
				// Resetting here restarts the pulse phase on the next show.
				_elapsedSeconds = 0.0f;
			}
			if (visible)
			{
				// Scale oscillates between 0.80 and 0.90 with a 2-second period of
				// _elapsedSeconds.
				scaleX = (scaleY = NORMAL_SCALE + 0.05f * Mathf.Sin(_elapsedSeconds * Mathf.PI));
			}
		}
	}

	public bool FollowCamera
	{
		get { return _followCamera; }
		set { _followCamera = value; }
	}
}
