/*
 * Shows one inbox koi. `RunTimeReset` chooses the layout by sender: a purchased koi, a prize koi
 * or a friend's gift. The delete button asks for confirmation, then records a NUKE action, removes
 * the item from the inbox and list, and destroys the row. Accepting records a CLAIM action on the
 * current session and starts communication. If the koi completes a collection, the player goes
 * straight to the fish list. Otherwise an alert is shown and the row is removed. Both paths
 * refresh the inbox screen's count.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using AssetBundles;
using lib.locale;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ListItemInboxItemClass : ListItemFishBaseClass
{
	[SerializeField]
	protected Text _senderNameLabel;

	[SerializeField]
	protected Text _sentYouAKoiLabel;

	[SerializeField]
	protected Image _senderImage;

	[SerializeField]
	protected Button _deleteButton;

	[SerializeField]
	protected Button _acceptButton;

	/// <summary>
	/// Shared by all rows. -1 means not yet read, so the pond data value is read once by the first
	/// row that initialises.
	/// </summary>
	private static int _firstCollectorsSkinIndex = -1;

	public override void Initialise()
	{
		base.Initialise();
		if (_firstCollectorsSkinIndex == -1)
		{
			_firstCollectorsSkinIndex = GameClass.Obj.PondData["firstCollectorsSkinIndex"].AsInt;
		}
		_sentYouAKoiLabel.text = Loc.T("has sent you a koi", "IDS_INBOX_ITEM_SENT_YOU_A_KOI") + "  ";
		((Component)_acceptButton).GetComponentInChildren<Text>().text = Loc.T("Accept", "IDS_INBOX_ITEM_ACCEPT");
		((UnityEvent)_acceptButton.onClick).AddListener(new UnityAction(GameController.Obj.GenericButtonClickHandler));
	}

	public override void RunTimeReset()
	{
		ListItemDataInboxItemClass obj = (ListItemDataInboxItemClass)(object)Data;
		if (obj != null)
		{
			InboxItemClass inboxItem = obj.InboxItem;
			if (inboxItem != null)
			{
				// A null or empty sender means purchased, "LSG" means prize, and any other sender
				// is treated as a friend's gift.
				if (inboxItem.SenderUid == null || inboxItem.SenderUid == string.Empty)
				{
					SetupUIForPurchasedKoi(obj.InboxItem);
				}
				else if (inboxItem.SenderUid == "LSG")
				{
					SetupUIForZalviVoPrizeKoi(inboxItem);
				}
				else
				{
					SetupUIForGiftKoi(inboxItem);
				}
			}
		}
	}

	protected void SetupUIForPurchasedKoi(InboxItemClass inInboxItem)
	{
		_sentYouAKoiLabel.text = Loc.T("Your purchased Koi", "IDS_INBOX_ITEM_YOUR_PURCHASED_KOI") + " ";
		GeneticsClass genetics = inInboxItem.Genetics;
		CreateFishFromColourAndPatternIndex(genetics.SkinPatternIndex, genetics.ColourBaseIndex, genetics.ColourSpotIndex, genetics.Level, genetics.GetBoostSeconds(0) != 0, genetics.GetBoostSeconds(1) != 0);
		_senderImage.sprite = AssetBundleManager.LoadSprite("zkassets", "icon-zalvivo");
		((Component)_senderNameLabel).gameObject.SetActive(value: false);
	}

	protected void SetupUIForGiftKoi(InboxItemClass inInboxItem)
	{
		// Looks for the sender first among game-data friends, then by platform id in the Facebook
		// friend list. If both fail, it falls back to a localised "A friend" and the default
		// picture.
		UserProfileClass userProfileClass = ((inInboxItem != null) ? GameClass.Obj.GameData.GetFriend(inInboxItem.SenderUid) : null);
		if (userProfileClass != null)
		{
			_senderNameLabel.text = (string.IsNullOrEmpty(userProfileClass.Name) ? Loc.T("A friend", "IDS_A_FRIEND") : userProfileClass.Name);
			LoadAndSetImage(_senderImage, userProfileClass.PictureUrl);
		}
		else
		{
			FacebookClass obj = FacebookClass.Obj;
			// Relies on `FriendsPlatformUids` and `FriendsSocialDataList` sharing indices, so the
			// found position selects the matching profile.
			int num = ((obj != null && inInboxItem != null) ? obj.FriendsPlatformUids.IndexOf(inInboxItem.SenderFbid) : (-1));
			UserProfileClass userProfileClass2 = ((num == -1) ? null : obj.FriendsSocialDataList[num]);
			if (userProfileClass2 != null)
			{
				_senderNameLabel.text = userProfileClass2.Name;
				LoadAndSetImage(_senderImage, userProfileClass2.PictureUrl);
			}
			else
			{
				_senderNameLabel.text = Loc.T("A friend", "IDS_A_FRIEND");
				LoadAndSetImage(_senderImage, null);
			}
		}
		GeneticsClass genetics = inInboxItem.Genetics;
		CreateFishFromColourAndPatternIndex(genetics.SkinPatternIndex, genetics.ColourBaseIndex, genetics.ColourSpotIndex, genetics.Level, genetics.GetBoostSeconds(0) != 0, genetics.GetBoostSeconds(1) != 0);
		((Component)_senderNameLabel).gameObject.SetActive(value: true);
	}

	protected void LoadAndSetImage(Image inImage, string inImageUrl)
	{
		// The default picture is shown at once and is replaced only if a URL exists and its
		// download finishes.
		Sprite sprite = AssetBundleManager.LoadSprite("zkassets", "profileImgDefault");
		inImage.sprite = sprite;
		if (!string.IsNullOrEmpty(inImageUrl))
		{
			StartCoroutine(LoadProfilePic(inImage, inImageUrl));
		}
	}

	private IEnumerator LoadProfilePic(Image inImage, string inUrl)
	{
		WWW www = new WWW(inUrl);
		yield return www;
		Texture2D profilePic = www.texture;
		inImage.sprite = Sprite.Create(profilePic, new Rect(0f, 0f, (float)profilePic.width, (float)profilePic.height), new Vector2(0.5f, 0.5f));
	}

	protected override void OnDisable()
	{
		if (((Behaviour)this).enabled)
		{
			StopAllCoroutines();
		}
		base.OnDisable();
	}

	protected void SetupUIForZalviVoPrizeKoi(InboxItemClass inInboxItem)
	{
		_senderNameLabel.text = "ZalviVo Games";
		// Skin indices above the threshold read from the pond data get the collector's label.
		// Others show the koi's default name.
		if (inInboxItem.Genetics.SkinPatternIndex > _firstCollectorsSkinIndex)
		{
			_sentYouAKoiLabel.text = Loc.T("Special collector's koi!", "IDS_INBOX_ITEM_SPECIAL_COLLECTORS_KOI") + " ";
		}
		else
		{
			_sentYouAKoiLabel.text = inInboxItem.Genetics.DisplayDefaultName + " ";
		}
		_senderImage.sprite = AssetBundleManager.LoadSprite("zkassets", "icon-zalvivo");
		GeneticsClass geneticsClass = new GeneticsClass();
		// Rebuilds the displayed koi from its skin and colour indices with the fixed value 10000,
		// instead of using the item's own genetics.
		geneticsClass.InitialiseFromSkin(inInboxItem.Genetics.SkinPatternIndex, inInboxItem.Genetics.ColourBaseIndex, inInboxItem.Genetics.ColourSpotIndex, 10000);
		CreateFishFromGenetics(geneticsClass);
		((Component)_senderNameLabel).gameObject.SetActive(value: true);
	}

	public void DeleteItemHandler()
	{
		// Removal happens only if the player answers yes.
		AlertManager.ShowAlertYesNo(Loc.T("This koi will be permanently removed from your inbox. Do you want to remove this koi?", "IDS_GIFT_CONFIRM_REMOVE_KOI_MESSAGE"), null, AlertClass.Type.ALERT_WARNING, YesRejectKoiButtonHandler);
	}

	private void YesRejectKoiButtonHandler()
	{
		ListItemDataInboxItemClass obj = (ListItemDataInboxItemClass)(object)Data;
		if (obj != null)
		{
			InboxItemClass inboxItem = obj.InboxItem;
			if (inboxItem != null)
			{
				// The action is recorded before local removal, so the session keeps the item's
				// description after it is gone from the inbox and the list.
				GameClass.Obj.GameData.CurrentSession.AddAction("NUKE_INBOX_ITEM|" + inboxItem.ToString());
				GameClass.Obj.GameData.Inbox.RemoveItem(obj.InboxItem);
				ListCollectionBaseClass component = ((Component)base.transform.parent).GetComponent<ListCollectionBaseClass>();
				component.RemoveItem(this);
				UnityEngine.Object.Destroy(base.gameObject);
				UpdateInboxCount();
			}
		}
	}

	public void AcceptItemHandler()
	{
		// Claiming needs a network. When offline, only an alert is shown.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			GameController.Obj.screenNavigator.ShowNoInternetReachabilityAlert();
			return;
		}
		ListItemDataInboxItemClass obj = (ListItemDataInboxItemClass)(object)Data;
		if (obj != null && obj.InboxItem != null)
		{
			GameDataClass gameData = GameClass.Obj.GameData;
			InboxItemClass inboxItem = obj.InboxItem;
			// Pending inbox claims count against slots, so accepting is refused when owned plus
			// pending koi fill every slot, and buying a slot is offered instead.
			if (gameData.FishList.Count + gameData.Inbox.PendingCount >= gameData.FishSlotCount)
			{
				GameShopClass.AskBuyFishSlot();
			}
			else
			{
				PondSessionClass currentSession = GameClass.Obj.GameData.CurrentSession;
				currentSession.AddAction("CLAIM_INBOX_ITEM|" + inboxItem.ToString());
				currentSession.deliveryType = ServerInterfaceClass.DeliveryType.Guaranteed;
				// Marks the context as waiting for this session, then sends it at once with
				// guaranteed delivery.
				GameClass.Obj.GameData.Context = "WaitingForSessionToBeProcessed=" + currentSession.SessionId;
				GameClass.Obj.CommunicationsTickHandler();
				// When the koi completes a collection, the player goes straight to the fish list
				// and this row is not removed here. Otherwise the item is marked pending and its
				// row is removed.
				if (gameData.WillCompleteCollectionWithFish(inboxItem.Genetics))
				{
					GameController.Obj.screenNavigator.Push("FishList");
					GameController.Obj.screenNavigator.RewriteStack("MainMenu", "FishList");
				}
				else
				{
					AlertManager.ShowAlertYesNo(Loc.T("Your new koi will added to your koi list. \nDo you want to see your koi list now?", "IDS_GIFT_ACCEPTED_MESSAGE"), null, AlertClass.Type.ALERT_SUCCESS, delegate
					{
						GameController.Obj.screenNavigator.Push("FishList");
						GameController.Obj.screenNavigator.RewriteStack("MainMenu", "FishList");
					});
					obj.InboxItem.PendingResponse = true;
					ListCollectionBaseClass component = ((Component)base.transform.parent).GetComponent<ListCollectionBaseClass>();
					component.RemoveItem(this);
					UnityEngine.Object.Destroy(base.gameObject);
				}
				UpdateInboxCount();
			}
		}
	}

	/// <summary>
	/// Refreshes the count only if an inbox screen reference exists.
	/// </summary>
	private void UpdateInboxCount()
	{
		ScreenInboxClass screenInboxClass = GameController.Obj.screenNavigator.GetScreenReferenceByName("Inbox") as ScreenInboxClass;
		if ((UnityEngine.Object)screenInboxClass != (UnityEngine.Object)null)
		{
			screenInboxClass.UpdateInboxCount();
		}
	}
}
