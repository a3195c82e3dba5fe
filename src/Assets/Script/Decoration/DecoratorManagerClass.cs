using UnityEngine;
using System;
using System.Diagnostics; // this gives us [Conditional]
using System.Collections.Generic;
using lib.utils;

public class DecoratorManagerClass 
{
	public static DecoratorManagerClass Obj;

	public enum ASSETS
	{
		Flower1,
		FlowerTreasure,
		HidingPlant,
		StingingPlant,
		Rock1,
		Rock2,
		Rock3,
		Rock4,
		Rock5,
		Count
	};
	
	public class BestPlacementClass
	{
		public DecoratorPlacementClass bestPlacement;
		public DecoratorGridClass bestGrid;
		public float bestDistance = float.MaxValue;
	}
	
	public int[] AssetChance;
	public int AssetTotalChance;

	private PondClass _pond;
	private DecoratorGridClass[] _placesGrid;

	private List<DecorationClass> _decorationList;
	private List<DecorationClass> _hidingPlants;
	private List<DecorationClass> _stingingPlants;
	private List<FlowerTreasureClass> _flowerTreasureList = new List<FlowerTreasureClass>();
	private List<DecorationClass> _rockList;

	private List<DecorationPondSymbolClass> _symbols;
	private DecorationPondSymbolClass[] _symbolPool = new DecorationPondSymbolClass[MAX_SYMBOLS];
	private const int MAX_SYMBOLS = 8;
	private RandomClass _symbolRandom;
	
	private BubblesManagerClass _bubbleManagerClass;
	
	private Vec2 _lastFishPosition;
	
	// pools for object reuse
	private Dictionary<ASSETS, Pool<DecorationClass>> _decorationPools;

	private List<Texture> _flowerClipTextureList = new List<Texture>();

	#region Public methods

	public DecoratorManagerClass()
	{
		Obj = this;
	}

	// called from Core when the main loop begins
	public void InitialisePools()
	{	
		if(_decorationPools == null)
		{
			_decorationPools = new Dictionary<ASSETS, Pool<DecorationClass>>();
			for(int i = (int)ASSETS.Count - 1; i >= 0; i--)
			{
				ASSETS key = (ASSETS)i;
				Pool<DecorationClass> pool = new Pool<DecorationClass>();
				_decorationPools.Add(key, pool);
				for(int j = 0; j < DecoratorGridClass.DECORATIONS_PER_GRID; j++)
				{
					DecorationClass deco = MakeDecoration(key, pool, false);// pre-create, not active, so becomes available to the pool
				}
			}
		}
	}

	private DecorationClass MakeDecoration(ASSETS inType, Pool<DecorationClass> inPool, bool inIsActive)
	{
		GameObject go = null;
		switch(inType)
		{
			case ASSETS.Flower1:
				go = PrefabInstantiator.Obj.MakeDecorationImage();
				break;
			case ASSETS.FlowerTreasure:
				go = PrefabInstantiator.Obj.MakeTreasureFlower();
				break;
			case ASSETS.HidingPlant:
				go = PrefabInstantiator.Obj.MakeDecorationHidingPlant();
				break;
			case ASSETS.StingingPlant:
				go = PrefabInstantiator.Obj.MakeDecorationStingingPlant();
				break;
			case ASSETS.Rock1:
				go = PrefabInstantiator.Obj.MakeDecorationRock();
				break;
			case ASSETS.Rock2:
				go = PrefabInstantiator.Obj.MakeDecorationRock();
				break;
			case ASSETS.Rock3:
				go = PrefabInstantiator.Obj.MakeDecorationRock();
				break;
			case ASSETS.Rock4:
				go = PrefabInstantiator.Obj.MakeDecorationRock();
				break;
			case ASSETS.Rock5:
				go = PrefabInstantiator.Obj.MakeDecorationRock();
				break;
			default:
				go = null;
				break;
		}
		DecorationClass deco = null;
		if(go != null)
		{
			deco = go.GetComponent<DecorationClass>();
			deco.Initialise();
			deco.gameObject.SetActive(false);
			inPool.Add(deco, inIsActive);
		}
		return deco;
	}

