/*
 * Spawns, updates and recycles the pond's prey. InitialisePreyPools must run first: it caches each
 * prey's JSON record by ID and builds one pool of pre-made, inactive prey for every prey ID that
 * the gem rules name on any world level. The constructor then sets the shared Obj instance and the
 * removal bounds from the pond size. UpdateAvailablePrey chooses which of those IDs this pond
 * spawns. Each tick, UpdatePreyTick culls dead or distant prey and draws one prey from its pool,
 * while FrameUpdate moves live prey or hands edible ones to the eaten list. PreyDiedHandler
 * returns dead prey to their pools.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;
using lib.simple;
using lib.utils;

public class PreyManagerClass
{
	/// <summary>
	/// Keyed by prey ID; each pool holds MAX_PREYS_PER_POOL instances created up front.
	/// </summary>
	private static Dictionary<int, Pool<PreyBaseClass>> _preyPools; //pool
	/// <summary>
	/// Cap on live prey, indexed by PondClass.Obj.PondSizeIndex; index 0 allows 25.
	/// </summary>
	public static List<uint> MAX_PREYS_SIZE = new List<uint> { 25, 50, 50, 50, 50, 50, 50, 50 };

	public static uint PREYINDEX_ENERGYSEED = 22;

	private const int MAX_PREYS_PER_POOL = 15;

	/// <summary>
	/// Indexed directly by prey ID, sized to the largest ID plus one; IDs missing from the pond
	/// data leave null slots.
	/// </summary>
	private static JSONNode[] _preyData;
	private List<int> _availablePreyIDs = new List<int>();
	public static PreyManagerClass Obj;
	[NonSerialized]
	private List<PreyBaseClass> _inUsePreys;
	[NonSerialized]
	private List<PreyBaseClass> _pendingPreys;
	private PondClass _pond;
	private float _maxWidth;
	private float _maxHeight;
	private Vec2 _vFromFishToPrey;
	
	//---------------------------
	//--- Public Functions
	//---------------------------

	public PreyManagerClass():base()
	{
		// PondClass.Obj must already exist, since its size sets the removal bounds below.
		Obj = this;
		
		_pond = PondClass.Obj;
		_inUsePreys = new List<PreyBaseClass>();
		_pendingPreys = new List<PreyBaseClass>();

		ScreenResized(_pond.Width, _pond.Height);

		// Static, so once any manager is built, spawning stays enabled for later ones too.
		_finishLoad = true;
	}
	
	public static void InitialisePreyPools(PondClass inPond)
	{
		
		JSONNode pondData = GameClass.Obj.PondData;
		JSONArray preys = pondData["prey"].AsArray;

		int maxPreySize = 0;

		foreach (JSONNode prey in preys)
		{
			int preyId = prey["id"].AsInt;
			maxPreySize = maxPreySize > preyId ? maxPreySize : preyId;
		}

		// For example, IDs 3, 7 and 22 give an array of 23 slots.
		_preyData = new JSONNode[maxPreySize + 1];

		foreach (JSONNode prey in preys)
		{
			int preyId = prey["id"].AsInt;
			_preyData [preyId] = prey;
		}

		// The JSON cache above is rebuilt on every call, but the pools are built only once and
		// reused afterwards.
		if (_preyPools != null)
			return;

		//Determine all the prey that spawn in the game.
		int worldLevels = PondClass.WORLD_RADII.Length;
		List<int> preyPoolIndices = new List<int>();

		for (int worldLevel = 0; worldLevel < worldLevels; worldLevel++)
		{
			//Portal Levels are 1-based.
			//WORLD_RADIUS indexes are 0-based.
			GetGemDataPreys(worldLevel + 1, ref preyPoolIndices);
		}

		//Remove all duplicates.
		//Common check for all of the above searches.
		lib.utils.Common.RemoveDuplicates<int>(ref preyPoolIndices);

		//Create the object pools for each prey.
		_preyPools = new Dictionary<int, Pool<PreyBaseClass>>();

		// A name that no case matches leaves the pool empty, yet the pool is still registered, so
		// CreatePreys can pick that ID without spawning anything.
		for (int i = preyPoolIndices.Count - 1; i >= 0; i--)
		{
			int preyIndex = preyPoolIndices[i];
			string preyType = (string)_preyData[preyIndex]["name"];

			Pool<PreyBaseClass> pool = new Pool<PreyBaseClass>();

			for (int x = 0; x < MAX_PREYS_PER_POOL; x++)
			{
				PreyBaseClass nextPrey;
				//Load the appropriate prefab class.
				switch (preyType)
				{
				case "Dart":
					nextPrey = PrefabInstantiator.Obj.MakePreyDart().GetComponent<PreyMinnowClass>();
					break;
				case "Jelly":
					nextPrey = PrefabInstantiator.Obj.MakePreyJelly().GetComponent<PreyJellyClass>();
					break;
				case "Tadpole":
					nextPrey = PrefabInstantiator.Obj.MakePreyTadpole().GetComponent<PreyTadpoleClass>();
					break;
				case "Sticky":
					nextPrey = PrefabInstantiator.Obj.MakePreySticky().GetComponent<PreyStickyClass>();
					break;
				case "Boatman":
					nextPrey = PrefabInstantiator.Obj.MakePreyBoatman().GetComponent<PreyBoatmanClass>();
					break;
				case "Puffer":
					nextPrey = PrefabInstantiator.Obj.MakePreyPuffer().GetComponent<PreyPufferClass>();
					break;
				case "Leaf":
					nextPrey = PrefabInstantiator.Obj.MakePreyLeaf().GetComponent<PreyLeafClass>();
					break;
				case "Angel":
					nextPrey = PrefabInstantiator.Obj.MakePreyAngel().GetComponent<PreyAngelClass>();
					break;
				case "UpDownFish":
					nextPrey = PrefabInstantiator.Obj.MakePreyUpDownFish().GetComponent<PreyUpDownFishClass>();
					break;
				case "Shield":
					nextPrey = PrefabInstantiator.Obj.MakePreyShield().GetComponent<PreyShieldClass>();
					break;
				default:
					nextPrey = null;
					break;
				}

				//Initialise the prefab with the json data.
				if(nextPrey != null)
				{
					nextPrey.Initialise(inPond, preyIndex, _preyData[preyIndex]);
					nextPrey.gameObject.SetActive(false);

					// Instances start inactive and are switched on when taken from the pool in
					// CreatePreys.
					pool.Add(nextPrey, false);
				}
			}

			_preyPools.Add(preyIndex, pool);
		}
	}
	
	//---------------------------
	//--- Screen Related
	//---------------------------
	
	public void ScreenResized(float inWidth, float inHeight)
	{
		// Prey whose offset from the fish exceeds these bounds on either axis are culled; a
		// 1000-wide pond gives 2600.
		_maxWidth = 2.6f * inWidth;
		_maxHeight = 2.6f * inHeight;
	}

	/// <summary>
	/// Adds every prey ID named in the "first" or "second" part of this level's gem rules,
	/// duplicates included. Returns false when the level has no rules, in which case the list is
	/// left unchanged.
	/// </summary>
	private static bool GetGemDataPreys(int inPortalLevel, ref List<int> inPreyTypes)
	{
		// Portal levels run from 1 up to WORLD_RADII.Length.
		if(inPortalLevel <= 0 || inPortalLevel > PondClass.WORLD_RADII.Length)
			GameClass.HandleError("Out of bounds. (PortalLevel is 1-based.) PortalLevel=" + inPortalLevel);

		JSONNode gemsData = GameClass.Obj.GemsData;

		bool isLevelKeyValid = gemsData.ContainsKey(inPortalLevel.ToString());

		if(isLevelKeyValid)
		{
			JSONArray gemsRules = gemsData[inPortalLevel.ToString()].AsArray;

			//Check for preys that spawn.
			for(int i = 0; i < gemsRules.Count; i++)
			{
				JSONClass gemRule = gemsRules[i].AsObject;

				//First element of the rule.
				if(gemRule["first"] != null)
				{
					if(gemRule["first"]["type"].Value == "prey")
					{
						JSONArray objIds = gemRule["first"]["id"].AsArray;

						for(int j = 0; j < objIds.Count; j++)
						{
							inPreyTypes.Add(objIds[j].AsInt);
						}
					}
				}
				
				//Second element of the rule.
				if(gemRule["second"] != null)
				{
					if(gemRule["second"]["type"].Value == "prey")
					{
						JSONArray objIds = gemRule["second"]["id"].AsArray;
						
						for(int j = 0; j < objIds.Count; j++)
						{
							inPreyTypes.Add(objIds[j].AsInt);
						}
					}				
				}
			}
		}

		return isLevelKeyValid;
	}
	
	public void UpdateAvailablePrey(int inPortalLevel)
	{
		//'_availablePreyIDs' is a Pond specific list of Prey IDs. More specifically this is the
		//selection of Prey IDs that the PreyManagerClass will spawn to the pond.
		_availablePreyIDs.Clear();

        // Duplicates are removed so that each ID has the same chance of being picked, whatever
        // number of rules name it.
        if (GetGemDataPreys(inPortalLevel, ref _availablePreyIDs))
		{
            lib.utils.Common.RemoveDuplicates<int>(ref _availablePreyIDs);
		}
	}

	/// <summary>
	/// Adds at most one prey per call, and only while the live count is below the pond size's cap.
	/// </summary>
	private void CreatePreys()
	{
		if (_inUsePreys.Count < MAX_PREYS_SIZE[PondClass.Obj.PondSizeIndex])
		{
			// When the list is empty, Range(0, 0) returns 0, and the check below ends the call.
			int randomIndex = UnityEngine.Random.Range (0, _availablePreyIDs.Count);
			
			if(randomIndex >= _availablePreyIDs.Count)
			{
				//No prey available for this pond.
				return;
			}

			int preyID = _availablePreyIDs [randomIndex];
			
			if(PondClass.TEST_ENVIRONMENT)
			{
				// In the test environment, ID 11 is always spawned, so a pool for that ID must
				// exist.
				preyID = 11;
			}

			Pool<PreyBaseClass> pool = _preyPools [preyID];
			int poolIndex;
			// When Get returns null, no prey is spawned this tick.
			PreyBaseClass prey = pool.Get(out poolIndex);
			
			if (prey != null)
			{
				//Add the prey to the pond.
				prey.gameObject.SetActive(true);
				prey.AddToPond ();
				_inUsePreys.Add (prey);

				//Set up the dying notification callback
				prey.PreyDiedEvent += PreyDiedHandler;

				//Every 10 pixels give a unit of depth.
				//Break rendering ties based on the prey's level in the pool.
				prey.z = poolIndex * 10.0f + 10.0f * poolIndex / MAX_PREYS_PER_POOL;
			}
		}
	}
	
	public void NotifyFishGainLevel(int inNextLevel)
	{
	}
	
	public void UpdatePreyTick()
	{
		//Don't spawn until the FTE is done.
		if (!_finishLoad)
			return;

		for (int i = 0; i < _pendingPreys.Count; i++)
		{
			PreyBaseClass prey = _pendingPreys[i];
			if (prey.CanAddToPond)
			{
				prey.AddToPond ();
				_inUsePreys.Add(prey);
				// Stepping i back keeps the element that moved into slot i from being skipped.
				_pendingPreys.RemoveAt(i);
				i--;
			}
		}
		
		//Remove Prey screen resize.
		for (int i = _inUsePreys.Count - 1; i >= 0; i--)
		{
			PreyBaseClass prey = _inUsePreys[i];
			bool removePrey = prey.IsDead;
			
			if (!removePrey)
			{
				_vFromFishToPrey = prey.VectorFromFishToPrey (false);
				
				if (Mathf.Abs(_vFromFishToPrey.x) > _maxWidth || Mathf.Abs(_vFromFishToPrey.y) > _maxHeight)
					removePrey = true;
			}
			
			if (removePrey && prey != null)
				prey.Die();
		}
		//Create the new prey
		CreatePreys ();
	}
	
	/// <summary>
	/// inEaten needs at least six slots. Filled slots among 0 to 5 count toward a limit of six
	/// eaten prey per frame, and new catches go into the next free slot. Caught prey are not moved.
	/// </summary>
	public void FrameUpdate(float inElapsedSeconds, int inCurrentTick, PlayerFishClass inFish, List<PreyBaseClass> inEaten)
	{
		if (_inUsePreys == null)
			return;
		
		int numEatenThisFrame = 0;
		//Handle eaten preys -----------------------
		for (int i = 5; i >= 0; i--)
		{
			if (inEaten[i] as PreyBaseClass != null)
				numEatenThisFrame++;
		}
		
		//reset _hasTriedFindingTarget from stickies
		PreyStickyClass.HasTriedFindingTargetThisFrame = false;
		
		for (int i = _inUsePreys.Count - 1; i >= 0; i--)
		{
			PreyBaseClass prey = _inUsePreys[i];
			
			if (!prey.IsDead)
			{
				//Cache the result of this operation, don't want to do it twice.
				_vFromFishToPrey = prey.VectorFromFishToPrey (true);

				//If the fish can eat this prey, don't update it's position.
				if (inFish != null && inFish.CanEat(prey, _vFromFishToPrey) && numEatenThisFrame < 6)
				{
					// Stops the same prey from being listed twice when it was already in inEaten.
					if (inEaten.IndexOf(prey) == -1)
					{
						inEaten[numEatenThisFrame++] = prey;
					}
				}
				else
				{
					// A prey within mouth range that can't be eaten clears the fish's destination
					// when it sits on this prey.
					if (inFish != null && _vFromFishToPrey.length <= inFish.Genetics.MouthSize)
					{
						PondClass.Obj.ResetFishDestinationIfOnPrey (prey);
					}
					prey.FrameUpdate(inElapsedSeconds, inCurrentTick);
				}
			}
		}
	}
	
	/// <summary>
	/// Returns the nearest live prey within a 30-unit square around the tap, compared by squared
	/// distance, or null when there is none.
	/// </summary>
	public PreyBaseClass IsTapOnPrey(Point inTapLocation)
	{
		if (_inUsePreys == null)
			return null;
		
		PreyBaseClass preyTouched = null;
		float currentDist = float.MaxValue;
		
		int numPreys = _inUsePreys.Count;
		
		for (int i = 0; i < numPreys; i++)
		{
			PreyBaseClass prey = _inUsePreys[i];
			
			if (prey != null && !prey.IsDead)
			{
				float xDist = prey.x - inTapLocation.x;
				float yDist = prey.y - inTapLocation.y;
				
				//Prey is no larger than a RF fish
				if (xDist > -30 && xDist < 30 && yDist > -30 && yDist < 30)
				{
					float candidateDist = xDist * xDist + yDist * yDist;
					
					if (candidateDist < currentDist)
					{
						currentDist = candidateDist;
						preyTouched = prey;
					}
				}
			}
		}
		return preyTouched;
	}
	
	public List<PreyBaseClass> InUsePreys
	{
		get {return _inUsePreys;}
	}
	
	public int PreyXpFromType (int inPreyType)
	{
		// inPreyType must be a cached ID with a record, or the lookup fails.
		JSONClass preyData = _preyData[inPreyType].AsObject;
		return preyData["xp"].AsInt;
	}
	
	public int PreyEnergyFromType (int inPreyType)
	{
		JSONClass preyData = _preyData[inPreyType].AsObject;
		return preyData["energy"].AsInt;
	}
	
	public void dispose()
	{
		_pond = null;
		
		// Uses the property, which returns the same list as _inUsePreys.
		for (int i = _inUsePreys.Count - 1; i >= 0; i--)
			InUsePreys[i].Die ();
		
		_inUsePreys = null;
		_preyData = null;
	}
	
	//---------------------------
	//--- Private Functions
	//---------------------------
	private static bool _finishLoad = false;	// use to indicate if it allow prey spawn after FTE done.

	private void PreyDiedHandler(object sender, EventArgs e)
	{
		PreyBaseClass deadPrey = sender as PreyBaseClass;
		
		if (deadPrey != null)
		{
			//Remove callback.
			deadPrey.PreyDiedEvent -= PreyDiedHandler;

			_inUsePreys.Remove(deadPrey);
			// The pool is found by the prey's Type, which must be an ID that has a pool.
			_preyPools [deadPrey.Type].Release(deadPrey);
		}
	}
	
	/// <summary>
	/// Reads the pond data directly rather than the cache, so it works before InitialisePreyPools
	/// runs; returns an empty string when the ID is not found.
	/// </summary>
	public static string PreyNameFromPreyID(int inPreyID)
	{
		JSONNode pondData = GameClass.Obj.PondData;
		JSONArray normalPrey = pondData ["prey"].AsArray;
		
		for (int i = 0; i < normalPrey.Count; i++)
		{
			JSONClass preyData = normalPrey[i].AsObject;
			
			if (preyData ["id"].AsInt == inPreyID)
				return preyData ["name"];
		}
		
		return string.Empty;
	}
}
