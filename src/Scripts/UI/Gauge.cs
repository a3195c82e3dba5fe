/*
 * Exposes a UI Image's alpha and fill amount as a gauge. The Image is looked up on first use and
 * cached.
 */
using UnityEngine;
using UnityEngine.UI;

public class Gauge : MonoBehaviour
{
	private Image _image ;

	public float alpha
	{
		get
		{
			return getImage.GetAlpha() ;
		}
		set
		{
			// The value is clamped to 0..1, and with auto-activation an alpha of 0 deactivates the
			// GameObject. For example, 1.4 becomes fully opaque.
			value = Mathf.Clamp01 ( value ) ;
			getImage.SetAlpha ( value, true ) ;
		}
	}

	public float Value
	{
		get => getImage.fillAmount ;
		set { getImage.fillAmount = value ; }
	}

	private Image getImage
	{
		get
		{
			if ( _image == null )
			{
				_image = gameObject.GetComponent<Image>() ;
			}
			return _image ;
		}
	}
} // Gauge
