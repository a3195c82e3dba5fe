/*
 * Records one pond play session and turns it into hand-built JSON for the server. The constructor
 * captures the start time, a snapshot of the fish genetics and whether eating prey should count
 * toward the portal. During play, Eat tallies food by type and AddAction and OpenTreasure append
 * action strings. Stop sets the end time that IsCompleted checks, and toJSON wraps everything in
 * one object. PondViewportClass moves a camera centre toward a target each frame and rebuilds the
 * bounds used by the IsInsideWater tests. Its Zoom scales the main camera from a base size that is
 * captured once and shared by every instance.
 */
using UnityEngine;
using lib.utils;

// =====================================================================================
// PondSessionClass		NOTE - this is NOT a singleton
// =====================================================================================
public class PondSessionClass : ModelClass< PondSessionClass >
{
	// -------------------------------------------------------------------------
	public PondSessionClass( GeneticsClass inGenetics )
	{
		// A null genetics is allowed. In that case _countTowardsPortal is forced false, which is
		// what keeps Eat from dereferencing _genetics.
		_genetics = inGenetics;

		if ( _genetics == null )
		{
			// E-D players have no fish geneticsInfo. We submit with an empty string.
			_fishDataAtStartOfSession = string.Empty;
			_startingXp = 0;
			_countTowardsPortal = false;
		}
		else
		{
			// The fish string is captured here, so the "fish" field written by toJSON and Stop's
			// log reflect the fish as it was when the session began.
			_fishDataAtStartOfSession = _genetics.ToFullString();
			_startingXp = _genetics.Xp;
			// This flag is decided once, at construction. If the portal opens partway through the
			// session, Eat keeps reporting prey until a new session is created.
			_countTowardsPortal = !_genetics.Gems.PortalOpened;
		}

		_clientStartTime = GameClass.Obj.ServerTimeAtGameStart;
		// _start is milliseconds since game start, rounded to the nearest integer: 12.3456 s
		// becomes 12346. Being an int, it covers about 24.8 days of elapsed time.
		_start = Mathf.RoundToInt( GameClass.Obj.ElapsedTimeInSecondsSinceGameStart * 1000.0f );
		_actions = new System.Collections.Generic.List< string >();
		_food = new System.Collections.Generic.List< FoodClass >();
	}
	// -------------------------------------------------------------------------
	public class FoodClass
	{
		// ---------------------------------------------------------------------
		public FoodClass( int inType, int inCount )
		{
			Type = inType;
			Count = inCount;
		}
		public int Type;
		public int Count;

		// ----------------------------------------------------------------------
		public static string toJSON( System.Collections.Generic.List< FoodClass > data )
		{
			// Emits a JSON array of {"Count","Type"} objects, with commas only between entries. An
			// empty list gives "[]", and one entry with Type 3 and Count 2 gives
			// [{"Count":2,"Type":3}].
			string s = "[";
			bool first = true;
			foreach (FoodClass d in data) {
				if (!first) {
					s = s + ",";
				}
				s = s + "{\"Count\":" + d.Count + ",\"Type\":" + d.Type + "}";
				first = false;
			}
			s = s + "]";
			return s;
		}
	}
	// -------------------------------------------------------------------------
	public static string toJSON( System.Collections.Generic.List< PondSessionClass > data )
	{
		// Joins each session's own toJSON output into one array. An empty list yields "[]".
		string s = "[";
		bool first = true;
		foreach (PondSessionClass d in data) {
			if (!first) {
				s = s + ",";
			}
			s = s + d.toJSON ();
			first = false;
		}
		s = s + "]";
		return s;
	}
	// ---------------------------------------------------------------------
	public int SVR_start
	{
		get { return _start; }
		// Overwriting the start also changes SessionId and StartTimeInMilliseconds, since both
		// read _start.
		set { _start = value; }
	}

	// ---------------------------------------------------------------------
	public int clientStart
	{
		get { return _clientStartTime; }
	}

	// ---------------------------------------------------------------------
	public ServerInterfaceClass.DeliveryType deliveryType
	{
		get { return _deliveryType; }
		set { _deliveryType = value; }
	}

