/*
 * Narrows the inherited boost shop to items whose category is "a_boost".
 */
using UnityEngine;
using SimpleJSON;

public class ScreenShopAgilityBoostClass : ScreenShopBoostsClass
{
	//============================================================================================================
	protected override bool IsShopItem(JSONNode inItemData)
	{
		string category = inItemData["category"].Value;
		// Ordinal string equality, so case and spacing must match exactly.
		return (category == "a_boost");
	}
}
