/*
 * Holds one fish's genetic record: skin pattern and colour indices, three attributes, timed
 * boosts, XP, gift count, update times, gem progress and an ascended flag. A record is filled from
 * a server JSON object, from a tilde-separated string of 12 or 14 fields, or from chosen skin
 * indices with random attributes. ToFullString and ToSubString write it back in the same field
 * order that InitialiseFromString reads. XP changes go through GainXp, which keeps the cached
 * level in step through LevelFromXp and raises the level, mid-level or XP event. Starting and
 * stopping the pond session registers it with the game data and moves the last client update time
 * to the session's start or end.
 */
using UnityEngine;

/*
 * The genetics values in this class correspond to values in the genetics string and are needed on the client by both ponds and games
 */
public class GeneticsClass
{
	// Record fields
	private int _fid = 0;
	/// <summary>
	/// Only InitialiseFromString checks this against the pond data's "numberOfSkinPatterns" count.
	/// </summary>
	private int _skinPatternIndex = 0;
	/// <summary>
	/// Indexes BASE_COLOURS. Only InitialiseFromString checks the range; the ColourBase getter
	/// indexes the array directly.
	/// </summary>
	private int _colourBaseIndex = 0;
	/// <summary>
	/// Indexes SPOT_COLOURS. The range is checked only in InitialiseFromString.
	/// </summary>
	private int _colourSpotIndex = 0;
	
	
	// Skins
	public static Color[] BASE_COLOURS	= new Color[] {	new Color(230f/255f, 230f/255f, 230f/255f),	// Pale Silver
														new Color(242f/255f, 211f/255f, 53f/255f),	// Fairy Gold
														new Color(182f/255f, 39f/255f, 39f/255f),	// Bhutan Blood
														new Color(17f/255f,17f/255f,17f/255f)};	// Hidden Black

	public static Color[] SPOT_COLOURS	= new Color[] {	new Color(255f/255f, 255f/255f, 255f/255f), // Angelic White
														new Color(196f/255f, 129f/255f, 0f/255f), // Sweet Serpent - honey
														new Color(231f/255f, 69f/255f, 48f/255f), // Popping Plumage - red
														new Color(51f/255f, 51f/255f, 51f/255f),	// Ink Mist
														new Color(216f/255f,35f/255f,178f/255f), // Fairy Magic - purple - 4
														new Color(98f/255f, 186f/255f,161f/255f), // Moss Koi
														new Color(48f/255f, 99f/255f,22f/255f), // Forest Whisper
														new Color(118f/255f, 160f/255f,202f/255f)}; // Cyan Lagoon - 7
	/// <summary>
	/// The first four SPOT_COLOURS entries count as common; IsRareColour treats index 4 and above
	/// as rare.
	/// </summary>
	public const int NUMBER_COMMON_SPOT_COLOURS = 4;
	
	// Genetic attribute ranges
	public const float MIN_VELOCITY 		= 80f;
	public const float MAX_VELOCITY 		= 155f;
	public const float MIN_LUNGE_ACCELERATION 	= 250f;
	public const float MAX_LUNGE_ACCELERATION 	= 800f;
	public const float MAX_LUNGE_SPEED			= 300f;
	public const float MIN_LUNGE_RANGE 			= 50f;
	public const float MAX_LUNGE_RANGE 			= 100f;
	public const float MIN_TURN_SPEED			= 0.7f;
	public const float MAX_TURN_SPEED			= 4.8f;
	/// <summary>
	/// XP_MULT and XP_POW set the level curve. MinXpFromLevel gives 4·L^3.4 − 4.2, truncated, so
	/// level 1 needs 0, level 2 needs 38 and level 3 needs 163.
	/// </summary>
	public const float XP_MULT					= 4.0f;
	public const float XP_POW					= 3.4f;
	
	/// <summary>
	/// eAgility and eSpeed select the boost in ModifyBoostSeconds and GetBoostSeconds. Any other
	/// value, eIntelligence included, leaves boosts unchanged or reads as 0.
	/// </summary>
	public const int eAgility = 0;
	public const int eSpeed = 1;
	public const int eIntelligence = 2;
	public const int ADULT_LEVEL = (int)Settings.MIN_ADULT_LEVEL;
	public const int FID_FIRST_FISH = 1;
	
