/*
 * A prey type that seeks something to cling to. It picks either the player's fish or a nearby
 * moving prey that allows sticking, chases it, and attaches once it gets close. While attached, it
 * rides the target's stick point and slows the target down. UpdateStatus re-reads the stick point
 * each frame and decides whether to hold, attach or drop the target. UpdateVelocity then either
 * wanders, chases or follows the stored offset. Attaching waits out a cooldown after each detach.
 * Letting go of the fish makes the prey edible again once it is more than 80 units away.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using lib.utils;

public class PreyStickyClass : PreyBaseClass
{
// ==========================
// Member Variables
// ==========================
	private MovingObject _target;
	/// <summary>
	/// Time from PondClass.GetCurrentTime at the last real detach or at reset. The difference is
	/// divided by 1000 and must exceed _cool_down_time_in_second before the prey can attach.
	/// </summary>
	private int _last_detach_time;
	/// <summary>
	/// Set when the prey lets go of the fish. UpdateStatus then calls MakeMeEdible(true) once, when
	/// the prey is more than 80 units from the fish.
	/// </summary>
	private bool _justDetachFromFish = false;
	private bool _attachOnTarget = false;
	private float _attachPositionX = 0.0f;
	private float _attachPositionY = 0.0f;
	private float _attachRotationDegrees = 0.0f;
	/// <summary>
	/// Vector from this prey to the target's stick point (stick minus _p), refreshed by FindTarget
	/// and on each UpdateStatus.
	/// </summary>
	private Vec2 _vDistFromTarget = new Vec2(0.0f, 0.0f);
	private int _cool_down_time_in_second = 2;
	private Vec2 _targetStickPosition = new Vec2(0.0f, 0.0f);
	private int _targetFishSpineId = -1;
	/// <summary>
	/// These speeds form a band: the fish is picked only above 50, a chase is kept down to 20, and
	/// the random detach is rolled only at 3 or below.
	/// </summary>
	private float _minTargetSpeedToTarget = 50.0f;
	private float _minTargetSpeedToChase = 20.0f;
	private float _minTargetSpeedToStick = 3.0f;
	/// <summary>
	/// Added to the target on attach and removed on detach. All three speed fields carry
	/// rate_fish_slow_down.
	/// </summary>
	private PreyRawAttributesClass _effectOfSticking;
	private float _lastFindTargetTime = 0.0f;
	private const float FIND_TARGET_INTERVAL = 0.5f;
	/// <summary>
	/// Shared by all sticky prey: once any instance runs FindTarget, the others skip searching
	/// while this stays true.
	/// </summary>
	public static bool HasTriedFindingTargetThisFrame = false;

// ==========================
// Intialisation Functions
// ==========================
	public override void Initialise(PondClass inPond, int inType, JSONNode inData)
	{
		float rateFishSlowDown = inData["rate_fish_slow_down"].AsFloat;
		_effectOfSticking = new PreyRawAttributesClass();
		_effectOfSticking.speed_normal = rateFishSlowDown;
		_effectOfSticking.speed_fast = rateFishSlowDown;
		_effectOfSticking.speed_fastest = rateFishSlowDown;
		_effectOfSticking.expiry = 0;
		_effectOfSticking.unique_id = 0;
		
		base.Initialise(inPond, inType, inData);
		// FindTarget accepts only prey with AllowToStickOn, so sticky prey never become targets
		// for one another.
		AllowToStickOn = false;
		scaleX = scaleY = 0.8f;
	}

	protected override void RunTimeReset()
	{
		base.RunTimeReset();

		// Reset Behavior
		InitialBehavior(5.24646f);
		float rSpine = Random.value;
		// Picks spine 3, 4, 5 or 6 with equal chance; for example, Random.value 0.6 gives 5.
		int spineId = rSpine < 0.25f ? 3 : (rSpine < 0.5f ? 4 : (rSpine < 0.75f ? 5 : 6));
		_targetFishSpineId = spineId;
		_target = null;		
		_attachOnTarget = false;
		// Starting the detach clock here means a fresh prey also waits out the cooldown before it
		// can attach.
		_last_detach_time = PondClass.Obj.GetCurrentTime();
	}
	
// ==========================
// Update Object Functions
// ==========================
	private bool AttachedToTarget 
	{ 
	    get { return _attachOnTarget; }
		set 
		{
			if(value == false) 
			{
				FishControlClass fish = _target as FishControlClass;
				if(fish != null) 
				{
					_justDetachFromFish = true;
				}
				// Only a real change from attached to detached restarts the cooldown; repeated
				// false assignments leave it alone.
				if(_attachOnTarget == true) 
				{
					_last_detach_time = PondClass.Obj.GetCurrentTime();			
				}
			}
			else 
			{
				_justDetachFromFish = false;
			}
			
			_attachOnTarget = value;
			if(_attachOnTarget == true)
			{
				// Stores prey position minus stick point, so UpdateVelocity keeps this offset as
				// the stick point moves. _target must be non-null when attaching.
				_attachPositionX = -_vDistFromTarget.x;
				_attachPositionY = -_vDistFromTarget.y;
				_attachRotationDegrees = rotationDegrees - Mathf.Rad2Deg*_target.SteerAngle;
				_target.Effects.AddEffect(_effectOfSticking);
			}
			else if(_target != null && !_target.IsDead)
			{
				_target.Effects.RemoveEffect(_effectOfSticking);
			}
		} 
	}
	
	private MovingObject FindTarget()
	{
		MovingObject target = null;
		int minDist_FishSpineId = -1;
		float minDist = float.MaxValue;
		
		// The fish counts only inside detect range and above _minTargetSpeedToTarget. Any alive,
		// stickable, moving prey that is strictly closer replaces it.
		if(_vFromFishToPrey.length <= _attributes.distance_detect && _pond.Fish.Speed > _minTargetSpeedToTarget) 
		{
			target = _pond.Fish;
			minDist = _vFromFishToPrey.length;
			minDist_FishSpineId = _targetFishSpineId;
		}

		List<PreyBaseClass> inUsePreys = PreyManagerClass.Obj.InUsePreys;
		for(int i = 0; i < inUsePreys.Count; ++i) 
		{
			if(!inUsePreys[i].IsDead && inUsePreys[i].AllowToStickOn && inUsePreys[i].Speed > 0.0f)
			{
				TempObjectsPool._vector2.Set(-_p.x + inUsePreys[i].x, -_p.y + inUsePreys[i].y);
				float digest = TempObjectsPool._vector2.length;
				if(digest < minDist && digest <= _attributes.distance_detect)
				{
					target = inUsePreys[i];
					minDist = digest;
					minDist_FishSpineId = 0;
				}
			}		
		}

		if(target != null)
		{
			// Fish use the spine id picked at reset; prey always use stick point 0.
			target.GetStickablePosition(minDist_FishSpineId, _targetStickPosition);
			_vDistFromTarget.Set(-_p.x + _targetStickPosition.x, -_p.y + _targetStickPosition.y);
		}
		
		HasTriedFindingTargetThisFrame = true;
		return target;
	}

	protected override void UpdateStatus(float inElapsedSeconds)
	{
		FishControlClass fish = _target as FishControlClass;
		// Lets go when the target is gone, dead or no longer stickable, or when an attached fish
		// slows below 5.
		if(_target == null || _target.IsDead || !_target.AllowToStickOn || (fish != null && fish.Speed < 5.0f && AttachedToTarget))
		{
			if(AttachedToTarget)
				AttachedToTarget = false;
			
			_target = null;
			if (_status != 0) _status = 0;
			return;
		}
		else
		{
			int boneId = fish != null ? _targetFishSpineId : 0;
			_target.GetStickablePosition(boneId, _targetStickPosition);
			_vDistFromTarget.Set(-_p.x + _targetStickPosition.x, -_p.y + _targetStickPosition.y);
			
			// Throw away when away from fish
			if(_justDetachFromFish && _vFromFishToPrey.length > 80.0f) 
			{
				// Runs once per detach, because the flag is cleared right after.
				MakeMeEdible(true);
				_justDetachFromFish = false;
			}

			if(!AttachedToTarget)
			{
				if (_vDistFromTarget.length < 10.0f)
				{
					// Within 10 units the chase stops. Attaching still needs the cooldown:
					// detached at 10000 and now 12500 gives 2.5, which is greater than 2.
					_status = 0;
					// Attach to target
					if((PondClass.Obj.GetCurrentTime() - _last_detach_time)/1000.0f > _cool_down_time_in_second) 
					{
						if(fish != null) 
						{
							// Only sticking to the fish makes the prey inedible; sticking to
							// another prey does not.
							MakeMeEdible(false);
						}
						AttachedToTarget = true;
					}
				} 
				else
				{
					float distance = _vDistFromTarget.length;
					// Fatal range gives status 2 and detect range gives status 1.
					if (distance <= _attributes.distance_fatal)
					{
						if (_status != 2) _status = 2;
					}
					else if (distance <= _attributes.distance_detect)
					{
						// I see my target
						if (_status != 1) _status = 1;
					}
					else if(distance > 1.1 * _attributes.distance_detect)
					{ // Target is out of my range, go back to neutral mood
						// Between detect and 1.1 × detect, the status and target are kept. With
						// detect 100, a distance of 105 keeps chasing and 111 drops the target.
						_target = null;
					}
				}
			}

		}
	}
	
	protected override void UpdateVelocity(float inElapsedSeconds, int inCurrentTick)
	{
		if(!AttachedToTarget) 
		{
			if (_target != null)
			{
				// A target picked at above 50 is chased until its speed falls below 20.
				if(_target.Speed < _minTargetSpeedToChase)
				{
					_target = null;
				}
				else 
				{
					UpdateVelocityWhenHaveTarget(inElapsedSeconds, inCurrentTick);
				}
			}
			else
			{
				base.UpdateVelocity(inElapsedSeconds, inCurrentTick);

				// Searches at most once per FIND_TARGET_INTERVAL seconds, and only while no sticky
				// prey has searched since the shared flag was last cleared.
				if(!HasTriedFindingTargetThisFrame && Time.time - _lastFindTargetTime > FIND_TARGET_INTERVAL) 
				{
					_target = FindTarget();
					_lastFindTargetTime = Time.time;
				}
			}
		}
		else 
		{
			// An attached prey does not move by itself; its position comes from the target below.
			_v.x = _v.y = _speed = 0.0f;
			if(_target != null)
			{
				// Lose connection when fish has slow down
				if(_target.Speed <= _minTargetSpeedToStick && Random.value < 0.005f)
				{
					Detach();
					_target = null;
				}
				if(_target != null)
				{
					rotationDegrees = _target.rotationDegrees + _attachRotationDegrees;
					SetPosition(_targetStickPosition.x + _attachPositionX, _targetStickPosition.y + _attachPositionY);
				}
			}
		}
		// Saves the status so UpdateVelocityWhenHaveTarget can spot a change on its next call.
		_lastStatus = _status;
	}
	
	protected void UpdateVelocityWhenHaveTarget(float inElapsedSeconds, int inCurrentTick)
	{
		_targetAngle = _v.AngleBetween(_vDistFromTarget);
		
		if (_targetAngle != 0.0f)
		{
			_isTurning = true;
		}
		
		// On a status change, the prey accelerates toward the target and the turn counter is set
		// to TurnCooldown. The next call with an unchanged status then passes the cooldown and
		// recomputes the turn.
		if (_lastStatus != _status)
		{
			if (_attributes.acceleration != 0.0f)
				SetAcceleration(_attributes.acceleration, _vDistFromTarget);

			_time_count_to_turn = TurnCooldown;
		}
		else if (TurnCooldown > 0.0f) 
		{
			// Reached only with a positive TurnCooldown. With zero, an unchanged status just moves
			// without turning.
			_time_count_to_turn += inElapsedSeconds;
			if (_time_count_to_turn > TurnCooldown)
			{
				// Even if we have turn cool down, update turn rate
				if (_attributes.turn_rate != 0.0f)
				{
					// The step is capped at the remaining angle so it never overshoots; turn_rate
					// 90, 0.02 s and angle -1 give -1 rather than -1.8.
					_eachTurnAngle = (_targetAngle < 0 ? -1 : 1) * Mathf.Min( _attributes.turn_rate * inElapsedSeconds, Mathf.Abs(_targetAngle) );
				}
				else
				{
					_eachTurnAngle = 0.0f;
				}
				_accumulateTurnAngle = 0.0f;
				_isTurning = true;
				_time_count_to_turn = 0.0f;
			}
			PerformTurn(inElapsedSeconds);
		}
		PerformMove(inElapsedSeconds, inCurrentTick);
	}

// ==========================
// Mutator Functions
// ==========================
	public bool IsAttachedTo(MovingObject inTarget)
	{
		// True only while attached, and only for this exact object.
		return AttachedToTarget && _target == inTarget;
	}
	
	public void Detach()
	{
		AttachedToTarget = false;
	}
	
// ==========================
// Rendering
// ==========================
	public override void FrameRender()
	{
		// Status 1 plays at speed_fast/speed_normal times the base rate, any other non-zero status
		// at speed_fastest/speed_normal; for example, 150/100 gives 1.5.
		if(_animation != null)
		{
			if (_status == 0) 
				_animation["PlanktonAnimation"].speed = 1.0f;
			else if (_status == 1)
				_animation["PlanktonAnimation"].speed = _attributes.speed_fast/_attributes.speed_normal;
			else
				_animation["PlanktonAnimation"].speed = _attributes.speed_fastest/_attributes.speed_normal;
		}
		base.FrameRender();
	}
}
