/*
 * Fills one row of a dragon colour list from its pattern and combined colour index. The row shows
 * the name, two colour swatches and either the full dragon, when collected, or a silhouette.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using lib.locale;

public class ListItemDragonColourClass : ListItemDragonBaseClass
{
	[SerializeField]
	protected Text _fishNameLabel;

	[SerializeField]
	protected Image _baseColourIndicator;

	[SerializeField]
	protected Image _spotColourIndicator;

	public override void Initialise()
	{
		base.Initialise();
		// Makes the row at least as wide as its parent, so each row fills the list's width.
		base.GetComponent<LayoutElement>().minWidth = ((Component)base.transform.parent).GetComponent<RectTransform>().rect.width;
	}

	public override void RunTimeReset()
	{
		if (Data != null)
		{
			ListItemDataColourClass listItemDataColourClass = (ListItemDataColourClass)(object)Data;
			int patternIndex = listItemDataColourClass.PatternIndex;
			int colourIndex = listItemDataColourClass.ColourIndex;
			// Splits the combined index into a base index and a spot index. For example, 19 gives
			// base 2 and spot 3.
			int num = (int)Mathf.Floor((float)(colourIndex / 8));
			int num2 = colourIndex % 8;
			bool collected = listItemDataColourClass.Collected;
			_fishNameLabel.text = FishNamesClass.Name(patternIndex, num, num2) + " ";
			((Graphic)_baseColourIndicator).color = GeneticsClass.BASE_COLOURS[num];
			((Graphic)_spotColourIndicator).color = GeneticsClass.SPOT_COLOURS[num2];
			if (collected)
			{
				CreateDragonFromColourAndPatternIndex(patternIndex, num, num2);
			}
			else
			{
				_dragonUI.SetSilhouette();
			}
		}
	}
}
