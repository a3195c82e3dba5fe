/*
 * Handles a decoration flower that plays its opening animation when Open is called and leaves
 * treasure bookkeeping to TreasureManagerClass. _item holds the assigned item, and an empty string
 * means none. RunTimeReset rewinds the animation to its first frame and clears the item, so the
 * same object can be placed again.
 */
using UnityEngine;
using AssetBundles;

[RequireComponent(typeof(AnimationAddOn))]
public class FlowerTreasureClass : DecorationClass
{
	[SerializeField] private SkinnedMeshRenderer _flowerMesh;

	private string _item;
	private Animation _animation;
	private bool _isOpen = false;
	/// <summary>
	/// Static, so a play failure is reported only once across all flowers in a run.
	/// </summary>
	private static bool _flowerAnimationBugReported = false;

	public static int DISTANCE_TO_OPEN = 150;

	public override void Initialise()
	{
		_flowerMesh.material.mainTexture = AssetBundleManager.LoadAssetVariant<Texture>("zkassets", "FlowerTexture", false);
		transform.SetParent(PondClass.Obj.GetHolder(PondClass.eHolder.Flower).transform);
		_maxWidthHeight = Mathf.Max(_flowerMesh.bounds.size.x, _flowerMesh.bounds.size.y);
		_animation = GetComponent<Animation>();
	}

	public override void RunTimeReset(DecoratorPlacementClass inPlacement)
	{
		base.RunTimeReset(inPlacement);
		// Sampling time zero puts the mesh back into the starting pose of the clip before playback
		// stops.
		_animation.clip.SampleAnimation(gameObject, 0f);
		_animation.Stop();
		_isOpen = false;
		_item = string.Empty;
	}

	public void Open()
	{
		if (!_isOpen && gameObject.activeInHierarchy)
		{
			// _isOpen is set only when Play succeeds, so a later Open call retries after a
			// failure.
			bool didPlay = _animation.Play();
			if (didPlay)
			{
				_isOpen = true;
				TreasureManagerClass.Obj.MaybeGiveItemToFlower(this);
			}
			else
			{
				if (_flowerAnimationBugReported == false)
				{
					GameClass.HandleError("Flower didn't open because animation would not play!!", true);
					_flowerAnimationBugReported = true;
				}
			}
		}
	}
	
	public void ShowTreasure()
	{
		TreasureManagerClass.Obj.DisplayTreasure();
	}

	public string Item { set { _item = value; } }

	public bool HasItem
	{
		get { return (_item == string.Empty) ? false : true; }
	}

	public void RemoveItem()
	{
		TreasureManagerClass.Obj.RemoveItemFromFlower(this);
	}

	public override float alpha
	{
		get { return _flowerMesh.material.color.a; }
		set
		{
			Color color = _flowerMesh.material.color;
			// Clamped to 0..1 before being written to the material colour.
			color.a = Mathf.Clamp01(value);
			_flowerMesh.material.color = color;
		}
	}
}
