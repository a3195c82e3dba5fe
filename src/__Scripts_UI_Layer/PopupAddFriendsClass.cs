/*
 * Popup for adding Facebook friends as game friends. Initialise fills the list from Facebook
 * friends and adds two filters: one by name, driven by the search box, and one built from the
 * game's current friend profiles. TryToShowAddFriendsPopup shows the popup only when Facebook is
 * connected and the user_friends permission is granted. If Facebook is not connected, it offers to
 * connect and shows the popup once friend profiles arrive. Clicking an entry either opens the
 * Facebook invite or adds that friend and hides the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using lib.locale;
using lib.utils;

// ============================================================
public class PopupAddFriendsClass : PopupBaseClass
{
	[SerializeField]
	protected InputField	_searchFriendTextInput = null;
	[SerializeField]
	private ListCollectionFriendsClass	_listCollection = null;

	// -----------------------------------------------------------------
	// Initialisation
	protected override void Initialise()
	{
		base.Initialise();
		List< UserProfileClass > facebookFriends = FacebookClass.Obj.FriendsSocialDataList;
		_searchFriendTextInput.placeholder.GetComponent< Text >().text = Loc.T( "Facebook friends search", "IDS_GIFTING_SEARCH_FRIENDS_PROMPT", null );
		_searchFriendTextInput.onValueChanged.AddListener( SearchFriendTextChangeHandler );
		InitialiseFriendSelectorList( facebookFriends );
	}

	// -----------------------------------------------------------------
	protected override IEnumerator Fade( float inTargetAlpha, float inDelay, float inTransitionDuration, Common.Transitions inTransition, PopupFadeCompleteEventHandler inOnComplete )
	{
		// Same as the base fade, but with 0.0007 seconds added to the delay.
		return base.Fade( inTargetAlpha, inDelay + 0.0007f, inTransitionDuration, inTransition, inOnComplete );
	}

	// -----------------------------------------------------------------
	public override void Show( float inFadeTime = 0.401f )
	{
		base.Show( inFadeTime );
		// The friends list is refreshed on every showing.
		_listCollection.UpdateFriendsList();
	}

	// -----------------------------------------------------------------
	public override void StartHide( float inFadeTime = 0.402f )
	{
		base.StartHide( inFadeTime );
		// Clears the search box, so the next showing starts with no search text.
		_searchFriendTextInput.text = string.Empty;
	}

	// -----------------------------------------------------------------
	private void InitialiseFriendSelectorList( List< UserProfileClass > inFacebookFriends )
	{
		_listCollection.Initialise( inFacebookFriends, Loc.T( "Add", "IDS_ADD", null ) ) ;
		
		// Add filters.
		_listCollection.AddFilterByType( typeof( ListCollectionFriendsFilterByNameClass ) );

		ListCollectionFriendsFilterByFriendsListClass friendsListFilter = new ListCollectionFriendsFilterByFriendsListClass();
		// The filter gets the game's friend profiles as they are at initialisation.
		friendsListFilter.FilterFriendsList = GameClass.Obj.GameData.FriendsProfiles;
		_listCollection.AddFilter( friendsListFilter );
	}

	// -----------------------------------------------------------------
	private void SearchFriendTextChangeHandler( string s )
	{
		// The cast relies on the name filter having been added in InitialiseFriendSelectorList.
		ListCollectionFriendsFilterByNameClass byName = _listCollection.GetFilterByType( typeof( ListCollectionFriendsFilterByNameClass ) ) as ListCollectionFriendsFilterByNameClass;
		byName.FilterName = s;
	}

	// -----------------------------------------------------------------
	public void FriendActionButtonClickedHandler( ListItemDataFriendClass inData )
	{
		// A null or empty id is ignored. The special invite id opens the Facebook invite instead
		// of adding a friend.
		if ( ! string.IsNullOrEmpty( inData.Id ) )
		{
			if ( inData.Id == ListCollectionFriendsClass.INVITE_FRIENDS_ID )
			{
				FacebookClass.Obj.ShowFriendInvite();
			}
			else
			{
				GameFriendsClass.AddFriend( inData.Id );
				StartHide( BACKGROUND_FADE_OUT_TIME );
			}
		}
	}

	// ----------------------------------------------------
	public void TryToShowAddFriendsPopup()
	{
		FacebookClass fb = FacebookClass.Obj;
		// If there is no Facebook object, nothing is shown.
		if ( fb != null )
		{
			// Not connected. Prompt to connect?
			if ( ! fb.Connected )
			{
				AlertManager.ShowAlertYesNo( Loc.T( "You need to connect to Facebook to add friends. Connect now?", "IDS_ADD_FRIENDS_FACEBOOK_CONNECT", null ),
											 null,
											 AlertClass.Type.ALERT_INFO,
											 FacebookConnectYesHandler,
											 null,
											 null,
											 false
											 );
			}
				// No permission, prompt to refresh.
			else if ( ! fb.HasPermission( "user_friends" ) )
			{
				AlertManager.ShowAlertOk( Loc.T( "Facebook friends list permission is not given. Please reauthorise it in Facebook", "IDS_ADD_FRIENDS_FACEBOOK_NO_PERMISSION", null ), 
										  Loc.T( "Friends list not available", "IDS_ADD_FREINDS_FACEBOOK_NO_PERMISSION_TITLE", null ), 
										  AlertClass.Type.ALERT_STOP, 
										  null, 
										  null,
										  false
										  );
			}
			else
			{
				Show( DEFAULT_FADE_IN_TIME );
			}
		}
	}

	private void FacebookConnectYesHandler()
	{
		// The handler subscribes before Connect and unsubscribes itself on the first
		// friend-profiles event, so the popup is shown once per accepted prompt.
		FacebookClass.Obj.FriendProfilesReceived += FriendsReceivedHandler;
		FacebookClass.Obj.Connect();
	}

	private void FriendsReceivedHandler( object sender, System.EventArgs e )
	{
		FacebookClass.Obj.FriendProfilesReceived -= FriendsReceivedHandler;
		Show( DEFAULT_FADE_IN_TIME );
	}
}
