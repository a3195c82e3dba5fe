/*
 * Steers and moves a fish, either from local taps or from remote targets. Initialise sets
 * genetics, falling back to a fake, and the orientation, then calls Refresh to scale the model by
 * level and start the animation. Each frame, FrameUpdate (local input) or RemoteFrameUpdate (a
 * given target) first calls ControlUpdate, the only place _steerAngle turns. It then sets speed
 * and velocity along _steerVector, moves _p and updates the animation. The Effective* properties
 * turn genetics attributes and combined effects into limits. AvoidObstacles is a static helper
 * that computes an escape heading from nearby decorations.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using lib.utils;

public class FishControlClass : MovingObject
{
	protected GeneticsClass _genetics;

	private float _vertebraeSpacing;
	private const float MAX_FISH_LENGTH = 100f;
	private const int NUMBER_OF_VERTEBRAE = 12;
	
	private Vec2 _controlVector;
	private Vec2 _steerVector;
	/// <summary>
	/// Angles are measured anticlockwise from +x, so 3π/2 points down.
	/// </summary>
	private float _currentAngle = Mathf.PI*3f/2f;
	private float _targetAngle = Mathf.PI*3f/2f;

	private float _turnRate;
	/// <summary>
	/// Ring buffer of recent turn rates that ControlUpdate averages to smooth turning.
	/// </summary>
	protected float[] _turnRateAccumulator;
	private int _turnRateAccumulatorNextIndex;
	private float _maxAcceleration = 50f;
	private float _scalarAcceleration;
	private float _drag = 1.2f; // 1 is perfectly balanced; >1 favors drag, <1 shortens control time

	public const float MIN_SPEED = 3;

	public const float PLANT_RADIUS = 140.5f;

	protected bool _remoteControl;
	protected bool _dragging;
	
	protected FishAnimationClass _animation;
	protected bool _eyesForcedClosed;
	protected float _levelScale = 1.0f;
		
	private Vec2 _vectorToPrey;


	public virtual void Initialise(GeneticsClass inGenetics, float inX, float inY, float inInitialOrientationInRadiansAnticlockwiseFrom3oClock = 0f) 
	{
		if(transform.parent == null)
		{
			transform.parent = PondClass.Obj.GetHolder(PondClass.eHolder.PlayerFish).transform;
		}
		this.z = 0f;
			
		_genetics = inGenetics;
		if(_genetics == null)
		{
			_genetics = GeneticsClass.MakeFake(); // so default fish is not an error.
		}
		_animation = gameObject.GetComponent<FishAnimationClass>();

		base.Initialise();

		_controlVector = new Vec2(1,0);
		_controlVector.rotate(inInitialOrientationInRadiansAnticlockwiseFrom3oClock);
		// C# % keeps the sign, so a negative input stays in the range (-2π, 0].
		_steerAngle = inInitialOrientationInRadiansAnticlockwiseFrom3oClock % (2f * Mathf.PI);
		_steerVector = new Vec2(Mathf.Cos(_steerAngle), Mathf.Sin(_steerAngle));

		_turnRate = 0;
		_vectorToPrey = new Vec2(0,0);

		_turnRateAccumulator = new float[6];
		_turnRateAccumulatorNextIndex = 0;

		SetXY(inX, inY);

		Refresh();
	}

	protected virtual void Refresh()
	{
		uint level = (uint) (_genetics != null? _genetics.Level : 11);
		const float MAX_LEVEL_SCALE = 4.0f;
		// Level 0 gives 0.44, level 2 gives 0.72, and level 4 or above gives 1.0.
		float levelScale = 0.44f + Mathf.Min(level, MAX_LEVEL_SCALE) * 0.14f;
		_levelScale = levelScale;
		// Example: at scale 1.0 the spacing is 100/12 ≈ 8.33.
		_vertebraeSpacing = MAX_FISH_LENGTH * _levelScale / NUMBER_OF_VERTEBRAE;
		SkinnedMeshRenderer smr = GetComponentInChildren<SkinnedMeshRenderer>(true);
		// The parent of the first bone of the first skinned mesh is treated as the model root and
		// scaled to 1276 times the level scale.
		Transform hips = smr.bones[0];
		Transform fish = hips.parent;
		Vector3 localScale = fish.localScale;
		localScale.x = localScale.y = localScale.z = 1276f * levelScale;
		fish.localScale = localScale;


		_animation.Initialise(_genetics.SkinPatternIndex, _genetics.ColourBaseIndex, _genetics.ColourSpotIndex,
							  _genetics.GetBoostSeconds(GeneticsClass.eSpeed) != 0,
							  _genetics.GetBoostSeconds(GeneticsClass.eAgility) != 0,
							  false,
							  _steerAngle);
		// Primes the animation with a tiny time step so the first pose matches _steerAngle.
		_animation.UpdateAnimation(0.01f, PondClass.Obj.GetCurrentTime(), 0, _steerAngle, false);
	}

	/// <summary>
	/// Controls angle update - angle update is only here
	/// </summary>
	protected void ControlUpdate(float inElapsedSeconds, bool inMouseButtonState, Vec2 inTap, Vec2 inTarget = null)
	{
		// A zero step returns before the accumulator or the angle changes.
		if(inElapsedSeconds == 0)
		{
			return;
		}
		
		// The control direction comes first from an explicit target, then from a tap, and
		// otherwise from the current velocity, in which case the fish keeps turning toward where
		// it is moving.
		if(inTarget != null)
		{
			_controlVector.Set((float)inTarget.x  - _p.x, (float)inTarget.y  - _p.y);
		}
		else if(inTap != null)
		{
			TempObjectsPool._vector2.Set((float)inTap.x, (float)inTap.y);
			_controlVector.Set((float)TempObjectsPool._vector2.x - _p.x, (float)TempObjectsPool._vector2.y - _p.y);
		}
		else
		{ 
			_controlVector.Copy(_v);
		}

		_currentAngle = _steerAngle;
		_targetAngle = _controlVector.AngleInRadians;
		// Wraps the target into [current-π, current+π] so the fish takes the shorter way round.
		// Example: current 0.1 and target 6.0 become -0.28, a clockwise turn.
		while (_targetAngle < _currentAngle - Mathf.PI)
		{
			_targetAngle += Mathf.PI * 2;
		}
		while (_targetAngle > _currentAngle + Mathf.PI)
		{
			_targetAngle -= Mathf.PI * 2;
		}

		// Equal angles count as an anticlockwise turn.
		float directionFactor = (_targetAngle < _currentAngle) ? -1.0f : 1.0f;

		float maxTurnSpeed = EffectiveMaxTurnSpeed;

		float maxSpeedForMaxTurn = 155.0f;
		// Turn speed scales with the square of speed up to 155. Example: speed 77.5 gives 0.25 of
		// the maximum turn speed.
		float speedDimension = Mathf.Min(1.0f, _v.length / maxSpeedForMaxTurn);
		maxTurnSpeed *= speedDimension*speedDimension;

		float goalTurnRate = directionFactor * maxTurnSpeed;

		// The goal goes into the current slot, all six slots are averaged, and the slot is then
		// overwritten with the average, so the rate eases toward the goal over several frames.
		_turnRateAccumulator[_turnRateAccumulatorNextIndex] = goalTurnRate;
		float sum = 0f;
		for(int index=0; index < _turnRateAccumulator.Length; index++)
		{
			sum += _turnRateAccumulator[index];
		}
		_turnRate = sum / _turnRateAccumulator.Length;
		_turnRateAccumulator[_turnRateAccumulatorNextIndex] = _turnRate;

		//reset turnRate of accumulator when turnRate is actually overwhelming accumulator history.
		if (Mathf.Abs(_turnRate) > 0f)
		{
			float halfTurnPerFrame = Mathf.Abs(_turnRate);
			float angleDiff = Mathf.Abs(_targetAngle - _currentAngle);
			const float ANGLE_DIFF_TO_CHANGE_TURN_RATE_ACCUMULATOR_DIRECTION = 1.1f;
			// If the smoothed rate is under 1.1 rad/s, it is replaced by sqrt(2*1.1*angleDiff) in
			// the turn direction and every slot is filled with it. Example: angleDiff 0.5 gives
			// about 1.05.
			float turnsPerCurrentAcceleration = halfTurnPerFrame/ ANGLE_DIFF_TO_CHANGE_TURN_RATE_ACCUMULATOR_DIRECTION;
			if(turnsPerCurrentAcceleration < 1)
			{
				float recentAccelerationTotal = Mathf.Sqrt(2f*ANGLE_DIFF_TO_CHANGE_TURN_RATE_ACCUMULATOR_DIRECTION * angleDiff);
				_turnRate = directionFactor * recentAccelerationTotal;
				
				for(int superIndex=0; superIndex<_turnRateAccumulator.Length; superIndex++)
				{
					_turnRateAccumulator[superIndex] = _turnRate;
				}
			}
		}

		_turnRateAccumulatorNextIndex = (_turnRateAccumulatorNextIndex + 1) % _turnRateAccumulator.Length;
		// Integrates the heading, and the steer vector stays a unit vector.
		_steerAngle += _turnRate * inElapsedSeconds;
		_steerVector.Set(Mathf.Cos(_steerAngle), Mathf.Sin(_steerAngle));
	}

	public virtual void RemoteFrameUpdate(float inElapsedSeconds, int inCurrentUpdateTick, Vec2 inControlTarget, bool inForceFlowMode, float inTargetSpeed = -1.0f)
	{
		MovingFrameUpdate(inCurrentUpdateTick);
		_remoteControl = true;
		ControlUpdate(inElapsedSeconds, false, null, inControlTarget);

		// A negative target speed means 80% of SpeedStat. The speed is set directly, with no
		// acceleration or drag.
		if(inTargetSpeed < 0)
		{
			inTargetSpeed = Genetics.SpeedStat * 0.8f;
		}

		_speed = inTargetSpeed;
		_v.Set(_steerVector.x, _steerVector.y).Normalize();
		_v.Set(_v.x * _speed, _v.y * _speed);
		_p.x += _v.x * inElapsedSeconds;
		_p.y += _v.y * inElapsedSeconds;
		Position = _p;

		_animation.UpdateAnimation(inElapsedSeconds, inCurrentUpdateTick, _speed, _steerAngle, false);
	}

	public void ResetTarget()
	{
		// Points the control vector along the current heading.
		_targetAngle = _steerAngle;
		_controlVector.Set(Mathf.Cos(_targetAngle), Mathf.Sin(_targetAngle));
	}
		
	public virtual void Eat(PreyBaseClass inPrey)
	{
		// speed is clipped at preyless EffectiveMaxSpeed
		float speedLimiter = EffectiveMaxSpeed;
		// Caps the speed at the normal maximum, for example after a lunge has taken it as high as
		// 300.
		if(_speed > speedLimiter)
		{
			_scalarAcceleration = 0;
			_speed = speedLimiter;
			_v.Set(_steerVector.x, _steerVector.y).Normalize().Scale(_speed);
		}
	}

	public virtual void FrameUpdate(float inElapsedSeconds, int inCurrentUpdateTick, bool inMouseButtonState, Vec2 inTap, PreyBaseClass inPreyTouched) 
	{
		MovingFrameUpdate(inCurrentUpdateTick);
		_remoteControl = false;

		ControlUpdate(inElapsedSeconds, inMouseButtonState, inTap);
		float maxSpeed = EffectiveMaxSpeed;

		if(inTap == null)  // no tap
		{
			// With no tap, speed below MIN_SPEED snaps up to it. Above that, _v is scaled by 1 -
			// 1.2*dt, so the direction of _v is kept. Example: dt 0.02 scales it by 0.976.
			float minSpeed = MIN_SPEED;
			if (_speed < minSpeed)
			{
				_speed = minSpeed; // set dead speed
				_v.Set(_steerVector.x, _steerVector.y).Normalize().Scale(_speed);;
			}
			else if (_speed > minSpeed)
			{
				_scalarAcceleration = 0;
				float dragFactor = _drag * inElapsedSeconds;
				if (dragFactor > 1)
				{
					dragFactor = 1;
				}
                float unDraggedSpeedFactor = 1-dragFactor;
				_v.Scale(unDraggedSpeedFactor);
				_speed = _v.length;
			}
		}
		else
		{
			if(_dragging)
			{
				// When dragging, the per-frame factor is floored at 0.5 and speed at 40% of
				// maxSpeed. Example: maxSpeed 155 and speed 50 give 62.
				_scalarAcceleration = 0;
				float dragFactor = _drag * inElapsedSeconds;
				if (dragFactor > 1)
				{
					dragFactor = 1;
				}
				float unDraggedSpeedFactor = 1-dragFactor;
				
				if(unDraggedSpeedFactor < 0.5f) // never go slower than half speed when dragging
				{
					unDraggedSpeedFactor = 0.5f;
				}
				_speed = _v.length * unDraggedSpeedFactor;
				if (_speed < maxSpeed * 0.40f) // and never go slower than 40% maxSpeed (Effective Max Speed)
				{
					_speed = maxSpeed * 0.40f;
				}
				_v.Set(_steerVector.x, _steerVector.y).Normalize().Scale(_speed);;
			}
			else if(IsLunging(inTap, inPreyTouched))
			{
				//Lunging...
				
				_scalarAcceleration = EffectiveLungeAcceleration;
				// Lunging adds EffectiveLungeAcceleration*dt, capped at 300 and floored at
				// MIN_SPEED.
				_speed += _scalarAcceleration*inElapsedSeconds;
				
				// clip max lunge speed.
				if (_speed > 300f)
				{
					_speed = 300f;
				}
				
				if (_speed < MIN_SPEED)
				{
					_speed = MIN_SPEED;
				}
				_v.Set(_steerVector.x, _steerVector.y).Normalize().Scale(_speed);
			}
			else
			{	
				//Not lunging...

				_scalarAcceleration = _maxAcceleration;

				// Example: speed 100 with dt 0.1 becomes 105, capped at EffectiveMaxSpeed.
				_speed += _scalarAcceleration * inElapsedSeconds;

				if (_speed > maxSpeed)
				{
					_speed = maxSpeed;
				}
				if (_speed < MIN_SPEED)
				{
					_speed = MIN_SPEED;
				}
				_v.Set(_steerVector.x, _steerVector.y).Normalize().Scale(_speed);
			}
		}
		
		_p.x += _v.x * inElapsedSeconds;
		_p.y += _v.y * inElapsedSeconds;
		Position = _p;

		_animation.UpdateAnimation(inElapsedSeconds, inCurrentUpdateTick, _speed, _steerAngle, _eyesForcedClosed);
	}

	public bool IsLunging(Vec2 inTap, PreyBaseClass inPreyTouched)
	{	
		_vectorToPrey.Set(inTap.x - _p.x, inTap.y - _p.y);
		// A lunge needs touched prey that is alive and edible, a tap within EffectiveLungeRange,
		// and a tap less than π/5 from the heading. Distance is measured to the tap, not to the
		// prey.
		if( inPreyTouched != null && inTap != null 
			&& !inPreyTouched.IsDead && inPreyTouched.Edible
			&& _vectorToPrey.length < EffectiveLungeRange 
			&& Mathf.Abs(_steerVector.RangedAngleBetween(_vectorToPrey)) < Mathf.PI/5 )
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	public float EffectiveMaxSpeed
	{
		get
		{
			if(Genetics == null)
			{
				return 0;
			}
			Attribute speed = Genetics.SpeedAttribute;
			float localEffect = _effects.CombinedEffect.speed_normal * speed.Value + _effects.CombinedEffect.speed_normal_add;
			// An effect of 0 gives 80 and an effect of 10 gives 155, the same speed at which
			// ControlUpdate allows full turning.
			return ((localEffect) / 10 * (75)) + 80;
		}
	}

	public float EffectiveMaxTurnSpeed
	{
		get
		{
			if(Genetics == null)
			{
				return 0;
			}
			Attribute agility = Genetics.AgilityAttribute;
			if(agility == null)
			{
				return 0;
			}
			float localEffect = _effects.CombinedEffect.turn_rate * agility.Value + _effects.CombinedEffect.turn_rate_add;
			// Capped at 10, so the result is at most 4.8 rad/s. Example: an effect of 5 gives
			// 2.75.
			if (localEffect > 10)
			{
				localEffect = 10;
			}
			return ((localEffect) / 10 * (4.8f - 0.7f)) + .7f;
		}
	}

	public float EffectiveLungeRange
	{
		get
		{
			if(Genetics == null)
			{
				return 0;
			}
			Attribute agility = Genetics.AgilityAttribute;
			float localEffect = _effects.CombinedEffect.turn_rate * agility.Value + _effects.CombinedEffect.turn_rate_add;
			// Effects 0..10 give 50..100, and the value is not clamped.
			return (localEffect)/10 * 50 + 50;
		}
	}

	public float EffectiveLungeAcceleration
	{
		get
		{
			if(Genetics == null)
			{
				return 0;
			}
			Attribute agility = Genetics.AgilityAttribute;
			float localEffect = _effects.CombinedEffect.turn_rate * agility.Value + _effects.CombinedEffect.turn_rate_add;
			// Effects 0..10 give 250..800, and the value is not clamped.
			return (localEffect)/ 10 * (800 - 250) + 250;

		}
	}

	public Vec2 Velocity
	{
		get { return _v; }
	}

	public int Level{
		get{
			if(Genetics == null)
			{
				return 0;
			}
			return _genetics.Level;
		}
	}

	public string DisplayName
	{
		get{
			if(Genetics == null)
			{
				return string.Empty;
			}
			return _genetics.DisplayName;
		}
	}

	public GeneticsClass Genetics
	{
		get { return _genetics; }
	}

	public float VertebraeSpacing { get { return _vertebraeSpacing; }}

	public float TurnRate
	{
		get{return _turnRate;}
	}
	
	protected Vec2 SteerVector
	{
		get { return _steerVector; }
	}

	public override float alpha
	{
		get
		{
			if(_animation != null)
			{
				return _animation.alpha;
			}
			return 0.0f;
		}

		set
		{
			if(_animation != null)
			{
				_animation.alpha = value;
			}
		}
	}

	public override Vec2 GetStickablePosition(int inSpineId, Vec2 inResult = null)
	{
		// Takes the world position of bone inSpineId, converts it into pond environment local
		// space and writes it into inResult, which is allocated when null.
		Transform[] bones = _animation.GetBones();
		Transform bone = bones[inSpineId];
		Vector3 boneLocalPosition = bone.position;
		Vector2 tempPoint = TempObjectsPool._point;
		tempPoint.Set(boneLocalPosition.x, boneLocalPosition.y);
		tempPoint = _pond.Environment.transform.InverseTransformPoint(tempPoint);
		if(inResult == null)
		{
			inResult = new Vec2(0,0);
		}
		inResult.Set(tempPoint.x, tempPoint.y);
		return inResult;
	}

	// Param: inDomainRadius is pond radius if possible to get something like that
	// Returns float.MaxValue when the current steer angle can be kept.
	public static float AvoidObstacles(float inX, float inY, float inSteerAngle, List<DecorationClass> inObstacleList, int inDomainRadius = 0)
	{
		// float.MaxValue means the current steer angle can stay.
		float resultingAngle = float.MaxValue;
		List<float> angles = new List<float>();
		List<float> thetas = new List<float>();
		if(inDomainRadius > 0 && inX * inX + inY * inY > inDomainRadius*inDomainRadius)
		{
			// Outside the radius, the heading points back to the centre. Example: (300,0) with
			// radius 250 gives π.
			inSteerAngle = Mathf.Atan2(inY, inX) + Mathf.PI; // bounce off circular pond
			return inSteerAngle;
		}

		float theta = 0;

		foreach(DecorationClass inObstacle in inObstacleList)
		{
			// Every decoration is treated as a circle of radius 140.5, and only those closer than
			// 380 count. Theta is the half-width of the blocked angle. Example: distance 140.5
			// gives π/4.
			float indorinObstacleRadius = PLANT_RADIUS;
			TempObjectsPool._vector2.Set(inObstacle.transform.position.x - inX, inObstacle.transform.position.y - inY);
			float distance = TempObjectsPool._vector2.length;
			if (distance < 380)
			{
				float angle = TempObjectsPool._vector2.AngleInRadians;
				theta = Mathf.Atan2(indorinObstacleRadius, distance);
				if(theta < 0)
				{
					GameClass.HandleError("negative theta value. theta="+theta.ToString(), true);
				}
				angles.Add(angle);
				thetas.Add(theta);
			}

		}
		if(angles.Count == 0)
		{
			return resultingAngle;
		}
		// Merges overlapping blocked intervals into their union, kept at the lower index. Example:
		// 0.2±0.3 and 0.6±0.2 become 0.35±0.45.
		for (int firstIndex = angles.Count - 1; firstIndex > 0;  firstIndex--)
		{
			for (int secondIndex = firstIndex - 1; secondIndex >= 0; secondIndex--)
			{
				float angle1 = angles[firstIndex];
				float angle2 = angles[secondIndex];
				float theta1 = thetas[firstIndex];
				float theta2 = thetas[secondIndex];
				if (Mathf.Abs(angle1 - angle2) < theta1 + theta2)
				{
					float newLowAngle = Mathf.Min( angle1 - theta1, angle2 - theta2 );
					float newHighAngle = Mathf.Max( angle1 + theta1, angle2 + theta2 );
					angles[secondIndex] = (newLowAngle + newHighAngle)/2;
					thetas[secondIndex] = (newHighAngle - newLowAngle)/2;
					angles.RemoveAt(firstIndex);
					thetas.RemoveAt(firstIndex);
					break;
				}
			}
		}

		float safetyAngle = inSteerAngle;
		// conversion from -180 to 180 scale to 0 to 360 scale
		safetyAngle = safetyAngle % (2f * Mathf.PI);
		if (safetyAngle < 0)
		{
			safetyAngle += (2f * Mathf.PI);
		}
		float distanceFromOpenAode = 2f * Mathf.PI;
		float nearestOpenNodeAngle = float.MaxValue;
		float currentIntersectionAngle = safetyAngle;
		float directionOfSafety = 0f;
		float obstacleAngle, obstacleTheta;
		// Finds the interval edge nearest the heading. A low edge gives direction -1 and a high
		// edge +1. nearestOpenNodeAngle keeps that interval's centre.
		for (int obstacleIndex = angles.Count - 1; obstacleIndex >=0; obstacleIndex--)
		{
			obstacleAngle = angles[obstacleIndex];
			obstacleTheta = thetas[obstacleIndex];
			if (Mathf.Abs(safetyAngle - (obstacleAngle - obstacleTheta)) < distanceFromOpenAode)
			{
				distanceFromOpenAode = Mathf.Abs(safetyAngle - (obstacleAngle - obstacleTheta));
				currentIntersectionAngle = obstacleAngle - obstacleTheta;
				nearestOpenNodeAngle = obstacleAngle;
				directionOfSafety = -1f;
			}

			if (Mathf.Abs(safetyAngle - (obstacleAngle + obstacleTheta)) < distanceFromOpenAode)
			{
				distanceFromOpenAode = Mathf.Abs(safetyAngle - (obstacleAngle + obstacleTheta));
				currentIntersectionAngle = obstacleAngle + obstacleTheta;
				nearestOpenNodeAngle = obstacleAngle;
				directionOfSafety = 1f;
			}
		}

		if(directionOfSafety == 0f)
		{
			GameClass.HandleError("directionOfSaftey = 0, " + theta.ToString(), true);
		}

		float nextObstacleAngle = float.MaxValue;
		float nextOpenAngle = float.MaxValue;
		if(angles.Count <= 1)
		{
			// With one interval, the heading is kept if it already lies past the edge in the
			// escape direction. Otherwise the result is set a fixed offset beyond the edge.
			if((safetyAngle - currentIntersectionAngle) * directionOfSafety > 0)
			{
				resultingAngle = safetyAngle;
			}
			else
			{
				resultingAngle = currentIntersectionAngle + 0.9424779f * directionOfSafety;
			}
		}
		else
		{
			// With several intervals, the next interval centre in the escape direction is searched
			// for, and the search retries once shifted by 2π if none is found.
			FindNextObstacle(angles, thetas, nearestOpenNodeAngle, directionOfSafety, out nextObstacleAngle, out nextOpenAngle);
			if(nextObstacleAngle == float.MaxValue)
			{
				// wrap around once and search again
				if(directionOfSafety > 0)
				{
					nearestOpenNodeAngle -= 2f * Mathf.PI;
					currentIntersectionAngle -= 2f * Mathf.PI;
				}
				else
				{
					nearestOpenNodeAngle += 2f * Mathf.PI;
					currentIntersectionAngle += 2f * Mathf.PI;
				}
				FindNextObstacle(angles, thetas, nearestOpenNodeAngle, directionOfSafety, out nextObstacleAngle, out nextOpenAngle);
				if(nextObstacleAngle == float.MaxValue && !(angles.Count == 2 && angles[0] == angles[1]))
				{
					GameClass.HandleError("nextObstacleAngle not found. problemAngles=" + JsonUtility.ToJson(angles), true);
				}
			}
		}

		// Unless the heading already lies in the gap between the current edge and the next open
		// edge, the result is the middle of that gap. Example: edges 1.0 and 1.6 give 1.3.
		if(resultingAngle == float.MaxValue
			&& !((safetyAngle - currentIntersectionAngle) * directionOfSafety > 0 && (nextOpenAngle - safetyAngle) * directionOfSafety > 0))
		{
			resultingAngle = (currentIntersectionAngle + nextOpenAngle) * 0.5f;
		}
		return resultingAngle;
	}

	private static void FindNextObstacle(List<float> inAngles, List<float> inThetas, float inFromAngle, float inDirection, out float outNextObstacleAngle, out float outNextOpenAngle)
	{
		// Picks the centre nearest inFromAngle strictly on the inDirection side. The open angle is
		// that interval's edge facing back toward inFromAngle. Both outputs stay float.MaxValue
		// when none qualifies.
		float closestDistance = 2f * Mathf.PI;
		outNextObstacleAngle = float.MaxValue;
		outNextOpenAngle = float.MaxValue;
		for (int index = inAngles.Count - 1; index >= 0; index--)
		{
			float obstacleAngle = inAngles[index];
			float obstacleTheta = inThetas[index];
			if ((obstacleAngle - inFromAngle) * inDirection > 0 && Mathf.Abs(obstacleAngle - inFromAngle) < closestDistance)
			{
				closestDistance = Mathf.Abs(obstacleAngle - inFromAngle);
				outNextObstacleAngle = obstacleAngle;
				outNextOpenAngle = obstacleAngle - inDirection * obstacleTheta;
			}
		}
	}
}
