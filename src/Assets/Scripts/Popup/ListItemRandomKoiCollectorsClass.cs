using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using lib.locale;

/// <summary>
/// A collector's koi in the shop. It is unlocked once its pattern is in the fish collection, or
/// once the player's dragon points reach the required amount.
/// </summary>
public class ListItemRandomKoiCollectorsClass : ListItemRandomKoiBaseClass
{
    [SerializeField]
    protected Text _numRequiredLabel;
    [SerializeField]
    protected Image _arrowImage;
    [SerializeField]
    protected Image _dragonPointLogo;
    [SerializeField]
    protected Image _lockImage;
    
    private bool _isUnlocked;
    private int _requiredDragonPoints;

    public override void RunTimeReset()
    {
        if (Data != null)
        {
            base.RunTimeReset();

            ListItemDataShopItemClass data = (ListItemDataShopItemClass)Data;

            //checking to see if the player has already unlocked the collector's koi
            CheckIfUnlocked();
            if (_isUnlocked)
            {
                _subLabel.text = Loc.T("Unlocked!", "IDS_SHOP_COLLECTORS_UNLOCKED_LABEL");
            }
            else
            {
                _numRequiredLabel.text = Loc.T("required: " + _requiredDragonPoints, "IDS_REQUIRED_DRAGON_POINTS_LABEL", _requiredDragonPoints.ToString());
            }
            // Unlocked shows the arrow and the sub label. Locked shows the requirement, the dragon
            // point logo and the lock.
            _numRequiredLabel.gameObject.SetActive(!_isUnlocked);
            _dragonPointLogo.gameObject.SetActive(!_isUnlocked);
            _lockImage.gameObject.SetActive(!_isUnlocked);
            _arrowImage.gameObject.SetActive(_isUnlocked);
            _subLabel.gameObject.SetActive(_isUnlocked);

            //Making sure the item info is updated
            data.IsUnlocked = _isUnlocked;
        }
    }

    //Method to see if this collector's koi is available for purchase or not
    private void CheckIfUnlocked()
    {
        // Reset on every check because list items are reused for other data.
        _isUnlocked = false;
        ListItemDataShopItemClass data = (ListItemDataShopItemClass)Data;

        uint[] fishCollection = GameClass.Obj.GameData.FishCollection;
        //If this pattern is in the fish collection list then the collector's koi has been unlocked and we don't need to check anything else.
        if (fishCollection[data.PatternIndex] != 0)
        {
            _isUnlocked = true;
            return;
        }

        JSONNode pondData = GameClass.Obj.PondData["collectorsKoi"];

        // If no entry matches the pattern, the item stays locked and _requiredDragonPoints keeps
        // whatever value it last had.
        for (int i = 0; i < pondData.Count; i++ )
        {
            if (pondData[i]["pattern"].AsInt == data.PatternIndex)
            {
                _requiredDragonPoints = pondData[i]["d_points"].AsInt;
                int playerDragonPoints = GameClass.Obj.GameData.DragonPoints;

                //Player has enough dragon points to unlock these fish, setting the bool to true
                if (playerDragonPoints >= _requiredDragonPoints)
                {
                    _isUnlocked = true;
                }
                break;
            }
        }
    }
}
