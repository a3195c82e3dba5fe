/*
 * Runs a timed mating sequence. Two fish circle a fixed centre on opposite ends of a turning
 * diameter while the camera zooms in, a shared egg animation plays, one egg is launched and the
 * camera zooms back out. The caller feeds FrameUpdate each frame with elapsed seconds and a
 * millisecond tick, and may pass server egg data to SpawnEggs. Timing runs from the first tick
 * seen through a mating phase, then a one-time switch to post-mating that frees the first fish,
 * then a final stop that tells the pond. Dispose releases the static animation.
 */
using UnityEngine;
using System;

using lib.utils;
using lib.locale;

//-----------------------------------------------------------------------------
public class MatingWheelClass
{
	/// <summary>
	/// Starts at 16.1 s but is pulled in when the egg launches, so the mating phase ends five
	/// seconds after launch.
	/// </summary>
	float _stopMatingTime = 16.1f;
	float _zoomInStart = 1.0f;
	private float _startYieldEggAnimation = 5.0f;
	float _zoomInStop = 6.0f;
	float _postMatingDelay = 2.0f;
	float _zoomOutStop;
	float _zoomOutStart;
	
	FishControlClass _fish1;
	PartnerFishClass _partnerFish;
	float _radius;
	float _speed;
	float _currentRotation;
	Vec2 _v;
	Vec2 _p1;
	Vec2 _p2;
	Vec2 _center;
	int _startTick;
	float _lastDuration;
	bool _eggArrivedFlag;
	int  _eggArrivedTick;
	EggClass _egg;
	static YieldEggAnimationClass _yieldEggAnimation;

	#region protected properties

	int _numberOfEggsSpawned;
	const float MAX_MATING_TIME = 16.1f;
	bool _postMating;
	bool _matingStopped;
	PondClass _pond;

	#endregion protected properties

	#region public methods

	//-----------------------------------------------------------------------------
	public MatingWheelClass( PondClass inPond, float inCenterX, float inCenterY, FishControlClass inFish1, PartnerFishClass inPartnerFish )
	{
		// With the defaults, zoom-out runs from 13.1 s to 18.1 s unless an egg launch reschedules
		// it.
		_zoomOutStop = _stopMatingTime + _postMatingDelay;
		_zoomOutStart = _zoomOutStop - 5f;
		_pond = inPond;
		_fish1 = inFish1;
		_fish1.AllowToStickOn = false;
		_partnerFish = inPartnerFish;
		_radius = 45;
		// PI/20 radians per second is one full turn every 40 seconds; with radius 45 the fish stay
		// 90 units apart.
		_speed = (Mathf.PI / 20.0f);
		_currentRotation = 0;
		_v = new Vec2(0,0);
		_center = new Vec2( inCenterX, inCenterY );
		_p1 = new Vec2( inCenterX, inCenterY );
		_p2 = new Vec2( inCenterX, inCenterY );
		_numberOfEggsSpawned = 0;

		inPond.ClickTap.Hide();

		InitYieldEggAnimation();
	}

	//-----------------------------------------------------------------------------
	// Returns true if egg will be accepted
	public bool SpawnEggs( EggDataClass inEggData )
	{
		// Eggs handed in once post-mating has begun are refused and nothing is built.
		if (!_postMating)
		{
			_egg = PrefabInstantiator.Obj.MakeEggForScene().GetComponent<EggClass>();
			_egg.scaleXY = 0.58f;
			_egg.Initialise(inEggData, EggClass.EggMode.INCUBATING);
			_eggArrivedFlag = true;
		}
		return !_postMating;
	}

