/*
 * Shows every colour combination for one dragon pattern as swipeable pages, with one page
 * indicator per colour and a share button for collected colours. SetActive(true) resets the scroll
 * content and the snap scroller, reads the pattern context, overrides the drag threshold and
 * resets the indicators. Deactivation restores the threshold and stops per-frame tracking.
 * RefreshListItems builds all pages in one frame, then at frame end sizes the snap scroller and
 * sets _listItemsPopulated. From then on, Update follows the current page to move the indicator
 * selection and show or hide the share button.
 */
using System.Collections;
using System.Collections.Generic;
using static lib.utils.Common;
using lib.locale;
using UnityEngine;
using UnityEngine.UI;
using Zenfish.MiniGame;

/// <summary>
/// All the colours that can exist with a given pattern.
/// </summary>
public class ScreenDragonsColoursClass : ScreenPanelListClass
{
	[SerializeField]
	private Button _shareButton;
	
	[SerializeField]
	private Text _shareButtonText;
	
	[SerializeField]
	private List<ToggleIndicator> _pageToggleIndicator;
	
	[SerializeField]
	private GameObject _toggleGroup;
	
	private SnapScrollViewClass _snapScroll;
	
	private ScrollRect _scrollRect;
	
	private int _patternIndex;
	private uint _patternMask;
	private bool _rare;
	private int _maxColourCombos;
	
	private bool _collectionRecentlyCompleted;
	
	/// <summary>
	/// Page currently shown. Update changes it, and the share handler reads it.
	/// </summary>
	private int _currentListItemIndex;
	/// <summary>
	/// Gates Update. It is true only from the end of RefreshListItems until deactivation.
	/// </summary>
	private bool _listItemsPopulated;
	
	public ScreenDragonsColoursClass():base() {}
	
	public override void SetActive(bool inActive)
	{
		base.SetActive(inActive);
		
		if (inActive)
		{
			// this has to be done everytime this screen is made active
			// again because something somewhere is making the ScrollRectSnap's Start and Update
			// to take effect, and that class calculates the scroll page based on whether or not
			// the user released on top of the list, which is calculated using world transform
			// of each of the list items. The following lines are an attempt to fix it.
			RectTransform content = ListCollection.GetComponent<RectTransform>();
			content.anchoredPosition3D = Vector3.zero;
			_snapScroll.RunTimeReset();
			
			SetGameContext();
			
			if (_headerProperties != null)
			{
				_headerProperties.text = _headerTitle;
			}
			
			// Paired with Restore on deactivation, so the drag threshold is 1 only while this
			// screen is active.
			DragThresholdAdjusterClass.Override(1);
			
			for (int i = _pageToggleIndicator.Count - 1; i >= 0; i--)
			{
				_pageToggleIndicator[i].isSelected = false;
				_pageToggleIndicator[i].isCollected = false;
			}
			
			// Indicator 0 is selected and the share button is hidden until the refresh reports the
			// first page's collected state.
			_pageToggleIndicator[0].isSelected = true;
			_shareButton.gameObject.SetActive(false);
		}
		else
		{
			DragThresholdAdjusterClass.Restore();
			
			_listItemsPopulated = false;
		}
	}

	private void TouchHandler(object o, System.EventArgs e)
	{
		// The sender is the indicator itself, and its Index was set by Initialise(i) to the page
		// it stands for.
		ToggleIndicator toggleIndicator = (ToggleIndicator) o;
		_snapScroll.AccelerateToIndex(toggleIndicator.Index);
	}

	protected override void Initialise()
	{
		base.Initialise();
		
		_shareButton.onClick.AddListener(ShareButtonTriggeredHandler);
		
		_shareButtonText.text = Loc.T("Share", "IDS_SHARE");
		
		// get some self-contained ui elements
		_scrollRect = GetComponentInChildren<ScrollRect>();
		// The snap scroller is added here, so Initialise must run before the first
		// SetActive(true), which calls RunTimeReset on it.
		_snapScroll = _scrollRect.gameObject.AddComponent<SnapScrollViewClass>();
		
		for (int i = _pageToggleIndicator.Count - 1; i >= 0; i--)
		{
			_pageToggleIndicator[i].Initialise(i);
			_pageToggleIndicator[i].TouchEvent += TouchHandler;
		}
	}
	
