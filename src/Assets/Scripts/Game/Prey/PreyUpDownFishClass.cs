/*
 * Up-down fish prey. At initialisation it swaps the texture on its first display mesh for one from
 * the asset bundle. It reapplies the shared InitialBehavior setting on each reset, and its
 * animation speed follows the status like the other prey.
 */
using UnityEngine;
using SimpleJSON;
using AssetBundles;

public class PreyUpDownFishClass : PreyBaseClass
{
// ==========================
// Intialisation Functions
// ==========================
	public override void Initialise(PondClass inPond, int inType, JSONNode inData)
	{
		base.Initialise(inPond, inType, inData);

		// Only the first display object is retextured. Without a SkinnedMeshRenderer, the texture
		// swap is skipped.
		SkinnedMeshRenderer smr = _preyDisplay[0].GetComponent<SkinnedMeshRenderer>();
		if(smr != null)
			smr.material.mainTexture = AssetBundleManager.LoadAssetVariant<Texture>("zkassets", "UDF_Spline", false);
	}

	protected override void RunTimeReset()
	{
		base.RunTimeReset();
		
		// Reset Behavior
		InitialBehavior(5.24646f);
	}

// ==========================
// Rendering
// ==========================
	public override void FrameRender()
	{
		if(_animation != null)
		{
			if (_status == 0) 
				_animation["UpDownFishAnimation"].speed = 1.0f;
			else if (_status == 1)
				_animation["UpDownFishAnimation"].speed = _attributes.speed_fast/_attributes.speed_normal;
			else
				_animation["UpDownFishAnimation"].speed = _attributes.speed_fastest/_attributes.speed_normal;
		}
		base.FrameRender();
	}
}
