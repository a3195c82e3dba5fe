/*
 * Exposes the most recently awoken instance through Obj, and on Awake enables its UI Image with
 * alpha zero so it starts invisible.
 */
using UnityEngine;

public class DamageFrameClass : EasyMonoBehaviour {

	private static DamageFrameClass _obj;
	public bool Triggered = false;

	void Awake()
	{
		_obj = this;
		UnityEngine.UI.Image img = gameObject.GetComponent<UnityEngine.UI.Image>();
		img.enabled = true;
		alpha = 0;
	}

	public static DamageFrameClass Obj
	{ 
		get 
		{ 
			return _obj; 
		} 
	}
}
