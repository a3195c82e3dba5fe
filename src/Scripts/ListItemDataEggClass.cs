/*
 * Row data pairing an egg with a count.
 */
using UnityEngine;

public class ListItemDataEggClass : ListItemDataBaseClass {
	public EggDataClass Egg;
	public int EggCount;
}
