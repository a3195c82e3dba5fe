/*
 * Row data for a shop entry, with price, duration and increase values, pattern fields and an icon.
 */
using UnityEngine;

public class ListItemDataShopItemClass : ListItemDataBaseClass {
	public string Id;
	public string Label;
	public int Price;
	public int Duration;
	public int Increase;
	//Pattern
	public int PatternIndex;
	public uint PatternData;
	public float PriceLabel;
	public bool IsCollectorsPattern;
	public bool IsUnlocked;
	public Sprite Icon;
}
