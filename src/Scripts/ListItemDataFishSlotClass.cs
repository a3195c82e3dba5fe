using UnityEngine;

public class ListItemDataFishSlotClass : ListItemDataBaseClass {
	public GeneticsClass Genetics;
	public bool Unlocked;

    public ListItemDataFishSlotClass(GeneticsClass inGenetics, bool inUnlocked) {
		Genetics = inGenetics;
		Unlocked = inUnlocked;
    }
}