	// ---------------------------------------------------------------------
	public override PondSessionClass fromJSON( string s )
	{
		PondSessionClass d = JsonUtility.FromJson<PondSessionClass>( s );
		return d;
	}
	// ---------------------------------------------------------------------
	public override string toJSON()
	{
		// Builds the actions array first, wrapping each stored string in quotes exactly as it was
		// logged.
		string s = "[";
		bool first = true;
		foreach( string v in _actions )
		{
			if (!first)
			{
				s = s + ",";
			}
			s = s + "\"" + v + "\"";
			first = false;
		}
		s = s + "]";

		// The boosts default to "0" when there is no genetics. Indexes 0 and 1 are written as
		// aBoost and sBoost respectively.
		string aBoostTime = "0";
		string sBoostTime = "0";
		if ( _genetics != null )
		{
			aBoostTime = _genetics.GetBoostSeconds( 0 ).ToString();
			sBoostTime = _genetics.GetBoostSeconds( 1 ).ToString();
		}

		// Produces an object with a single key "class PondSessionClass" holding the fields. "end"
		// is 0 if Stop has not been called yet.
		return string.Concat( // Because compiler keeps getting confused about unity's string + object implementation..
			"{" +
				"\"class PondSessionClass\":" +"{" +
				"\"clientStart\":", _clientStartTime, "," +
				"\"start\":", _start, "," +
				"\"end\":", _end, "," +
				"\"food\":", FoodClass.toJSON( _food ), "," +
				"\"actions\":", s, "," +
				"\"fish\":\"", _fishDataAtStartOfSession, "\"," +
				"\"countTowardsPortal\":", _countTowardsPortal ? "true" : "false", "," +
				"\"aBoost\":", aBoostTime, "," +
				"\"sBoost\":",sBoostTime + "" +

				"}" +
			"}"
		);
	}

	// -------------------------------------------------------------------------
	public void Eat( int inType )
	{
		// Each food type has at most one entry, because a new entry is added only when this search
		// finds none. A repeat of the same type therefore bumps that entry's Count.
		int found = -1;
		for ( int i = 0; i < _food.Count; ++i )
		{
			if ( _food[ i ].Type == inType )
			{
				found = i;
				break;
			}
		}
		// does not have?
		if ( found < 0 )
		{
			_food.Add( new FoodClass( inType, 1 ) );
		}
		else
		{
			_food[ found ].Count++;
		}

		// Check for Portal unlock
		if ( _countTowardsPortal )
		{
			// _genetics is non-null here because _countTowardsPortal is only true when genetics
			// was supplied. The prey hint is updated only when OnPreyEaten reports a non-negative
			// level.
			int preyExpLevel, preyNumConsumed;
			bool heinousLvlUp;
			_genetics.Gems.OnPreyEaten( inType, out heinousLvlUp, out preyNumConsumed, out preyExpLevel );
			if (preyExpLevel >= 0)
			{
				PondClass.Obj.Header.UpdatePreyHint( inType, preyExpLevel, preyNumConsumed, heinousLvlUp, true );
			}
		}
	}

	// -------------------------------------------------------------------------
	public void OpenTreasure( int inFid, int inSeed, int inTreasureType )
	{
		// The server time at the moment of opening becomes the fourth '^' field, for example
		// "OPEN_TREASURE|5^42^2^t".
		int t = GameClass.Obj.ServerTimeNow;
		if ( _openActionIndex == -1 )
		{
			AddAction( 
				"OPEN_TREASURE|" + inFid.ToString() + "^" + inSeed.ToString() + "^" + inTreasureType.ToString() + "^" + t.ToString()
			);
			// Remembers where the single treasure action sits. A second call reports through
			// HandleError and logs nothing.
			_openActionIndex = _actions.Count - 1;
		}
		else
		{
			// Shouldn't be possible, but if it ever breaks, will be easier to track down than a random ambigous exception
			GameClass.HandleError( "Shouldn't have more than one OPEN_TREASURE action in the same session **ever**", false );
		}
	}

