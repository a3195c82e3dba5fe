/*
 * Tracks one sound's playing time: Play replaces any pending completion with a
 * CoroutineUtility.DelayCall, Stop cancels it, and SoundComplete raises SoundCompleteEvent.
 */
using System;
using System.Collections;
using UnityEngine;
using lib.utils;

// one playing sound: nothing is heard, but it completes after the clip's playing time
public class SoundChannel
{
	public event EventHandler SoundCompleteEvent;

	private float _volume = 1f;
	private IEnumerator _completion;

	public float Volume
	{
		get { return _volume; }
		set { _volume = value; }
	}

	public void Play(AudioClip inClip, float inFromMilliseconds, int inLoopTimes)
	{
		Stop();
		float clipSeconds = inClip != null ? inClip.length : 0f;
		// Example: a 2 s clip looped 3 times from 500 ms gives 5.5 s; 0 loops count as one, and
		// the result is never negative.
		float seconds = Mathf.Max(0f, clipSeconds * Math.Max(1, inLoopTimes) - inFromMilliseconds / 1000f);
		_completion = CoroutineUtility.DelayCall(seconds, SoundComplete);
	}

	public void Stop()
	{
		if (_completion != null)
		{
			CoroutineUtility.StopPreviousCoroutine(_completion);
			_completion = null;
		}
	}

	private void SoundComplete()
	{
		_completion = null;
		if (SoundCompleteEvent != null)
		{
			SoundCompleteEvent(this, EventArgs.Empty);
		}
	}
}
