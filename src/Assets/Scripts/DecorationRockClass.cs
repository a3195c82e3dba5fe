using UnityEngine;
using AssetBundles;

public class DecorationRockClass : DecorationClass
{
	/// <summary>
	/// Static, so the five sprites load once and every rock shares them.
	/// </summary>
	private static Sprite[] Images;
	
	public DecorationRockClass()
	{
		
	}
	
	public override void Initialise()
	{
		if (Images == null)
		{
			Images = new Sprite[5];
			Images[0] = AssetBundleManager.LoadSprite("zkpond", "Set3_BD_Rock1");
			Images[1] = AssetBundleManager.LoadSprite("zkpond", "Set3_BD_Rock2");
			Images[2] = AssetBundleManager.LoadSprite("zkpond", "Set3_BD_Rock3");
			Images[3] = AssetBundleManager.LoadSprite("zkpond", "Set3_BD_Rock4");
			Images[4] = AssetBundleManager.LoadSprite("zkpond", "Set3_BD_Rock5");
		}
		
		// Reparent before base Initialise measures bounds.
		transform.SetParent(PondClass.Obj.GetHolder(PondClass.eHolder.Rock).transform);
		base.Initialise();
	}
	
	public override void RunTimeReset(DecoratorPlacementClass inPlacement)
	{
		base.RunTimeReset(inPlacement); 
		int ASSET_MENU_OFFSET = 4; // lets the DecoratorPlacement.asset be same as menu selection asset, rather than a rock index
		// Asset values 4 to 8 map to sprites 0 to 4, so asset 6 shows Rock3. Values outside that
		// range throw IndexOutOfRangeException.
		int assetVal = ((int)inPlacement.asset - ASSET_MENU_OFFSET); // subtract offset to give an 'index' value we can use to look into a list.
		_renderer.sprite = Images[assetVal];			
	}
	
	public override float alpha
	{
		get 
		{
			return _renderer.color.a;	
		}
		
		set 
		{
			Color c = _renderer.color;
			c.a = Mathf.Clamp01(value);
			_renderer.color = c;	
		}
	}
}