	private int _xp = 0;
	/// <summary>
	/// Every path that sets _xp also recomputes this, so Level can return it without redoing the
	/// power calculation.
	/// </summary>
	private int _cachedLevel = 1;
	
	
	private uint	_giftCount = 0;
	private uint	_lastUpdate = 0;
	/// <summary>
	/// String and skin loads set this equal to _lastUpdate. Session start and stop then move it to
	/// the session's own times.
	/// </summary>
	private uint	_lastClientUpdate = 0;
	
	private bool			_ascended = false;
		// The session that is about to calculate XP and such.
	private PondSessionClass _session;
	// Attributes
	private Attribute	_maxVelocity 	= new Attribute(0,10,0);
	private Attribute	_agilityBonus 	= new Attribute(0,10,0);
	private Attribute	_intelligence 	= new Attribute(0,10,0);
	private GemProgressDataClass _gems;
	// timed boosts
	private uint _boostAgilitySeconds = 0;
	/// <summary>
	/// Both boost counters are unsigned, and ModifyBoostSeconds floors them at zero.
	/// </summary>
	private uint _boostSpeedSeconds = 0;

	private string _alt_name = string.Empty;

	/// <summary>
	/// Only GainXp raises these events. A level change raises just this one; otherwise the
	/// mid-level event may fire, followed by EVENT_XP_GAINED.
	/// </summary>
	public event System.EventHandler EVENT_LEVEL_GAINED;
		// Event when only half levelled.
	public event System.EventHandler EVENT_MID_LEVEL_GAINED;
	public event System.EventHandler EVENT_XP_GAINED;

	public GeneticsClass()
	{
		// Gem data is created here, so InitialiseFromSkin and InitialiseFromString can call into
		// _gems straight after MakeFromString or MakeFake.
		_gems = new GemProgressDataClass(null);
	}

	/// <summary>
	/// Builds the record from a keyed JSON object rather than the positional string.
	/// _lastClientUpdate stays 0 here, unlike the string and skin loads.
	/// </summary>
	public GeneticsClass(SimpleJSON.JSONClass data)
	{
		_fid			= data["fid"].AsInt;
		_colourBaseIndex	= data["colour"].AsInt;
		_colourSpotIndex	= data["spot"].AsInt;
		_skinPatternIndex	= data["skin"].AsInt;
		_maxVelocity.InitialiseFromString( data["maxVelocity"].Value );
		_agilityBonus.InitialiseFromString( data["agilityBonus"].Value );
		// Boosts come as "agility^x^speed". Only fields 0 and 2 are read, so the middle field is
		// ignored.
		string[] boosts		= data["boosts"].Value.Split('^');
		_boostAgilitySeconds= uint.Parse(boosts[0]);
		_boostSpeedSeconds 	= uint.Parse(boosts[2]);
		_intelligence.InitialiseFromString(data["intelligence"].Value );
		_xp					= data["xp"].AsInt;
		_cachedLevel		= LevelFromXp(_xp);
		// An empty alt name is kept empty without decoding. Any other value is Base64-decoded, the
		// same way the SVR_alt_name setter decodes it.
		_alt_name = data["alt_name"].Value != string.Empty ? Base64.decode (data["alt_name"].Value, true): string.Empty;
		_ascended = data["ascended"].AsInt != 0;
		_giftCount 			= (uint)(data["giftCount"].AsInt);
		_lastUpdate			= (uint)data["lastUpdate"].AsInt;
		// Gems are rebuilt from their own string form inside the JSON.
		_gems = new GemProgressDataClass(data["gems"].Value);
	}

#region Getters
	public int Fid { get { return _fid;} set { _fid = value; } }

	public bool Ascended { get { return _ascended; } }

	public string AltName { get { return _alt_name; } set { _alt_name = value; } }
	public int Level { get { return _cachedLevel; } }

	public uint GiftCount { get { return _giftCount; } }
            
	public float MouthSize { get { return 25f; } }

	/// <summary>
	/// Passes the 80–155 velocity bounds to the attribute's GetGameValue. The Display stats return
	/// the raw Value instead.
	/// </summary>
	public float SpeedStat { get { return _maxVelocity.GetGameValue(MIN_VELOCITY,MAX_VELOCITY); } }

	public Color ColourBase { get { return BASE_COLOURS[_colourBaseIndex]; } }
	public Color ColourSpot { get { return SPOT_COLOURS[_colourSpotIndex]; } }

	public int SkinPatternIndex { get { return _skinPatternIndex; } }
	public int ColourBaseIndex { get { return _colourBaseIndex; } }
	public int ColourSpotIndex { get { return _colourSpotIndex; } }
		
