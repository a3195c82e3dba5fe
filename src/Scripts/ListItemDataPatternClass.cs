/*
 * Row data for a pattern entry: an index, a pattern bitmask, and rare and just-completed flags,
 * set by the constructor.
 */
using UnityEngine;

public class ListItemDataPatternClass : ListItemDataBaseClass {
	public int Index;
	public uint PatternMask;
	public bool Rare;
	public bool JustCompleted;

    public ListItemDataPatternClass(int inIndex, uint inPatternMask, bool inRare, bool inJustCompleted) {
		Index = inIndex;
		PatternMask = inPatternMask;
		Rare = inRare;
		JustCompleted = inJustCompleted;
    }
}
