/*
 * Builds the daily rewards popup from two sources: a '^'-separated progress string in the saved
 * game data, and the pond's dailyLogin JSON table, whose entries give a prize id, an image name
 * and a count. Show parses the string and fills today's, the weekly, the monthly and tomorrow's
 * rewards. It passes today's and tomorrow's data to the claim popup and only then shows itself. A
 * missing field, an unknown prize or a missing sprite is reported through GameClass.HandleError
 * instead, and the popup is not shown. The claim button opens the claim popup, which hides this
 * one once it has faded in.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using AssetBundles;
using SimpleJSON;
using lib.mographlog;
using lib.locale;

public class PopupDailyRewardsClass : PopupBaseClass {

    #region Consts
    /// <summary>
    /// These are prize ids as they appear in the dailyLogin table; Show also compares the detail
    /// string against the two koi ids.
    /// </summary>
    public const string MISSING_KOI_ID = "missing_koi_colour";
    public const string MYSTERY_KOI_ID = "koi";

    private const string AGILITY_BOOST_ID = "boost_agility";
    private const string SPEED_BOOST_ID = "boost_speed";
    private const string ALL_BOOST_ID = "boost_speed_and_agility";
    private const string PEARLS_ID = "pearls";
    private const string GEMS_ID = "gem";
    #endregion


    #region Private Members
    [SerializeField] private Animator       _rayEffect;

    [SerializeField] private PulsingButtonClass      _claimButton;

    [SerializeField] private Text           _upcomingRewardsLabel;
    [SerializeField] private Text           _todaysRewardLabel;
    [SerializeField] private Image          _todaysRewardImage;
    [SerializeField] private Image          _todaysRewardImageBG;
    [SerializeField] private RewardsObjectClass      _weeklyRewardObject;
    [SerializeField] private Text           _weeklyDaysLeftText;
    [SerializeField] private Text           _weeklyDaysLabel;
    [SerializeField] private RewardsObjectClass      _monthlyRewardObject;
    [SerializeField] private Text           _monthlyDaysLeftText;
    [SerializeField] private Text           _monthlyDaysLabel;

    /// <summary>
    /// Cached from PondData on the first valid Show, and indexed by the day indices in the progress
    /// string.
    /// </summary>
    private JSONArray                       _pondDailyLoginData; 
    /// <summary>
    /// Set in Show before base.Show, so Initialise sees today's type.
    /// </summary>
    private DailyRewardType                 _todaysRewardType;
    #endregion


    #region Public Methods
    /// <summary>
    /// Runs once, on the first successful Show, so the koi background and the ray clip reflect the
    /// reward type of that first showing only.
    /// </summary>
    protected override void Initialise() {
        base.Initialise();

        bool isMysteryKoi = _todaysRewardType == DailyRewardType.MYSTERY_KOI;
        _todaysRewardImageBG.gameObject.SetActive(_todaysRewardType == DailyRewardType.MISSING_KOI || isMysteryKoi);
        _rayEffect.SetInteger("animClip", isMysteryKoi ? 3 : 2);

        if (isMysteryKoi) {
            // A mystery koi swaps in a different background sprite from the asset bundle.
            _todaysRewardImageBG.sprite = AssetBundleManager.LoadSprite("zkassets", "prizeIconOrangeBG", false);
        }

        _title.text = Loc.T("Daily Rewards", "IDS_DAILY_REWARDS");
        _subtitle.text = Loc.T("Today's Reward", "IDS_TODAYS_REWARD_LABEL");
        _weeklyDaysLabel.text = Loc.T("Days", "IDS_TIME_DAYS_LABEL");
        _monthlyDaysLabel.text = Loc.T("Days", "IDS_TIME_DAYS_LABEL");
        _upcomingRewardsLabel.text = Loc.T("Upcoming Rewards", "IDS_UPCOMING_REWARDS");

        _claimButton.GetComponentInChildren<Text>(true).text = Loc.T("Claim", "IDS_CLAIM");
        // Claiming only opens the claim popup; this popup is hidden later by the claim popup.
        _claimButton.onClick.AddListener(ClaimTriggeredHandler);
        _claimButton.SetPulsing(true);
    }

    public override void Show(float inFadeTime = DEFAULT_FADE_IN_TIME) {

        string dailyRewardsData = GameClass.Obj.GameData.DailyRewards;

        string error = null;

        if (!string.IsNullOrEmpty(dailyRewardsData)) {
            // Expected fields: 1 today's index, 2 tomorrow's index, 3 weekly index, 4 and 5 weekly
            // days left and total, 6 monthly index, 7 and 8 monthly days left and total, and an
            // optional tenth field for koi prizes. Field 0 is not read here.
            var dailyRewardData = dailyRewardsData.Split('^').ToList();
            bool validData = dailyRewardData.Count >= 9;

            if (validData) {

                if (_pondDailyLoginData == null) {
                    _pondDailyLoginData = GameClass.Obj.PondData["dailyLogin"].AsArray;
                }

                var todaysIndex = int.Parse(dailyRewardData[1]);
                var tomorrowsIndex = int.Parse(dailyRewardData[2]);
                var upcomingWeeklyIndex = int.Parse(dailyRewardData[3]);
                string weeklyDaysLeftText = dailyRewardData[4];
                string weeklyDaysText = dailyRewardData[5];
                var upcomingMonthlyIndex = int.Parse(dailyRewardData[6]);
                string monthlyDaysLeftText = dailyRewardData[7];
                string monthlyDaysText = dailyRewardData[8];

                #region Todays Reward Sprite & Label
                // A missing or unknown prize string gives INVALID, which is reported below and the
                // popup is not shown.
                _todaysRewardType = GetDailyRewardType((string)_pondDailyLoginData[todaysIndex]["prize"]);

                if (_todaysRewardType != DailyRewardType.INVALID) {

                    _todaysRewardImage.sprite = GetSpriteByIndex(todaysIndex);

                    _todaysRewardLabel.text = GetTodaysRewardCount(todaysIndex);

                    string todaysRewardData = GetTodaysRewardData(todaysIndex);

                    // Only koi prizes can clear this flag; it goes into the error message but does
                    // not block showing.
                    bool isKoiPrize = true;
                    if (todaysRewardData == MISSING_KOI_ID || todaysRewardData == MYSTERY_KOI_ID) {
                        // A koi prize needs exactly ten fields. The last one is appended as a
                        // suffix, so "koi" and "5" become "koi_5", from which the claim popup
                        // takes "5".
                        isKoiPrize = dailyRewardData.Count == 10;
                        if (isKoiPrize) {
                            todaysRewardData += "_" + dailyRewardData[9];
                        }
                    }

                    #endregion

                    #region Upcoming Weekly Reward
                    var weeklyReward = GetSpriteByIndex(upcomingWeeklyIndex);

                    _weeklyRewardObject.SetData(weeklyReward, DailyRewardsRarity.SPECIAL);

                    // Shown as left/total, e.g. "3/7".
                    _weeklyDaysLeftText.text = weeklyDaysLeftText + "/" + weeklyDaysText;
                    #endregion

                    #region Upcoming Monthly Reward  
                    var monthlyReward = GetSpriteByIndex(upcomingMonthlyIndex);
                    _monthlyRewardObject.SetData(monthlyReward, DailyRewardsRarity.MYSTERY);

                    _monthlyDaysLeftText.text = monthlyDaysLeftText + "/" + monthlyDaysText;
                    #endregion

                    #region Tomorrows Reward
                    var tomorrow = GetSpriteByIndex(tomorrowsIndex);


                    bool rewardInfoSet = false;
                    // The claim popup is filled only when both today's and tomorrow's sprites
                    // loaded; otherwise rewardInfoSet stays false and this popup is not shown.
                    if (_todaysRewardImage.sprite != null && tomorrow != null) {

                        DailyRewardsRarity tomorrowRarity = DailyRewardsRarity.NONE;

                        // Weekly is checked first, so a day that is both the weekly and the
                        // monthly reward counts as SPECIAL.
                        if (tomorrowsIndex == upcomingWeeklyIndex) {
                            tomorrowRarity = DailyRewardsRarity.SPECIAL;
                        } else if (tomorrowsIndex == upcomingMonthlyIndex) {
                            tomorrowRarity = DailyRewardsRarity.MYSTERY;
                        } 

                        rewardInfoSet = ((PopupClaimRewardsClass)PopupManagerClass.Obj.GetPopup(typeof(PopupClaimRewardsClass))).TrySetRewardInfo(_todaysRewardType, _todaysRewardImage.sprite, _todaysRewardLabel.text, todaysRewardData, tomorrow, tomorrowRarity);
                    } 
                    #endregion

                    // All four conditions must hold for the popup to show. Otherwise the error
                    // lists rewardInfoSet, isKoiPrize and which sprites loaded, in that order.
                    if (rewardInfoSet && _todaysRewardImage.sprite != null && weeklyReward != null && monthlyReward != null) {
                        base.Show(inFadeTime);
                    } else {
                        error = "daily login data: " +  dailyRewardsData + ", is missing art assets: " + rewardInfoSet
                        + " " + isKoiPrize
                        + " " + (_todaysRewardImage.sprite != null)
                        + " " + (tomorrow != null)
                        + " " + (weeklyReward != null)
                        + " " + (monthlyReward != null);
                    }
                } else {
                    error = "Todays reward type is invalid: " + (string)_pondDailyLoginData[todaysIndex]["prize"];
                }
            } else {
                error = "daily login data: " + dailyRewardsData + " does not have all the values required to process.";
            }
        } else {
            error = "Daily rewards data is null or empty.";
        }

        // Every error path leaves the popup unshown and is reported once here.
        if (error != null) {
            GameClass.HandleError(error, true);
        }
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Null or unrecognised strings fall to INVALID.
    /// </summary>
    private DailyRewardType GetDailyRewardType(string inPrizeString) {

        switch (inPrizeString) {
            case AGILITY_BOOST_ID:
                    return DailyRewardType.AGILITY_BOOST;

            case SPEED_BOOST_ID:
                    return DailyRewardType.SPEED_BOOST;

            case ALL_BOOST_ID:
                    return DailyRewardType.ALL_BOOST;

            case PEARLS_ID:
                    return DailyRewardType.PEARLS;

            case GEMS_ID:
                    return DailyRewardType.GEMS;

            case MISSING_KOI_ID:
                    return DailyRewardType.MISSING_KOI;

            case MYSTERY_KOI_ID:
                    return DailyRewardType.MYSTERY_KOI;

            default:
                    return DailyRewardType.INVALID;
        }

    }

    private void ClaimTriggeredHandler() {
        PopupManagerClass.Obj.GetPopup(typeof(PopupClaimRewardsClass)).Show(DEFAULT_FADE_IN_TIME);
    }

    private Sprite GetSpriteByIndex(int inIndex) {
        // Loads the sprite named by the entry's image field from the zkassets bundle; Show checks
        // the result for null.
        return AssetBundleManager.LoadSprite("zkassets", _pondDailyLoginData[inIndex]["image"], false);
    }

    /// <summary>
    /// Singular text for a count of 1, otherwise the plural form with the count passed to Loc.T; 3
    /// pearls give the default "3 Pearls". The combined boost produces both lines, koi prizes
    /// ignore the count, and unknown prizes return null.
    /// </summary>
    private string GetTodaysRewardCount(int inIndex) {
        int count = _pondDailyLoginData[inIndex]["count"].AsInt;

        switch ((string)_pondDailyLoginData[inIndex]["prize"]) {
            case AGILITY_BOOST_ID:
                    return count == 1 ? Loc.T("1 Agility Boost", "IDS_ONE_AGILITY_BOOST") : Loc.T(count + " Agility Boosts", "IDS_MANY_AGILITY_BOOSTS", count.ToString());

            case SPEED_BOOST_ID:
                    return count == 1 ? Loc.T("1 Speed Boost", "IDS_ONE_SPEED_BOOST") : Loc.T(count + " Speed Boosts", "IDS_MANY_SPEED_BOOSTS", count.ToString());

            case ALL_BOOST_ID:
                    return count == 1 ? Loc.T("1 Agility Boost", "IDS_ONE_AGILITY_BOOST") + "\n" + Loc.T("1 Speed Boost", "IDS_ONE_SPEED_BOOST")
                                      : Loc.T(count + " Agility Boosts", "IDS_MANY_AGILITY_BOOSTS", count.ToString()) + "\n" + Loc.T(count + " Speed Boosts", "IDS_MANY_SPEED_BOOSTS", count.ToString());

            case PEARLS_ID:
                    return count == 1 ? Loc.T("1 Pearl", "IDS_ONE_PEARL") : Loc.T(count + " Pearls", "IDS_MANY_PEARLS", count.ToString());

            case GEMS_ID:
                    return count == 1 ? Loc.T("1 Gem", "IDS_ONE_GEM") : Loc.T(count + " Gems", "IDS_MANY_GEMS", count.ToString());

            case MISSING_KOI_ID:
                    return Loc.T("Missing Koi", "IDS_MISSING_KOI");

            case MYSTERY_KOI_ID:
                    return Loc.T("New Collectors Koi", "IDS_NEW_COLLECTORS_KOI");

            default:
                    return null;
        }

    }

    /// <summary>
    /// Builds the detail string for the claim popup: the player's current totals for boosts and
    /// pearls, a not-found message for gems, and the prize id itself for koi prizes, which Show
    /// extends with the fish suffix. A null or unmatched prize gives "Value not found."
    /// </summary>
    private string GetTodaysRewardData(int inIndex) {

        var data = GameClass.Obj.GameData;
        string prizeString = _pondDailyLoginData[inIndex]["prize"];

        if (prizeString != null) {

            switch (prizeString) {
                case AGILITY_BOOST_ID:
                    return Loc.T("Current Agility Boosts: " + data.BoostAgility, "IDS_CURRENT_AGILITY_BOOSTS", data.BoostAgility.ToString());

                case SPEED_BOOST_ID:
                    return Loc.T("Current Speed Boosts: " + data.BoostSpeed, "IDS_CURRENT_SPEED_BOOSTS", data.BoostSpeed.ToString());

                case ALL_BOOST_ID:
                    return Loc.T("Current Agility Boosts: " + data.BoostAgility, "IDS_CURRENT_AGILITY_BOOSTS", data.BoostAgility.ToString())
                            + "\n" + Loc.T("Current Speed Boosts: " + data.BoostSpeed, "IDS_CURRENT_SPEED_BOOSTS", data.BoostSpeed.ToString());

                case PEARLS_ID:
                    return Loc.T("Current Pearls: " + data.PremiumCurrency, "IDS_CURRENT_PEARLS", data.PremiumCurrency.ToString());

                case GEMS_ID:
                    return _pondDailyLoginData[inIndex]["prize"] + " user value not found.";

                case MISSING_KOI_ID:
                case MYSTERY_KOI_ID:
                    return _pondDailyLoginData[inIndex]["prize"];
            }

        }

        return "Value not found.";
    }
    #endregion

}
