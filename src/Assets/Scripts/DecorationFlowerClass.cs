/*
 * Parents flowers under the pond's flower holder before base setup, and maps alpha onto the sprite
 * renderer's colour, clamped to 0..1.
 */
using UnityEngine;

public class DecorationFlowerClass : DecorationClass
{
	public DecorationFlowerClass()
	{
		
	}
	
	public override void Initialise()
	{
		transform.SetParent(PondClass.Obj.GetHolder(PondClass.eHolder.Flower).transform);
		base.Initialise();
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