	// -------------------------------------------------------------------------
	public void AddAction( string inAction )
    {
		// Consecutive identical CRAFT actions are merged into one entry with a count suffix
		// instead of being appended again. Other actions are always appended.
		string previouslyLoggedAction = null;
		if ( _actions.Count > 0 )
		{
			previouslyLoggedAction = _actions[_actions.Count-1];
		}
		// Contiguously logging the same craft action?
		// Should be a rarity, will only happen when players are rapidly crafting things.
		if (previouslyLoggedAction != null 
			&& inAction.IndexOf( "CRAFT|" ) == 0 
			&& ( previouslyLoggedAction == inAction || previouslyLoggedAction.IndexOf( inAction + "^" ) == 0 ))
		{
			// Splits at the first '^' only. Logging "CRAFT|7" twice in a row stores "CRAFT|7^2",
			// and a third time finds the prefix "CRAFT|7^" and stores "CRAFT|7^3".
			string [] prevSplit = previouslyLoggedAction.Split( new char[] { '^' }, 2 );
			if (prevSplit.Length == 1)
			{
				_actions[_actions.Count-1] = prevSplit[0] + "^2";
				inAction = null;
			}
			else
			{
				// The text after the first '^' is parsed as the running count and incremented.
				int prevCount = int.Parse( prevSplit[1] );
				_actions[_actions.Count-1] = prevSplit[0] + "^" + (1 + prevCount);
				inAction = null;
			}
		}

		if (inAction != null)
		{
			_actions.Add( inAction );
		}
	}

	// -------------------------------------------------------------------------
	public void Stop()
	{
		// The end time is set before the IsEmpty check, so even a session with no food becomes
		// IsCompleted.
		_end = Mathf.RoundToInt( GameClass.Obj.ElapsedTimeInSecondsSinceGameStart * 1000.0f );

		if (_genetics == null)
		{
			Common.OutputAppendText( "\n Closing Session: with no Genetics, and " + _actions.Count.ToString() + " actions.", Common.logOutputs.Debug );
		}
		else
		{
			Common.OutputAppendText( "\n Closing Session: starting Xp = " + _startingXp + ", ending Xp = " + _genetics.Xp, Common.logOutputs.Debug );
		}

		// Empty means no food was eaten; logged actions do not count. In that case only the
		// summary line above is logged.
		if ( IsEmpty )
		{
			return;
		}
		string row1 = _clientStartTime.ToString() + "|" + _start.ToString() + "|" + _end.ToString() + "|" + _food.Count.ToString();
		Common.OutputAppendText( "\n " + row1, Common.logOutputs.Debug );
		for ( int i = 0; i < _food.Count; ++i )
		{
			Common.OutputAppendText( "\n " + _food[ i ].Type + " x" + _food[ i ].Count, Common.logOutputs.Debug );
		}
		Common.OutputAppendText( "\n " + _fishDataAtStartOfSession, Common.logOutputs.Debug );
	}

	// -------------------------------------------------------------------------
	public bool IsCompleted
	{
		// Completion depends solely on Stop having stored a nonzero end. A Stop rounding to 0 ms
		// would leave this false.
		get { return ( _end != 0 ); }
	}

	// -------------------------------------------------------------------------
	public bool IsEmpty
	{
		get { return ( 0 == _food.Count ); }
	}

	// -------------------------------------------------------------------------
	public bool IsActionless
	{
		get { return ( 0 == _actions.Count ); }
	}

	// -------------------------------------------------------------------------
	public string SessionId
	{
		// A clientStart of 1000 and a start of 12346 give "1000^12346".
		get { return _clientStartTime + "^" + _start; }
	}

	// -------------------------------------------------------------------------
	public int StartTimeInMilliseconds
	{
		get { return _start; }
	}

	// -------------------------------------------------------------------------
	public int EndTimeInMilliseconds
	{
		get { return _end; }
	}

	// -------------------------------------------------------------------------
	int _clientStartTime;	// what time this was actually started (need for University)
	int _start;
	int _end;
	string _fishDataAtStartOfSession;
	GeneticsClass _genetics;
	int _startingXp;
	/// <summary>
	/// A value of -1 means no OPEN_TREASURE action has been logged in this session.
	/// </summary>
	int _openActionIndex = -1;
	System.Collections.Generic.List< string > _actions;
	System.Collections.Generic.List< FoodClass > _food;
	bool _countTowardsPortal;
	ServerInterfaceClass.DeliveryType _deliveryType;
}

