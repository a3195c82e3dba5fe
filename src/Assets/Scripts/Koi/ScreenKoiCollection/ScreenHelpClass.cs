/*
 * Sets up the help screen: Initialise stores the localised header title before the base
 * initialisation runs, then wires the forum, support and build-info buttons and fills each label
 * with localised text. SetActive shows or hides a red dot from a game-wide support-messages flag,
 * which the support button clears once the support popup is opened.
 */
using UnityEngine;
using UnityEngine.UI;
using lib.locale;

public class ScreenHelpClass : ScreenPanelBaseClass {
    private const string FACEBOOK_APP_PAGE_FB_ID = "<game-facebook-page-id>";

    [SerializeField] private Button _forumButton;
    [SerializeField] private Button _supportButton;

    [SerializeField] private Text _forumButtonText;
    [SerializeField] private Text _supportButtonText;
    [SerializeField] private Text _howToFeedYourKoiLabel;
    [SerializeField] private Text _tapOnFoodLabel;
    [SerializeField] private Text _koiFollowTargetLabel;
    [SerializeField] private Text _howToEatFasterLabel;
    [SerializeField] private Text _collectBoostsLabel;
    [SerializeField] private Text _whatAreGemsForLabel;
    [SerializeField] private Text _collectGemsLabel;
    [SerializeField] private Text _whatIsThePointOfThisGameLabel;
    [SerializeField] private Text _ascendYourKoiLabel;
    [SerializeField] private Image _redDotHelp;

    [SerializeField] private Text _buildInfoWarningLabel;
    [SerializeField] private Button _buildInfoButton;
    [SerializeField] private Text _buildInfoButtonText;

    public override void SetActive(bool inActive)
    {
        // The red dot is set from the flag on every call, both when the screen is activated and
        // when it is deactivated, so it always mirrors the flag's value at that moment.
        base.SetActive(inActive);

        if (GameClass.Obj.FlagNewSupportMessages)
        {
            _redDotHelp.gameObject.SetActive(true);
        }
        else
        {
            _redDotHelp.gameObject.SetActive(false);
        }
    }

    protected override void Initialise()
    {
        // The title is assigned before base.Initialise, so the base initialisation already sees
        // the localised header text when it runs.
        _headerTitle = Loc.T("Help", "IDS_HELP_HEADER");

        base.Initialise();

        _forumButton.onClick.AddListener(OnForumButtonTriggered);
        _supportButton.onClick.AddListener(OnSupportButtonTriggered);

        // Labels
        _forumButtonText.text = Loc.T("Forum", "IDS_HELP_FORUM");
        _supportButtonText.text = Loc.T("Support", "IDS_HELP_SUPPORT");
        _howToFeedYourKoiLabel.text = Loc.T("How to feed your koi?", "IDS_HELP_HOW_TO_FEED_YOUR_KOI");
        _tapOnFoodLabel.text = Loc.T("Tap on food to target", "IDS_HELP_TAP_ON_FOOD");
        _koiFollowTargetLabel.text = Loc.T("Koi will follow target", "IDS_HELP_KOI_FOLLOW_TARGET");
        _howToEatFasterLabel.text = Loc.T("How to eat at a faster rate?", "IDS_HELP_HOW_TO_EAT_FASTER");
        _collectBoostsLabel.text = Loc.T("Collect boosts to improve abilities", "IDS_HELP_COLLECT_BOOSTS");
        _whatAreGemsForLabel.text = Loc.T("What are the gems for?", "IDS_HELP_WHAT_ARE_GEMS_FOR");
        _collectGemsLabel.text = Loc.T("Collect gems to expand your pond", "IDS_HELP_COLLECT_GEMS");
        _whatIsThePointOfThisGameLabel.text = Loc.T("What is the point of this game?", "IDS_HELP_WHAT_IS_THE_POINT_OF_THIS_GAME");
        _ascendYourKoiLabel.text = Loc.T("Ascend your koi into a dragon and earn dragon points!", "IDS_HELP_ASCEND_YOUR_KOI");

        _buildInfoWarningLabel.text = Loc.T("Tap to copy the player ID below and paste it somewhere safe.", "IDS_BUILD_INFO_WARNING_LABEL");
        // Both the button's text and its tap handler come from static members of GameClass,
        // matching the warning label above that asks the player to tap and copy the ID.
        _buildInfoButtonText.text = GameClass.BuildInfo;
        _buildInfoButton.onClick.AddListener(GameClass.OnBuildInfoLabelTriggered);
    }

    private void OnForumButtonTriggered()
    {
        lib.utils.OpenURL.OpenFacebookPage(FACEBOOK_APP_PAGE_FB_ID);
    }

    private void OnSupportButtonTriggered()
    {
        // When the server is offline only an alert is shown and the flag is left set, so the red
        // dot stays visible.
        if (GameClass.Obj.ServerPhp.ServerIsOffline)
        {
            AlertManager.ShowAlertOk(Loc.T("There is no connection to the Server at the moment. Please try again when you have a connection.", "IDS_SUPPORT_NO_CONNECTION_MESSAGE"));
        }
        else
        {
            // The flag is cleared before the popup opens, but this handler does not touch the red
            // dot; it hides only on the next SetActive call.
            GameClass.Obj.FlagNewSupportMessages = false;
            PopupManagerClass.Obj.GetPopup("Support").GetComponent<PopupSupportClass>().Show();
        }
    }
}
