using System;
using System.Collections.Generic;
using System.Collections;
using lib.utils;
using UnityEngine;

public class Tween
{
	private EasyMonoBehaviour _target;
	private lib.utils.Common.Transitions _transition;

	private List<string> _properties;
	private List<float> _startValues;
	private List<float> _endValues;

	public object[] OnStartArgs;
	public object[] OnUpdateArgs;
	public object[] OnRepeatArgs;
	public object[] OnCompleteArgs;
	
	private float _totalTime;
	private float _currentTime;
	private float _progress;

	private float _delay;
	private float _delayElapsed;

	private Tween _nextTween;
	
	private int _repeatCount;
	private float _repeatDelay;
	private bool _reverse;
	private int _currentCycle;

	private IEnumerator _coroutine;

	// init
	public Tween(EasyMonoBehaviour target, float time, Common.Transitions transition = Common.Transitions.LINEAR, bool resumeOnEnable = true)
	{
		RunTimeReset(target, time, transition);
		
		if (resumeOnEnable)
		{
			TweenComponent.AddTween(target, this);
		}
	}

	// serve just in Runtime, does NOT create new GameObject instance as do new Tween() as we reset the variables to their default values.
	public Tween RunTimeReset(EasyMonoBehaviour target, float time, Common.Transitions transition = Common.Transitions.LINEAR)
	{
		if (_target != null && _coroutine != null)
		{
			_target.StopCoroutine(_coroutine);
			_coroutine = null;
		}
		
		_target = target;
		_currentTime = 0;
		_totalTime = Mathf.Max(0.0001f, time);
		_progress = 0;
		_delay =  _delayElapsed = _repeatDelay = 0;
		_reverse = false;
		_nextTween = null;
		_repeatCount = 1;
		_currentCycle = -1;
		_transition = transition;
		OnStart = OnUpdate = OnRepeat = OnComplete = null;

		// creating these vectors always caused some serious memory allocation overhead on mobile, 
		// so we distroy the old vectors instad and reinitilize them.
		if(_properties != null)
			_properties.Clear();
		else
			_properties = new List<string>();

		if(_startValues != null)
			_startValues.Clear();
		else			
			_startValues = new List<float>();
		
		if(_endValues != null)
			_endValues.Clear();
		else	
			_endValues = new List<float>();

		return this;
	}

	// The current time of the tween
	public float currentTime {
		get { return _currentTime; } 
	}

	// The progression of the tween from 0 to 1 (currentTime / totalTime)
	public float progress {
		get { return _progress; } 
	}

	// The delay before the tween start
	public float delay {
		get { return _delay; }
		set { _delay = value; } 
	}

	// NextTween
	public Tween NextTween {
		get { return _nextTween; }
		set { _nextTween = value; } 
	}

	// The of times that the tween will run
	public int repeatCount {
		get { return _repeatCount; }
		set { _repeatCount = value; } 
	}

	// The delay before the tween repeat 
	public float repeatDelay {
		get { return _repeatDelay; }
		set { _repeatDelay = value; } 
	}

	// if set to true the tweens will play in order for reach cycle and in reverse order for each new cycle, this way it's possible to create yoyo effects
	public bool reverse {
		get { return _reverse; }
		set { _reverse = value; } 
	}

	// the target
	public EasyMonoBehaviour Target {
		get { return _target; }
		set { _target = value; } 
	}

	// determine if the tween is complete 
	public bool isComplete { get { return _currentTime >= _totalTime && _repeatCount == 1; } }

    //// Events ////
	
	public event EventHandler OnStart;
	public event EventHandler OnUpdate;
	public event EventHandler OnRepeat;
	public event EventHandler OnComplete;
	public event EventHandler OnDeactivate;

	// Function shortcuts	
	public void scaleTo(float factor) { animate("scale", factor); }	
	public void scaleX(float factor) { animate("scaleX", factor); }	
	public void scaleY(float factor) { animate("scaleY", factor); }
	public void moveTo(float x, float y) { animate("x", x); animate("y", y); }	
	public void moveX(float x) { animate("x", x); }	
	public void moveY(float y) { animate("y", y); }		
	public void fadeTo(float alpha) { animate("alpha", alpha); }
	public void maskfillTo(float fill) { animate("maskfill", fill); }		

	//// Private Methods ////
	
