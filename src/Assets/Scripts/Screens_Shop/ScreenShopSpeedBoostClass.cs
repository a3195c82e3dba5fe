/*
 * Limits boost shop items to entries whose category is s_boost.
 */
using SimpleJSON;	// for JSONNode

public class ScreenShopSpeedBoostClass : ScreenShopBoostsClass
{
	protected override bool IsShopItem (JSONNode inItemData)
	{
		return ((inItemData ["category"].Value == "s_boost"));
	}
}
