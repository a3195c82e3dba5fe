/*
 * Minnow prey that wanders with random turns and now and then darts at its fast speed. The dart
 * lasts until the minnow has covered its detection distance from where the dart began, and then
 * normal-speed swimming resumes.
 */
using UnityEngine;
using SimpleJSON;
using lib.utils;

public class PreyMinnowClass : PreyBaseClass
{
	protected static JSONNode AnimationData = null;

	private bool _isDarting;
	private Vec2 _curDartDistance = new Vec2(0, 0);
	private float _time_count_to_dart;
	private float _time_to_dart;
	private Vec2 _posBeforeDart = new Vec2(0, 0);

	protected static Texture TextureData;

	public PreyMinnowClass():base()
	{}

	void Start ()
	{}

	public override void Initialise(PondClass inPond, int inType, JSONNode inData)
	{
		base.Initialise (inPond, inType, inData);

		InitialBehavior (5.24646f);
		// The interval between darts equals the turn cooldown.
		_time_to_dart = TurnCooldown;
	}
	
	public override void FrameRender ()
	{
		base.FrameRender ();
	}

	protected override void UpdateVelocity(float inElapsedSeconds, int inCurrentTick)
	{
		// Any nonzero status hands control to the base behaviour; the wander and dart logic below
		// only runs at status 0.
		if (_status != 0)
		{
			base.UpdateVelocity (inElapsedSeconds, inCurrentTick);
		}
		else
		{
			_time_count_to_turn += inElapsedSeconds;
			_time_count_to_dart += inElapsedSeconds;
			SetAcceleration(_attributes.acceleration);

			if(_time_count_to_turn > TurnCooldown)
			{
				// The new heading offset falls between -π and π. Each frame turns by turn_rate ×
				// elapsed time, but never by more than the whole offset.
				float tAngle = Random.value * Mathf.PI;
				float dir = Random.value < 0.5f ? -1 : 1;
				_targetAngle = dir * tAngle;
				_eachTurnAngle = dir * Mathf.Min (_attributes.turn_rate * inElapsedSeconds, tAngle);
				_accumulateTurnAngle = 0.0f;
				_isTurning = true;
				_time_count_to_turn = 0;
			}

			PerformTurn(inElapsedSeconds);

			if(!_isDarting && _time_count_to_dart > _time_to_dart)
			{
				_isDarting = true;
				_time_count_to_dart = 0;

				_curDartDistance.Set(0,0);
				// The start point is recorded so the distance covered during the dart can be
				// measured.
				_posBeforeDart.Set( _p.x, _p.y );
			}

			// update v & speed
			_v.x += _a.x * inElapsedSeconds;
			_v.y += _a.y * inElapsedSeconds;
			_speed = _v.length;

			if( _isDarting )
			{
				LimitSpeed (_attributes.speed_fast);
				_curDartDistance.Set( _p.x - _posBeforeDart.x, _p.y - _posBeforeDart.y );		
								
				if( _curDartDistance.length > _attributes.distance_detect)
				{
					_isDarting = false;
					_time_count_to_dart = 0;
					// Setting the turn timer to the cooldown makes the next frame's check pass, so
					// the minnow turns right after a dart.
					_time_count_to_turn = TurnCooldown;
				}
			}
			else
			{
				LimitSpeed (_attributes.speed_normal);
			}

			_lastStatus = _status;
		}
	}
}
