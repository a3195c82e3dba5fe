/*
 * Lists each pattern the player has collected as a common entry and a rare entry, and keeps the
 * scroll position between visits. On deactivation, SetActive stores the scrollbar value and the
 * index of the item at the top of the view. RefreshListItems restores the scrollbar first. It then
 * adds items outward from the stored index, so the part in view fills before the rest of the list
 * is filled in both directions.
 */
using System.Collections;
using System.Collections.Generic;
using static lib.utils.Common;
using lib.locale;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// All the patterns that exist in your collection.
/// </summary>
public class ScreenCollectionPatternsClass : ScreenPanelListClass
{
	[SerializeField]
	private Scrollbar _patternListScrollBar;
	
	[SerializeField]
	private RectTransform _patternListScrollContent;
	
	private float _lastKnownScrollPos;
	
	private int _indexOfCollectionItemAtTopOfScreen;
	
	private const int TARGET_NUM_OF_UI_ITEMS_ON_SCREEN = 7;
	
	public ScreenCollectionPatternsClass():base() {}
	
	public override void SetActive(bool inActive)
	{
		if (!inActive)
		{
			// remember the current position in the list
			if (_patternListScrollBar == null)
			{
				// The scrollbar is looked up among the children when it is not assigned in the
				// inspector.
				_patternListScrollBar = GetComponentInChildren<Scrollbar>();
			}
			
			_lastKnownScrollPos = _patternListScrollBar.value;
			_indexOfCollectionItemAtTopOfScreen = GetIndexOfItemAtTopOfScreenInTheList(_patternListScrollContent);
		}
		
		base.SetActive(inActive);
	}
	
	protected override void Initialise()
	{
		_headerTitle = Loc.T("Patterns", "IDS_COLLECTION_PATTERNS_HEADER");
		base.Initialise();
	}
	
	protected override IEnumerator RefreshListItems(float inDelayTime)
	{
		List<ListItemDataPatternClass> collectedPatterns = GetCollectedPatternsData(GameClass.Obj.GameData);
		JumpToLastKnownPositionInList(_patternListScrollBar, _lastKnownScrollPos);
		
		yield return new WaitForSeconds(inDelayTime - CONSTANTDELAY);
		
		// Two pointers spread out from the stored top index: forward covers that item and the ones
		// below it, backward the ones above it.
		int forwardPointerAlongList = _indexOfCollectionItemAtTopOfScreen;
		int backwardPointerAlongList = _indexOfCollectionItemAtTopOfScreen - 1;
		bool populateForwardAlongList = true;
		
		// The first TARGET_NUM_OF_UI_ITEMS_ON_SCREEN items go forward, then the direction
		// alternates until one side runs out and the other side finishes. With top 10 and 30
		// entries, 10 to 16 come first, then 9, 17, 8, 18 and so on down to 0 and 26, and 27 to 29
		// follow in order.
		while (forwardPointerAlongList < collectedPatterns.Count || backwardPointerAlongList >= 0)
		{
			if (forwardPointerAlongList >= collectedPatterns.Count)
			{
				populateForwardAlongList = false;
			}
			else if (backwardPointerAlongList < 0)
			{
				populateForwardAlongList = true;
			}
			else if ((forwardPointerAlongList - _indexOfCollectionItemAtTopOfScreen) >= TARGET_NUM_OF_UI_ITEMS_ON_SCREEN)
			{
				populateForwardAlongList = !populateForwardAlongList;
			}
			else
			{
				populateForwardAlongList = true;
			}
			
			int popIndex;
			if (populateForwardAlongList)
			{
				popIndex = forwardPointerAlongList;
				forwardPointerAlongList++;
			}
			else
			{
				popIndex = backwardPointerAlongList;
				backwardPointerAlongList--;
			}
			
			AddCollectionPatternListItem(ListCollection, collectedPatterns[popIndex], popIndex);
			
			yield return new WaitForSeconds(CONSTANTDELAY);
		}
	}
	
	private List<ListItemDataPatternClass> GetCollectedPatternsData(GameDataClass inGameData) {
		List<ListItemDataPatternClass> collectedPatterns = new List<ListItemDataPatternClass>();
		
		uint[] FishCollection = inGameData.FishCollection;
		for (int patternIndex = 0; patternIndex < FishCollection.Length; patternIndex++) {
			uint patternMask = FishCollection[patternIndex];
			
			// Patterns with a zero mask are skipped. Each other pattern adds a common entry and
			// then a rare one with the same mask, so entry 2k is common and entry 2k+1 is rare for
			// the k-th collected pattern.
			if (patternMask != 0) {
				// Recent flags use key pattern * 2 for common and pattern * 2 + 1 for rare.
				bool containsRecent = inGameData.CollectionsRecentlyCompleted.IndexOf(patternIndex * 2) >= 0;
				ListItemDataPatternClass data = new ListItemDataPatternClass(patternIndex, patternMask, false, containsRecent);
				
				bool containsRecentRare = inGameData.CollectionsRecentlyCompleted.IndexOf(patternIndex * 2 + 1) >= 0;
				ListItemDataPatternClass dataRare = new ListItemDataPatternClass(patternIndex, patternMask, true, containsRecentRare);
				
				collectedPatterns.Add(data);
				collectedPatterns.Add(dataRare);
			}
		}
		
		return collectedPatterns;
	}
	
	private void JumpToLastKnownPositionInList(Scrollbar inScrollBar, float lastKnownScrollValue) {
		inScrollBar.value = lastKnownScrollValue;
	}
	
	private void AddCollectionPatternListItem(ListCollectionBaseClass inListCollection, ListItemDataPatternClass data, int inNextAddListItemIndex)
	{
		// An index beyond the existing items gets a new instance. Otherwise the item at that index
		// is reused with the new data and shown.
		if (inNextAddListItemIndex >= inListCollection.Count)
		{
			ListItemCollectionPatternClass newItem = PrefabInstantiator.Obj.MakeListItemCollectionPattern().GetComponent<ListItemCollectionPatternClass>();
			
			newItem.transform.SetParent(inListCollection.transform, false);
			newItem.Data = data;
			
			inListCollection.AddItem(newItem, false, true, inListCollection.Count + 1);
		}
		else
		{
			inListCollection.ReplaceData(inNextAddListItemIndex, data);
			inListCollection.ShowItem(inNextAddListItemIndex, false);
		}
	}
	
	private int GetIndexOfItemAtTopOfScreenInTheList(RectTransform inScrollBox) {
		if (inScrollBox != null && inScrollBox.childCount > 0) {
			// The content offset is divided by the first child's height and truncated; for
			// example, an offset of 350 with items 100 high gives index 3. No children or a zero
			// height gives 0.
			float posAlongList = inScrollBox.anchoredPosition.y;
			float heightOfListItem = (inScrollBox.GetChild(0)).GetComponent<RectTransform>().sizeDelta.y;
			
			if (heightOfListItem > 0.0f) {
				return ((int) (posAlongList / heightOfListItem));
			}
			else {
				return 0;
			}
		}
		else {
			return 0;
		}
	}
}
