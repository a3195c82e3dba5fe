/*
 * Handles pearl purchases in the in-game shop. BuyItem is the common path: it checks the premium
 * currency, deducts the price locally, logs the spend, queues a "BUY|" action on the current pond
 * session and triggers a communications tick. BuyFishSlot and BuyHatchNow wrap it for specific
 * items and route to the get-pearls or buy-slot prompts when pearls or slots run out. The
 * remaining methods read shop data from GameClass JSON: slot and clone prices, and the validity
 * rules for special offers, which decide whether an offer is still valid and which one to promote.
 */
using UnityEngine;
using lib.utils;
using lib.inGameStore;
using AssetBundles;
using System;
using lib.locale;
using SimpleJSON;

public class GameShopClass 
{
    #region CONSTANTS

    /// <summary>
    /// Item ids sent in BUY actions and matched against the "id" field of shop item data.
    /// </summary>
    public const string SLOT = "SLT";
    public const string CLONE_COMMON = "CLC";
    public const string CLONE_RARE = "CLR";

    #endregion


    /// <summary>
    /// Cached clone prices; -1 means the price has not been looked up yet.
    /// </summary>
    static int cloneCommonPrice = -1;
    static int cloneRarePrice = -1;

    public GameShopClass()
    {
    }

    public static bool BuyFishSlot(int inPrice, int inSlotIndex)
    {
        GameDataClass gd = GameClass.Obj.GameData;
        // The slot count is increased only after BuyItem has deducted the pearls.
        if (BuyItem(SLOT, null, inPrice, inSlotIndex, ServerInterfaceClass.DeliveryType.Normal))
        {
            gd.FishSlotCount++;
            return true;
        }

        return false;
    }

    public static bool BuyHatchNow(EggDataClass inEggData)
    {
        GameDataClass gd = GameClass.Obj.GameData;
        // A free slot is needed for the hatched fish. When every slot is taken, the player is
        // offered a new slot and false is returned.
        if (gd.FishSlotCount > gd.FishList.Count)
        {
            int inPrice = inEggData.HatchNowCost;
            // The additional data makes the queued action "BUY|HCH|<egg id>|<price>"; for example,
            // egg 12 at 30 pearls gives "BUY|HCH|12|30". Hatching uses guaranteed delivery.
            bool success = BuyItem("HCH", "|" + inEggData.Egid + "|" + inPrice, inPrice, -1, ServerInterfaceClass.DeliveryType.Guaranteed);

            if (success)
            {
                return true;
            }
        }
        else
        {
            AskBuyFishSlot();
        }

        return false;
    }
    
    public static int NextFishSlotPrice()
    {
        string[] list = GameClass.Obj.SlotPriceList;
        int currentFishSlotIndex = GameClass.Obj.GameData.FishSlotCount;
        int currentIndex = currentFishSlotIndex;
        // Counts beyond the list reuse the last price: with 3 entries and 5 slots, the index
        // becomes 2. The list must have at least one entry and its entries must parse as integers,
        // or an exception is thrown.
        if (currentFishSlotIndex >= list.Length)
        {
            currentIndex = list.Length - 1;
        }
        int price = int.Parse(list[currentIndex]);
        return price;
    }

    public static int ClonePrice(bool inIsRare)
    {
        // Only the requested kind is looked up and cached. The items are scanned from last to
        // first, so the last matching entry wins.
        if ((!inIsRare && cloneCommonPrice == -1) || (inIsRare && cloneRarePrice == -1))
        {
            var items = GameClass.Obj.ItemData["items"];

            for (int i = items.Count - 1; i >= 0; i--)
            {
                JSONNode item = items[i];
                if (inIsRare && item["id"].Value== CLONE_RARE)
                {
                    cloneRarePrice = item["price"].AsInt;
                    return cloneRarePrice;
                }
                else if (!inIsRare && item["id"].Value== CLONE_COMMON)
                {
                    cloneCommonPrice = item["price"].AsInt;
                    return cloneCommonPrice;
                }
            }

            // With no matching item, 90 is returned without caching, so the next call scans again.
            return 90;
        }
       return (inIsRare) ? cloneRarePrice : cloneCommonPrice;
    }

    public static void AskBuyFishSlot()
    {
        int price = NextFishSlotPrice();
        Sprite pearlIcon = AssetBundleManager.LoadSprite("zkassets", "pearl");
        AlertManager.ShowAlert(Loc.T("You have no more free slots in the koi list. Would you like to unlock one?", "IDS_NO_MORE_FISH_SLOTS_MESSAGE"), Loc.T("Stop", "IDS_NO_MORE_FISH_SLOTS_TITLE"),
            AlertClass.Type.ALERT_WARNING, new ButtonSpecifier[]
            { new ButtonSpecifier(Loc.T("No", "IDS_NO"), null, true),
                new ButtonSpecifier(price.ToString() , YesBuySlotButtonTriggeredHandler
                    , sprite : pearlIcon ) });
    }

