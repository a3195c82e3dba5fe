/*
 * Simulates one prey creature in the pond. It is set up once from JSON data and then reused:
 * AddToPond resets its state and places it just off screen from the koi, and FrameUpdate moves it
 * each frame. Each frame the status is chosen first: wandering, running, or screaming within the
 * fatal distance. Velocity is then steered by that status, and the position is integrated, held
 * inside the pond circle and drawn. Subclasses vary this by overriding UpdateStatus,
 * UpdateVelocity, PerformMove and FrameRender. Eaten only hides the prey, while Die deactivates it
 * and raises PreyDiedEvent.
 */
using System;
using UnityEngine;
using SimpleJSON;
using lib.utils;

public class PreyBaseClass : MovingObject
{
	/// <summary>
	/// Prey are kept this far inside the pond's rim; PondRadius subtracts it from the pond's
	/// radius.
	/// </summary>
	private const float POND_EDGE_MARGIN = 40.0f;
	/// <summary>
	/// FindSpawnPosition gives up after this many random spots that all fall outside the pond.
	/// </summary>
	private const int SPAWN_TRIES = 8;

	public event EventHandler PreyDiedEvent;

	[SerializeField] protected GameObject[] _preyDisplay;
	protected Animation _animation;
	protected PreyAttributesClass _attributes;

	protected int _status;
	protected int _lastStatus;
	/// <summary>
	/// The fish-to-prey vector that VectorFromFishToPrey(true) refreshes; status choice and flee
	/// steering both read it.
	/// </summary>
	protected Vec2 _vFromFishToPrey = new Vec2(0, 0);

	/// <summary>
	/// _targetAngle is the turn to make, _eachTurnAngle the signed step per frame, and
	/// _accumulateTurnAngle the turn made so far. PerformTurn stops once the accumulated turn
	/// reaches the target.
	/// </summary>
	protected float _targetAngle;
	protected float _eachTurnAngle;
	protected float _accumulateTurnAngle;
	/// <summary>
	/// Seconds since the last turn began; a new turn starts once this passes TurnCooldown.
	/// </summary>
	protected float _time_count_to_turn;
	protected bool _isTurning;
	/// <summary>
	/// Lets a screaming prey keep steering while fleeing; running prey always may. It is false
	/// unless a subclass sets it.
	/// </summary>
	protected bool _ableToChangeDirectionInDanger;

	private int _type;
	private int _foodPoints;
	private bool _edible = true;
	private FieldOfViewClass _fieldOfView = new FieldOfViewClass();
	/// <summary>
	/// Scratch vector for uncached calls, so they leave the frame's cached vector alone.
	/// </summary>
	private Vec2 _vFromFishToPreyUncached = new Vec2(0, 0);
	private Vec2 _spawnPosition = new Vec2(0, 0);

	public virtual void Initialise(PondClass inPond, int inType, JSONNode inData)
	{
		base.Initialise();
		_pond = inPond;
		_type = inType;
		_foodPoints = inData["xp"].AsInt;

		// the data overrides the 100% defaults of each behaviour attribute
		PreyRawAttributesClass raw = new PreyRawAttributesClass();
		raw.distance_detect = ReadAttribute(inData, "distance_detect", raw.distance_detect);
		raw.distance_fatal = ReadAttribute(inData, "distance_fatal", raw.distance_fatal);
		raw.speed_normal = ReadAttribute(inData, "speed_normal", raw.speed_normal);
		raw.speed_fast = ReadAttribute(inData, "speed_fast", raw.speed_fast);
		raw.speed_fastest = ReadAttribute(inData, "speed_fastest", raw.speed_fastest);
		raw.acceleration = ReadAttribute(inData, "acceleration", raw.acceleration);
		raw.turn_cooldown = ReadAttribute(inData, "turn_cooldown", raw.turn_cooldown);
		raw.turn_rate = ReadAttribute(inData, "turn_rate", raw.turn_rate);
		raw.edible = ReadAttribute(inData, "edible", raw.edible);
		_attributes = new PreyAttributesClass();
		_attributes.RawAttributes = raw;
		// The attributes share this prey's effects object; RunTimeReset replaces that object and
		// links the new one each time.
		_attributes.Effects = _effects;

		_animation = GetComponentInChildren<Animation>(true);
		// With no display objects set, the prey's own object is the one Eaten hides and
		// RunTimeReset shows.
		if (_preyDisplay == null || _preyDisplay.Length == 0)
		{
			_preyDisplay = new GameObject[] { gameObject };
		}

		// stickies are drawn above the fish they cling to
		PondClass.eHolder holder = (this is PreyStickyClass) ? PondClass.eHolder.Stickies : PondClass.eHolder.Prey;
		// Passing false keeps the local position, rotation and scale rather than the world ones
		// when reparenting.
		transform.SetParent(_pond.GetHolder(holder).transform, false);
	}

