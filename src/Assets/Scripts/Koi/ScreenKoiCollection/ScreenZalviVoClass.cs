/*
 * Provides the about screen. Initialise localises its header, section labels and button captions.
 * Public handlers then open store listings, social pages and websites through the
 * lib.utils.OpenURL helpers, or push the Credits screen. Apart from the serialized UI references
 * it keeps no state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using lib.locale;

public class ScreenZalviVoClass : ScreenPanelBaseClass
{
	private const string ZK1_GOOGLE_PLAY_STORE_APP_ID = "<sequel-google-play-app-id>";
	private const string ZEN_KOI_2_URL = "market://details?id=<sequel-google-play-app-id>";

	private const string MONSTER_CANDY_GOOGLE_PLAY_STORE_APP_ID = "<other-game-google-play-app-id>";
	private const string MONSTER_CANDY_URL = "market://details?id=<other-game-google-play-app-id>";

	/// <summary>
	/// Social entries are stored as user names and page ids, not full links; the OpenURL helpers
	/// below take those values.
	/// </summary>
	private const string ZALVIVO_GAMES_YOUTUBE_USER_NAME = "ExampleStudioChannel";
	private const string ZALVIVO_GAMES_FACEBOOK_PAGE_ID = "<studio-facebook-page-id>";
	private const string ZALVIVO_GAMES_WEBSITE_URL = "https://www.studio.example";

	private const string ZENKOI_TWITTER_USER_NAME = "ExamplePond";
	private const string ZENKOI_INSTAGRAM_USER_NAME = "examplepond";
	private const string ZENKOI_WEBSITE_URL = "https://www.pond.example";
	private const string ZENKOI_FACEBOOK_PAGE_ID = "<game-facebook-page-id>";

	private const string TERMS_OF_SERVICE_URL = "https://www.studio.example/terms-of-service/";
	private const string PRIVACY_POLICY_URL = "https://www.studio.example/privacy-policy/";

	[SerializeField]
	protected Text _moreGamesLabel = null;
	[SerializeField]
	protected Text _ourSocialLabel = null;
	[SerializeField]
	protected Text _meetTheTeamLabel = null;
	[SerializeField]
	protected Text _termsOfServiceLabel = null;

	[SerializeField]
	protected Button _developerCreditsButton = null;
	/// <summary>
	/// Index 0 receives the Privacy caption and index 1 the Terms caption, so the list needs at
	/// least two buttons or Initialise throws ArgumentOutOfRangeException.
	/// </summary>
	[SerializeField]
	protected List<Button> _legalButtonGroup = null;

	protected override void Initialise()
	{
		_headerTitle = Loc.T("About ZalviVo Games", "IDS_ZALVIVO_GAMES_TITLE");

		base.Initialise();

		_moreGamesLabel.text = Loc.T("More games from ZalviVo!", "IDS_ZALVIVO_MORE_GAMES");
		_ourSocialLabel.text = Loc.T("Our social channels & website", "IDS_ZALVIVO_OUR_SOCIAL_CHANNELS");
		_meetTheTeamLabel.text = Loc.T("Meet the team behind Zen Koi!", "IDS_ZALVIVO_MEET_THE_TEAM");
		_termsOfServiceLabel.text = Loc.T("Please read our Terms of Service", "IDS_ZALVIVO_TERMS_OF_SERVICE");

		// GetComponentInChildren returns the first active Text found on the button or its
		// descendants, so each button needs one.
		_developerCreditsButton.GetComponentInChildren<Text>().text = Loc.T("Credits", "IDS_ZALVIVO_DEVELOPER_CREDITS");
		_legalButtonGroup[0].GetComponentInChildren<Text>().text = Loc.T("Privacy", "IDS_ZALVIVO_PRIVACY_BUTTON");
		_legalButtonGroup[1].GetComponentInChildren<Text>().text = Loc.T("Terms", "IDS_ZALVIVO_TERMS_BUTTON");
	}

	#region game banner button handlers

	public void ZenKoi2BannerHandler()
	{
		lib.utils.OpenURL.OpenURLScheme(ZEN_KOI_2_URL);
	}

	public void BadCandyBannerHandler()
	{
		lib.utils.OpenURL.OpenURLScheme(MONSTER_CANDY_URL);
	}
	#endregion

	#region social button handlers
	public void TwitterButtonHandler()
	{
		lib.utils.OpenURL.OpenTwitterUserPage(ZENKOI_TWITTER_USER_NAME);
	}

	public void InstagramButtonHandler()
	{
		lib.utils.OpenURL.OpenInstagramUserPage(ZENKOI_INSTAGRAM_USER_NAME);
	}

	public void FacebookButtonHandler()
	{
		lib.utils.OpenURL.OpenFacebookPage(ZENKOI_FACEBOOK_PAGE_ID);
	}

	public void ZalviVoButtonHandler()
	{
		lib.utils.OpenURL.OpenURLScheme(ZALVIVO_GAMES_WEBSITE_URL);
	}
	#endregion

	#region legal button handlers

	public void CreditsButtonHandler()
	{
		// Credits goes onto the navigator stack above this screen instead of opening an external
		// link.
		GameController.Obj.screenNavigator.Push("Credits");
	}

	public void PrivacyPolicyButtonHandler()
	{

		lib.utils.OpenURL.OpenURLScheme(PRIVACY_POLICY_URL);
	}

	public void TermsOfServiceButtonHandler()
	{
		lib.utils.OpenURL.OpenURLScheme(TERMS_OF_SERVICE_URL);
	}
	#endregion
}
