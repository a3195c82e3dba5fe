/*
 * Shows a dragon as three stacked images. Either a base colour and a tinted skin pattern loaded
 * from an asset bundle are applied, or a faint black silhouette is shown with the pattern and
 * overlay hidden.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using SimpleJSON;
using Zoo;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using Holoville.HOTween.Core;
using Holoville.HOTween.Core.Easing;
using Holoville.HOTween.Integration;
using Holoville.HOTween.Plugins.Extensions;
using lib.utils;
using AssetBundles;
using lib;

public class DragonImageClass : EasyMonoBehaviour
{
	/// <summary>
	/// Main Properties
	/// </summary>
	[SerializeField] private Image _baseImage = null;
	[SerializeField] private Image _patternImage = null;
	[SerializeField] private Image _overlayImage = null;



	/// <summary>
	/// Data Properties
	/// </summary>
	private float _alpha = 0f;



	/// <summary>
	/// Functions
	/// </summary>
	public void SetColorsAndSkin(Color inBaseColor, Color inPatternColor, int inPatternIndex)
	{
		// SetSilhouette disables the pattern and overlay, so they are turned back on here.
		if( !_patternImage.enabled )
		{
			_patternImage.enabled = true;
			_overlayImage.enabled = true;
		}

		_baseImage.color = inBaseColor;
		_patternImage.color = inPatternColor;
		// The index is zero-padded to two digits, so 7 loads "dragonSkin07".
		_patternImage.sprite = AssetBundleManager.LoadAssetVariant<Sprite>( "server_zkskins", "dragonSkin" + Common.ZeroPad(inPatternIndex, 2), false );
	}

	public void SetSilhouette()
	{
		Color silhouetteColour = Color.black;
		silhouetteColour.a = 0.16f;

		// Black at 0.16 alpha.
		_baseImage.color = silhouetteColour;
		_patternImage.enabled = false;
		_overlayImage.enabled = false;
	}

	public Image Base { get{ return _baseImage; } }
	public Image Pattern { get{ return _patternImage; } }
}
