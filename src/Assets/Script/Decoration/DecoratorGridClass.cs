using UnityEngine;
using System.Collections.Generic;
using lib.utils;

public class DecoratorGridClass 
{
	public static float SLOP = 222.5f;

	// 10 decorations per grid, and have 9 grids made from this class
	public const int DECORATIONS_PER_GRID = 10;

	// 1000 x 1000 square
	public const int GRID_SIZE = 1000;

	public DecoratorPlacementClass[] Placements;

	private int _nullDecorationCount;
	private RandomClass _random;

	public DecoratorGridClass()
	{
		// initialise the pool of placement classes
		// these store the position and type of a decoration, but don't contain the decoration itself unless it's in play
		_random = new RandomClass();
		Placements = new DecoratorPlacementClass[DECORATIONS_PER_GRID];
		for(int i = 0; i < DECORATIONS_PER_GRID; i++)
		{
			Placements[i] = new DecoratorPlacementClass();
		}

		_nullDecorationCount = DECORATIONS_PER_GRID;
	}

	// create a grid of decoration placement holders. all the decorations are initially null
	public void Initialise(int inGridX, int inGridY)
	{
		DecoratorManagerClass decoratorManager = DecoratorManagerClass.Obj;

		uint fish_fid = PondClass.Obj != null && PondClass.Obj.Fish != null ? (uint)PondClass.Obj.Fish.Genetics.Fid : 1;
		uint seed = ((fish_fid + 12) & 0xffff) << 16 | (uint)((inGridX & 0xff) << 8) | (uint)(inGridY & 0xff);
		_random.SetSeed(seed);
		_random.GetInteger(); //removing this stops varied looking grids

		List<DecorationPondSymbolClass> ExclusionObjects = null;

		foreach (DecorationPondSymbolClass O in DecoratorManagerClass.Obj.SymbolPool)
		{
			if ((O.x > PositionFromGridOrigin (inGridX) - SLOP) && (O.x < PositionFromGridOrigin (inGridX) + GRID_SIZE + SLOP) 
				&& (O.y > PositionFromGridOrigin (inGridY) - SLOP) && (O.y < PositionFromGridOrigin (inGridY) + GRID_SIZE + SLOP))
			{
				if (ExclusionObjects == null)
				{
					ExclusionObjects = new List<DecorationPondSymbolClass>();
				}
				ExclusionObjects.Add(O);
			}
		}

		for(int d = 0; d < DECORATIONS_PER_GRID; d++)
		{
			//randomise the placement rotation
			Placements[d].rotationDegrees = 360f * _random.GetFloat();

			//do the assetChance on a 1-total scale
			int n = _random.GetIntegerRange(0, decoratorManager.AssetTotalChance - 1);
			int total = 0;
			int i;
			int max = (int)DecoratorManagerClass.ASSETS.Count;
			for (i = 0; i < max; i++)
			{
				total += decoratorManager.AssetChance[i];
				if(n < total || i >= max - 1)
				{
					break;
				}
			}

			// bin off anything that got made before
			if (Placements[d].decoration != null)
			{
				Placements[d].dispose();
			}
			
			// and initialise it
			Placements[d].asset = (DecoratorManagerClass.ASSETS)i;
			Placements[d].x = _random.GetFloatRange(0f, GRID_SIZE) + PositionFromGridOrigin(inGridX);
			Placements[d].y = _random.GetFloatRange(0f, GRID_SIZE) + PositionFromGridOrigin(inGridY);


			if (ExclusionObjects!=null)
			{
				foreach (DecorationPondSymbolClass Q in ExclusionObjects)
				{
					float dx = Placements[d].x - Q.x;
					float dy = Placements[d].y - Q.y;
					
					if ((Mathf.Abs(dx) < SLOP) && (Mathf.Abs(dy) < SLOP))
					{
						Placements[d].x += (dx < 0 ? -SLOP : SLOP);
						Placements[d].y += (dy < 0 ? -SLOP : SLOP);
					}
				}
			}
		

						float safecirclerad = 300;
						if (Placements[d].asset == DecoratorManagerClass.ASSETS.StingingPlant)
						{
							if (Placements[d].x < safecirclerad && Placements[d].x > -safecirclerad && Placements[d].y < safecirclerad && Placements[d].y > -safecirclerad)
							{
								Placements[d].asset = DecoratorManagerClass.ASSETS.HidingPlant;
							}
						}

		}

		_nullDecorationCount = DECORATIONS_PER_GRID;
	}

	// grids centered at 0,1000,-1000,2000,-2000 ...
	// grids span 500 to 1500 etc
	private float PositionFromGridOrigin(int inGrid)
	{
		return (inGrid - 0.5f) * 1000;
	}

	// only called when the grid is moving, in which case it turns all 10 null decorations into real ones
	public void CreateAllDecorations()
	{
		// don't do anything if all decorations have already been made
		if(_nullDecorationCount == 0)
		{
			return;
		}

		for(int d = 0; d < DECORATIONS_PER_GRID; d++)
		{
			if(Placements[d].decoration == null)
			{
				Placements[d].CreateDecoration();
			}
		}

		_nullDecorationCount = 0;
	}

	public void FindNearestNullDecorationInsidePondRadius(Vec2 inFishPosition, DecoratorManagerClass.BestPlacementClass result, float inPondRadiusSquared)
	{
		for(int d = 0; d < DECORATIONS_PER_GRID; d++)
		{
			DecoratorPlacementClass placement = Placements[d];

			if(placement.decoration == null)
			{
				// currently using the Chebyshev distance, not the Pythagorean one
				float dx = Mathf.Abs(placement.x - inFishPosition.x);
				float dy = Mathf.Abs(placement.y - inFishPosition.y);
				float distance = dx > dy ? dx : dy;
				
				// only return unallocated placements that are inside the pond
				if(distance < result.bestDistance && (placement.x * placement.x + placement.y * placement.y) < inPondRadiusSquared)
				{
					result.bestDistance = distance;
					result.bestPlacement = placement;
					result.bestGrid = this;
				}
			}
		}
	}

	public void CreateDecoration(DecoratorPlacementClass inPlacement)
	{
		inPlacement.CreateDecoration();
		_nullDecorationCount--;
	}

	public void dispose()
	{
		for(int d = 0; d < DECORATIONS_PER_GRID; d++)
		{
			Placements[d].dispose();
			Placements[d] = null;
		}
		Placements = null;

		_nullDecorationCount = DECORATIONS_PER_GRID;
	}

}
