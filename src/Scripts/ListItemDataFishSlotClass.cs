/*
 * Data for a fish slot row: the slot's genetics and whether it is unlocked, which defaults to
 * true.
 */
using UnityEngine;

public class ListItemDataFishSlotClass : ListItemDataBaseClass {
	public GeneticsClass Genetics;
	public bool Unlocked;

    public ListItemDataFishSlotClass(GeneticsClass inGenetics, bool inUnlocked = true) {
		Genetics = inGenetics;
		Unlocked = inUnlocked;
    }
}