	protected override IEnumerator RefreshListItems(float inDelayTime)
	{
		_currentListItemIndex = 0;
		_nextAddListItemIndex = 0;
		// All pages are built within this one frame, with no delay between items.
		while (_nextAddListItemIndex < _maxColourCombos)
		{
			// Uses the same mapping as the collection screen, with eight bit slots per base
			// colour. For example, with four base colours, position 5 gives base 1 and spot 1
			// (spot 5 when rare), so colourIndex is 9 or 13.
			int baseColour = (int) Mathf.Floor(_nextAddListItemIndex / GeneticsClass.BASE_COLOURS.Length);
			int spotColour = _nextAddListItemIndex % GeneticsClass.BASE_COLOURS.Length + (_rare ? 4 : 0);
			int colourIndex = baseColour * 8 + spotColour;
			bool collected = (_patternMask & (((long)0x01) << colourIndex)) != 0x00L;
			
			ListItemDataColourClass data = new ListItemDataColourClass(_patternIndex, colourIndex, collected);
			
			if (_nextAddListItemIndex == ListCollection.Count)
			{
				ListItemDragonColourClass newItem = PrefabInstantiator.Obj.MakeListItemDragonColour().GetComponent<ListItemDragonColourClass>();
				newItem.transform.SetParent(ListCollection.transform);
				newItem.Data = data;
				ListCollection.AddItem(newItem, false, false);
			}
			else
			{
				ListCollection.ReplaceData(_nextAddListItemIndex, data);
				ListCollection.ShowItem(_nextAddListItemIndex);
			}
			
			// Indicators are indexed by page, so there must be an indicator for each colour
			// combination. Only page 0 is marked selected here, and selecting it also sets the
			// share button from its collected state.
			_pageToggleIndicator[_nextAddListItemIndex].isCollected = collected;
			UpdatePageToggleIndicator(_nextAddListItemIndex, _nextAddListItemIndex == 0);
			_nextAddListItemIndex++;
		}
		
		// Waits for the end of the frame so the first item's width is read after the frame that
		// created the items.
		yield return new WaitForEndOfFrame();
		
		// set up the scrolling list, and make it snap scroll
		int lastAddedItemIndex = _nextAddListItemIndex - 1;
		ListItemDragonColourClass firstItem = (ListItemDragonColourClass) ListCollection.GetItem(0);
		RectTransform firstItemRectTransform = (firstItem.transform).GetComponent<RectTransform>();
		// The width spans the gaps between pages; for example, four pages 200 wide give 200 * 3 =
		// 600.
		float widthScroll = firstItemRectTransform.rect.width * lastAddedItemIndex;
		
		_snapScroll.ScrollWidth = widthScroll;
		_snapScroll.ScrollCount = _nextAddListItemIndex;
		
		_listItemsPopulated = true;
	}

	private void Update()
	{
		if (_listItemsPopulated)
		{
			// Only a non-negative index that differs from the current page counts as a page
			// change. The old indicator is deselected before the new one is selected.
			int newIndex = _snapScroll.FrameUpdate();
			if (newIndex >= 0 && _currentListItemIndex != newIndex)
			{
				UpdatePageToggleIndicator(_currentListItemIndex, false);
				
				_currentListItemIndex = newIndex;
				UpdatePageToggleIndicator(_currentListItemIndex, true);
			}
		}
	}
	
	private void UpdatePageToggleIndicator(int inIndex, bool inSelected)
	{
		if (inIndex >= 0 && inIndex < _pageToggleIndicator.Count)
		{
			_pageToggleIndicator[inIndex].isSelected = inSelected;
			
			if (inSelected) {
				UpdateShareButton(inIndex);
			}
		}
	}
	
	private void SetGameContext()
	{
		ListItemDataPatternClass contextData = (ListItemDataPatternClass) GameClass.Obj.GameData.Context;
		if (contextData != null)
		{
			_patternIndex = contextData.Index;
			_patternMask = contextData.PatternMask;
			_rare = contextData.Rare;
			
			_headerTitle = FishNamesClass.PatternName(_patternIndex);
			
			// Dragon collections use their own recent list with the same key, pattern * 2 plus 1
			// when rare. A match is removed, and alerts for the same pattern and rarity are
			// dismissed.
			int recentlyCompletedIndex = GameClass.Obj.GameData.DragonCollectionsRecentlyCompleted.IndexOf(_patternIndex * 2 + (_rare ? 1 : 0));
			_collectionRecentlyCompleted = recentlyCompletedIndex >= 0;
			
			if (_collectionRecentlyCompleted)
			{
				GameClass.Obj.GameData.DragonCollectionsRecentlyCompleted.RemoveAt(recentlyCompletedIndex);
				
				InfoPanelControllerClass IPController = ScreenPondClass.Obj.InfoPanelController;
				List<InfoPanelClass> existingAlerts = IPController.GetAllInfoPanelsOfType(typeof(InfoPanelCollectionAlertClass));
				
				for (int i = existingAlerts.Count - 1; i >= 0; i--)
				{
					InfoPanelCollectionAlertClass existingAlert = existingAlerts[i] as InfoPanelCollectionAlertClass;
					if (existingAlert.PatternIndex == _patternIndex && existingAlert.Rare == _rare)
					{
						IPController.RemoveInfoPanel(existingAlert);
					}
				}
			}
		}
		else
		{
			_patternIndex = -1;
			_patternMask = 0x00;
			_headerTitle = string.Empty;
		}
		
		int numOfBaseCommon = 4;
		int numOfSpotRare = GeneticsClass.SPOT_COLOURS.Length - 4;
		// The page count is the number of base colours times 4 for common, or times the spot
		// colours past the first four for rare.
		_maxColourCombos = GeneticsClass.BASE_COLOURS.Length * (_rare ? numOfSpotRare : numOfBaseCommon);
	}
	
	public void UpdateShareButton(int inIndex)
	{
		ListItemDataBaseClass data = ListCollection.GetItem(inIndex).Data;
		bool collected = ((ListItemDataColourClass) data).Collected;
		
		// Share is offered only for collected colours.
		_shareButton.gameObject.SetActive(collected);
	}
	
	private void ShareButtonTriggeredHandler()
	{
		ListItemDataColourClass inData = ListCollection.GetItem(_currentListItemIndex).Data as ListItemDataColourClass;
		
		if (inData.Collected)
		{
			GameController.Obj.Analytics.LogEvent("Game","DragonShare","DragonColorClass", 1);
			
			int patternIndex = _patternIndex;
			// Splits the colour index back into base and spot before sharing; for example, 13
			// gives base 1 and spot 5.
			int baseIndex = (int) Mathf.Floor(inData.ColourIndex / 8);
			int spotIndex = inData.ColourIndex % 8;
			ZKNativeShare.Obj.ShareDragon(patternIndex, baseIndex, spotIndex, false);
		}
	}
}
