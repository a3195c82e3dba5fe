/*
 * Colours the shared dragon image by looking up a base and a spot colour by index and passing them
 * with a pattern index to `SetColorsAndSkin`.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ListItemDragonBaseClass : ListItemBaseClass
{
	[SerializeField]
	protected DragonImageClass _dragonUI;

	protected void CreateDragonFromColourAndPatternIndex(int inPatternIndex, int inBaseColourIndex = 0, int inSpotColourIndex = 3)
	{
		_dragonUI.SetColorsAndSkin(GeneticsClass.BASE_COLOURS[inBaseColourIndex], GeneticsClass.SPOT_COLOURS[inSpotColourIndex], inPatternIndex);
	}
}
