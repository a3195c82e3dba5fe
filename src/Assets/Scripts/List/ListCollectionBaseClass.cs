/*
 * Base for UI lists of ListItemBaseClass children. Initialise collects the existing children once
 * and checks for a VerticalLayoutGroup. Vertical lists resize their RectTransform height to fit
 * their items and can scroll. Items are reused rather than destroyed: clearing only sets their
 * Data to null. NumItemsWithData counts the filled items, which sizes the container. Initialise
 * must run before AddItem, Count or the other members that read the item list.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using lib.utils;

public class ListCollectionBaseClass : EasyMonoBehaviour
{
    protected List<ListItemBaseClass> _itemList;
    private bool _isVerticalCollection;

    private float _screenHeight;

    /// <summary>
    /// The null check makes this run only once, so subclasses can call it again without duplicating
    /// items.
    /// </summary>
    public virtual void Initialise()
    {
        if (_itemList == null)
        {
            _itemList = new List<ListItemBaseClass>();

            ListItemBaseClass[] listItemComponents = GetComponentsInChildren<ListItemBaseClass>(true);

            foreach (ListItemBaseClass listItem in listItemComponents)
            {
                _itemList.Add(listItem);
            }

            _isVerticalCollection = (GetComponent<VerticalLayoutGroup>() != null);

            if (_isVerticalCollection)
            {
                // The height is captured once here and later compared against the container height
                // in ScrollToBottom.
                _screenHeight = GetComponent<RectTransform>().rect.height;
            }
        }
    }

    /// <summary>
    /// Keeps the item objects and only drops their data, so they can be refilled later.
    /// </summary>
    private void ClearAllData()
    {
        if (_itemList != null)
        {
            for (int i = _itemList.Count - 1; i >= 0; --i)
            {
                _itemList[i].Data = null;
            }
        }
    }

    /// <summary>
    /// Destroys every item GameObject and starts an empty list. It does nothing if Initialise has
    /// not run.
    /// </summary>
    public void RunTimeReset()
    {
        if (_itemList != null)
        {
            for (int i = _itemList.Count - 1; i >= 0; --i)
            {
                Destroy(_itemList[i].gameObject);
            }

            _itemList.Clear();
            _itemList = null;
            _itemList = new List<ListItemBaseClass>();
        }
    }

    /// <summary>
    /// inNewListCount lets AdjustHeight size for an expected count instead of the items filled so
    /// far. Height and scrolling apply only to vertical lists.
    /// </summary>
    public void AddItem(ListItemBaseClass inItem, bool inScrollToBottom = false, bool inSetHeight = true, int? inNewListCount = null)
    {
        _itemList.Add(inItem);

        // Only active items fade in. Inactive ones are faded in later by the show methods.
        if (inItem.isActiveAndEnabled)
        {
            inItem.FadeIn();
        }

        if (_isVerticalCollection)
        { 
            if (inSetHeight)
                AdjustHeight(inNewListCount);
            if (inScrollToBottom)
                ScrollToBottom ();
        }
    }

    /// <summary>
    /// Adds the items without fading them in or adjusting the height.
    /// </summary>
    public void AddList(List<ListItemBaseClass> inItemList)
    {
        _itemList.AddRange(inItemList);
    }

    /// <summary>
    /// Indices past the end are ignored. Old data is nulled first so the item sees a clear before
    /// the new data is assigned.
    /// </summary>
    public void ReplaceData(int inIndex, ListItemDataBaseClass inData)
    {
        if (inIndex < _itemList.Count)
        {
            if (_itemList[inIndex].Data != null)
            {
                _itemList[inIndex].Data = null;
            }

            _itemList[inIndex].Data = inData;
        }
    }


    /// <summary>
    /// Removes only the reference. The item's GameObject stays in the hierarchy.
    /// </summary>
    public void RemoveItem(ListItemBaseClass inItem)
    {
        bool itemRemoved = _itemList.Remove (inItem);
    }

    public virtual void AdjustHeight(int? inNewListCount = null)
    {
        if (_isVerticalCollection)
        {
            Vector2 containerPanelSize = GetComponent<RectTransform>().sizeDelta;

            if (inNewListCount != null)
            {
                if(_itemList.Count > 0)
                {
                
                    // Every item is assumed to be as tall as the first. For example, 10 items with
                    // spacing 5 and minHeight 100 give 50 + 1000 = 1050.
                    containerPanelSize.y = (int)inNewListCount*GetComponent<VerticalLayoutGroup>().spacing;
                    float itemHeight = (_itemList[0].GetComponent<LayoutElement>().minHeight);
                
                    containerPanelSize.y += itemHeight * (int)inNewListCount;
                }
            }
            else
            {
            
                // This sums the first numItemsWithData items, so it expects the filled items to
                // come first in the list.
                int numItemsWithData = NumItemsWithData;
            
                // calculate the height of the container (the sum of all of the item heights plus the correct spacing between them)
                containerPanelSize.y = numItemsWithData*GetComponent<VerticalLayoutGroup>().spacing;
                for (int i = numItemsWithData - 1; i >= 0; --i)
                {
                    containerPanelSize.y += (_itemList[i].GetComponent<LayoutElement>().minHeight);
                }

            }
            // update the container height
            GetComponent<RectTransform>().sizeDelta = containerPanelSize;
        }
    }

    /// <summary>
    /// A zero height leaves nothing to scroll.
    /// </summary>
    public void SetHeightToNonScrollable()
    {
        if (_isVerticalCollection)
        {
            Vector2 containerPanelSize = GetComponent<RectTransform>().sizeDelta;
            containerPanelSize.y = 0;
            GetComponent<RectTransform>().sizeDelta = containerPanelSize;
        }
    }

    private void ScrollToTop()
    {
        Vector3 containerPanelPos = GetComponent<RectTransform>().anchoredPosition3D;
        containerPanelPos.y = 0;
        GetComponent<RectTransform>().anchoredPosition3D = containerPanelPos;
    }

    private void ScrollToBottom()
    {
        float containerHeight = GetComponent<RectTransform>().sizeDelta.y;

        // set the scroll position to the bottom if there are enough items to actually scroll
        if (containerHeight > _screenHeight)
        {
            // For example, a container 1500 high on a 1000 screen is moved up by 500.
            float offset = containerHeight - _screenHeight;
            GetComponent<RectTransform>().anchoredPosition3D = Vector3.up * offset;
        }
    }

    private void OnDisable()
    {
        // When this component is disabled directly, enabled is already false. Clearing and
        // scrolling therefore run only when the GameObject itself is deactivated.
        if (enabled)
        {
            ClearAllData();

            if (_isVerticalCollection)
            {
                ScrollToTop();
            }
        }
    }

    public virtual void ShowList(float inDelayTime = 0)
    {
        if (_itemList != null)
        {
            int num = _itemList.Count;
        
            for (int i = 0; i < num; ++i)
            {
                // The delays step up per item: with 0.1, items show at 0.1, 0.2, 0.3 and so on.
                StartCoroutine(ShowItemAfterDelay(i, inDelayTime*(i+1)));
            }
        }
    }
    
    /// <summary>
    /// Hides the items visually but keeps their data.
    /// </summary>
    public void HideList()
    {
        if (_itemList != null && _itemList.Count > 0)
        {
            for (int i = _itemList.Count - 1; i >= 0; --i)
            {
                _itemList[i].StopFading();
                _itemList[i].alpha = 0;
            }
        }
    }

    public void ShowItem(int inIndex, bool inAdjustHeight = true)
    {
        _itemList[inIndex].FadeIn();
        
        if (inAdjustHeight)
            AdjustHeight ();
    }
    
    private IEnumerator ShowItemAfterDelay(int inIndex, float inDelayTime)
    {
        yield return new WaitForSeconds(inDelayTime);

        // This check is needed because the list may have shrunk during the wait.
        if(inIndex < _itemList.Count)
        {
            _itemList[inIndex].FadeIn();
        }
        else
        {
            yield return null;
        }
    }

    /// <summary>
    /// Returns null when the index is past the end.
    /// </summary>
    public ListItemBaseClass GetItem(int inIndex)
    {
        ListItemBaseClass item = null;

        if (_itemList.Count > inIndex)
        {
            item = _itemList[inIndex];
        }
        
        return item;
    }

    /// <summary>
    /// Returns -1 when the item is not in the list.
    /// </summary>
    public int GetIndex(ListItemBaseClass inItem)
    {
        int index = -1;

        if (_itemList.Contains(inItem))
        {
            index = _itemList.IndexOf(inItem);
        }

        return index;
    }
   
    public int Count
    {
        get
        {
            return _itemList.Count;
        }
    }

    /// <summary>
    /// Counts the items whose Data is not null, which is the count AdjustHeight uses.
    /// </summary>
    public int NumItemsWithData
    {
        get
        {
            int count = 0;

            for (int i = _itemList.Count - 1; i >= 0; --i)
            {
                if (_itemList[i].Data != null)
                {
                    count++;
                }
            }

            return count;
        }
    }
}
