using UnityEngine;
using lib.utils;

/// <summary>
/// Base for sprite decorations. Initialise must run before width, height or MaxWidthHeight are
/// read.
/// </summary>
public abstract class DecorationClass : EasyMonoBehaviour
{
	protected SpriteRenderer _renderer;
	
	protected float _maxWidthHeight = 0;

	protected DecorationClass()
	{
		
	}
	
	/// <summary>
	/// MaxWidthHeight is measured once here, so later rotation or scale does not change it.
	/// </summary>
	public virtual void Initialise()
	{
		// find the renderer component
		_renderer = GetComponent<SpriteRenderer>();
		
		// store the largest axis size for use by fixed orientation decorations
		_maxWidthHeight = Mathf.Max(_renderer.bounds.size.x, _renderer.bounds.size.y);
	}

	/// <summary>
	/// Every reuse puts the decoration back at z 0 and fully opaque.
	/// </summary>
	public virtual void RunTimeReset(DecoratorPlacementClass inPlacement)
	{
		this.x = inPlacement.x;
		this.y = inPlacement.y;
		this.z = 0;
		this.alpha = 1;
		this.rotationDegrees = inPlacement.rotationDegrees;
	}
	
	public float MaxWidthHeight
	{
		get
		{
			return _maxWidthHeight;	
		}
	}

	public virtual float width
	{
		get 
		{
			// this will give the actual _renderer.bounds for the GameObject, so it takes rotation and scale into account
			return _renderer.bounds.size.x;
		}
	}
	
	public virtual float height
	{
		get 
		{
			// this will give the actual _renderer.bounds for the GameObject, so it takes rotation and scale into account
			return _renderer.bounds.size.y;
		}
	}
}
