/*
 * A list row for a friend entry that shows either an invite row or a regular friend row with an
 * optional delete button. RunTimeReset casts the bound data to ListItemDataFriendClass, sets which
 * label and button are visible, then refreshes the name, image and action text. The action button
 * forwards the row data to the AddFriends popup or the GiftingKoi screen.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using lib.locale;

public class ListItemAddFriendClass : ListItemFriendBaseClass {

	#region Tweak Values
	[SerializeField]
	protected Text _facebookInviteLabel;
	[SerializeField]
	protected Button _deleteButton;

	#endregion

	#region Main Implementation
	public override void Initialise() {
		base.Initialise();
		// The delete button also fires the shared generic click handler.
		_deleteButton.onClick.AddListener(GameController.Obj.GenericButtonClickHandler);
	}

	public override void RunTimeReset() {
		// Nothing is updated while no data is bound.
		if(_data != null) {

			ListItemDataFriendClass data = (ListItemDataFriendClass)Data;

			// The invite row reuses Name as its label and never shows delete.
			if(data.Id == ListCollectionFriendsClass.INVITE_FRIENDS_ID) {
				_facebookInviteLabel.gameObject.SetActive(true);
				_facebookInviteLabel.text = data.Name;
				_friendNameLabel.gameObject.SetActive(false);
				_deleteButton.gameObject.SetActive(false);
			} else {
				_facebookInviteLabel.gameObject.SetActive(false);
				_friendNameLabel.gameObject.SetActive(true);
				_deleteButton.gameObject.SetActive(data.ShowDelete);
			}

			UpdateNameAndImage();

			_actionButtonText.text = data.ActionLabel;
		}
	}
	
	/// <summary>
	/// Refreshes only the delete button from ShowDelete, without a full reset.
	/// </summary>
	public void UpdateDeleteButtonVisiblity() {
		ListItemDataFriendClass data = (ListItemDataFriendClass)Data;
		_deleteButton.gameObject.SetActive(data.ShowDelete);
	}

	public void DeleteFriendHandler() {
		if(_data != null) {
			ListItemDataFriendClass data = (ListItemDataFriendClass)_data;
			// Rows without a UserProfile, such as the invite row, remove nothing.
			if(data.UserProfile != null) {
				GameFriendsClass.RemoveFriend(data.UserProfile);
			}
		}
	}

	public override void ActionButtonHandler() {
		PopupAddFriendsClass addFriendsPopup = GameController.Obj.GetPopup("AddFriends").GetComponent<PopupAddFriendsClass>();
		// The AddFriends popup gets the click only while it is active; otherwise the GiftingKoi
		// screen handles it.
		if(addFriendsPopup.isActiveAndEnabled) {
			addFriendsPopup.FriendActionButtonClickedHandler((ListItemDataFriendClass)Data);
		}
		else {
			GameController.Obj.screenNavigator.GetScreenReferenceByName("GiftingKoi").GetComponent<ScreenGiftingKoiClass>().FriendActionButtonClickedHandler((ListItemDataFriendClass)Data);
		}
	}
	#endregion
}
