/*
 * Declares the pond component's data: inspector-assigned holders for rocks, plants, decorations
 * and fish, a list of pond fish, a velocity and deceleration pair, and a friction constant. It
 * also exposes a per-frame callback taking the delta time, an Obj reference and the world's half
 * extents as statics. No methods are declared.
 */
using UnityEngine;
using System.Collections.Generic;
using lib.defs;
using init_ex_c;
using lib.utils;

public class ZenPondClass : MonoBehaviour
{
	public delegate void OnFrameUpdateEventHandler ( float inDeltaTime ) ;
	/// <summary>
	/// A public static delegate field, not an event, so any code can assign, replace or invoke it.
	/// </summary>
	public static OnFrameUpdateEventHandler OnFrameUpdateEvent = null ;

	public static ZenPondClass Obj ;

	private const float FRICTION = 1400f ;

	[SerializeField]
	private GameObject _rockHolder ;

	[SerializeField]
	private GameObject _plantHolder ;

	[SerializeField]
	private GameObject _decorationHolder ;

	[SerializeField]
	private GameObject _fishHolder ;




	private bool _hasInit = false ;

	private ScreenFishSlotsClass _screenFishList ;
	private List<ZenPondFishClass> _myPondFishesList = new List<ZenPondFishClass>() ;

	private Vector2 _velocity = Vector2.zero ;

	private Vector2 _deceleration = Vector2.zero ;

	/// <summary>
	/// Static, so these values are shared rather than stored per pond instance.
	/// </summary>
	public static float WorldHalfWidth, WorldHalfHeight ;
	
} // ZenPondClass
