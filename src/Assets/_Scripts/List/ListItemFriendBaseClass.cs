/*
 * Base for friend list rows. It shows the friend's name, falling back to a localised "A friend",
 * and a profile picture. The picture is downloaded by a coroutine when a URL exists and the device
 * is online. Otherwise it uses the given sprite or a default bundle sprite. Subclasses override
 * `ActionButtonHandler`. The action button already plays the generic click handler.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using AssetBundles;
using lib.locale;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ListItemFriendBaseClass : ListItemBaseClass
{
	[SerializeField]
	protected Image _friendImage;

	[SerializeField]
	protected Text _friendNameLabel;

	[SerializeField]
	protected Button _actionButton;

	[SerializeField]
	protected Text _actionButtonText;

	public override void Initialise()
	{
		base.Initialise();
		((UnityEvent)_actionButton.onClick).AddListener(new UnityAction(GameController.Obj.GenericButtonClickHandler));
	}

	public virtual void ActionButtonHandler()
	{
	}

	public virtual void UpdateNameAndImage()
	{
		ListItemDataFriendClass listItemDataFriendClass = (ListItemDataFriendClass)(object)Data;
		SetImage(listItemDataFriendClass.ImageUrl, listItemDataFriendClass.ProfileSprite);
		_friendNameLabel.text = (string.IsNullOrEmpty(listItemDataFriendClass.Name) ? Loc.T("A friend", "IDS_A_FRIEND") : listItemDataFriendClass.Name);
	}

	protected void SetImage(string inImageUrl, Sprite inSprite = null)
	{
		// The download takes priority over the given sprite whenever a URL exists and the network
		// is reachable.
		if (!string.IsNullOrEmpty(inImageUrl) && Application.internetReachability != NetworkReachability.NotReachable)
		{
			StartCoroutine(LoadProfilePic(inImageUrl));
			return;
		}
		if ((UnityEngine.Object)inSprite == (UnityEngine.Object)null)
		{
			inSprite = AssetBundleManager.LoadSprite("zkassets", "profileImgDefault");
		}
		_friendImage.sprite = inSprite;
	}

	private IEnumerator LoadProfilePic(string inUrl)
	{
		WWW www = new WWW(inUrl);
		yield return www;
		Texture2D profilePic = www.texture;
		_friendImage.sprite = Sprite.Create(profilePic, new Rect(0f, 0f, (float)profilePic.width, (float)profilePic.height), new Vector2(0.5f, 0.5f));
	}

	/// <summary>
	/// Stops pending picture downloads so they do not keep running after the row is disabled.
	/// </summary>
	protected override void OnDisable()
	{
		if (((Behaviour)this).enabled)
		{
			StopAllCoroutines();
		}
		base.OnDisable();
	}
}