    private static void YesBuySlotButtonTriggeredHandler()
    {
        // The price and slot index are read again when the button is pressed, and the current slot
        // count is passed as the new slot's index.
        int price = NextFishSlotPrice();
        BuyFishSlot(price, GameClass.Obj.GameData.FishSlotCount);
    }

    public static bool BuyItem(string inId, string inAdditionalData, int inPrice, int inSlotIndex = -1, ServerInterfaceClass.DeliveryType inDeliveryType = ServerInterfaceClass.DeliveryType.Normal)
    {
        GameDataClass gd = GameClass.Obj.GameData;
        PondSessionClass ps = gd.CurrentSession;

        // Shortfall example: a price of 50 with 20 pearls asks the player for 30 more.
        if (gd.PremiumCurrency < inPrice)
        {  // No, not enough, ask to buy?

            NotEnoughPearlsAskBuyPearls(inPrice - gd.PremiumCurrency);
            return false;
        }
        else
        {   // Yes, buy
            gd.PremiumCurrency -= inPrice;
            long longPrice = System.Convert.ToInt64(inPrice);
            // Slot purchases are logged with the slot index appended, for example "SLT4"; other
            // ids are logged unchanged.
            GameController.Obj.Analytics.LogEvent("Game", "PearlSpend", inId == SLOT ? inId + inSlotIndex: inId, longPrice);
            ps.AddAction("BUY|" + inId + ((inAdditionalData == null) ? string.Empty : inAdditionalData));
            ps.deliveryType = inDeliveryType;
            // Pearls are deducted locally before the server sees the action, so true means the
            // action was queued, not that the server accepted it.
            GameClass.Obj.CommunicationsTickHandler();

            return true;
        }
    }

    public static void NotEnoughPearlsAskBuyPearls(int inPearlsNeeded)
    {
        AlertManager.ShowAlertYesNo(Loc.T("You need " + inPearlsNeeded + " more pearls. Would you like to get more?", "IDS_NOT_ENOUGH_PEARLS_ASK_BUY", inPearlsNeeded.ToString()), Loc.T("You need more pearls", "IDS_NOT_ENOUGH_PEARLS_TITLE"), AlertClass.Type.ALERT_STOP, YesBuyMorePearlsTriggeredHandler);
    }

    public static void YesBuyMorePearlsTriggeredHandler()
    {
        PopupManagerClass.Obj.GetPopup(typeof(PopupGetPearlsClass)).Show(0.401f);
    }

    public static bool GetPromotionProduct(ref string productId, ref string productItemName)
    {
        JSONNode shopItems = GameClass.Obj.GetItemDataPearls();

        bool foundProduct = false;

        // prioity is top down, sales and deals first and then pack deals
        for (int sectionIndex = 0; sectionIndex < shopItems.Count && !foundProduct; sectionIndex++)
        {
            var shopItemSection = shopItems[sectionIndex];
            
            for (int itemIndex = 0; itemIndex < shopItemSection.Count; itemIndex++)
            {
                var dataItem = shopItemSection[itemIndex];

                if (CheckValidForDevice(dataItem))
                {
                    string itemType = dataItem["type"].Value;
                    if (itemType == "inAppPurchase")
                    {
                        ProductClass p = ListControlGetPearlsClass.GetProductByIdentifier(dataItem);

                        if (p != null)
                        {
                            bool flaggedAsOwnedAlready = IsProductUniqueAndAlreadyOwned(dataItem);

                            // don't promote if the expiry date is far away because it might 
                            // show the buy message even when the player is about to receive a better offer
                            bool goingToExpireSoon = IsProductGoingToExpireSoon(dataItem);

                            // Only the first in-app purchase that resolves to a product, is not
                            // already owned and expires within two days is promoted. The ref
                            // outputs are left unchanged when nothing qualifies.
                            if (flaggedAsOwnedAlready == false && goingToExpireSoon)
                            {
                                productId = p.Identifier;
                                productItemName = dataItem["image"].Value;
                                foundProduct = true;
                                break;
                            }
                        }
                    }
                    else if (itemType == "incentivisedAds")
                    {
                        continue;
                    }
                }
            }
        }

        return foundProduct;
    }

    public static bool IsProductGoingToExpireSoon(JSONNode inProductData)
    {
        GameClass gc = GameClass.Obj;
        GameDataClass gd = gc.GameData;
        if (inProductData.ContainsKey("validity_either"))
        {
            GameClass gameObj = GameClass.Obj;

            int expireTime = GetLatestValidServerTime(inProductData["validity_either"]);

            int currentServerTime = gameObj.ServerTimeNow;
            int timeLeftInSeconds = expireTime - currentServerTime;

            // Two days is 172800 seconds. An offer with no recognised validity rule gets an expire
            // time of 0, so its time left is negative and it is not promoted.
            if (timeLeftInSeconds < 2 * 24 * 60 * 60 && timeLeftInSeconds > 0)
            {
                // ok there's an unexpired expiry data that's due to expire within 2 days.
                return true;
            }

            return false;
        }

        return false;
    }