	public DecorationClass GetDecoration(ASSETS inAssetType)
	{
		Pool<DecorationClass> pool = _decorationPools[inAssetType];
		DecorationClass decoration = pool.Get(); // returned decoration, if any, will be marked as not available
		if(decoration == null)
		{
			decoration = MakeDecoration(inAssetType, pool, true); // createn now, will be active, so not available to the pool
		}
		return decoration;
	}

	public void ReleaseDecoration(DecorationClass inDecoration, ASSETS inType)
	{
		bool inpool = _decorationPools.ContainsKey(inType);
		if(inpool)
		{
			_decorationPools[inType].Release(inDecoration);
		}
	}

	// start the pond. this re-sets up all the pond variables
	public void PondStart()
	{
		_pond = PondClass.Obj;
		if(_pond.Fish)
		{
			_lastFishPosition = new Vec2(_pond.Fish.x, _pond.Fish.y);
		}
		else
		{
			_lastFishPosition = new Vec2(0,0);
		}

		// this is immutable - these are frequencies for each asset
		AssetChance	 = new int [] {8, 6, 10, 16, 0, 11, 11, 11, 11, 11, 0};
		//{FLOWER, TREASURE, HIDING PLANT, STINGING PLANT, ROCK1, ROCK2, ROCK3, ROCK4, ROCK5, COUNT}

		AssetTotalChance = 0;
		foreach(int AssetWeighting in AssetChance)
		{
			AssetTotalChance += AssetWeighting;
		}

		// clean up previous pond decorations
		dispose();

		_decorationList = new List<DecorationClass>();
		_hidingPlants = new List<DecorationClass>();
		_stingingPlants = new List<DecorationClass>();
		_rockList = new List<DecorationClass>();
		_symbols = new List<DecorationPondSymbolClass>();
		_flowerTreasureList = new List<FlowerTreasureClass>();
		
		CreateOrResetPondSymbols();

		int safety = 0;
		while(_symbols.Count <= _pond.PondSizeIndex && safety++ < 10)
		{
			ShowPondSymbol(_symbols.Count);
		}

		// and make the decoration grid
		_placesGrid = new DecoratorGridClass[9];
		for(int i = 0; i < 9; i++)
		{
			_placesGrid[i] = new DecoratorGridClass();
		}

		// init the grids
		ResetDecorationGrid(0, 0);

		// create all the decorations for the 9 grid positions
		for(int i = 0; i < 9; i++)
		{
			_placesGrid[i].CreateAllDecorations();
		}

		_bubbleManagerClass = new BubblesManagerClass();
		_bubbleManagerClass.Initialise();
	}

	public void ScreenResized(float inWidth, float inHeight)
	{
		_bubbleManagerClass.UpdateMaxDistanceFromGenerator();
	}

