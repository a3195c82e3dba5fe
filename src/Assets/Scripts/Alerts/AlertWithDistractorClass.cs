/*
 * A button-less alert that can swap its text with an alternate text every half second, measured in
 * unscaled time. It can also time out: it then hides itself through AlertManager and only
 * afterwards calls the timeout callback. Closing raises Closing after the base close has removed
 * the alert from the manager.
 */
using System;
using UnityEngine;
using lib.utils;

public class AlertWithDistractorClass : AlertClass
{
	private const float ALTERNATE_MESSAGE_SECONDS = 0.5f;

	public event EventHandler Closing;

	private BasicCallback _timeoutCallback;
	private float _timeoutTime;
	private string _alternateText;
	private float _nextAlternateTime;

	public void SetTimeout(BasicCallback inCallback, float inSeconds)
	{
		_timeoutCallback = inCallback;
		_timeoutTime = (inSeconds > 0f) ? Time.unscaledTime + inSeconds : 0f;
	}

	public void SetAlternateText(string inText)
	{
		_alternateText = inText;
		_nextAlternateTime = Time.unscaledTime + ALTERNATE_MESSAGE_SECONDS;
	}

	protected void Update()
	{
		float now = Time.unscaledTime;

		if (_alternateText != null && now >= _nextAlternateTime)
		{
			string shown = Text;
			Text = _alternateText;
			_alternateText = shown;
			_nextAlternateTime = now + ALTERNATE_MESSAGE_SECONDS;
		}

		if (_timeoutTime > 0f && now >= _timeoutTime)
		{
			// The callback and time are cleared before anything else, so later frames before the
			// object is gone cannot fire the timeout again.
			BasicCallback callback = _timeoutCallback;
			_timeoutCallback = null;
			_timeoutTime = 0f;
			Debug.Log("ALERT: waiting for server timed out");
			AlertManager.HideWaitingForServerAlert();
			if (callback != null)
			{
				callback();
			}
		}
	}

	protected override void Close()
	{
		base.Close();
		if (Closing != null)
		{
			Closing(this, EventArgs.Empty);
		}
	}
}