	/// <summary>
	/// An absent or empty value keeps the default; any other text is read with AsFloat.
	/// </summary>
	private static float ReadAttribute(JSONNode inData, string inKey, float inDefault)
	{
		return string.IsNullOrEmpty(inData[inKey].Value) ? inDefault : inData[inKey].AsFloat;
	}

	// sets up what the prey sees: a sector of inSightSector radians ahead of it, out to distance_detect
	protected void InitialBehavior(float inSightSector)
	{
		// A subclass calls this from its RunTimeReset after the base reset. A sector of 2π sees
		// all around.
		_fieldOfView.Initialise(this, _attributes.distance_detect, inSightSector);
		_status = _lastStatus = (int)PreyStatus.WANDERING;
		_isTurning = false;
		_time_count_to_turn = 0.0f;
	}

	/// <summary>
	/// Readies a new or reused prey for the pond: alive, edible, fresh effects, wandering, and at
	/// normal speed. It also gets a random heading, which sets the drawn rotation too.
	/// </summary>
	protected virtual void RunTimeReset()
	{
		_dead = false;
		_edible = true;
		_effects = new EffectsClass();
		_attributes.Effects = _effects;

		_status = _lastStatus = (int)PreyStatus.WANDERING;
		_targetAngle = _eachTurnAngle = _accumulateTurnAngle = _time_count_to_turn = 0.0f;
		_isTurning = false;

		float heading = UnityEngine.Random.value * 2.0f * Mathf.PI;
		_speed = _attributes.speed_normal;
		// Example: a heading of π/2 and speed_normal 50 give _v of about (0, 50).
		_v.Set(Mathf.Cos(heading), Mathf.Sin(heading)).Scale(_speed);
		_a.Set(0, 0);
		rotationDegrees = heading * Mathf.Rad2Deg;

		for (int i = 0; i < _preyDisplay.Length; i++)
		{
			_preyDisplay[i].SetActive(true);
		}
	}

	public void AddToPond()
	{
		RunTimeReset();

		// On failure _spawnPosition holds the last rejected try, which the fallback overwrites.
		// The fallback's square root spreads spots evenly over the disc's area instead of crowding
		// its centre.
		if (!FindSpawnPosition(_spawnPosition))
		{
			// the pond is too small to hide the newcomer: anywhere inside it will do
			_spawnPosition.PolarToCartesian(PondRadius * Mathf.Sqrt(UnityEngine.Random.value), UnityEngine.Random.value * 2.0f * Mathf.PI);
		}
		SetPosition(_spawnPosition.x, _spawnPosition.y);
		FrameRender();
	}

