/*
 * Drives a non-player baby fish that either homes in on the player fish or wanders, steering
 * around stinging plants. ChangeState sets the mode and an internal target. RemoteFrameUpdate
 * periodically re-chooses that target, then turns it into a position for the base class unless the
 * caller already supplied one. SetShowCollectionEvent queues a collection notice that
 * RemoteFrameUpdate counts down and shows once, three seconds later.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using lib.utils;

public class BabyFishClass : FishControlClass
{
	public const uint eAPPROACH = 2;
	private const uint eFLOW = 1;

	private const int OBSTACLE_CHECK_INTERVAL = 500;

	private uint _state = eAPPROACH;
	/// <summary>
	/// Holds either a FishControlClass to follow or a Vec2 point; RemoteFrameUpdate reads a
	/// position from whichever it is.
	/// </summary>
	private object _internalTarget;
	/// <summary>
	/// Reused scratch point for far-off steering targets, so re-targeting does not allocate a new
	/// Vec2.
	/// </summary>
	private Vec2 _internalTargetVector;
	/// <summary>
	/// Starting at -1 means the first obstacle check runs once the tick exceeds 499.
	/// </summary>
	private int _lastObstacleCheck = -1;

	public BabyFishClass()
	{
	}

	public override void Initialise( GeneticsClass inGenetics, float inX, float inY, float inInitialOrientationInRadiansAnticlockwiseFrom3oClock )
	{
		base.transform.SetParent(PondClass.Obj.GetHolder(PondClass.eHolder.OtherFish).transform);

		base.Initialise(inGenetics, inX, inY, inInitialOrientationInRadiansAnticlockwiseFrom3oClock);
		base.name = "BabyFish_" + UnityEngine.Random.value;
		Refresh();
		_internalTargetVector = new Vec2(0,0);
		// Position is written to both _p and x/y after base setup and Refresh, so the fish starts
		// exactly at the given point.
		_p.x = inX;
		_p.y = inY;
		x = _p.x;
		y = _p.y;
	}
		
	public override void FrameUpdate(float inElapsedSeconds, int inCurrentUpdateTick, bool inMouseButtonState, Vec2 inTap, PreyBaseClass inPreyTouched)
	{
		base.FrameUpdate(inElapsedSeconds, inCurrentUpdateTick, inMouseButtonState, inTap, inPreyTouched);
	}

	private int _showCollectionEvent;
	private float _showCollectionEventCountdown;
	private const float SHOW_COLLECTION_EVENT_TIME = 3f;

	public override void RemoteFrameUpdate(float inElapsedSeconds, int inCurrentUpdateTick, Vec2 inControlTarget, bool inForceFlowMode = false, float inTargetSpeed = -1.0f)
	{
		if (_showCollectionEvent != 0)
		{
			UpdateCollectionEventCountdown(inElapsedSeconds);
		}

		// Re-targets at most once per 500 ticks: with the last check at tick 1000, the next runs
		// at tick 1501.
		if ((_lastObstacleCheck + OBSTACLE_CHECK_INTERVAL) < inCurrentUpdateTick)
		{
			_lastObstacleCheck = inCurrentUpdateTick;
			List<DecorationClass> rocks = PondClass.Obj.DecorationManager.StingingPlants;
			// AvoidObstacles returns float.MaxValue when no turn is needed; otherwise the new
			// heading becomes a point 999999 units away, so the fish keeps that direction.
			float newAngle = AvoidObstacles(x, y, _steerAngle, rocks, _pond.WorldMoveLimit - 200);
			if (newAngle != float.MaxValue)
			{
				float tx = (x + (999999 * UnityEngine.Mathf.Cos(newAngle)));
				float ty = (y + (999999 * UnityEngine.Mathf.Sin(newAngle)));
				// An existing Vec2 target is moved in place rather than replaced.
				if (_internalTarget is Vec2)
				{
					((Vec2)_internalTarget).Set(tx, ty);
				}
				else 
				{
					_internalTarget = _internalTargetVector.Set(tx, ty);
				}
			}
			else if (
				(_state == eAPPROACH) && 
				((_internalTarget as PlayerFishClass) != PondClass.Obj.Fish)
				)
			{
				// With nothing to avoid, approach mode re-locks onto the player fish if the target
				// is anything else, including null.
				_internalTarget = PondClass.Obj.Fish;
			}
			else if (_state == eFLOW && UnityEngine.Random.value < 0.25f)
			{
				// randomly change targets when in flo mode
				newAngle = _steerAngle;
				// Gives a one-in-four chance per check of turning up to a quarter turn either way:
				// the random value minus 0.5 is in -0.5..0.5, and times π that is ±π/2.
				newAngle += ((UnityEngine.Random.value - 0.5f) * (UnityEngine.Mathf.PI));
				float tx = (x + (999999 * UnityEngine.Mathf.Cos(newAngle)));
				float ty = (y + (999999 * UnityEngine.Mathf.Sin(newAngle)));
				_internalTarget = _internalTargetVector.Set(tx, ty);
			}
		}

		// A caller-supplied control target always wins; the internal target is only used when none
		// is passed.
		if (inControlTarget == null && _internalTarget != null)
		{
			if (_internalTarget is FishControlClass)
			{
				inControlTarget = ((FishControlClass)_internalTarget).Position;
			}
			else if (_internalTarget is Vec2)
			{
				inControlTarget = (Vec2)_internalTarget;
			}
		}

		base.RemoteFrameUpdate(inElapsedSeconds, inCurrentUpdateTick, inControlTarget, inForceFlowMode);
	}

	public uint State 
	{ 
		get 
		{
			return _state; 
		}
	}

	/// <summary>
	/// Entering flow with no target picks a Vec2 of length 10000 rotated by a random angle up to
	/// 2π. Any other state keeps the given target, possibly null, which approach mode later
	/// replaces with the player fish.
	/// </summary>
	public void ChangeState( uint inNewState, object inTarget=null )
	{
		if (inNewState == eFLOW)
		{
			if (inTarget == null)
			{
				inTarget = new Vec2(0f, 10000).rotate(((UnityEngine.Random.value) * (UnityEngine.Mathf.PI*2)));
			}
		}
		_internalTarget = inTarget;
		_state = inNewState;
	}

	Vec2 _tempVec = new Vec2(0f, 0f);
	/// <summary>
	/// Dead prey is never edible; otherwise the distance from Position to the prey must be strictly
	/// below MouthSize. For a fish at (0,0) and prey at (3,4), the length is 5, so a MouthSize of 5
	/// fails and 6 succeeds.
	/// </summary>
	public bool CanEat( PreyBaseClass inPrey )
	{
		if (inPrey.IsDead)
		{
			return false;
		}

		return (_tempVec.Set(Position.x, Position.y)
					.Subtract(inPrey.Position)
					.length 
				< Genetics.MouthSize);
	}

	/// <summary>
	/// Only tells the prey it was eaten; no base behaviour runs.
	/// </summary>
	public override void Eat ( PreyBaseClass inPrey )
	{
		inPrey.Eaten();
	}


	/// <summary>
	/// A non-zero type arms a three-second countdown. Passing 0 stops it, since RemoteFrameUpdate
	/// only counts down while the type is non-zero.
	/// </summary>
	public void SetShowCollectionEvent(int inEventType)
	{
		_showCollectionEvent = inEventType;
		_showCollectionEventCountdown = SHOW_COLLECTION_EVENT_TIME;
	}
	
	private void UpdateCollectionEventCountdown(float inElapsedSeconds)
	{
		_showCollectionEventCountdown -= inElapsedSeconds;
		if(_showCollectionEventCountdown < 0f && _showCollectionEvent != 0)
		{
			GameClass.Obj.DisplayFishCollectionEvent(_showCollectionEvent, Genetics.SkinPatternIndex, Genetics.ColourSpotIndex, Genetics.ColourBaseIndex);
			// Types 3 and 4 also show the reward popup, using the pattern index and whether the
			// spot colour is rare.
			if (_showCollectionEvent == 3 || _showCollectionEvent == 4)
			{
				int patternIndex = Genetics.SkinPatternIndex;
				bool isRare = GeneticsClass.IsRareColour(Genetics.ColourSpotIndex);
				PopupRewardsClass.ShowPopupRewardsForCollectionCompletion(false, (uint)patternIndex, isRare);
			}
			// Clearing the type makes the notice fire only once.
			_showCollectionEvent = 0;
		}
	}
}