    public static bool IsProductUniqueAndAlreadyOwned(JSONNode inProductData)
    {
        GameClass gc = GameClass.Obj;
        GameDataClass gd = gc.GameData;
        if (inProductData.ContainsKey("userflag"))
        {
            // this is a unique product the user can only redeem once, and the user has flag.
            int requiredUserFlag =  inProductData["userflag"].AsInt;
            // Bit test: a userflag of 4 against PreferenceFlags of 6 gives 6 & 4 = 4, so the
            // product counts as owned.
            bool flaggedAsOwnedAlready = (gd.PreferenceFlags & requiredUserFlag) != 0;
            return flaggedAsOwnedAlready;
        }

        return false;
    }

    public static bool IsSpecialOfferItem(JSONNode inProductData)
    {
        // Either key marks a limited offer; its presence alone decides, whatever its value.
        if (inProductData.ContainsKey("validity_either") || inProductData.ContainsKey("userflag"))
        {
            return true;
        }

        return false;
    }

    public static bool CheckSpecialOfferProductValid(JSONNode inProductData)
    {
        GameClass gc = GameClass.Obj;
        GameDataClass gd = gc.GameData;
        // check for validity_either
        if (inProductData.ContainsKey("validity_either"))
        {
            GameClass gameObj = GameClass.Obj;

            int expireTime = GetLatestValidServerTime(inProductData["validity_either"]);

            int currentServerTime = gameObj.ServerTimeNow;

            // An expiry equal to now already counts as expired. An offer whose validity_either
            // matches no known rule gets 0, so it counts as expired.
            if (expireTime <= currentServerTime)
            {
                // product has expired
                return false;
            }
        }

        if (inProductData.ContainsKey("userflag"))
        {
            // this is a unique product the user can only redeem once, and the user has flag.
            int requiredUserFlag = inProductData["userflag"].AsInt;
            bool flaggedAsOwnedAlready = (gd.PreferenceFlags & requiredUserFlag) != 0;
            if (flaggedAsOwnedAlready)
            {
                return false;
            }

        }

        return true;
    }

    public static bool CheckValidForDevice(JSONNode inProductData)
    {
        // Accepts every product.
        return true;
    }

    public static int GetLatestValidServerTime(JSONNode inValidityEither)
    {
        // Each rule that is present can only move the result later; 0 remains when no rule
        // applies.
        int lastValidTime = 0;

        GameClass gc = GameClass.Obj;

        if (inValidityEither.ContainsKey("max_days_after_creation"))
        {
            // "snippet" : {
            //      ....
            //      "max_days_after_creation" : 7,
            //
            // this item will not be valid after 7 days of player creation, eg createTime +7days = 1437090176+604800 = 1437694976
            int maxDays = inValidityEither["max_days_after_creation"].AsInt;

            // For example, 3 days adds 3 * 86400 = 259200 seconds to the creation time.
            lastValidTime = gc.GameData.UserCreatedTime + maxDays * (60 * 60 * 24);
        }

        if (inValidityEither.ContainsKey("before_date"))
        {
            // "snippet" : {
            //      "before_date" : "2015-07-16 09:00:00",
            // this specifies expiry date
            DateTime beforeDate = DateTime.Parse(inValidityEither["before_date"].Value);

            int beforeServerTime = Common.ConvertToUnixTimestampInt(beforeDate);

            // select later time
            if (beforeServerTime > lastValidTime)
            {
                lastValidTime = beforeServerTime;
            }
        }

        if (inValidityEither.ContainsKey("between_dates"))
        {
            // format : 
            // "between_dates" : "2015-07-16 09:00:00-2015-07-22 23:19:00",
            string betweenDates = (string) inValidityEither["between_dates"];
            // The dates themselves contain '-', so the separator is taken as the first '-' after
            // the first ':', which falls in the first date's time part. With no ':' the search
            // starts at index 0. With no '-' found, the string is split on every '-' and the first
            // two pieces are used.
            int separatorIndex = betweenDates.IndexOf('-', Math.Max(betweenDates.IndexOf(':'), 0));
            string[] dates = (separatorIndex < 0) ? betweenDates.Split('-')
                : new string[] { betweenDates.Substring(0, separatorIndex), betweenDates.Substring(separatorIndex + 1) };

            DateTime beginDate = DateTime.Parse(dates[0]);
            DateTime endDate = DateTime.Parse(dates[1]);
            int beginTime = Common.ConvertToUnixTimestampInt(beginDate);
            int endTime = Common.ConvertToUnixTimestampInt(endDate);
            int currentServerTime = gc.ServerTimeNow;
            // The window's end counts only while now is strictly inside the window; outside it,
            // this rule adds nothing.
            if (beginTime < currentServerTime && currentServerTime < endTime)
            {
                if (endTime> lastValidTime)
                {
                    lastValidTime = endTime;
                }
            }
        }


        return lastValidTime;
    }
}
