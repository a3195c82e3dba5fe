/*
 * Drives a stat bar by resizing two RectTransforms: CapBar's right edge shows the cap (Maximum)
 * and ValueBar's right edge shows the filled amount. Both are stored as pixel offsets on a 10-unit
 * scale, so Maximum must be set before Value to give the per-unit widths.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatBarClass : MonoBehaviour
{
    const int MAXVALUE = 10;

    [SerializeField]
    protected RectTransform CapBar;

    [SerializeField]
    protected RectTransform ValueBar;

    private Image _valueImage;

	public int Maximum
	{
		get
		{
			// Turns the pixel offset back into units: offsetMax.x of -60 at 20 px per unit gives
			// 10 + (-3) = 7.
			return (int)MAXVALUE+(int)Mathf.Round(CapBar.offsetMax.x/_capWidthPerInt);
		}
        set
		{
			if( _capWidthPerInt == 0 ){
				_capWidthPerInt = CapBar.rect.width/10f;
			}
			if( _valueWidthPerInt == 0 ){
				_valueWidthPerInt = _capWidthPerInt;
			}
			// Pulls the right edge in by (10 - value) units, so a value of 10 leaves the full
			// width.
			CapBar.offsetMax = (((int)MAXVALUE-value)*_capWidthPerInt)*Vector2.left;
		}
	}

	float _capWidthPerInt; 
	float _valueWidthPerInt; 
    public float Value
    {
		get
		{
			return Mathf.Round( Maximum+ValueBar.offsetMax.x/_valueWidthPerInt );
        }
        set
        {
			// This works out to -(Maximum - value) units from the full width, so ValueBar ends at
			// value within the cap.
			ValueBar.offsetMax = ((10-value-((int)MAXVALUE-Maximum))*_capWidthPerInt)*Vector2.left;
			if (_valueImage == null)
			{
				_valueImage = ValueBar.GetComponent<Image>();
			}
			
			// A zero value hides the image by clearing its color, and any non-zero value restores
			// white.
			if(value == 0 && _valueImage.color != Color.clear)
			{
				_valueImage.color = Color.clear;
			}
			else if(value != 0 && _valueImage.color == Color.clear)
			{
				_valueImage.color = Color.white;
			}
        }
    }

}
