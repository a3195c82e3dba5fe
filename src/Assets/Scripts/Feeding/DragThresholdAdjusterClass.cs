/*
 * Scales the event system's drag threshold by the device scale factor at start, and lets callers
 * set a temporary threshold, then restore the scaled one.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using lib.utils;

public class DragThresholdAdjusterClass : MonoBehaviour 
{
	public static DragThresholdAdjusterClass _obj;
	
	private EventSystem _eventSystem;
	private int _scaledDragThreshold;
	
	private void Start() 
	{
		_obj = this;
		_eventSystem = GetComponent<EventSystem>();
		_scaledDragThreshold = (int)(_eventSystem.pixelDragThreshold * DeviceDetailsClass.Obj.ScaleFactor);
		
		_eventSystem.pixelDragThreshold = _scaledDragThreshold;
	}
	
	public static void Override(int value)
	{
		// Does nothing until Start has run and set _obj.
		if(_obj)
		{
			_obj._eventSystem.pixelDragThreshold = value;
		}
	}
	
	public static void Restore()
	{
		if(_obj)
		{
			_obj._eventSystem.pixelDragThreshold = _obj._scaledDragThreshold;
		}
	}
}
