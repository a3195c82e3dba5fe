/*
 * A button whose scale pulses up to PULSE_SCALE and back, using a reversing tween over PULSE_TIME.
 * The tween is built lazily on the first SetPulsing call.
 */
using UnityEngine;
using UnityEngine.UI;
using lib.utils;

public class PulsingButtonClass : Button
{
	// ==========================
	// Member Variables
	// ==========================
	private const float PULSE_SCALE = 1.15f;
	private const float PULSE_TIME = 0.7f;
	private const Common.Transitions PULSE_TRANSITION_TYPE = Common.Transitions.EASE_IN_OUT;

	private EasyMonoBehaviour _easyMono = null;
	private Tween _pulsingTween = null;

	public void Initialise()
	{
		// Each call adds another EasyMonoBehaviour, so SetPulsing calls this only while no tween
		// exists.
		_easyMono = gameObject.AddComponent<EasyMonoBehaviour>();
		_pulsingTween = new Tween(_easyMono, PULSE_TIME, PULSE_TRANSITION_TYPE, false);
		_pulsingTween.scaleTo(PULSE_SCALE);
		_pulsingTween.repeatCount = 0;
		_pulsingTween.reverse = true;
	}

	// ==========================
	// Public Functions
	// ==========================
	public void SetPulsing(bool inEnabled)
	{
		if (_pulsingTween == null)
		{
			Initialise();
		}

		if(inEnabled)
		{
			_pulsingTween.Activate();
			// Scale returns to 1 both when starting and when stopping, so each pulse begins from
			// rest size.
			_easyMono.scaleXY = 1.0f;
		}
		else
		{
			_pulsingTween.Deactivate();
			_easyMono.scaleXY = 1.0f;
		}
	}
}
