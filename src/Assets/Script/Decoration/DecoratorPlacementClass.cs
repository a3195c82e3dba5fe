/*
 * Holds one decoration slot's position, asset type and rotation, plus the pooled decoration while
 * it is in play. CreateDecoration takes an instance from the manager's pool and registers it in
 * the shared lists, and dispose undoes that and hands it back.
 */
using UnityEngine;
using lib.utils;

public class DecoratorPlacementClass
{
	public float x;
	public float y;
	public DecoratorManagerClass.ASSETS asset;

	public float rotationDegrees;

	public DecorationClass decoration;

	#region Public methods

	public DecoratorPlacementClass()
	{

	}

	// create the game object
	public void CreateDecoration()
	{
		DecoratorManagerClass decorationManager = DecoratorManagerClass.Obj;

		decoration = decorationManager.GetDecoration(asset);
		// RunTimeReset runs first, before the depth, rotation and position are set.
		decoration.RunTimeReset(this);

		// pseudo random z to fake 3d
		decoration.z = ((((int)((decoration.x + decoration.y) * 5)) % 1000) * 0.001f);

		if (asset == DecoratorManagerClass.ASSETS.Rock1 || asset == DecoratorManagerClass.ASSETS.Rock2 || asset == DecoratorManagerClass.ASSETS.Rock3 || asset == DecoratorManagerClass.ASSETS.Rock4
			|| asset == DecoratorManagerClass.ASSETS.Rock5)
		{
			decorationManager.RockList.Add(decoration);
		}
		else if (asset == DecoratorManagerClass.ASSETS.HidingPlant )
		{
			decorationManager.HidingPlants.Add(decoration);
		}
		else if (asset == DecoratorManagerClass.ASSETS.StingingPlant )
		{
			decorationManager.StingingPlants.Add(decoration);
		}
		else if (asset == DecoratorManagerClass.ASSETS.FlowerTreasure)
		{
			decorationManager.FlowerTreasureList.Add((FlowerTreasureClass)decoration);
		}

		if(decoration != null)
		{
			decoration.rotationDegrees = rotationDegrees;
			// Starts hidden; the manager's frame update reactivates anything inactive in
			// DecorationList.
			decoration.gameObject.SetActive(false);

			// hide just-created deco while expanding
			if(PondClass.Obj.IsExpanding())
			{
				// The manager fades alpha up by 0.25 per second, so the decoration is fully
				// visible after 4 seconds.
				decoration.alpha = 0;
			}
		
			decoration.x = x;
			decoration.y = y;

			// store
			decorationManager.DecorationList.Add(decoration);
		}
	}
	
	// release the game object
	public void dispose()
	{
		if(decoration != null)
		{
			// remove from main decoration manager list
			DecoratorManagerClass decorationManager = DecoratorManagerClass.Obj;
			decorationManager.DecorationList.Remove(decoration);

			// remove from type-specific list
			if(decoration is DecorationHidingPlantClass)
			{
				decorationManager.HidingPlants.Remove(decoration);
			}
			else if(decoration is DecorationStingingPlantClass)
			{
				decorationManager.StingingPlants.Remove(decoration);
			}
			else if(decoration is FlowerTreasureClass)
			{
				FlowerTreasureClass FT = (FlowerTreasureClass)decoration;
				// The item is removed so the flower goes back to the pool without one.
				if (FT.HasItem)
				{
					FT.RemoveItem();
				}
				decorationManager.FlowerTreasureList.Remove(FT);
			}
			else if(decoration is DecorationRockClass)
			{
				decorationManager.RockList.Remove(decoration);
			}

			// hide it, ready for redistribution/pooling
			decoration.gameObject.SetActive(false);
			// ReleaseDecoration does nothing when the asset type has no pool.
			decorationManager.ReleaseDecoration(decoration, asset);

			// now available to be added to pool
			decoration = null;
		}
	}

	#endregion
}