	// a spot inside the pond, just beyond the edge of the screen around the koi
	private bool FindSpawnPosition(Vec2 outPosition)
	{
		PlayerFishClass fish = _pond.Fish;
		float fishX = fish != null ? fish.Position.x : 0.0f;
		float fishY = fish != null ? fish.Position.y : 0.0f;
		// Half the diagonal of the pond's Width by Height. Spots are tried between one and two
		// times this far from the koi: a 1280 by 720 size gives about 734, so 734 to 1468.
		float offScreen = 0.5f * Mathf.Sqrt(_pond.Width * _pond.Width + _pond.Height * _pond.Height);
		float radius = PondRadius;

		for (int i = 0; i < SPAWN_TRIES; i++)
		{
			float angle = UnityEngine.Random.value * 2.0f * Mathf.PI;
			float distance = offScreen * (1.0f + UnityEngine.Random.value);
			outPosition.Set(fishX + Mathf.Cos(angle) * distance, fishY + Mathf.Sin(angle) * distance);
			// A spot is accepted only inside the inner circle around the origin, the same circle
			// KeepInsidePond uses.
			if (outPosition.length < radius)
			{
				return true;
			}
		}
		return false;
	}

	public bool CanAddToPond
	{
		// A successful check leaves the found spot in _spawnPosition, but AddToPond searches again
		// anyway.
		get { return FindSpawnPosition(_spawnPosition); }
	}

	private float PondRadius
	{
		get { return PondClass.WORLD_RADII[_pond.PondSizeIndex] - POND_EDGE_MARGIN; }
	}

	// inCache: keep the result as this frame's _vFromFishToPrey
	public Vec2 VectorFromFishToPrey(bool inCache)
	{
		// A cached call overwrites the shared _vFromFishToPrey that status and steering read; an
		// uncached call writes the scratch vector instead.
		Vec2 result = inCache ? _vFromFishToPrey : _vFromFishToPreyUncached;
		PlayerFishClass fish = _pond.Fish;
		if (fish == null)
		{
			// With no koi, the vector is measured from the origin.
			return result.Set(_p.x, _p.y);
		}
		return result.Set(_p.x - fish.Position.x, _p.y - fish.Position.y);
	}

	public bool CanSeePredator()
	{
		PlayerFishClass fish = _pond.Fish;
		if (fish == null)
		{
			return false;
		}
		// The view sector is re-aimed along the current velocity on every check.
		_fieldOfView.SetRotateAngle(_v.AngleInRadians);
		return _fieldOfView.CheckInside(_p, fish.Position, _vFromFishToPrey);
	}

	public void FrameUpdate(float inElapsedSeconds, int inCurrentTick)
	{
		if (_dead)
		{
			return;
		}
		// The status is set before steering because UpdateVelocity compares _status with
		// _lastStatus to spot a flight that has just begun.
		MovingFrameUpdate(inCurrentTick);
		UpdateStatus(inElapsedSeconds);
		UpdateVelocity(inElapsedSeconds, inCurrentTick);

		// A simple step of velocity times time: _v of (30, 0) over 0.5 s moves the prey 15 units
		// in x.
		_p.x += _v.x * inElapsedSeconds;
		_p.y += _v.y * inElapsedSeconds;
		KeepInsidePond();
		FrameRender();
	}

	private void KeepInsidePond()
	{
		float radius = PondRadius;
		float distance = _p.length;
		// Outside the circle the prey is put back on the rim and sent straight toward the centre,
		// keeping its speed and the size of its acceleration, and any turn is cancelled. Example:
		// radius 100 and _p of (150, 0) give _p of (100, 0), with _v pointing along −x.
		if (distance > radius)
		{
			float acceleration = _a.length;
			_p.Scale(radius / distance);
			_v.Set(-_p.x, -_p.y).Normalize().Scale(_speed);
			_a.Set(-_p.x, -_p.y).Normalize().Scale(acceleration);
			_isTurning = false;
		}
	}