// =====================================================================================
// PondViewportClass
// =====================================================================================
public class PondViewportClass
{
	public PondViewportClass( PondClass inPond, int inSizeX, int inSizeY )
	{
		// The base size is static and taken from the main camera by the first viewport only. Later
		// instances reuse it, so Zoom stays relative to that original size even after Zoom has
		// changed the camera.
		if ( _baseCameraSize == 0.0f )
		{
			_baseCameraSize = Camera.main.orthographicSize;
		}
		ScreenResized( inSizeX, inSizeY );
		_p.x = 0.0f;
		_p.y = 0.0f;
	}

	// -------------------------------------------------------------------------
	public void ScreenResized( int inSizeX, int inSizeY )
	{
		_sizeX = inSizeX;
		_sizeY = inSizeY;

		// This uses integer division, so an odd width of 801 gives a half-width of 400.
		_halfPondWidth = _sizeX/2;
		_halfPondHeight = _sizeY/2;
	}

	// -------------------------------------------------------------------------
	public void FrameUpdate( Vec2 inTarget, float inElapsedSeconds )
	{
		// InterpTo moves the centre toward the target with rate 1.9. The bounds are recomputed
		// afterwards, so IsInsideWater uses this frame's position. Before the first FrameUpdate,
		// all bounds are 0.
		_p.InterpTo( inTarget, inElapsedSeconds, 1.9f );

		_minX = _p.x - _halfPondWidth;
		_maxX = _p.x + _halfPondWidth;
		_minY = _p.y - _halfPondHeight;
		_maxY = _p.y + _halfPondHeight;
	}

	// -------------------------------------------------------------------------
	public bool IsInsideWater( Vec2 inPos, float inWidth = 0.0f, float inHeight = 0.0f )
	{
		return ( IsInsideWaterWithOffset( inPos.x, inPos.y, inWidth, inHeight ) );
	}

	// -------------------------------------------------------------------------
	public bool IsInsideWaterWithOffset( float inX, float inY, float inWidth, float inHeight )
	{
		// Tests whether a box of the given size overlaps the viewport, using strict inequalities;
		// a zero size makes it a point test. With _maxX = 400, an object at x = 405 with width 20
		// has its left edge at 395 < 400, so it counts as inside.
		const float half = 0.5f;
		float halfWidth = half * inWidth;
		float halfHeight = half * inHeight;

		return ( ( _minX < (inX + halfWidth) )
			&& ( (inX - halfWidth) < _maxX )
			&& ( _minY < (inY + halfHeight) )
			&& ( (inY - halfHeight) < _maxY ) );
	}

	// -------------------------------------------------------------------------
	public Vec2 Center
	{
		get { return _p; } 
	}

	// -------------------------------------------------------------------------
	public float Zoom
	{
		get { return _zoom; }
		set 
		{ 
			// Zoom is clamped only from above. The orthographic size is the base divided by the
			// zoom, so a base of 5 at zoom 1.5 gives about 3.33, a closer view.
			if ( value > MAX_ZOOM )
			{
				value = MAX_ZOOM;
			}
			_zoom = value; 	
			Camera.main.orthographicSize = _baseCameraSize * (1.0f / _zoom);
		}
	}

	// -------------------------------------------------------------------------
	// Resets the camera to 'home' position, for new jobs
	public void RunTimeReset()
	{
		// Only the centre is reset. Zoom is untouched, and the bounds stay stale until the next
		// FrameUpdate.
		_p.x = 0.0f;
		_p.y = 0.0f;
	}

	// -------------------------------------------------------------------------
	int _sizeX;
	int _sizeY;

	int _halfPondWidth;
	int _halfPondHeight;

	float _minX;
	float _maxX;
	float _minY;
	float _maxY;

	Vec2 _p = new Vec2( 0.0f, 0.0f );

	float _zoom = 1.0f;

	static float _baseCameraSize = 0;
	public const float MAX_ZOOM = 1.5f;
}