	/// <summary>
	/// The setter parses the string, replaces a negative value with 0 through SanitisePositiveInt,
	/// and recomputes the cached level.
	/// </summary>
	public string SVR_xp { get { return _xp.ToString(); } set { _xp = SanitisePositiveInt(value); _cachedLevel = LevelFromXp(_xp); } }
	/// <summary>
	/// The name crosses to the server Base64-encoded, with the same flag the decode side uses.
	/// </summary>
	public string SVR_alt_name { get { return Base64.encode(_alt_name, true); } set { _alt_name = Base64.decode(value, true); } } 
	/// <summary>
	/// Round-trips gem progress through its string form.
	/// </summary>
	public string SVR_gems { get { return _gems.ToString(); } set { _gems.InitialiseFromData(value); } }
	// Displayed stats
	public int DisplayAgilityStat() { return _agilityBonus.Value; }
	public int DisplaySpeedStat() { return _maxVelocity.Value; }
	public int DisplayIntelligenceStat() { return _intelligence.Value; }

	public Attribute AgilityAttribute { get { return _agilityBonus; } }
	public Attribute SpeedAttribute { get { return _maxVelocity; } }
	public Attribute IntelligenceAttribute { get { return _intelligence; } }
	public uint LastUpdate { get { return _lastUpdate; } }
	public uint LastClientUpdate { get { return _lastClientUpdate; } set { _lastClientUpdate = value; } }

	// Portal data
	public GemProgressDataClass Gems { get { return _gems; } }
	public int PortalLevel { get { return _gems.PortalLevel; } }
#endregion

#region Communication with PHP
	public static GeneticsClass MakeFromString(string inData)
	{
		GeneticsClass geneticData = new GeneticsClass();
		geneticData.InitialiseFromString(inData);
		return geneticData;
	}

	/// <summary>
	/// Pattern 0, colour indices 0 and random attributes. Its 5000 XP gives level 8, because level
	/// 8 needs 4700 and level 9 needs about 7021.
	/// </summary>
	public static GeneticsClass MakeFake()
	{
		GeneticsClass geneticData = new GeneticsClass();
		geneticData.InitialiseFromSkin(0, 0, 0, 5000);
		return geneticData;
	}

	/// <summary>
	/// Starts like MakeFake, then sets the given fid and uses one colour index for both base and
	/// spot. That index must therefore be valid in both colour arrays.
	/// </summary>
	public static GeneticsClass MakeFirstParent(int inFid, int inColorIndex)
	{
		GeneticsClass geneticData = new GeneticsClass();
		geneticData.InitialiseFromSkin(0, 0, 0, 5000);
		geneticData.Fid = inFid;
		geneticData._colourBaseIndex = inColorIndex;
		geneticData._colourSpotIndex = inColorIndex;
		// InitialiseFromSkin already set gems to level 1, so this call only repeats that state.
		geneticData.Gems.InitialiseFromLevel(1);
		
		return geneticData;
	}