	public void PondUpdate(float inElapsedSeconds, int inCurrentTick, Vec2 inFishPosition)
	{
		for (int i = _decorationList.Count - 1; i >= 0; i--)
		{
			DecorationClass D = _decorationList[i];
			if (D == null)
			{
				throw new Exception("null decoration");
			}

			//if our image is inactive, make sure it comes back to life

			if (!D.gameObject.activeSelf)
			{
				D.gameObject.SetActive(true);
			}

			if (D.alpha < 1)
			{
				D.alpha += .25f * inElapsedSeconds;
			}

			if (D is FlowerTreasureClass)
			{
				FlowerTreasureClass FT = D as FlowerTreasureClass;
				
				float dx = FT.x - inFishPosition.x;
				float dy = FT.y - inFishPosition.y;
				
				if (dx < 0)
				{
					dx *= -1;
				}
				
				if (dy < 0)
				{
					dy *= -1;
				}
				
				if (dx < FlowerTreasureClass.DISTANCE_TO_OPEN && dy < FlowerTreasureClass.DISTANCE_TO_OPEN)
				{
					FT.Open();
				}
			}
			else if (D is DecorationThreeLayerPlantClass)
			{
				(D as DecorationThreeLayerPlantClass).FrameUpdate (inElapsedSeconds, inCurrentTick);
			}
		}

		// generate the environmental bubbles
		float fishVelocityX = inFishPosition.x - _lastFishPosition.x;
		float fishVelocityY = inFishPosition.y - _lastFishPosition.y;
		_bubbleManagerClass.FrameUpdate(inFishPosition.x, inFishPosition.y, fishVelocityX, fishVelocityY);

		// this should be checking each axis
		int gridX = GridFromFishPosition(inFishPosition.x);
		int gridY = GridFromFishPosition(inFishPosition.y);

		int lastGridX = GridFromFishPosition(_lastFishPosition.x);
		int lastGridY = GridFromFishPosition(_lastFishPosition.y);

		int deltaX = gridX - lastGridX;
		int deltaY = gridY - lastGridY;
			
		bool skipPlacement = false;

		if (PondClass.TEST_ENVIRONMENT)
		{
			if (_symbols.Count == 0)
			{
				ShowPondSymbol(_symbols.Count);

				for(int i = 0; i < 9; i++)
				{
					_placesGrid[i].CreateAllDecorations();
				}
			}

			skipPlacement = true;
		}
		else if (_symbols.Count <= _pond.PondSizeIndex)
		{
			ShowPondSymbol(_symbols.Count);

			skipPlacement = true;
		}

		// work out if the fish has jumped from one grid to another all at once
		// skip the smart placement and just redist the whole grid
		if (deltaX > 1 || deltaX < -1 || deltaY > 1 || deltaY < -1)
		{
			ResetDecorationGrid(gridX, gridY);
		}

		// move grid contents depending on if the player has moved to a new grid
		DecoratorGridClass temp;
		if(deltaX == -1)
		{
			temp = _placesGrid[2];
			_placesGrid[2] = _placesGrid[1];
			_placesGrid[1] = _placesGrid[0];
			_placesGrid[0] = temp;
			temp.Initialise(gridX - 1, gridY - 1);
		
			temp = _placesGrid[5];
			_placesGrid[5] = _placesGrid[4];
			_placesGrid[4] = _placesGrid[3];
			_placesGrid[3] = temp;
			temp.Initialise(gridX - 1, gridY);
		
			temp = _placesGrid[8];
			_placesGrid[8] = _placesGrid[7];
			_placesGrid[7] = _placesGrid[6];
			_placesGrid[6] = temp;
			temp.Initialise(gridX - 1, gridY + 1);
		}

		if(deltaX == 1)
		{
			temp = _placesGrid[0];
			_placesGrid[0] = _placesGrid[1];
			_placesGrid[1] = _placesGrid[2];
			_placesGrid[2] = temp;
			temp.Initialise(gridX + 1, gridY - 1);

			temp = _placesGrid[3];
			_placesGrid[3] = _placesGrid[4];
			_placesGrid[4] = _placesGrid[5];
			_placesGrid[5] = temp;
			temp.Initialise(gridX + 1, gridY);

			temp = _placesGrid[6];
			_placesGrid[6] = _placesGrid[7];
			_placesGrid[7] = _placesGrid[8];
			_placesGrid[8] = temp;
			temp.Initialise(gridX + 1, gridY + 1);
		}

		if(deltaY == -1)
		{
			temp = _placesGrid[6];
			_placesGrid[6] = _placesGrid[3];
			_placesGrid[3] = _placesGrid[0];
			_placesGrid[0] = temp;
			temp.Initialise(gridX - 1, gridY - 1);

			temp = _placesGrid[7];
			_placesGrid[7] = _placesGrid[4];
			_placesGrid[4] = _placesGrid[1];
			_placesGrid[1] = temp;
			temp.Initialise(gridX, gridY - 1);

			temp = _placesGrid[8];
			_placesGrid[8] = _placesGrid[5];
			_placesGrid[5] = _placesGrid[2];
			_placesGrid[2] = temp;
			temp.Initialise(gridX + 1, gridY - 1);
		}

		if(deltaY == 1)
		{
			temp = _placesGrid[0];
			_placesGrid[0] = _placesGrid[3];
			_placesGrid[3] = _placesGrid[6];
			_placesGrid[6] = temp;
			temp.Initialise(gridX - 1, gridY + 1);

			temp = _placesGrid[1];
			_placesGrid[1] = _placesGrid[4];
			_placesGrid[4] = _placesGrid[7];
			_placesGrid[7] = temp;
			temp.Initialise(gridX, gridY + 1);

			temp = _placesGrid[2];
			_placesGrid[2] = _placesGrid[5];
			_placesGrid[5] = _placesGrid[8];
			_placesGrid[8] = temp;
			temp.Initialise(gridX + 1, gridY + 1);
		}

		// find the nearest decoration placement to the fish, and make its decoration
		// this ensures the fish animates and is responsive, but that the renders stay spread around the fish
		// exclude decorations that would appear outside the pond
		//
		// only one decoration is created per frameupdate
		if(!skipPlacement)
		{
			// eval placements
			BestPlacementClass bestPlacement = new BestPlacementClass();
			
			float pondWorldRadius = PondClass.Obj.WorldMoveLimit;
			if (PondClass.Obj.IsExpanding())
			{
				int pondIndex = PondClass.Obj.PondSizeIndex + 1;
				if (pondIndex > PondClass.WORLD_RADII.Length - 1)
				{
					pondIndex = PondClass.WORLD_RADII.Length - 1;
				}
				
				pondWorldRadius = PondClass.WORLD_RADII[pondIndex];
			}
			
			float pondWorldSquaredRadius = pondWorldRadius * pondWorldRadius;

			for(int i = 0; i < 9; i++)
			{
				// and make its decoration
				_placesGrid[i].FindNearestNullDecorationInsidePondRadius(inFishPosition, bestPlacement, pondWorldSquaredRadius);						
			}
			
			if(bestPlacement.bestPlacement != null && bestPlacement.bestGrid != null)
			{
				bestPlacement.bestGrid.CreateDecoration(bestPlacement.bestPlacement);
			}
		}

		// store last fish position to detect grid movement next time around
		_lastFishPosition.Copy(inFishPosition);
	}
	
