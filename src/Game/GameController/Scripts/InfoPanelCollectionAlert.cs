/*
 * Info panel that announces a collection change. Its text depends on a numeric type, and tapping
 * it fades it out and opens the colours screen for one pattern.
 */
using UnityEngine;
using UnityEngine.UI;
using lib.locale;
using AssetBundles;

public class InfoPanelCollectionAlertClass : InfoPanelClass
{
	public static bool IsUnique {get{return false; } }
	
	public int PatternIndex { get{ return _patternIndex; } }
	int _patternIndex;
	
	/// <summary>
	/// A spot of 4 or more counts as rare; TriggerInfoPanel uses the same test.
	/// </summary>
	public bool Rare { get{ return (_spot >= 4); } }
	
	int _type;
	int _spot;
	
	
	
	
	public InfoPanelCollectionAlertClass() {}
	
    /// <summary>
    /// The fields are stored before base.Initialise because that call reads PanelDescriptionText,
    /// which switches on _type.
    /// </summary>
    public void Initialise(int inType, int inPattern, int inSpot, int inBase)
    {
        _type = inType;
		_patternIndex = inPattern;
		_spot = inSpot;
            
        base.Initialise();
    }
	
	public override bool IsFishSpecific {get{ return false; }}
	
	protected override Sprite PanelIconTexture {get{ return AssetBundleManager.LoadSprite("zkassets", "panelIconCollectionAlert", false); } }
	
	protected override string PanelTitleText { get { return Loc.T("Collection", "IDS_INFO_PANEL_COLLECTION_UPDATE", null); } }
	
	protected override string PanelDescriptionText
	{
		get
		{
			// Types 1 to 5 pick specific messages; any other value falls back to the
			// go-to-collection text.
			switch(_type)
			{
				case 5:
					return Loc.T("updated. Tap here.", "IDS_INFO_PANEL_INTRODUCING_COLLECTIONS_MSG", null);
				case 1:
					return Loc.T("started.", "IDS_INFO_PANEL_FIRST_FOR_PATTERN_COMMON", null);	
				case 2:				
					return Loc.T("started.", "IDS_INFO_PANEL_FIRST_FOR_PATTERN_RARE", null);	
				case 3:
					return Loc.T("complete!", "IDS_INFO_PANEL_PATTERN_COMMON_COMPLETE", null);	
				case 4:
					return Loc.T("complete!", "IDS_INFO_PANEL_PATTERN_RARE_COMPLETE", null);
				default:
					return Loc.T("Go to your collection", "IDS_INFO_PANEL_COLLECTION_GOTO", null);
			}
		}
	}
	
	/// <summary>
	/// Starts the base fade-out, then sets GameData.Context to the pattern with its FishCollection
	/// score. It then pushes CollectionColours and rewrites the navigator stack to MainMenu,
	/// CollectionPatterns, CollectionColours.
	/// </summary>
	protected override void TriggerInfoPanel()
	{
		base.TriggerInfoPanel();
		
		uint patternScore = GameClass.Obj.GameData.FishCollection[_patternIndex];
		var gotoRare = _spot >= 4;
		
		GameClass.Obj.GameData.Context = new ListItemDataPatternClass(_patternIndex, patternScore, gotoRare, true);
		
		GameController.Obj.screenNavigator.Push("CollectionColours");
		
		GameController.Obj.screenNavigator.RewriteStack(new string[]{"MainMenu", "CollectionPatterns", "CollectionColours"});
	}
}