	/// <summary>
	/// A 12-field string (from ToSubString) has no fid and no ascended flag. A 14-field string
	/// (from ToFullString) adds the fid first and the flag last, so every other index shifts up by
	/// one. Any other length is reported through HandleError.
	/// </summary>
	public void InitialiseFromString(string inData)
	{
		string[] elements = inData.Split('~');
		bool fullString = elements.Length == 12; // without fish id
		bool withGiftString = elements.Length == 14;
		if(!fullString && !withGiftString)
			GameClass.HandleError("Error GeneticsClass::InitialiseFromString incorrect number of elements", false);
				
		// Without a fid field, the fid is set to 0.
		_fid				= int.Parse(withGiftString ? elements[0] : "0");
		_skinPatternIndex	= int.Parse(elements[withGiftString ? 1 : 0]);
		if(_skinPatternIndex >= GameClass.Obj.PondData["numberOfSkinPatterns"].AsInt)
			GameClass.HandleError("Error GeneticsClass::InitialiseFromString invalid skin pattern index. "+_skinPatternIndex, false);
		_colourBaseIndex	= int.Parse(elements[withGiftString ? 2 : 1]);
		if(_colourBaseIndex >= BASE_COLOURS.Length)
			GameClass.HandleError("Error GeneticsClass::InitialiseFromString invalid colour base index. "+_colourBaseIndex, false);
		_colourSpotIndex	= int.Parse(elements[withGiftString ? 3 : 2]);
		if(_colourSpotIndex >= SPOT_COLOURS.Length)
			GameClass.HandleError("Error GeneticsClass::InitialiseFromString invalid colour spot index"+_colourSpotIndex, false);
		_maxVelocity.InitialiseFromString			(elements[withGiftString ? 4 : 3]);
		_agilityBonus.InitialiseFromString			(elements[withGiftString ? 5 : 4]);
		// Boosts are stored as "agility^0^speed", and the middle field is skipped.
		string[] boosts 			= elements[withGiftString ? 6 : 5].Split('^');
		_boostAgilitySeconds		= uint.Parse(boosts[0]);
		_boostSpeedSeconds      	= uint.Parse(boosts[2]);
		_intelligence.InitialiseFromString			(elements[withGiftString ? 7 : 6]);
		// Skips the element before the gift count, which holds the adoption reward written as
		// "100" by both writers.
		_xp					= SanitisePositiveInt(elements[withGiftString ? 8 : 7]);
		_giftCount 			= (uint)SanitisePositiveInt(elements[withGiftString ? 10 : 9]);
		_lastUpdate			= uint.Parse(elements[withGiftString ? 11 : 10]);
		// Loading from the server resets the client-side time to the server's last update.
		_lastClientUpdate	= _lastUpdate;
		
		_gems.InitialiseFromData( elements[withGiftString ? 12 : 11] );

		// Only the 14-field form carries the flag. Any value other than "0" counts as ascended.
		_ascended = withGiftString ? elements[13] != "0" : false;
		
		// The level is derived last, after _xp is final.
		_cachedLevel		= LevelFromXp(_xp);
	}

	/// <summary>
	/// Resets to a brand-new fish: fid 0, random attributes, no boosts, no gifts, zero update
	/// times, level-1 gems and not ascended. The given XP sets the starting level.
	/// </summary>
	public void InitialiseFromSkin(int inPatternIndex, int inBaseColour, int inSpotColour, int inXp = 0)
	{
		_fid = 0;
		
		_skinPatternIndex 	= inPatternIndex;
		_colourBaseIndex 	= inBaseColour;
		_colourSpotIndex 	= inSpotColour;		
		
		_maxVelocity.InitialiseFromRandom		(null);
		_agilityBonus.InitialiseFromRandom			(null);
		_boostAgilitySeconds    = 0;
		_boostSpeedSeconds    = 0;
		_intelligence.InitialiseFromRandom			(null);
		_xp					= inXp;
		_giftCount 			= 0;
		_lastUpdate			= 0;
		_lastClientUpdate	= _lastUpdate;

		_cachedLevel		= LevelFromXp(_xp);

		_gems.InitialiseFromLevel(1);
		_ascended = false;
	}

	/// <summary>
	/// Writes 14 "~"-separated fields in the order the 14-field branch of InitialiseFromString
	/// reads them. Null gems are replaced by a fixed default gem string.
	/// </summary>
	public string ToFullString()
	{
		// Called once we've initialised from Skin/Pond Items/Pond Area
		// Called by ConnectClass
		string gen =			
				_fid.ToString()								+"~"+
				_skinPatternIndex.ToString()				+"~"+
				_colourBaseIndex.ToString()					+"~"+
				_colourSpotIndex.ToString()					+"~"+
				_maxVelocity.toData()						+"~"+
				_agilityBonus.toData()							+"~"+
				_boostAgilitySeconds.ToString() + "^0^" + _boostSpeedSeconds.ToString() +"~"+
				_intelligence.toData()							+"~"+
				_xp.ToString()								+"~"+
				"100" +"~"+ // adoption reward
				_giftCount.ToString()							+"~"+
				_lastUpdate.ToString()						+"~"+
				(_gems != null ? _gems.ToString() : "1-0^0-0^0-0^0-0")	+"~"+
				(_ascended ? "1" : "0");
		return gen;
	}

