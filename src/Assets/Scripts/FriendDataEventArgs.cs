/*
 * Carries a Facebook ID and an optional user profile, which defaults to null, as event data for
 * friend-related events.
 */
using UnityEngine;

public class FriendDataEventArgs : System.EventArgs
{
    string _facebookId;
    UserProfileClass _userProfile;

    public FriendDataEventArgs(string inFacebookID, UserProfileClass inUserProfile = null)
    {
        _facebookId = inFacebookID;
        _userProfile = inUserProfile;
    }

    public string FacebookId { get { return _facebookId; } }
    public UserProfileClass UserProfile { get { return _userProfile; } }
}