	#endregion

	#region Private methods

	// place the pond symbols at their locations
	private void CreateOrResetPondSymbols()
	{
		// first frame only
		if (_symbolRandom == null)
		{
			_symbolRandom = new RandomClass();
		}

		// always start from the same seed, so the pond symbols don't move around
		uint seed = 1;

		int fid = -1;
		if(PondClass.Obj != null && PondClass.Obj.Fish != null && PondClass.Obj.Fish.Genetics != null)
		{
			fid = PondClass.Obj.Fish.Genetics.Fid;
		}
		
		// build all 8 portal symbols
		for (int i = 0; i < MAX_SYMBOLS; i++)
		{
			// first frame only, create the symbol once
			if (_symbolPool[i] == null)
			{
				_symbolPool[i] = PrefabInstantiator.Obj.MakeDecorationPondSymbol().GetComponent<DecorationPondSymbolClass>();
			}

			if(fid >= 0)
			{
				// players in the same fish line will see the symbols in the same place for each pond size
				seed = (uint)(fid * 10 + i);
			}

			_symbolRandom.SetSeed(seed);
			// warmup for better randomness
			_symbolRandom.GetInteger();

			// generate the random angle based on the seed, so symbols appear in same place
			float angle = _symbolRandom.GetFloatRange(0, Mathf.PI * 2f);

			Vector3 position = DecorationPondSymbolClass.GetPortalPosition(i, angle);
			// check if a symbol is crowded into another
			if(i > 0)
			{
				while(Vector3.Distance(position, _symbolPool[i - 1].transform.localPosition) < DecoratorGridClass.SLOP * 3)
				{
					angle = _symbolRandom.GetFloatRange(0, Mathf.PI * 2f);
					position = DecorationPondSymbolClass.GetPortalPosition(i, angle);
				}
			}

			_symbolPool[i].Initialise(i, false, position);
		}
	}

	// activate these symbols, one per pond size
	private DecorationPondSymbolClass ShowPondSymbol(int inSymbolIndex)
	{
		_symbolPool[inSymbolIndex].ShowSymbol();

		// nothing comes to life during the pond size sweep after hatching
		if(inSymbolIndex < _pond.PondSizeIndex)
		{
			_symbolPool[inSymbolIndex].Activate();
		}

		// keep a separate list of add symbols
		_symbols.Add(_symbolPool[inSymbolIndex]);

		return _symbolPool[inSymbolIndex];
	}