	/// <summary>
	/// Writes the 12-field form without the fid and ascended flag. Unlike ToFullString, it calls
	/// _gems.ToString() with no null check.
	/// </summary>
	public string ToSubString()
	{
		// Called once we've initialised from Skin/Pond Items/Pond Area
		// Called by ConnectClass
		string gen =
				_skinPatternIndex.ToString()								+"~"+
				_colourBaseIndex.ToString()					+"~"+
				_colourSpotIndex.ToString()					+"~"+
				_maxVelocity.toData()						+"~"+
				_agilityBonus.toData()							+"~"+
				_boostAgilitySeconds.ToString() + "^0^" + _boostSpeedSeconds.ToString() +"~"+
				_intelligence.toData()							+"~"+
				_xp.ToString()								+"~"+
				"100" +"~"+ // adoption reward
				_giftCount.ToString()							+"~"+
				_lastUpdate.ToString()						+"~"+_gems.ToString();
		return gen;
	}
#endregion

	/// <summary>
	/// Adds a signed amount and floors the result at zero. For example, 30 seconds plus −50 gives
	/// −20, which is stored as 0. Types other than agility or speed are ignored.
	/// </summary>
	public void ModifyBoostSeconds(int inBoostType, int inAmount)
	{
		if(inBoostType == eAgility)
		{
			int seconds = (int)_boostAgilitySeconds + inAmount;
			if(seconds < 0)
				seconds = 0;
			_boostAgilitySeconds = (uint)seconds;
		} else if(inBoostType == eSpeed)
		{
			int seconds = (int)_boostSpeedSeconds + inAmount;
			if(seconds < 0)
				seconds = 0;
			_boostSpeedSeconds = (uint)seconds;
		}
	}

	public uint GetBoostSeconds(int inBoostType)
	{
		switch(inBoostType)
		{
			case eAgility: return _boostAgilitySeconds;
			case eSpeed: return _boostSpeedSeconds;
			
			// Unexpected boost type.
			default: return 0;
		}
	}

#region XP calculations
	/// <summary>
	/// inXp is not checked for sign, so a negative amount can lower the level, and that also counts
	/// as a level change. On a change only EVENT_LEVEL_GAINED fires, and the mid-level and XP
	/// events are skipped.
	/// </summary>
	public void GainXp(int inXp)
	{	
		int oldXp = _xp;
		_xp += inXp;
		int newLevel = LevelFromXp(_xp);
	
		if(newLevel != _cachedLevel) // check for level up
		{
			_cachedLevel = newLevel;
			if(EVENT_LEVEL_GAINED != null)
				EVENT_LEVEL_GAINED(this, System.EventArgs.Empty);
		}
		else
		{
			int newXp = _xp;
			// Check to see if we cross the half way level.
			int lowerXp = MinXpFromLevel(Level);
			int upperXp = MinXpFromLevel(Level + 1);
			// Halfway between this level's minimum and the next. At level 2 that is (38 + 163) / 2
			// = 100.5.
			float halfXp = ((float)lowerXp + upperXp) * .5f;

			// Fires only when this gain crosses the midpoint. Going from 90 to 110 XP at level 2
			// fires it, and going from 110 to 120 does not.
			if (oldXp < halfXp && newXp >= halfXp &&
				EVENT_MID_LEVEL_GAINED != null)
			{
				EVENT_MID_LEVEL_GAINED (this, System.EventArgs.Empty);
			}

			if (EVENT_XP_GAINED != null)
			{
				EVENT_XP_GAINED (this, System.EventArgs.Empty);
			}
		}
	}

	public int Xp { get { return _xp; } }

	public static int MinXpFromLevel(int inLevel)
	{
		return (int)((XP_MULT * Mathf.Pow(inLevel, XP_POW)) - XP_MULT - 0.2f);
	}

	/// <summary>
	/// Gives the fraction of the way from this level's minimum to the next, clamped to 0–1. At
	/// level 2 with 100 XP it is (100 − 38) / (163 − 38) = 0.496.
	/// </summary>
	public float xpProgressToNextLevel
	{
		get
		{
			float lowerXp = (float)MinXpFromLevel(Level);
			float upperXp = MinXpFromLevel(Level + 1);

			return Mathf.Clamp01(((float)Xp - lowerXp) / (upperXp - lowerXp));
		}
	}

	/// <summary>
	/// Takes floor(((xp + 4.2) / 4)^(1/3.4)). For example, 0 XP gives 1.05^0.294 ≈ 1.01, so level
	/// 1, and 5000 XP gives ≈ 8.15, so level 8.
	/// </summary>
	public static int LevelFromXp(int inXp)
	{
		// inXp = ((4 * Mathf.Pow(level, 3.4)) - 4.2)	
		return (int)Mathf.Floor(Mathf.Pow((inXp + XP_MULT + 0.2f) / XP_MULT, 1f/XP_POW));
	}
#endregion

