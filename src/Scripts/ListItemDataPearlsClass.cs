/*
 * Data for one pearl offer row filled from store JSON; Identifier and Price are set only for
 * in-app purchases.
 */
using UnityEngine;

public class ListItemDataPearlsClass : ListItemDataBaseClass {
    public int Index = -1;
    public int PearlAmount;
    public int UserFlag;
    public string Type;
    public string Banner;
    public string BannerId;
    public string Identifier;
    public string Price;
    public string Description;
    public string PercentageExtra;
    public string IconName;
    /// <summary>
    /// A value of -1 means no validity time; CheckAllProducts only checks items above 0.
    /// </summary>
    public int LatestValidServerTime = -1;
    public Sprite Icon;

    public const string INCENTIVISED_ADS = "incentivisedAds";
    public const string IN_APP_PURCHASE = "inAppPurchase";
}
