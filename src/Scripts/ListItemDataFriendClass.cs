/*
 * Data for a friend row: an action label, whether to show delete, a name, an id and an image URL,
 * plus an optional profile and sprite that are null when not passed.
 */
using UnityEngine;

public class ListItemDataFriendClass : ListItemDataBaseClass {
	public string ActionLabel;
	public bool ShowDelete;
	public string Name;
	public string Id;
	public string ImageUrl;
	public UserProfileClass UserProfile;
	public Sprite ProfileSprite;

	public ListItemDataFriendClass(string inActionLabel, bool inShowDelete, string inName, string inId, string inImageUrl, UserProfileClass inUserProfile = null, Sprite inProfileSprite = null) {
		ActionLabel = inActionLabel;
		ShowDelete = inShowDelete;
		Name = inName;
		Id = inId;
		ImageUrl = inImageUrl;
		UserProfile = inUserProfile;
		ProfileSprite = inProfileSprite;
	}
}