	/// <summary>
	/// The input is clamped to 0–1, and the result is 300 + 10·(39.3·c)³. For example, c = 0 gives
	/// 300, c = 0.5 gives about 76173, and c = 1 gives about 607285.
	/// </summary>
	public static float HatchTimeFromComplexity(float inComplexity)
	{
		inComplexity = Mathf.Clamp01(inComplexity);
		
		return MAX_LUNGE_SPEED + 10* Mathf.Pow(39.3f * inComplexity, 3f);
	}
	
	/// <summary>
	/// Counts the points spent as the sum of the three attribute Values minus the sum of their
	/// Bases.
	/// </summary>
	public int AttributePointsSpent
	{
		get
		{
			// attributes = current minus base
			return (_maxVelocity.Value + _agilityBonus.Value + _intelligence.Value) -
				( _maxVelocity.Base + _agilityBonus.Base + _intelligence.Base );
		}
	}
	
	/// <summary>
	/// The budget is the smaller of the current level and the total Cap − Base headroom, minus the
	/// points already spent. For example, level 5 with 30 headroom and 3 spent leaves 2.
	/// </summary>
	public int UnspentAttributePoints
	{
		get
		{
			// when we've levelled up, we can increment all of our genes
			int availableDragonPoints = (_maxVelocity.Cap + _agilityBonus.Cap + _intelligence.Cap) - 
				( _maxVelocity.Base + _agilityBonus.Base + _intelligence.Base );
			int level = Level;
			
			// however, we can only ever add leveld points
			return Mathf.Min(level, availableDragonPoints) - AttributePointsSpent;
		}
	}

	// Returns the game name this dragon is known by, either an alt name or its standard name
	public string DisplayName	
	{
		get 
		{
			// A null or empty alt name falls back to the name built from the pattern and colour
			// indices.
			if(AltName != null && AltName != string.Empty)
				return AltName;
			else
				return DisplayDefaultName;
		}
	}
	
	public string DisplayDefaultName
	{
		get { return FishNamesClass.Name(_skinPatternIndex, _colourBaseIndex, _colourSpotIndex); }
	}
	
	// Returns if this fish is rare
	public static bool IsRareColour(int inColourIndex)
	{
		// For example, index 3 is common and index 5 is rare.
		return inColourIndex >= NUMBER_COMMON_SPOT_COLOURS;
	}
	
	// Accessor for the pond session, which holds EXP and fish care info
	public PondSessionClass Session{ get { return _session; } }

	/// <summary>
	/// Stops a session only if one exists and has not completed. CloseLatestSession on the game
	/// data is called even when there is no session.
	/// </summary>
	public void StopSession()
	{
		// Stop the current session, we are progressing time?
		if(_session != null && !_session.IsCompleted)
		{
			// Stop the session and close it on the server.
			_session.Stop();
			// Set the LastClientUpdate to the time it was left eating.
			int sessionEnd = GameClass.Obj.ServerTimeAtGameStart + (int)Mathf.Floor((float)(_session.EndTimeInMilliseconds / 1000));
			// The server start time is added to the session end in whole seconds. For example, a
			// start time of 1000 and an end of 65500 ms give 1065.
			_lastClientUpdate = (uint)sessionEnd;
		}
		
		// The session is stopped, now forget it and only reference in the list.
		GameClass.Obj.GameData.CloseLatestSession();
	}

	public void StartNewSession()
	{
		// Are we already in a session, close it down.
		StopSession ();

		// The previous session is already stopped at this point, so a negative fid leaves no
		// session running.
		if(Fid < 0)
			return;

		_session = new PondSessionClass (this);

		// Converts the session's start offset in milliseconds to whole seconds after the server
		// start time, in the same way StopSession handles the end.
		int sessionStart = GameClass.Obj.ServerTimeAtGameStart + (int)Mathf.Floor((float)(_session.StartTimeInMilliseconds / 1000));
		_lastClientUpdate = (uint)sessionStart;
		GameClass.Obj.GameData.AddSession(_session);
	}
	
	/// <summary>
	/// int.Parse throws on text that is not a number. A negative value is reported and replaced
	/// with 0, and zero is accepted.
	/// </summary>
	private int SanitisePositiveInt(string inValue)
	{
		int result = int.Parse(inValue);
		if(result < 0)
		{
			GameClass.HandleError(string.Empty, true);
			result = 0;
		}
		
		return result;
	}
}
