/*
 * Drives the add-friend and remove-friend flows through alerts and server calls. AddFriend
 * subscribes two handlers to GameData events and then sends the request. Whichever of
 * FriendAddedHandler or FriendNotPlayerHandler runs first detaches both, hides the waiting alert
 * and shows the outcome. RemoveFriend keeps the target uid in a static field until the player
 * answers the yes/no alert, and RemoveFriendYesHandler then removes the friend on the server and
 * from local data.
 */
using UnityEngine;
using UnityEngine.Events;

public static class GameFriendsClass 
{
    /// <summary>
    /// Passed as the OK action of the success alert, so it runs after the player dismisses that
    /// alert; it may be left null.
    /// </summary>
    public static UnityAction FriendAddedCallback;
    /// <summary>
    /// Holds only one pending removal: a second RemoveFriend call before the first alert is
    /// answered replaces the uid the Yes handler will use.
    /// </summary>
    static string _friendUidToRemove = string.Empty;

    // *** CALLED ON CLIENT *** //
    public static void AddFriend(string inFriendSocialId)
    {
        // Attached before the server call so that either possible outcome of the request is
        // handled.
        GameClass.Obj.GameData.EVENT_FRIEND_DATA_UPDATED += FriendAddedHandler;
        GameClass.Obj.GameData.EVENT_FRIEND_NOT_PLAYER += FriendNotPlayerHandler;

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            string alertTitle = lib.locale.Loc.T("Cannot add friend", "IDS_ADD_FRIEND_UNAVAILABLE_TITLE");
            string alertMessage = lib.locale.Loc.T("Please connect to the Internet before adding friends.", "IDS_ADD_FRIEND_NO_NETWORK_MESSAGE");
            AlertManager.ShowAlertOk(alertMessage, alertTitle, AlertClass.Type.ALERT_STOP);
        }
        else
        {
            GameClass.Obj.ServerPhp.UpdateServerFriendsDataAdd(inFriendSocialId);
        }
    }

    public static void RemoveFriend(UserProfileClass inFriendProfile)
    {
        _friendUidToRemove = inFriendProfile.Uid;

        string alertMessage = lib.locale.Loc.T("Would you like to remove '" + inFriendProfile.Name + "' from your friend's list?", "IDS_ADD_FRIEND_ASK_REMOVE", inFriendProfile.Name);
        string alertTitle = lib.locale.Loc.T("Remove friend?", "IDS_ADD_FRIEND_ASK_REMOVE_TITLE");
        AlertManager.ShowAlertYesNo(alertMessage, alertTitle, AlertClass.Type.ALERT_STOP, RemoveFriendYesHandler);
    }

    public static bool IsValidFriendProperty(string inProperty)
    {
        // True for any non-null, non-empty string, the same test as !string.IsNullOrEmpty.
        return inProperty != null && inProperty != string.Empty; 
    }

    #region EVENT HANDLERS

    static void RemoveFriendYesHandler()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            string alertTitle   = lib.locale.Loc.T("Cannot remove friend", "IDS_ADD_FRIEND_UNAVAILABLE_TITLE");
            string alertMessage = lib.locale.Loc.T("Please connect to the Internet before removing friends.", "IDS_ADD_FRIEND_NO_NETWORK_MESSAGE");
            AlertManager.ShowAlertOk(alertMessage, alertTitle, AlertClass.Type.ALERT_STOP);
        }
        else
        {
            // Server removal is requested before local data is updated, and both use the uid
            // stored by RemoveFriend.
            GameClass.Obj.ServerPhp.UpdateServerFriendsDataRemove(_friendUidToRemove);
            GameClass.Obj.GameData.RemoveFriendDataByUid(_friendUidToRemove);
        }
    }

    static void FriendAddedHandler(FriendDataEventArgs e)
    {
        // Both handlers are removed together, so only the first of the two events is handled for
        // each AddFriend call.
        GameClass.Obj.GameData.EVENT_FRIEND_DATA_UPDATED -= FriendAddedHandler;
        GameClass.Obj.GameData.EVENT_FRIEND_NOT_PLAYER -= FriendNotPlayerHandler;

        AlertManager.HideWaitingForServerAlert();
        UserProfileClass up = e.UserProfile;
        string n = up.Name;

        // A profile with no name gets the generic success message instead of one that names the
        // friend.
        if (n == null || n.Length == 0)
        {
            AlertManager.ShowAlertOk(lib.locale.Loc.T("You have added\nyour friend to Zen Koi", "IDS_ADD_FRIEND_UNKNOWN_SUCCESS_MESSAGE") + " ", lib.locale.Loc.T("Success!", "IDS_SUCCESS"), AlertClass.Type.ALERT_SUCCESS, FriendAddedCallback);
        }
        else
        {
            AlertManager.ShowAlertOk(lib.locale.Loc.T("You have added\n" + n, "IDS_ADD_FRIEND_SUCCESS_MESSAGE", n), lib.locale.Loc.T("Success!", "IDS_SUCCESS"), AlertClass.Type.ALERT_SUCCESS, FriendAddedCallback);
        }
    }

    static void FriendNotPlayerHandler(FriendDataEventArgs e)
    {
        GameClass.Obj.GameData.EVENT_FRIEND_DATA_UPDATED -= FriendAddedHandler;
        GameClass.Obj.GameData.EVENT_FRIEND_NOT_PLAYER   -= FriendNotPlayerHandler;

        AlertManager.HideWaitingForServerAlert();

        // Yields an empty string when the id is not among the known friends, so the message may
        // start without a name.
        string friendName = GetFriendNameFromSocialId(e.FacebookId);
        string alertMessage = lib.locale.Loc.T(friendName + " is not playing ZEN KOI.\nWould you like to invite him/her to play this game?", "IDS_ADD_FRIEND_NOT_PLAYER_MESSAGE", friendName, "ZEN KOI");
        string alertTitle = lib.locale.Loc.T("Invite friend?", "IDS_ADD_FRIEND_NOT_PLAYER_TITLE");
        AlertManager.ShowAlertYesNo(alertMessage, alertTitle, AlertClass.Type.ALERT_STOP, FacebookClass.Obj.ShowFriendInvite);
    }

    #endregion


    private static string GetFriendNameFromSocialId(string inFriendSocialId)
    {
        string resultName = string.Empty;
        int friendIndex = -1;

        FacebookClass fb = FacebookClass.Obj;
        // Linear search of FriendsPlatformUids. The matching index is then used to read
        // FriendsSocialDataList, so the two lists are treated as parallel, with entry i describing
        // the same friend in both.
        for (int i = 0; i < fb.FriendsPlatformUids.Count; i++)
        {
            SimpleJSON.JSONNode uidList = (SimpleJSON.JSONNode)fb.FriendsPlatformUids[i];

            if (uidList.Value == inFriendSocialId)
            {
                friendIndex = i;
                break;
            }
        }

        // With no match, or with a profile whose Name is null, the result stays empty.
        if (friendIndex > -1)
        {
            UserProfileClass up = fb.FriendsSocialDataList[friendIndex];
            resultName = (up.Name != null) ? up.Name : string.Empty;
        }

        return resultName;
    }
}
