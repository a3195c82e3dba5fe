/*
 * Gift variant of the friends list. It shows friends in source order with no invite item, then
 * pads up to MAX_FRIENDS_ALL_TAB slots with "Add a friend" placeholders. Placeholders are cached
 * by slot number and reused. The build finishes when exactly that many items hold data.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using lib.locale;

public class ListCollectionGiftFriendsClass : ListCollectionFriendsClass
{
    protected Dictionary<int, ListItemFriendBaseClass> _cachedAddFriendItems = new Dictionary<int, ListItemFriendBaseClass>();
    
    
    protected override void TickUpdateFriendsList(float inFrameTime)
    {
        if (_isUpdating)
        {
            float updateNumTicks = UPDATE_COST_PER_SECOND * inFrameTime;
            _accumulatedUpdateCost = 0;
            
            int i = _currentUpdateIndex;
            
            for (;i < _friendsList.Count && _accumulatedUpdateCost < updateNumTicks; ++i)
			{
				UserProfileClass friendData = _friendsList[i];
                bool showFriend = FilterFriendData(friendData);
                
                if (showFriend)
                {
                    ListItemFriendBaseClass item = ShowFriendListItem(friendData);
                    // Placing each item at the friend's position in the source list keeps the
                    // on-screen order matching _friendsList.
                    item.transform.SetSiblingIndex(i);
                }
            }
            
            _currentUpdateIndex = i;

            // Padding runs only when budget remains after the scan, which means the friends loop
            // reached the end. Each placeholder has data, so NumItemsWithData rises. With 17
            // filled, slots 2, 1 and 0 are added in turn.
            while (_accumulatedUpdateCost < updateNumTicks && NumItemsWithData < ListControlFriendsClass.MAX_FRIENDS_ALL_TAB)
            {
                int addFriendIndex = ListControlFriendsClass.MAX_FRIENDS_ALL_TAB - NumItemsWithData - 1;
                ShowAddFriendItem(addFriendIndex, _defaultProfileSprite);
            }
 
            if (NumItemsWithData == ListControlFriendsClass.MAX_FRIENDS_ALL_TAB)
            {
                _isUpdating = false;
                AdjustHeight();
            }
        }
    }

    protected ListItemFriendBaseClass ShowAddFriendItem(int inAddFriendIndex, Sprite inProfilePic)
    {
        ListItemFriendBaseClass addFriendItem = null;

        ListItemDataFriendClass addFriendData = new ListItemDataFriendClass(Loc.T("Add","IDS_ADD"), false, Loc.T("Add a friend","IDS_ADD_A_FRIEND"), string.Empty, null, null, inProfilePic);
                
        // The cache is keyed by slot index, so each padding position reuses one placeholder item.
        if (!_cachedAddFriendItems.ContainsKey(inAddFriendIndex))
        {
            _accumulatedUpdateCost += UPDATE_COST_NEW_OBJECT;
            
            addFriendItem = PrefabInstantiator.Obj.MakeListItemFriend().GetComponent<ListItemFriendBaseClass>();

            addFriendItem.transform.SetParent(this.transform);

            addFriendItem.Data = addFriendData;
			        
            _cachedAddFriendItems.Add(inAddFriendIndex, addFriendItem);
            AddItem(addFriendItem, inSetHeight: false);
        }
        else
        {
            addFriendItem = _cachedAddFriendItems[inAddFriendIndex];
			
            addFriendItem.Data = addFriendData;
            
            _accumulatedUpdateCost += UPDATE_COST_CACHED_OBJECT;
        }
        
        addFriendItem.gameObject.SetActive(true);
        addFriendItem.FadeIn();

        // Moving the placeholder last keeps it after the friends.
        addFriendItem.transform.SetAsLastSibling();

        return addFriendItem;
    }

    /// <summary>
    /// Left empty so no invite item appears in this list.
    /// </summary>
    protected override void ShowInviteFriendItem()
    {
    }
}
