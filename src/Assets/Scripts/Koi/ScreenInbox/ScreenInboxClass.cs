/*
 * Lists the player's inbox gifts and shows how many slots are in use. On activation it either
 * waits behind a server alert for a pending guaranteed-message response or rebuilds the list at
 * once. A rebuild updates the counter, resets the row index to 0 and restarts the list coroutine.
 * RefreshListItems then fills one row every 0.1 s, skipping inbox items that are null or pending.
 * It reuses rows left from an earlier build before creating new ones. _nextAddListItemIndex counts
 * filled rows, and nextNonPendingItem tracks the matching inbox position.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using lib.locale;

public class ScreenInboxClass : ScreenPanelListClass
{
	/// <summary>
	/// Gap between rows appearing; the first wait in RefreshListItems is shortened by it so the
	/// first row lands at exactly the requested delay.
	/// </summary>
	protected const float ADD_INBOX_ITEM_TIME = 0.1f;
	/// <summary>
	/// Fixed capacity shown in the counter and used to switch to the FULL warning.
	/// </summary>
	private const uint INBOX_MAX_SIZE = 8;

	[SerializeField]
	private Text _emptyInboxMessage;
	[SerializeField]
	private Text _slotCounter;
	[SerializeField]
	private Text _slotFullWarning;

	private InboxClass _inbox;

	public override void SetActive(bool inActive)
	{
		base.SetActive(inActive);

		// Stop any list coroutines that may be running
		StopListCoroutine();

		if(inActive)
		{
			// If we're waiting for a response, keep the alert up this time round
			if (GameClass.Obj.ServerPhp.WaitingForGuaranteedMessageResponse)
			{
				UpdateInboxCount();
				AlertWithDistractorClass alert = AlertManager.ShowWaitingForServerAlert(Loc.T("Getting the latest data...", "IDS_WFS_GET_GAME_START_DATA"));

				// The list rebuild is deferred until the alert closes, while the counter is
				// updated immediately.
				alert.Closing += WaitingForGuaranteedMessageResponseCompleteHandler;
			}
			else
			{
				UpdateInboxScreen();
			}
		}
	}

	private void WaitingForGuaranteedMessageResponseCompleteHandler(object sender, System.EventArgs e)
	{
		UpdateInboxScreen();
	}

	protected override void Initialise()
	{
		_headerTitle = Loc.T("Inbox", "IDS_INBOX_HEADER");

		base.Initialise();

		GameClass.Obj.GameData.NewGift = false;

		// Labels
		_slotFullWarning.text = Loc.TU("FULL", "IDS_INBOX_LIST_FULL");

		// Check to see if the inbox is empty
		_inbox = GameClass.Obj.GameData.Inbox;
		bool inboxIsEmpty = (_inbox.length == 0);

		// If the inbox is empty, set the message appropiately

		SetInboxEmptyMessage(inboxIsEmpty);
	}

	protected override IEnumerator RefreshListItems(float inDelayTime)
	{
		// For example, with inDelayTime 0.5 this waits 0.4 s, then the loop waits 0.1 s, so the
		// first row appears at 0.5 s.
		yield return new WaitForSeconds(inDelayTime - ADD_INBOX_ITEM_TIME);
		int nextNonPendingItem = _nextAddListItemIndex;

		while (_nextAddListItemIndex < _inbox.length)
		{
			yield return new WaitForSeconds(ADD_INBOX_ITEM_TIME);

			// Here we do the guard logic
			InboxItemClass inboxItem = _inbox.ItemAt(nextNonPendingItem);
			// Trace for [A, pending B, C]: row 0 gets A; next pass skips B and row 1 gets C; the
			// third pass finds index 3 past the end and stops after its 0.1 s wait.
			while (inboxItem == null || inboxItem.PendingResponse)
			{
				nextNonPendingItem++;

				if (nextNonPendingItem >= _inbox.length)
				{
					yield break;
				}
				inboxItem = _inbox.ItemAt(nextNonPendingItem);
			}
			ListItemDataInboxItemClass data = new ListItemDataInboxItemClass(inboxItem);

			// Rows past the current count are instantiated; lower indices reuse rows already in
			// the collection.
			if (_nextAddListItemIndex == ListCollection.Count) // Make a new one
			{
				// Adding
				ListItemInboxItemClass newItem = PrefabInstantiator.Obj.MakeListItemInboxItem().GetComponent<ListItemInboxItemClass>();
				newItem.transform.SetParent(ListCollection.transform, false);
				newItem.Data = data;
				ListCollection.AddItem(newItem);
			}
			else
			{
				// Replacing
				ListCollection.ReplaceData(_nextAddListItemIndex, data);
				ListCollection.ShowItem(_nextAddListItemIndex, true);
			}

			_nextAddListItemIndex++;
			nextNonPendingItem++;
		}
	}

	public void SetInboxEmptyMessage(bool inIsInboxEmpty)
	{
		if (inIsInboxEmpty)
		{
			// A null or empty platform id selects the connect-to-Facebook message instead of the
			// empty-inbox hint.
			if (GameClass.Obj.GameData.PlayerProfile.PlatformId == null ||
				GameClass.Obj.GameData.PlayerProfile.PlatformId == string.Empty)
			{
				_emptyInboxMessage.text = Loc.T("You must connect to Facebook \nto receive gifts from friends", "IDS_EMPTY_INBOX_MESSAGE_1");
			}
			else
			{
				_emptyInboxMessage.text = Loc.T("Your inbox is empty. \nSend koi to your friends \nto prompt them to send some to you!", "IDS_EMPTY_INBOX_MESSAGE_2");
			}
		}

		// The text changes only when empty, but visibility follows the flag every time.
		_emptyInboxMessage.gameObject.SetActive(inIsInboxEmpty);
	}

	public void UpdateInboxScreen()
	{
		UpdateInboxCount();
		// Restarting at 0 makes the fill overwrite existing rows from the top.
		_nextAddListItemIndex = 0;
		StartListCoroutine(_initialDelay);
	}

	// Update when the server responds to the user with the number of slots in use.
	public void UpdateInboxCount()
	{
		InboxClass inbox = GameClass.Obj.GameData.Inbox;
		// Pending items are left out of the count, e.g. length 5 with 2 pending reads "3/8"; the
		// subtraction runs before the string concatenation.
		_slotCounter.text = inbox.length - inbox.PendingCount + "/" + INBOX_MAX_SIZE;

		// The full check uses the total length including pending items, so 8 items with 2 pending
		// show FULL rather than 6/8.
		if (inbox.length >= INBOX_MAX_SIZE)
		{
			// activeInHierarchy is also false when a parent is inactive, in which case neither
			// label is switched.
			if (_slotCounter.gameObject.activeInHierarchy)
			{
				_slotCounter.gameObject.SetActive(false);
				_slotFullWarning.gameObject.SetActive(true);
			}
		}
		else
		{
			if (_slotFullWarning.gameObject.activeInHierarchy)
			{
				_slotFullWarning.gameObject.SetActive(false);
				_slotCounter.gameObject.SetActive(true);
			}
		}

		SetInboxEmptyMessage(inbox.length == 0);

		ListCollection.AdjustHeight();
	}
}
