/*
 * Fills a ranking row with the rank, name and score, starts its picture from a default sprite, and
 * shows either the rank and score or an Add button that opens the add-friends popup.
 */
using UnityEngine;
using UnityEngine.UI;
using lib.locale;

public class ListItemRanking : ListItemFriendBaseClass
{
    [SerializeField]
    private Text _rankingText;
    [SerializeField]
    private Text _scoreText;

    public override void RunTimeReset()
    {
        if (Data != null)
        {
            // Data must be a ListItemDataRankingClass here, or the cast throws.
            ListItemDataRankingClass data = (ListItemDataRankingClass)Data;

            _rankingText.text = data.Id.ToString();
            _friendNameLabel.text = data.Label;
            _scoreText.text = data.Score.ToString();

            // The default is set first so it stays whenever there is no thumbnail URL or the
            // device is offline; SetImage may replace it.
            _friendImage.sprite = AssetBundles.AssetBundleManager.LoadSprite("zkassets", "profileImgDefault");

            if (!string.IsNullOrEmpty(data.ThumbnailUrl) && Application.internetReachability != NetworkReachability.NotReachable)
            {
                SetImage(data.ThumbnailUrl);
            }

            if (data.HasAddButton)
            {
                _actionButtonText.text = Loc.T("Add", "IDS_ADD");
            }
            // When HasAddButton is true only the button shows, and when it is false only the rank
            // and score show.
            _actionButton.gameObject.SetActive(data.HasAddButton);
            _scoreText.gameObject.SetActive(!data.HasAddButton);
            _rankingText.gameObject.SetActive(!data.HasAddButton);
        }
    }

    ///<summary>Method that calls TryToShowAddFriendsPopup on PopupAddFriendsClass, which in turn shows the PopupAddFriends panel. Called from its Action button</summary>
    public override void ActionButtonHandler()
    {
        GameController.Obj.GetPopup("AddFriends").GetComponent<PopupAddFriendsClass>().TryToShowAddFriendsPopup();
    }
}