	protected virtual void UpdateStatus(float inElapsedSeconds)
	{
		float distance = _vFromFishToPrey.length;
		// A wandering prey must see the koi to start fleeing, but a fleeing one keeps fleeing
		// while within distance_detect, seen or not. With detect 200 and fatal 50: 120 gives
		// RUNNING, 40 gives SCREAMING, and 250 gives WANDERING.
		if (_status == (int)PreyStatus.WANDERING)
		{
			if (CanSeePredator())
			{
				StatusChangedTo(distance <= _attributes.distance_fatal ? (int)PreyStatus.SCREAMING : (int)PreyStatus.RUNNING);
			}
		}
		else if (distance > _attributes.distance_detect)
		{
			StatusChangedTo((int)PreyStatus.WANDERING);
		}
		else
		{
			StatusChangedTo(distance <= _attributes.distance_fatal ? (int)PreyStatus.SCREAMING : (int)PreyStatus.RUNNING);
		}
	}

	protected void StatusChangedTo(int inStatus)
	{
		// Only _status changes here; _lastStatus keeps the previous value until the end of
		// UpdateVelocity, so a change is seen there.
		_status = inStatus;
	}

	protected virtual void UpdateVelocity(float inElapsedSeconds, int inCurrentTick)
	{
		if (_status == (int)PreyStatus.WANDERING)
		{
			// swim ahead, now and then turning a random way
			_time_count_to_turn += inElapsedSeconds;
			SetAcceleration(_attributes.acceleration);
			// Example: a turn_cooldown of 2 starts a new random turn of up to π either way about
			// every 2 s.
			if (_time_count_to_turn > TurnCooldown)
			{
				float angle = UnityEngine.Random.value * Mathf.PI;
				float direction = UnityEngine.Random.value < 0.5f ? -1.0f : 1.0f;
				_targetAngle = direction * angle;
				// The step is turn_rate times this frame's seconds, capped at the whole angle. It
				// keeps that size for the rest of the turn even if later frames are longer or
				// shorter.
				_eachTurnAngle = direction * Mathf.Min(_attributes.turn_rate * inElapsedSeconds, angle);
				_accumulateTurnAngle = 0.0f;
				_isTurning = true;
				_time_count_to_turn = 0.0f;
			}
			PerformTurn(inElapsedSeconds);
		}
		else
		{
			// flee from the koi; in danger only some prey can still change course
			_targetAngle = _v.AngleBetween(_vFromFishToPrey);
			// On a flight's first frame the push points straight away from the koi. The timer is
			// set full, so the next frame starts a turn if steering is allowed.
			if (_lastStatus != _status)
			{
				if (_attributes.acceleration != 0.0f)
				{
					SetAcceleration(_attributes.acceleration, _vFromFishToPrey);
				}
				_time_count_to_turn = TurnCooldown;
			}
			else if (TurnCooldown > 0.0f && (_status == (int)PreyStatus.RUNNING || _ableToChangeDirectionInDanger))
			{
				// Reached only when TurnCooldown is positive and the prey is running, or screaming
				// with _ableToChangeDirectionInDanger. Otherwise it keeps its course and its push.
				_time_count_to_turn += inElapsedSeconds;
				if (_time_count_to_turn > TurnCooldown)
				{
					// The step follows the sign of the target angle. The target is refreshed each
					// frame, but the step keeps its size until the turn ends.
					_eachTurnAngle = (_targetAngle < 0 ? -1 : 1) * Mathf.Min(_attributes.turn_rate * inElapsedSeconds, Mathf.Abs(_targetAngle));
					_accumulateTurnAngle = 0.0f;
					_isTurning = true;
					_time_count_to_turn = 0.0f;
				}
				PerformTurn(inElapsedSeconds);
			}
		}
		PerformMove(inElapsedSeconds, inCurrentTick);
		// Recorded last, so the next frame can tell a new flight from one that continues.
		_lastStatus = _status;
	}

