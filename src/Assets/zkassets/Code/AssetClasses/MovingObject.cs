/*
 * Gives pond objects a position kept in a Vec2 alongside the transform's local position, a shared
 * effects list, and speed and steering values. Initialise looks up the GameController and the pond
 * and creates the effects list. It must run before MovingFrameUpdate, which uses that list each
 * frame to expire effects by tick. The x, y and SetXY setters write both the Vec2 and the
 * transform, but the getters read the transform. The two therefore only stay in step when position
 * changes go through these members.
 */
using UnityEngine;
using lib.utils;

//-----------------------------------------------------------------------------
public class MovingObject : EasyMonoBehaviour
{
	protected bool _dead;
	protected PondClass _pond;
	protected float _speed;
	protected float _steerAngle;
	protected EffectsClass _effects;
	protected GameController _gameController;

	protected Vec2 _a = new Vec2(0,0);
	protected Vec2 _v = new Vec2(0,0);
	protected Vec2 _p = new Vec2(0,0);

	/// <summary>
	/// Cleared by MatingWheelClass for the first fish while mating, and set again once post-mating
	/// begins.
	/// </summary>
	public bool AllowToStickOn = true;
	
	//-----------------------------------------------------------------------------
	protected virtual void Initialise()
	{
	     _gameController = GameObject.FindObjectOfType<GameController>();
		 _pond = PondClass.Obj;
         _effects = new EffectsClass();		                 
	}
	
	//-----------------------------------------------------------------------------
	public virtual Vec2 GetStickablePosition( int inIndex, Vec2 inResult = null )
	{
		// Passing a Vec2 lets the caller reuse one object; otherwise a new one is made on each
		// call. The index is ignored here, so every index gives the object's own position.
		if ( inResult == null )
			inResult = new Vec2(0f, 0f);
		inResult.Set(_p.x, _p.y);
		return inResult;
	}

	#region Getters and setters
	
	//-----------------------------------------------------------------------------
	public float Speed
	{
		get
		{
			return _speed;
		}
		set
		{
			_speed = value;
		}
	}
	
	//-----------------------------------------------------------------------------
	public virtual float SteerAngle
	{
		get
		{
			return _steerAngle;
		}
		set
		{
			_steerAngle = value;
		}
	}
	//-----------------------------------------------------------------------------
	public bool IsDead
	{
		get
		{
			return _dead;
		}
	}

	//-----------------------------------------------------------------------------
	public EffectsClass Effects
	{
		get
		{
			return _effects;
		}
	}
	
	#endregion

	#region Update methods

	//-----------------------------------------------------------------------------
	public void MovingFrameUpdate( int inCurrentTick )
	{
		// effects ticker
		if (!_effects.Empty)
		{
		    _effects.CheckEffectExpiry( inCurrentTick );
		}
	}
 
 	//-----------------------------------------------------------------------------
	public override void SetXY( float inX, float inY )
	{
		_p.x = inX;
		_p.y = inY;
		base.SetXY(inX, inY);
	}
 
 	//-----------------------------------------------------------------------------
	public override float x
	{
		get { return this.gameObject.transform.localPosition.x; }
		set
		{
			Vector3 lp = this.gameObject.transform.localPosition;
			lp.x = value;
			_p.x = value;
			this.gameObject.transform.localPosition = lp;
		}
	}
	
	//-----------------------------------------------------------------------------
	public override float y
	{
		get { return this.gameObject.transform.localPosition.y; }
		set
		{
			Vector3 lp = this.gameObject.transform.localPosition;
			lp.y = value;
			_p.y = value;
			this.gameObject.transform.localPosition = lp;
		}
	}

	/// <summary>
	/// Returns the stored Vec2 itself, so a caller that edits it changes the recorded position
	/// without moving the transform.
	/// </summary>
	public Vec2 Position
	{
		get { return _p; }
		set { SetXY(value.x, value.y); }
	}

	#endregion
}