	// advance the time of the tween
	private bool advanceTime(float deltaTime)
	{
		if(deltaTime == 0)
			return false;
		
		if(_repeatCount == 1 && _currentTime >= _totalTime )
        	return true;
		
		int i;

		// Check repeat					
		var previousTime = _currentTime;	
		var restTime = _totalTime - _currentTime;		
		var carryOverTime = deltaTime > restTime ? deltaTime - restTime : 0.0f;		
		_currentTime += deltaTime;		
		if (_currentTime <= 0) 
			return false;
		
		if (_currentTime > _totalTime)
			_currentTime = _totalTime;

		if( _currentCycle < 0 && previousTime <= 0 && _currentTime > 0) 
		{
			_currentCycle++;
			if(OnStart != null)
			    OnStart(this, EventArgs.Empty); 
		}
		
		// Update properties
		var ratio = _currentTime / _totalTime;
		var reversed = _reverse && (_currentCycle % 2 == 1);
		var numProperties = _startValues.Count;
		_progress = lib.utils.Common.TransitionRaw(reversed ? 1.0f - ratio : ratio, _transition);
		for (i = 0; i < numProperties; ++i)
		{
			if(float.IsNaN(_startValues[i])) 
				_startValues[i] = GetTargetPropertyValueByName(_properties[i]);				
			
			var startValue = _startValues[i];
			var endValue = _endValues[i];
			var delta = endValue - startValue;
			var currentValue = startValue + _progress * delta; 

			SetTargetPropertyValueByName(_properties[i], currentValue);				
		}

		if(OnUpdate != null)
		{
			OnUpdate(this, EventArgs.Empty);
		}		

		// Check complete
		if (previousTime < _totalTime && _currentTime >= _totalTime) 
		{			
			if (_repeatCount == 0 || _repeatCount > 1) 
			{
				_currentTime = -_repeatDelay;
				_currentCycle++;
				if (_repeatCount > 1) _repeatCount--;
				
				if(OnRepeat != null)
				{
					OnRepeat(this, EventArgs.Empty);
				}
			}
			else
			{
				if(OnComplete != null)
				{
					OnComplete(this, EventArgs.Empty);
				}
				
				return true;
			}						
		}
		
		if (carryOverTime > 0)
			return advanceTime(carryOverTime);
		
		return false;
	}
	
	// get the value from the _target based on the passed property name
	private float GetTargetPropertyValueByName(string inName)
	{
		switch (inName)
		{
		case "x": return _target.x;
		case "y": return _target.y;
		case "scale": return _target.scaleXY;
		case "scaleX": return _target.scaleX;
		case "scaleY": return _target.scaleY;		
		case "alpha": return _target.alpha;
		case "maskfill": return _target.maskfill;
		}

		return 0.0f;
	}

	// set the value in the target based on the passed property name and values
	private void SetTargetPropertyValueByName(string inName, float inValue)
	{
		switch (inName)
		{
		case "x": _target.x = inValue; break;
		case "y": _target.y = inValue; break;
		case "scale": _target.scaleXY = inValue; break;
		case "scaleX": _target.scaleX = inValue; break;
		case "scaleY": _target.scaleY = inValue; break;
		case "alpha": _target.alpha = inValue; break;
		case "maskfill": _target.maskfill = inValue; break;
		}
	}
	
	// build arrays of properties/startValues/endValues that need tweening
	private void animate(string property, float endValue)
	{
		if (_target == null) return; // just abort if no target was found
		
		_properties.Add(property);
		_startValues.Add(float.NaN);
		_endValues.Add(endValue);
	}
	
	public void Activate()
	{
		StopCoroutine();
		_target.StartCoroutine(_coroutine = Activate_internal());
	}

	public void Deactivate()
	{
		StopCoroutine();

		if (OnDeactivate != null)
		{
			OnDeactivate(this, EventArgs.Empty);
		}
	}

	private void StopCoroutine()
	{
		if (_coroutine != null) _target.StopCoroutine(_coroutine);
		_coroutine = null;
	}

	private IEnumerator Activate_internal()
	{
		// wait delay
		while (_delayElapsed < _delay) 
		{
			_delayElapsed += Mathf.Min(Time.deltaTime, Time.maximumDeltaTime);
			yield return null;  // yield each frame
		}
		
		while (!advanceTime(Mathf.Min(Time.deltaTime, Time.maximumDeltaTime))) 
		{
			yield return null;  // yield each frame
		}

		_coroutine = null;
	}
}
