/*
 * Base friend filter that passes everyone. Subclasses override Filter and call OnFilterUpdated,
 * which runs the owner's callback, when their criteria change.
 */
using UnityEngine;
using SimpleJSON;

public delegate void FilterUpdateCallbackDelegate();

public class ListCollectionFriendsFilterClass
{
    private FilterUpdateCallbackDelegate _filterUpdateCallback;
    
    public virtual bool Filter(UserProfileClass inFriendData)
    {
        return true;
    }
    
    public FilterUpdateCallbackDelegate FilterUpdateCallback
    {
        set
        {
            _filterUpdateCallback = value;
        }
    }
    
    protected void OnFilterUpdated()
    {
        // With no callback set, a change has no effect.
        if (_filterUpdateCallback != null)
        {
            _filterUpdateCallback();
        }
    }
}
