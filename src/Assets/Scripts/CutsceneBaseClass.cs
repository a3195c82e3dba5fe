/*
 * Provides a timeline of callbacks keyed to seconds since StartCutscene. Subclasses register
 * events, StartCutscene records the start tick, and each FrameUpdate turns the current tick into
 * elapsed seconds and fires whichever events are due. CutsceneCompleted raises a static event
 * shared by every cutscene.
 */
using UnityEngine;
using System.Collections.Generic;
using lib.utils;

public class CutsceneBaseClass : MonoBehaviour 
{
	public static event AscendComplete OnCompleted;

	public delegate void AscendComplete();

	protected delegate void CallbackFunction();

	protected int _startTick;
	protected float _elapsedTime = 0f;

	private class CutsceneEventData
	{
		public float triggerTime;
		public CallbackFunction eventCallback;
		/// <summary>
		/// A duration of zero or less marks a one-shot event; a positive duration fires every frame
		/// within its window.
		/// </summary>
		public float eventDuration;
	}

	private List<CutsceneEventData> _cutsceneEvents = new List<CutsceneEventData>();

	public virtual void Dispose()
	{
		_cutsceneEvents.Clear();
	}

	public virtual void StartCutscene(int inCurrentTick) 
	{
		_startTick = inCurrentTick;
		_elapsedTime = 0f;
	}

	public virtual void FrameUpdate(float inElapsedSeconds, int inCurrentUpdateTick)
	{
		// Ticks are milliseconds: 1600 ticks after the start gives 1.6 seconds.
		_elapsedTime = (float)(inCurrentUpdateTick-_startTick)/1000f;
		// Last frame's time is estimated by subtracting this frame's duration.
		float lastFrameTime = _elapsedTime - inElapsedSeconds;
		
		CheckAndFireCutsceneEvents(lastFrameTime);
	}
		
	public float ElapsedTime 
	{ 
		get 
		{
			return _elapsedTime; 
		}
	}

	public virtual lib.utils.Vec2 CameraTarget 
	{ 
		get 
		{
			return null; 
		}
	}

	public virtual bool AllowFishUpdate 
	{ 
		get 
		{
			return false; 
		}
	}


	protected void RegisterCutsceneEvent(float inTriggerTime, CallbackFunction inEventCallback, float inEventDuration = -1f)
	{
		CutsceneEventData newCeData = new CutsceneEventData();
		newCeData.triggerTime = inTriggerTime;
		newCeData.eventCallback = inEventCallback;
		newCeData.eventDuration = inEventDuration;
		_cutsceneEvents.Add(newCeData);
	}

	private void CheckAndFireCutsceneEvents(float inLastFrameTime)
	{
		// Walks backwards, so events due in the same frame fire in reverse order of registration.
		for (int i = _cutsceneEvents.Count-1; i >= 0; i--)
		{
			CutsceneEventData ceData = _cutsceneEvents[i];
			float eventTriggerTime = ceData.triggerTime;
			float eventDuration = ceData.eventDuration;
			CallbackFunction eventCallback = ceData.eventCallback;

			if (eventDuration > 0)
			{
				// if the cutscene is currently within the period that the event should be firing in
				if (_elapsedTime >= eventTriggerTime
					&& _elapsedTime < eventTriggerTime + eventDuration)
				{
					eventCallback();
				}
			}
			else
			{
				// if the cutscene was within the period that the event should be firing this frame
				if (_elapsedTime >= eventTriggerTime 
					&& eventTriggerTime > inLastFrameTime)
				{
					// A one-shot fires only in the frame whose span (last, now] contains its time.
					// A trigger of 0.6 with last 0.58 and now 0.616 fires; the next frame, with
					// last 0.616, does not.
					eventCallback();
				}
			}
		}
	}

	protected void CutsceneCompleted()
	{
		// With no subscribers, the event is null and this call throws a NullReferenceException.
		OnCompleted();
	}
}
