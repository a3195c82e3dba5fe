/*
 * Shows the outcome of a claimed daily reward: either an animated koi labelled with the fish name,
 * or the reward image with its text and count, plus tomorrow's reward. TrySetRewardInfo fills
 * these views. It has to run before the first Show for the sparkle flag to count, because
 * Initialise reads that flag only once. When its fade in completes, it hides the daily rewards
 * popup without a fade.
 */
using UnityEngine;
using UnityEngine.UI;

using lib.locale;




public class PopupClaimRewardsClass : PopupBaseClass {

    [SerializeField] private Animator _rayEffect;
    [SerializeField] private PulsingButtonClass _continueButton;
    [SerializeField] private Image _todaysRewardImage;
    [SerializeField] private FishAnimationClass _uiKoi;
    [SerializeField] private Text _todaysRewardText;
    [SerializeField] private Text _todaysRewardCountText;
    [SerializeField] private Text _tomorrowsRewardLabel;
    [SerializeField] private RewardsObjectClass _tomorrowsRewardObject;

    private bool _rayEffectHasSparkles;

    protected override void Initialise() {
        base.Initialise();
        // Clip 3 when TrySetRewardInfo has set the mystery koi flag, otherwise 2; once set, the
        // flag is never cleared.
        _rayEffect.SetInteger("animClip", _rayEffectHasSparkles ? 3 : 2);
        _title.text = Loc.T("Congratulations!", "IDS_CONGRATULATIONS_LABEL");
        _subtitle.text = Loc.T("You have been rewarded", "IDS_CLAIMED_REWARDS_DESCRIPTION");
        _tomorrowsRewardLabel.text = Loc.T("Tomorrow's Reward", "IDS_TOMORROWS_REWARD");

        _continueButton.GetComponentInChildren<Text>(true).text = Loc.T("Continue", "IDS_CONTINUE");
        // Continue closes through the same handler as the close button.
        _continueButton.onClick.AddListener(CloseButtonHandler);
        _continueButton.SetPulsing(true);
    }

    public override void StartHide(float inFadeTime = BACKGROUND_FADE_OUT_TIME) {
        // The koi view is switched off as soon as hiding starts, before the fade runs.
        _uiKoi.gameObject.SetActive(false);
        base.StartHide(inFadeTime);
    }

    protected override void OnFadeInComplete() {
        base.OnFadeInComplete();
        PopupManagerClass.Obj.GetPopup(typeof(PopupDailyRewardsClass)).HideImmediate();
    }

    public bool TrySetRewardInfo(DailyRewardType inType, Sprite inTodaysSprite, string inTodaysText, string inTodaysRewardInfo, Sprite inTomorrowsSprite, DailyRewardsRarity inTomorrowsRarity ) {
        bool ret = true;
        bool isMysteryKoi = inType == DailyRewardType.MYSTERY_KOI;

        if (inType == DailyRewardType.MISSING_KOI || isMysteryKoi) {

            // The fish id is the text after the last underscore, so "koi_5" gives "5". With no
            // underscore, as in "koi", LastIndexOf returns -1 and the whole string is used.
            string fishId = inTodaysRewardInfo.Substring(inTodaysRewardInfo.LastIndexOf('_') + 1);

            // On failure, today's views are left as they were and false is returned, but
            // tomorrow's reward is still set below.
            if(!_uiKoi.TryInitialise(fishId, true)) {
                ret = false;
            } else {

                if (isMysteryKoi) {
                    _rayEffectHasSparkles = true;
                }

                _uiKoi.gameObject.SetActive(true);
                _todaysRewardImage.gameObject.SetActive(false);
                _todaysRewardCountText.gameObject.SetActive(false);
                _todaysRewardText.text = FishNamesClass.Name(fishId);
            }

        } else {
            _uiKoi.gameObject.SetActive(false);
            _todaysRewardImage.gameObject.SetActive(true);
            _todaysRewardCountText.gameObject.SetActive(true);

            _todaysRewardImage.sprite = inTodaysSprite;
            _todaysRewardText.text = inTodaysText;
            _todaysRewardCountText.text = inTodaysRewardInfo;
        }

        _tomorrowsRewardObject.SetData(inTomorrowsSprite, inTomorrowsRarity);

        return ret;
    }

}