	// recalc which grids are around the fish position
	private void ResetDecorationGrid(int inGridX, int inGridY)
	{
		for(int i = 0; i < 9; i++)
		{
			int _gridOffsetX = (i % 3) - 1;
			int _gridOffsetY = (int)(Mathf.Floor(i / 3)) - 1;
			_placesGrid[i].Initialise(inGridX + _gridOffsetX, inGridY + _gridOffsetY);
		}
	}

	private int GridFromFishPosition(float inFishPosition)
	{
		// moving from 0 to 500 is in the same grid, moving from 500 to 1500 is different
		return (int)Mathf.Floor(inFishPosition / DecoratorGridClass.GRID_SIZE + 0.5f);
	}

	#endregion

	#region Public accessors

	public List<DecorationClass> HidingPlants
	{
		get{ return _hidingPlants; }
	}
	
	public List<DecorationClass> StingingPlants
	{
		get{ return _stingingPlants; }
	}

	public List<FlowerTreasureClass> FlowerTreasureList
	{
		get{ return _flowerTreasureList; }
	}

	public List<DecorationClass> RockList
	{
		get{ return _rockList; }
	}

	public List<DecorationClass> DecorationList
	{
		get{ return _decorationList; }
	}

	public List<Texture> FlowerClipTextureList
	{
		get{ return _flowerClipTextureList; }
	}

	public List<DecorationPondSymbolClass> Symbols
	{
		get{ return _symbols; }
	}

	public DecorationPondSymbolClass[] SymbolPool
	{
		get{ return _symbolPool; }
	}

	#endregion

	#region Housekeeping methods

	public void dispose()
	{
		if(_placesGrid != null)
		{
			for(int i = 0; i < _placesGrid.Length; i++)
			{
				_placesGrid[i].dispose();
			}
		}

		if(_decorationList != null){ _decorationList.Clear(); }
		if(_hidingPlants != null){ _hidingPlants.Clear(); }
		if(_stingingPlants != null){ _stingingPlants.Clear(); }
		if(_flowerTreasureList != null){ _flowerTreasureList.Clear(); }
		if(_rockList != null){ _rockList.Clear(); }

		if(_symbols != null)
		{
			for (int i=0;i<_symbols.Count;i++)
			{
				_symbols[i].gameObject.SetActive(false);
			}
			_symbols.Clear();
		}

		_decorationList = null;
		_hidingPlants = null;
		_stingingPlants = null;
		_flowerTreasureList = null;
		_rockList = null;
		_symbols = null;
	}

	#endregion

	/// <summary>
	/// Checks if the type of a decoration instance is correct for its asset type
	/// </summary>
	/// <param name="inDecoration">the instance</param>
	/// <param name="inAsset">the asset type</param>
	[Conditional("UNITY_ASSERTIONS")]
	public static void AssertDecoratorType(DecorationClass inDecoration, ASSETS inAsset, string inMessage = null)
	{
		Type instanceType = inDecoration.GetType();
		Type assertType = null;
		switch(inAsset)
		{
			case ASSETS.Flower1:
				assertType = typeof(DecorationFlowerClass);
				break;
			case ASSETS.FlowerTreasure:
				assertType = typeof(FlowerTreasureClass);
				break;
			case ASSETS.HidingPlant:
				assertType = typeof(DecorationHidingPlantClass);
				break;
			case ASSETS.StingingPlant:
				assertType = typeof(DecorationStingingPlantClass);
				break;
			case ASSETS.Rock1:
				assertType = typeof(DecorationRockClass);
				break;
			case ASSETS.Rock2:
				assertType = typeof(DecorationRockClass);
				break;
			case ASSETS.Rock3:
				assertType = typeof(DecorationRockClass);
				break;
			case ASSETS.Rock4:
				assertType = typeof(DecorationRockClass);
				break;
			case ASSETS.Rock5:
				assertType = typeof(DecorationRockClass);
				break;
			default:
				break;
		}
	}
}
