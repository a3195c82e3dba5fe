/*
 * Builds a friends list over several frames. UpdateFriendsList hides every item, resets progress
 * and shows the invite item. Update then calls TickUpdateFriendsList each frame. That method walks
 * _friendsList from where it stopped, runs every filter on each friend and shows the ones that
 * pass, until that frame's cost budget is spent. List items are cached by Uid and reused on later
 * rebuilds. Initialise must be called first with the friends list and button label. Filters added
 * here call UpdateFriendsList back when they change.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using lib.locale;

public class ListCollectionFriendsClass : ListCollectionBaseClass
{
    /// <summary>
    /// This is the platform id given to the invite item's data.
    /// </summary>
    public static string INVITE_FRIENDS_ID = "INVITE";
    
    /// <summary>
    /// Budget per frame is 200 × frame time. At 60 fps that is about 3.33, so the loop creates one
    /// new item (cost 20) or reuses four cached ones (cost 1 each) per frame.
    /// </summary>
    protected static float UPDATE_COST_PER_SECOND = 200;
    protected static float UPDATE_COST_NEW_OBJECT = 20;
    protected static float UPDATE_COST_CACHED_OBJECT = 1;

    protected List<UserProfileClass> _friendsList; 
    
    protected List<ListCollectionFriendsFilterClass> _filters;
    /// <summary>
    /// Keyed by Uid, so the same friend reuses one list item across rebuilds.
    /// </summary>
    protected Dictionary<string, ListItemAddFriendClass> _cachedFriends;

    protected string _actionButtonLabel;
    
    protected float _accumulatedUpdateCost = 0;
    protected bool _isUpdating = false;
    protected int _currentUpdateIndex = 0;
    
    protected ListItemFriendBaseClass _inviteFriendItem;

    protected Sprite _defaultProfileSprite;

    public void Initialise(List<UserProfileClass> inFriendsList, string inActionButtonLabel)
    {
        _friendsList = inFriendsList;
        
        _actionButtonLabel = inActionButtonLabel;
        
        _cachedFriends = new Dictionary<string, ListItemAddFriendClass>();
        
        _filters = new List<ListCollectionFriendsFilterClass>();
        
        // This sprite is the fallback when a friend's data has no profile sprite.
        _defaultProfileSprite = AssetBundles.AssetBundleManager.LoadSprite("zkassets","profileImgDefault");

        base.Initialise();
    }

    public void AddFilter(ListCollectionFriendsFilterClass inFilter)
    {
        // Gives the filter a way to restart the list build whenever its criteria change.
        inFilter.FilterUpdateCallback = UpdateFriendsList;
        _filters.Add(inFilter);
    }
    
    public void AddFilterByType(System.Type inFilterClass)
    {
        // The type must derive from ListCollectionFriendsFilterClass and have a parameterless
        // constructor, or creation or the cast throws.
        ListCollectionFriendsFilterClass filter = (ListCollectionFriendsFilterClass)System.Activator.CreateInstance(inFilterClass);
        filter.FilterUpdateCallback = UpdateFriendsList;
        _filters.Add(filter);
    }

    /// <summary>
    /// Matches the exact type, not subclasses, and returns null if there is no match.
    /// </summary>
    public ListCollectionFriendsFilterClass GetFilterByType(System.Type inFilterClass)
    {
        for (int i = _filters.Count - 1; i >= 0; --i)
        {
            if (_filters[i].GetType() == inFilterClass)
            {
                return _filters[i];
            }
        }

        return null;
    }
    
    public List<ListCollectionFriendsFilterClass> Filters
    { 
        get
        {
            return _filters;
        }
    }
    

    public virtual void UpdateFriendsList()
    {
        DisableAllListItems();

        _isUpdating = true;
        _accumulatedUpdateCost = 0;
        _currentUpdateIndex = 0;

        ShowInviteFriendItem();

    }
    /// <summary>
    /// This also clears the invite item, since it is part of _itemList.
    /// </summary>
    public void DisableAllListItems ()
    {
        if (_itemList != null)
        {
            int count = _itemList.Count;
            
            for (int i = count - 1; i >= 0; --i)
            {
                _itemList[i].alpha = 0;
                _itemList[i].Data = null;
                _itemList[i].gameObject.SetActive(false);
            }
        }
    }  

    protected virtual void TickUpdateFriendsList(float inFrameTime)
    {
        if (_isUpdating)
        {
            float updateNumTicks = UPDATE_COST_PER_SECOND * inFrameTime;
            // The cost resets every tick, so the budget applies per frame and is not carried over.
            _accumulatedUpdateCost = 0;

            int i = _currentUpdateIndex;

            // Friends that fail the filters add no cost, so one frame may step past many of them.
            for (;i < _friendsList.Count && _accumulatedUpdateCost < updateNumTicks; ++i)
            {
                UserProfileClass friendData = _friendsList[i];
                bool showFriend = FilterFriendData(friendData);
                
                if (showFriend)
                {
                    ShowFriendListItem(friendData);
                }
            }

            _currentUpdateIndex = i;

            // Once every friend has been processed, the build stops and the height is set once for
            // the whole list.
            if (i == _friendsList.Count)
            {
                _isUpdating = false;
                AdjustHeight();
            }
        }
    }

    void Update()
    {
        TickUpdateFriendsList(Time.deltaTime);
    }

    /// <summary>
    /// A friend must pass every filter. With no filters, every friend passes.
    /// </summary>
    protected bool FilterFriendData(UserProfileClass inFriendData)
    {
        for (int i = _filters.Count - 1; i >= 0; --i)
        {
            bool friendPassesFilter = _filters[i].Filter(inFriendData);

            if (!friendPassesFilter)
            {
                return false;
            }
        }

        return true;
    }

    protected ListItemFriendBaseClass ShowFriendListItem(UserProfileClass inFriendData)
    {
        ListItemAddFriendClass newItem = null;
        
        ListItemDataFriendClass newData = new ListItemDataFriendClass(_actionButtonLabel, false, inFriendData.Name, inFriendData.PlatformId, inFriendData.PictureUrl);

        newData.UserProfile = inFriendData;
        
        // Falls back to the default sprite loaded in Initialise.
        if (newData.ProfileSprite == null)
        {
            newData.ProfileSprite = _defaultProfileSprite;
        }

        if (!_cachedFriends.ContainsKey(inFriendData.Uid))
        {
            newItem = PrefabInstantiator.Obj.MakeListItemFriend().GetComponent<ListItemAddFriendClass>();

            newItem.Data = newData;

            // The height is left alone here and adjusted once when the tick loop finishes.
            AddItem(newItem, inSetHeight: false);

            _cachedFriends.Add(inFriendData.Uid, newItem);

            _accumulatedUpdateCost += UPDATE_COST_NEW_OBJECT;
        }
        else
        {
            newItem = _cachedFriends[inFriendData.Uid];
            newItem.gameObject.SetActive(true);
            newItem.FadeIn();
            
            newItem.Data = newData;

            _accumulatedUpdateCost += UPDATE_COST_CACHED_OBJECT;
        }
        
        PopupBaseClass addFriendsPopup = GameController.Obj.GetPopup("AddFriends");
    

        // Delete buttons are shown only while the "AddFriends" popup is not active.
        newData.ShowDelete = !addFriendsPopup.isActiveAndEnabled;
    
        newItem.UpdateDeleteButtonVisiblity();
        newItem.UpdateNameAndImage();

		// Detaching and then re-parenting makes the item the last child, so on-screen order
		// follows processing order.
		newItem.gameObject.transform.SetParent (null);
		newItem.transform.SetParent (this.transform);

        return newItem;
    }

    protected ListItemFriendBaseClass CreateInviteFriendItem()
    {
		Sprite inviteImage = AssetBundles.AssetBundleManager.LoadSprite ("zkassets", "fbLogo");
    
        // The data is kept in a field so ShowInviteFriendItem can reassign it after
        // DisableAllListItems clears it.
        _inviteDataObject = new ListItemDataFriendClass(Loc.T("Invite","IDS_INVITE_FRIEND_BUTTON_LABEL") + " ", false, 
                                 Loc.T("Invite more friends to \nplay and to gift koi.","IDS_INVITE_FRIEND_DESCRIPTION"), 
                                 INVITE_FRIENDS_ID, string.Empty, null, inviteImage);
        
        ListItemFriendBaseClass inviteFriendItem = PrefabInstantiator.Obj.MakeListItemFriend().GetComponent<ListItemFriendBaseClass>();
        inviteFriendItem.Data = _inviteDataObject;

        inviteFriendItem.transform.SetParent(this.transform);

        return inviteFriendItem;
    }

	private ListItemDataFriendClass _inviteDataObject;

    /// <summary>
    /// Creates the invite item the first time. Later rebuilds reactivate it and restore its data.
    /// </summary>
    protected virtual void ShowInviteFriendItem()
    {
        if (_inviteFriendItem == null)
        {
            _inviteFriendItem = CreateInviteFriendItem();
            AddItem(_inviteFriendItem, inSetHeight: true);
        }
        else
        {
            _inviteFriendItem.gameObject.SetActive (true);
			_inviteFriendItem.Data = _inviteDataObject;
			_inviteFriendItem.FadeIn();
        }
    }
}
