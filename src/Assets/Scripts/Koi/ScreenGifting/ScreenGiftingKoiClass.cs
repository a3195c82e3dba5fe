/*
 * Shows the koi held in the shared game-data context next to a friend list, and sends that koi to
 * the friend the player picks as a server gift request. Activating the screen subscribes to
 * friend-data events, builds the fish preview and refreshes the list after a short delay.
 * Deactivating it undoes those steps. A click on a friend starts the request, or opens the
 * add-friends popup for an entry with no profile. The request attaches a one-shot response
 * handler, and the result string in the response decides which alert appears and whether the koi
 * leaves the player's slots.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using lib.locale;

public class ScreenGiftingKoiClass : ScreenPanelBaseClass
{
	[SerializeField] private FishAnimationClass _fish;
	[SerializeField] private ListCollectionGiftFriendsClass _listCollection;

	// Labels
	[SerializeField] private Text _chooseFriendLabelText;
	[SerializeField] private Text _giftNameLabelText;

	/// <summary>
	/// The koi being gifted, read again from GameData.Context on every activation and used by the
	/// preview, the request and the response handler.
	/// </summary>
	private GeneticsClass _context;

	public override void SetActive(bool inActive)
	{
		base.SetActive(inActive);

		if(inActive)
		{
			// Both events run the same list refresh; the matching -= lines in the inactive branch
			// keep the handler from piling up across repeated activations.
			GameClass.Obj.GameData.EVENT_FRIEND_DATA_UPDATED += FriendDataUpdatedHandler;
			GameClass.Obj.GameData.EVENT_FRIEND_DATA_REMOVED += FriendDataUpdatedHandler;

			OnActive();
		}
		else
		{
			GameClass.Obj.GameData.EVENT_FRIEND_DATA_UPDATED -= FriendDataUpdatedHandler;
			GameClass.Obj.GameData.EVENT_FRIEND_DATA_REMOVED -= FriendDataUpdatedHandler;

			_listCollection.DisableAllListItems();

			// Cancels the delayed list refresh if the screen is hidden before its 0.4 s wait ends.
			StopAllCoroutines();
		}
	}

	private void OnActive()
	{
		// Expects the shared context to hold a GeneticsClass; the as cast yields null otherwise
		// and the next lines dereference it.
		_context = GameClass.Obj.GameData.Context as GeneticsClass;
		_giftNameLabelText.text = _context.DisplayName;
		// Each boost flag is true when the koi has a nonzero seconds value for boost slot 0 or 1.
		_fish.Initialise(_context.SkinPatternIndex, _context.ColourBaseIndex, _context.ColourSpotIndex, _context.GetBoostSeconds(0) != 0u, _context.GetBoostSeconds(1) != 0u, true);
		_fish.ScaleByLevel(_context.Level, 0.8f);
		StartCoroutine(StartUpdateFriendsList());
	}

	protected IEnumerator StartUpdateFriendsList()
	{
		yield return new WaitForSeconds(0.4f);
		_listCollection.UpdateFriendsList();
	}

	protected override void Initialise()
	{
		_headerTitle = Loc.T("Gift your koi", "IDS_GIFTING_KOI_HEADER");

		// Labels
		_chooseFriendLabelText.text = Loc.T("Choose a friend to give this koi to.", "IDS_GIFT_KOI_CHOOSE_FRIEND");

		InitialiseFriendSelectorList();

		base.Initialise();
	}

	private void InitialiseFriendSelectorList()
	{
		// The list is bound once to the FriendsProfiles collection; later refreshes call
		// UpdateFriendsList instead of binding again.
		_listCollection.Initialise(GameClass.Obj.GameData.FriendsProfiles, Loc.T("Gift", "IDS_GIFT_FRIEND_BUTTON"));
	}

	void FriendDataUpdatedHandler(FriendDataEventArgs e)
	{
		// Refresh the requests list
		_listCollection.UpdateFriendsList();
	}

	public void FriendActionButtonClickedHandler(ListItemDataFriendClass inData)
	{
		// An entry with no UserProfile acts as the add-friends entry and opens the popup rather
		// than sending anything.
		if (inData.UserProfile != null)
		{
			UserProfileClass userProfile = inData.UserProfile;

			string friendsPlatformId = userProfile.PlatformId;
			// It's sure that the friend has connected via Facebook
			if (friendsPlatformId != string.Empty)
			{
				// An empty platform id ends the click silently, with no request and no alert.
				GiftToFriend(friendsPlatformId);
			}
		}
		else
		{
			PopupAddFriendsClass addFriendsPopup = PopupManagerClass.Obj.GetPopup("AddFriends").GetComponent<PopupAddFriendsClass>();
			addFriendsPopup.TryToShowAddFriendsPopup();
		}
	}

	protected void GiftToFriend(string inFriendsFbid)
	{
		// The reachability check comes before any state change, so an offline tap leaves the
		// current fish selection as it was.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			GameController.Obj.screenNavigator.ShowNoInternetReachabilityAlert(null);
			return;
		}

		GameDataClass gameData = GameClass.Obj.GameData;

		// Deselect the fish if it's selected
		if (gameData.CurrentPondFish == _context)
		{
			gameData.CurrentPondFish = null;
		}

		// Send communications
		GameClass.Obj.CommunicationsTickHandler();

		// Wait for server response so we can update the inbox if success
		GameClass.Obj.ServerPhp.ServerResponseSendGiftRequest -= SendGiftRequest_CompleteHandler;
		GameClass.Obj.ServerPhp.ServerResponseSendGiftRequest += SendGiftRequest_CompleteHandler;

		GameClass.Obj.ServerPhp.SendGiftRequest(inFriendsFbid, System.Convert.ToUInt32(_context.Fid));

		// Two message variants alternate while waiting; the response handler hides this alert for
		// every result except ok_waitForServer.
		AlertManager.ShowWaitingForServerAlternatingMessageAlert(Loc.T("Sending koi to your friend...", "IDS_WFS_GIFT_TO_FRIEND"), Loc.T("Sending koi to your friend..", "IDS_WFS_GIFT_TO_FRIEND"));

	}

	private void SendGiftRequest_CompleteHandler(object sender, ServerResponseEventArgs e)
	{
		// Unsubscribes first so a later response for another request does not reach this screen.
		GameClass.Obj.ServerPhp.ServerResponseSendGiftRequest -= SendGiftRequest_CompleteHandler;

		// Read response
		URLVariables data = e.data;

		// Assume the alert is closing
		bool closingFlashingAlert = true;

		string stringResult;
		data.tryGetSingleValue("result", out stringResult);
		if (stringResult == "ok")
		{
			// Only the plain "ok" result removes the koi from the slots and leads on to the fish
			// list; every failure result keeps the koi and dismisses through
			// BackButtonTriggeredHandler.
			GameClass.Obj.GameData.RemoveFishFromSlots(_context);
			AlertManager.ShowAlertOk(Loc.T("The koi was successfully delivered", "IDS_GIFT_REQUEST_SUCCESS"), null, AlertClass.Type.ALERT_INFO, GiftingCompleteTriggeredHandler, null, false);
		}
		else if (stringResult == "ok_inbox_full")
		{
			AlertManager.ShowAlertOk(Loc.T("Your friends inbox is full. The fish could not be delivered and has been returned to you.", "IDS_GIFT_REQUEST_INBOX_FULL"), null, AlertClass.Type.ALERT_INFO, BackButtonTriggeredHandler, null, false);
		}
		else if (stringResult == "ok_pattern_locked")
		{
			AlertManager.ShowAlertOk(Loc.T("Your friend has not unlocked this pattern yet. The fish could not be delivered and has been returned to you.", "IDS_GIFT_REQUEST_PATTERN_LOCKED"), null, AlertClass.Type.ALERT_INFO, BackButtonTriggeredHandler, null, false);
		}
		else if (stringResult == "ok_fail_maxTimesFishCanBeGifted_exceeded")
		{
			AlertManager.ShowAlertOk(Loc.T("The Koi has been gifted too many times. The fish could not be delivered and has been returned to you.", "IDS_GIFT_REQUEST_REGIFT_ERROR"), null, AlertClass.Type.ALERT_INFO, BackButtonTriggeredHandler, null, false);
		}
		else if (stringResult == "ok_fail_maxLevelFishCanBeGifted_exceeded")
		{
			AlertManager.ShowAlertOk(Loc.T("This Koi's Level is now too high for it to be gifted. The fish could not be delivered and has been returned to you.", "IDS_GIFT_REQUEST_LEVEL_ERROR"), null, AlertClass.Type.ALERT_INFO, BackButtonTriggeredHandler, null, false);
		}
		else if (stringResult == "ok_fail_friendNotFound")
		{
			AlertManager.ShowAlertOk(Loc.T("Your friend's Inbox was not found. The fish could not be delivered and has been returned to you.", "IDS_GIFT_REQUEST_FRIEND_NOT_FOUND"), null, AlertClass.Type.ALERT_INFO, BackButtonTriggeredHandler, null, false);
		}
		else if(stringResult == "ok_waitForServer")
		{
			// Don't close the alert here - we're waiting for server response
			closingFlashingAlert = false;
		}
		
		GameDataClass gameData = GameClass.Obj != null ? GameClass.Obj.GameData : null;
		if (gameData != null)
		{
			// Runs for every result, after GiftToFriend may have cleared the current pond fish.
			gameData.UpdateCurrentFishIfNone();
		}

		if (closingFlashingAlert)
		{
			AlertManager.HideWaitingForServerAlert();
		}
	}

	/// Go to fish list.
	/// Remove back list
	protected void GiftingCompleteTriggeredHandler()
	{
		// With the stack rewritten to MainMenu, FishList, GiftingKoi, the Pop(false) below drops
		// this screen and leaves FishList on top with MainMenu beneath it.
		GameController.Obj.screenNavigator.RewriteStack(new[]
		{
			"MainMenu",
			"FishList",
			"GiftingKoi"
		});

		GameController.Obj.screenNavigator.Pop(false);
	}
}
