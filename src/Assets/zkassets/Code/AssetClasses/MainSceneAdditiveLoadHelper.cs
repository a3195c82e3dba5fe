/*
 * Keeps one registered instance in a static so other code can read its editor-assigned variant
 * objects without a scene reference. Awake destroys the editor-only camera. It then registers the
 * instance if none is set, or destroys this component otherwise, and captures the RectTransforms
 * of the screen canvas's direct children. The static getters read from the registered instance, so
 * they only work after its Awake and before its OnDestroy. UnloadAdditiveScene works by scene name
 * alone.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;



public class MainSceneAdditiveLoadHelper : MonoBehaviour
{
	#region Editor props

	[SerializeField] GameObject _screenCanvas;
	[SerializeField] GameObject _editorOnlyUICamera;
	[SerializeField] List<GameObject> _rootLevelGameObjectVariants;
	
	#endregion Editor props


	#region Protected methods
	
	//-----------------------------------------------------------------------------
	void Awake ()
	{
		// Runs before the registration check, so duplicates also drop their camera.
		Destroy(_editorOnlyUICamera);
		
		if ( Obj == null )
			Obj = this;     // first time we are loading the scene so this variable is null
		else if ( Obj != this )
			Destroy( this ); // already created  we are done
		
		_screenCanvasChildrenVariants = new List<RectTransform>();
		for( int index = 0; index < _screenCanvas.transform.childCount; ++index )
		{
			_screenCanvasChildrenVariants.Add( _screenCanvas.transform.GetChild(index).GetComponent<RectTransform>() );
		}
	}

	//-----------------------------------------------------------------------------
	void OnDestroy()
	{
		// Only the registered instance clears the static, so destroying a duplicate leaves the
		// live reference intact.
		if (Obj == this)
			Obj = null;
	}
	
	#endregion Protected methods


   
	#region Public methods

	//-----------------------------------------------------------------------------
	public static void UnloadAdditiveScene()
	{
        var rootTransforms = SceneManager.GetSceneByName("main_additiveVariant_ZK1").GetRootGameObjects();
        
		SceneManager.UnloadScene( "main_additiveVariant_ZK1" );
	}
	#endregion Public methods

	#region Getters and Setters

	static MainSceneAdditiveLoadHelper Obj
    {
        get => _ObjForGetterAndAwakeOnly;
        set => _ObjForGetterAndAwakeOnly = value;
    }
    public static GameObject[] RootLevelGameObjectVariants
	{
		// ToArray hands back a fresh array on each call, so changing it leaves the stored list
		// alone; with no registered instance this throws.
		get { return Obj._rootLevelGameObjectVariants.ToArray(); }
	}
	public static RectTransform[] ScreenCanvasChildrenVariants
	{
		get { return Obj._screenCanvasChildrenVariants.ToArray(); }
	}
	
	#endregion Getters and Setters

	static MainSceneAdditiveLoadHelper _ObjForGetterAndAwakeOnly                    = null;
	List<RectTransform>   _screenCanvasChildrenVariants    = null;
}