	//-----------------------------------------------------------------------------
	public void FrameUpdate( float inElapsedSeconds, int inCurrentUpdateTick )
	{
		if( _startTick == 0 )
		{
			_startTick = inCurrentUpdateTick;
		}
		
		if( _eggArrivedTick == 0 && _eggArrivedFlag )
		{
			_eggArrivedTick = inCurrentUpdateTick;
		}

		// Ticks are in milliseconds: a start tick of 1000 and a current tick of 7500 give 6.5
		// seconds.
		float duration = (float)(inCurrentUpdateTick - _startTick) / 1000.0f;
		float durationEggArrived = _eggArrivedFlag ? (float)( inCurrentUpdateTick - _eggArrivedTick ) / 1000.0f : 0f;
		float f;

		float fromX = _p1.x;
		float fromY = _p1.y;

		_currentRotation += _speed * inElapsedSeconds;
		// The radius vector is rotated by the accumulated angle; the first fish follows its tip
		// and the partner follows the mirrored point through the centre.
		_v.Set(0f, _radius).rotate(_currentRotation);
		_p1.Set(_center.x + _v.x, _center.y + _v.y);
		_p2.Set(_center.x - _v.x, _center.y - _v.y);

		float ddx = _p1.x - fromX;
		float ddy = _p1.y - fromY;
		var distance = Mathf.Sqrt( ddx*ddx + ddy*ddy );
		var _speed_ = distance / inElapsedSeconds;
		// Both fish are steered at 0.8 times the first fish's SpeedStat.
		_speed_ = (float) (_fish1.Genetics.SpeedStat) * 0.8f; // ZEN-12313
		if( !_postMating )
		{
			_fish1.RemoteFrameUpdate( inElapsedSeconds, inCurrentUpdateTick, _p1, true, _speed_ );
			_partnerFish.RemoteFrameUpdate( inElapsedSeconds, inCurrentUpdateTick, _p2, true, _speed_ );
		}
		else
		{
			_fish1.FrameUpdate( inElapsedSeconds, inCurrentUpdateTick, false, null, null );
			_partnerFish.RemoteFrameUpdate(inElapsedSeconds, inCurrentUpdateTick, null, false, -1f);
		}

		if (duration < _stopMatingTime)
		{			
			if (duration > _zoomInStart && duration < _zoomInStop)
			{
				// Zoom grows linearly from 1.0 to 1.5 between 1 s and 6 s; at 3.5 s percent is 0.5
				// and zoom is 1.25.
				var percent = ( duration - _zoomInStart ) / ( _zoomInStop - _zoomInStart );
				f = 1f + ( 0.5f * percent );
				PondClass.Obj.PondCamera.Zoom = f;
			}

			// Comparing against the previous frame's duration fires this once, on the frame that
			// first passes 5 s.
			if( duration > _startYieldEggAnimation && _lastDuration <= _startYieldEggAnimation )
			{
				if( !StartYieldEggAnimation() )
				{
					GameClass.HandleError( "StartYieldEggAnimation wouldn't play()", !(_fish1 is PartnerFishClass) );
				}
			}

			// Launches only after the zoom-in, at least 0.1 s after the egg arrived, and only for
			// the first egg.
			if (duration > _zoomInStop && (_eggArrivedFlag && durationEggArrived > 0.1) && _numberOfEggsSpawned == 0 )
			{
				// In this case the launched egg is one built here from both fish's genetics in
				// GAME_INTRO_SEQUENCE mode, replacing any egg set earlier.
				if ( _fish1 is PartnerFishClass)
				{
					EggDataClass eggData = new EggDataClass( -1, _fish1.Genetics.ToFullString(), _partnerFish.Genetics.ToFullString(), GameClass.Obj.ServerTimeNow );
					_egg = PrefabInstantiator.Obj.MakeEggForScene().GetComponent<EggClass>();
					_egg.scaleXY = 0.58f;
					_egg.Initialise(eggData, EggClass.EggMode.GAME_INTRO_SEQUENCE);
				}

				_egg.LaunchNewEgg( _pond, _fish1, _partnerFish );				
				_numberOfEggsSpawned++;

				// Zoom-out is moved to start now while keeping its length, and mating ends when
				// zoom-out ends. Launching at 7 s with the defaults gives a zoom-out from 7 s to
				// 12 s and a stop at 12 s.
				_zoomOutStop = duration + _zoomOutStop - _zoomOutStart;
				_zoomOutStart = duration;
				_stopMatingTime = _zoomOutStop;
			}
		}
		else if (!_postMating)
		{
				// This branch runs once, on the first frame at or past the stop time; later frames
				// fall through to the stop check below.
				_postMating = true;
				_fish1.AllowToStickOn = true;

			// The partner is sent toward a point 1000 units from the origin in a random direction.
			_p2.Set( 0, 1000 ).rotate( Mathf.PI*2*UnityEngine.Random.value );
			_partnerFish.RemoteFrameUpdate( inElapsedSeconds, inCurrentUpdateTick, _p2, true, -1 );
			_fish1.ResetTarget();
				
				var playerFish = _fish1 as PartnerFishClass;
				if ( playerFish != null )
				{
					playerFish.ChangeState(3);
					_partnerFish.ChangeState(3);
					PondClass.Obj.PondCamera.Zoom = 1f;
					_pond.StopMating(); // sends out notification
				}
			}
		else if (duration > (_stopMatingTime + _postMatingDelay) && !_matingStopped)
		{
			_matingStopped = true;

			if( !_eggArrivedFlag )
			{ // :( egg was lost then - no connectivity for new egg
				AlertManager.ShowAlertOk(Loc.T("To get a new egg, you must have an active internet connection. Your egg will be available when your connection is restored.", "IDS_EGG_NEVER_CAME_BODY"), 
					                         Loc.T("Connection Lost", "IDS_EGG_NEVER_CAME_TITLE"), 
					                         AlertClass.Type.ALERT_WARNING, EggNeverArrivedHandler );
			}
			else
			{
				PondClass.Obj.PondCamera.Zoom = 1;
				_pond.StopMating(); // sends out notification
			}
		}

		// Animate zoom out
		if (PondClass.Obj.PondCamera.Zoom != 1 && duration > _zoomOutStart && duration < _zoomOutStop )
		{
			var percent = ( duration - _zoomOutStart ) / ( _zoomOutStop - _zoomOutStart );
			f = 1.5f - ( 0.5f * percent );
			PondClass.Obj.PondCamera.Zoom = f;
		}
		else if (duration >= _zoomOutStop)
		{
			PondClass.Obj.PondCamera.Zoom = 1;
		}

		_lastDuration = duration;
	}

