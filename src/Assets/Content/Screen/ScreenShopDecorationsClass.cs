/*
 * Shop category screen for decorations: sets a localised header before base initialisation and
 * accepts only decoration items whose ids carry the DE or RD suffix.
 */
using UnityEngine;
using System;
using SimpleJSON;
using lib.utils;
using lib.sound;
using lib.locale;
using lib.widgets;

public class ScreenShopDecorationsClass : ScreenShopCategoryBaseClass 
{
	public static string SelectedType = null;
	
	public ScreenShopDecorationsClass() {}
	
	protected override void Initialise()
	{
		_headerTitle = Loc.T("Decorations", "IDS_SHOP_DECORATIONS_HEADER");
		
		base.Initialise();
	}
	
	protected override bool IsShopItem(JSONNode inItemData)
	{
		// Both checks are exact and case-sensitive, so an id ending in "de" or category
		// "Decorations" is rejected.
		return (inItemData["category"].Value == "decorations" && (inItemData["id"].Value.EndsWith("DE") || inItemData["id"].Value.EndsWith("RD")));
	}
}
