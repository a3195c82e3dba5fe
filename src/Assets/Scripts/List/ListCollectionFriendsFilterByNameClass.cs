using UnityEngine;

public class ListCollectionFriendsFilterByNameClass : ListCollectionFriendsFilterClass
{
    protected string _filterName;

    public string FilterName
    {
        set
        {
            // Stored lowercased so Filter matches names case-insensitively; a null value throws
            // here.
            _filterName = value.ToLower();
            
            OnFilterUpdated();
        }
    }

    public override bool Filter(UserProfileClass inFriendData)
    {
        // An empty filter passes every entry, even null profiles.
        if (_filterName == null || _filterName == "")
        {
            return true;
        }

        // a profile may have no name; this lets the same filter work on
        // collections that mix profiles with and without names
        if (inFriendData == null || inFriendData.Name == null)
        {
            return false;
        }
        
        return (inFriendData.Name.ToLower().IndexOf(_filterName) >= 0);
    }
}
