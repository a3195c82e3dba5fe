/*
 * Wifi status icon for the header. The State setter picks the on, refreshing or off sprite, which
 * Initialise loads once into static fields shared by all instances. While Refreshing, a coroutine
 * spins the icon by raising an EasyMonoBehaviour's rotationDegrees by 180 degrees per second. Any
 * other state stops the spin and sets the rotation back to zero. OnEnable reassigns the current
 * state, so a reactivated icon restarts the spin that deactivation ended.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class HeaderWifiIconClass : MonoBehaviour 
{
	public const float DEGREES_PER_SECOND = 180f;
	
	private Image _icon;												// The icon we are going to animate
	private EasyMonoBehaviour _iconBehaviour;							// For animating the icon
	
	private static Sprite _wifiOffIconTexture = null;						// Offline icon
	private static Sprite _wifiOnIconTexture = null;									// Online icon
	private static Sprite _wifiRefreshIconTexture = null;								// Connecting icon
	
	private ServerInterfaceClass.Communications _state;
	private IEnumerator spinner;
	
	// Use this for initialization
	public void Initialise()
	{
		// Each sprite is loaded only while its static field is still null, so later instances
		// reuse the loaded sprites.
		if(_wifiOffIconTexture == null)
			_wifiOffIconTexture = AssetBundles.AssetBundleManager.LoadSprite("zkassets","wifi-off");
		
		if(_wifiOnIconTexture == null)
			_wifiOnIconTexture = AssetBundles.AssetBundleManager.LoadSprite("zkassets","wifi-on");
		
		if(_wifiRefreshIconTexture == null)
			_wifiRefreshIconTexture = AssetBundles.AssetBundleManager.LoadSprite("zkassets","wifi-refresh");
	}
	
	void OnEnable()
	{
		//Then OnEnable is called every time we're activated,
		//and the GameController can use it to reinitialize the sprite with
		//our animation
		State = State;
	}
	
	public ServerInterfaceClass.Communications State
	{
		get
		{
			return _state;
		}
		set 
		{
			_state = value;
			// Any state other than On or Refreshing uses the off sprite.
			Sprite tex = (_state == ServerInterfaceClass.Communications.On ? _wifiOnIconTexture : (_state == ServerInterfaceClass.Communications.Refreshing ? _wifiRefreshIconTexture : _wifiOffIconTexture));

			// The Image and the rotation behaviour are fetched or added on first use, because
			// OnEnable can call the setter before anything else.
			if(_icon == null)
			{
				_icon = GetComponent<Image>();
			}
			if(_iconBehaviour == null)
			{
				_iconBehaviour = _icon.gameObject.AddComponent<EasyMonoBehaviour>();
			}
			if(_icon.sprite != tex)
				_icon.sprite = tex;

			if(_state == ServerInterfaceClass.Communications.Refreshing)
			{
				// The old spinner is stopped before a new one starts, so only one runs at a time.
				// A new one starts only while the icon is active.
				if(spinner != null)
					StopCoroutine(spinner);
				spinner = null;
				if(isActiveAndEnabled)
					StartCoroutine(spinner = spinIcon());
			}
			else
			{
				if(spinner != null)
					StopCoroutine(spinner);
				spinner = null;
				_iconBehaviour.rotationDegrees = 0f;
			}
		}
	}
									 
	private IEnumerator spinIcon()
	{
		while(true)
		{
			// Adds deltaTime × 180 each frame, about 3 degrees per frame at 60 fps. The loop never
			// ends on its own, and only the State setter stops it.
			_iconBehaviour.rotationDegrees += Time.deltaTime * DEGREES_PER_SECOND;
			yield return 0;
		}
	}
}