	// turns by _eachTurnAngle each frame until _targetAngle is reached
	protected void PerformTurn(float inElapsedSeconds)
	{
		if (!_isTurning)
		{
			return;
		}
		float step = _eachTurnAngle;
		// Example: a target of 1.0 rad with a step of 0.3 turns 0.3, 0.3, 0.3 and then 0.1, ending
		// after four frames.
		float remaining = Mathf.Abs(_targetAngle) - Mathf.Abs(_accumulateTurnAngle);
		if (remaining <= Mathf.Abs(step))
		{
			step = Mathf.Sign(_eachTurnAngle) * Mathf.Max(remaining, 0.0f);
			_isTurning = false;
		}
		// Velocity and acceleration rotate together, so the push stays along the heading.
		_v.rotate(step);
		_a.rotate(step);
		_accumulateTurnAngle += step;
	}

	protected virtual void PerformMove(float inElapsedSeconds, float inCurrentTick)
	{
		_v.x += _a.x * inElapsedSeconds;
		_v.y += _a.y * inElapsedSeconds;
		_speed = _v.length;
		// Acceleration adds speed every frame until LimitSpeed holds it at the cap for the current
		// status.
		LimitSpeed(StatusSpeed);
	}

	/// <summary>
	/// The cap is speed_fast when running, speed_fastest when screaming, and speed_normal
	/// otherwise.
	/// </summary>
	protected float StatusSpeed
	{
		get
		{
			if (_status == (int)PreyStatus.RUNNING)
			{
				return _attributes.speed_fast;
			}
			return _status == (int)PreyStatus.SCREAMING ? _attributes.speed_fastest : _attributes.speed_normal;
		}
	}

	protected void LimitSpeed(float inMaxSpeed)
	{
		if (_speed > inMaxSpeed)
		{
			// This keeps the direction and trims the length: _v of (60, 80) with a cap of 50
			// becomes (30, 40).
			_v.Normalize().Scale(inMaxSpeed);
			_speed = inMaxSpeed;
		}
	}

	// accelerates along the way the prey is heading
	protected void SetAcceleration(float inAcceleration)
	{
		// A stopped prey has no direction of travel, so it pushes along its drawn rotation
		// instead.
		if (_v.length > 0.0f)
		{
			_a.Copy(_v).Normalize().Scale(inAcceleration);
		}
		else
		{
			_a.Set(Mathf.Cos(rotationRadians), Mathf.Sin(rotationRadians)).Scale(inAcceleration);
		}
	}

	protected void SetAcceleration(float inAcceleration, Vec2 inDirection)
	{
		_a.Copy(inDirection).Normalize().Scale(inAcceleration);
	}

	protected void SetPosition(float inX, float inY)
	{
		SetXY(inX, inY);
	}

	public virtual void FrameRender()
	{
		SetXY(_p.x, _p.y);
		// A still prey keeps its last rotation rather than taking the angle of a zero vector.
		if (_speed > 0.0f)
		{
			rotationDegrees = _v.AngleInRadians * Mathf.Rad2Deg;
		}
	}

	public virtual bool CanBeEaten(FishControlClass inPredator)
	{
		// Any predator may eat the base prey; subclasses can override this to refuse.
		return true;
	}

	public void MakeMeEdible(bool inEdible)
	{
		_edible = inEdible;
	}

	// the prey is gone from sight at once; the prey manager releases it on its next tick
	public void Eaten()
	{
		// Unlike Die, this leaves the game object active and raises no event.
		_dead = true;
		for (int i = 0; i < _preyDisplay.Length; i++)
		{
			_preyDisplay[i].SetActive(false);
		}
	}

	public void Die()
	{
		_dead = true;
		// The event is raised after deactivation, so listeners already see the prey inactive.
		gameObject.SetActive(false);
		if (PreyDiedEvent != null)
		{
			PreyDiedEvent(this, EventArgs.Empty);
		}
	}

	public bool Edible
	{
		// Both switches must agree: an edible value of 0 or less in the data keeps the prey
		// inedible whatever MakeMeEdible sets.
		get { return _edible && _attributes.edible > 0.0f; }
	}

	public int FoodPoints
	{
		get { return _foodPoints; }
	}

	public int Type
	{
		get { return _type; }
	}

	public float TurnCooldown
	{
		get { return _attributes.turn_cooldown; }
	}
}