	#endregion public methods

	#region Getters and setters

	//-----------------------------------------------------------------------------
	bool YieldEggAnimationIsPlaying
	{
		get { return _yieldEggAnimation.IsPlaying; }
	}

	//-----------------------------------------------------------------------------
	void EggNeverArrivedHandler()
	{
		PondClass.Obj.PondCamera.Zoom = 1;
		_pond.StopMating(); // sends out notification - :(
	}

	//-----------------------------------------------------------------------------
	public bool PostMating
	{
		get { return _postMating; }
	}

	//-----------------------------------------------------------------------------
	public bool MatingStopped
	{
		get { return _matingStopped; }
	}

	//-----------------------------------------------------------------------------
	public Vec2 Position
	{
		get { return _center; }
	}

	#endregion Getters and setters

	#region Protected methods

	//-----------------------------------------------------------------------------
	void InitYieldEggAnimation()
	{
		// Built once and kept static across wheels; its midpoint and end callbacks are methods of
		// the wheel that built it.
		if( _yieldEggAnimation == null )
		{
			_yieldEggAnimation = YieldEggAnimationClass.Make( YieldEggAnimationMidPoint, YieldEggAnimationEndPoint );
		}
	}
	
	//-----------------------------------------------------------------------------
	bool StartYieldEggAnimation()
	{
		_yieldEggAnimation.transform.SetParent( _pond.Environment.transform );
		_yieldEggAnimation.Easy.SetXY( _pond.PondCamera.Center.x, _pond.PondCamera.Center.y );

		return _yieldEggAnimation.Play();
	}

	//-----------------------------------------------------------------------------
	void YieldEggAnimationMidPoint( object sender, EventArgs e )
	{
		// With a PartnerFishClass first fish, reaching the animation's midpoint marks the egg as
		// arrived instead of SpawnEggs doing so.
		if (_fish1 is PartnerFishClass)
		{
			_eggArrivedFlag = true;
		}
	}
	//-----------------------------------------------------------------------------
	public void YieldEggAnimationEndPoint( object sender, EventArgs e )
	{
		_yieldEggAnimation.transform.SetParent( null );
	}

	#endregion Protected methods

	#region Garbage Collection
	public void Dispose()
	{
		// Clearing the static lets the next wheel's InitYieldEggAnimation build a fresh animation
		// bound to that wheel.
		GameObject.Destroy( _yieldEggAnimation.gameObject );
		_yieldEggAnimation = null;
	}
	#endregion Garbage Collection
}
