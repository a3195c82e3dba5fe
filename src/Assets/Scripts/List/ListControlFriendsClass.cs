/*
 * Holds the slot count that the gift friends list fills up to.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

using lib.locale;

public class ListControlFriendsClass  
{
    public const int MAX_FRIENDS_ALL_TAB = 20;
}
