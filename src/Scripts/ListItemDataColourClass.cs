/*
 * Data for one colour row; ColourIndex packs the base colour as index / 8 and the spot colour as
 * index % 8.
 */
using UnityEngine;

public class ListItemDataColourClass : ListItemDataBaseClass {
	public int PatternIndex;
	public int ColourIndex;
	public bool Collected;

    public ListItemDataColourClass(int inPatternIndex, int inColourIndex, bool inCollected) {
		PatternIndex = inPatternIndex;
		ColourIndex = inColourIndex;
		Collected = inCollected;
    }
}
