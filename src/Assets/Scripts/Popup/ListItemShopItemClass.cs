/*
 * Fills a shop list row's name, price and optional icon from its shop item data during Initialise,
 * after the base set-up runs; when Data is null, the labels are left as they are.
 */
using UnityEngine;
using UnityEngine.UI;
using lib.locale;
using AssetBundles;

public class ListItemShopItemClass : ListItemBaseClass
{
    [SerializeField]
    private Image _iconImage;
    [SerializeField]
    private Text _nameLabel;
    [SerializeField]
    private Text _priceLabel;

    public override void Initialise()
    {
        base.Initialise();

        if (Data != null)
        {
            ListItemDataShopItemClass data = (ListItemDataShopItemClass)Data;
            _nameLabel.text = data.Label;
            _priceLabel.text = data.Price.ToString() + "";
            if (data.Icon != null)
            {
                _iconImage.sprite = data.Icon;
            }
        }
    }
}
