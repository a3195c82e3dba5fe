/*
 * Excludes friends whose PlatformId matches any profile in a given list. Assigning that list
 * notifies the owning collection, which then rebuilds.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class ListCollectionFriendsFilterByFriendsListClass : ListCollectionFriendsFilterClass
{
    protected List<UserProfileClass> _filterFriendsList;
    
    public  List<UserProfileClass> FilterFriendsList
    {
        set
        {
            _filterFriendsList = value;
            OnFilterUpdated();
        }
    }

    /// <summary>
    /// FilterFriendsList must be set before this runs. Each call scans the whole list, and an empty
    /// list lets every friend through.
    /// </summary>
    public override bool Filter(UserProfileClass inFriendData)
    {
        string newFriendSocialId = FriendSocialIdFromData(inFriendData);

        for (int i = _filterFriendsList.Count - 1; i >= 0; --i)
        {
            string inviteFriendsId = FriendSocialIdFromData(_filterFriendsList[i]);

            if (newFriendSocialId == inviteFriendsId)
            {
                return false;
            }
        }

        return true;
    }

    protected string FriendSocialIdFromData(UserProfileClass inFriendData)
    {
        return inFriendData.PlatformId;
    }
}
