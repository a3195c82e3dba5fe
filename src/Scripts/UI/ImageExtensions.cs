/*
 * Provides extension methods that read or change the alpha of an Image or SpriteRenderer.
 */
using UnityEngine;
using UnityEngine.UI;

public static class ImageExtensions
{
	public static float GetAlpha ( this Image _image )
	{
		return _image.color.a ;
	}

	public static void SetAlpha ( this Image _image, float value, bool inAutoActivation=false )
	{
		// Color is a struct, so it is copied, changed and assigned back to take effect.
		Color temp = _image.color ;
		temp.a = Mathf.Clamp01 ( value ) ;
		_image.color = temp ;
		if ( inAutoActivation )
		{
			// Any value above zero activates the GameObject, and zero or less deactivates it. For
			// example, -0.3 gives alpha 0 and an inactive object.
			_image.gameObject.SetActive ( value > 0 ) ;
		}
	}

	public static void SetAlpha ( this SpriteRenderer inRenderer, float inAlpha )
	{
		Color temp = inRenderer.color ;
		temp.a = Mathf.Clamp01 ( inAlpha ) ;
		inRenderer.color = temp ;
	}
} // ImageExtensions
