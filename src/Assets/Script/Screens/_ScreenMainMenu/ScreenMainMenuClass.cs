/*
 * Runs the main menu panel. Each time it is activated, it asks the game data for a current fish if
 * there is none, shows that fish and its level gauge, and recomputes the notification badges.
 * Initialise runs its setup once: it localizes every label, makes each rippling button push a
 * named screen onto the navigator, and sets the ranking footer. The ranking button is refreshed
 * right away and again whenever Facebook or game services connect or disconnect.
 * RankingButtonTriggered goes to the Facebook ranking, the platform leaderboard, or a Facebook
 * connect prompt, in that order of preference.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using lib.locale;

using lib.utils;

public class ScreenMainMenuClass : ScreenPanelBaseClass
{

	[SerializeField] private LevelGaugeClass _levelGauge;
	[SerializeField] private FishAnimationClass _fish;
	[SerializeField] private Text _youAreNowPlayingWithLabel;
	[SerializeField] private Text _fishNameLabel;
	[SerializeField] private Text _redDotInboxText;
	[SerializeField] private Text _redDotEggsText;
	[SerializeField] private Text _redDotFishCollectionText;
	[SerializeField] private Text _redDotDragonCollectionText;
	[SerializeField] private Text _redDotAchievementsText;
	[SerializeField] private Image _redDotHelp;
	[SerializeField] private Image _redDotInbox;
	[SerializeField] private Image _redDotEggs;
	[SerializeField] private Image _redDotFishCollection;
	[SerializeField] private Image _redDotDragonCollection;
	[SerializeField] private Image _redDotShop;
	[SerializeField] private Image _redDotAchievements;

	[SerializeField] private RipplingButtonClass _toPondButton;
	[SerializeField] private RipplingButtonClass _myKoiButton;
	[SerializeField] private RipplingButtonClass _collectionsButton;
	[SerializeField] private RipplingButtonClass _shopButton;
	[SerializeField] private RipplingButtonClass _eggsButton;
	[SerializeField] private RipplingButtonClass _achievementsButton;
	[SerializeField] private RipplingButtonClass _dragonsButton;


	[SerializeField] private Text _myKoiText;
	[SerializeField] private Text _collectionsText;
	[SerializeField] private Text _shopText;
	[SerializeField] private Text _eggsText;
	[SerializeField] private Text _achievementsText;
	[SerializeField] private Text _dragonsText;

	[SerializeField] private Text _footerSettingsText;
	[SerializeField] private Text _footerHelpText;
	[SerializeField] private Text _footerInboxText;
	[SerializeField] private Text _footerRankingNormalText;
	[SerializeField] private Text _footerRankingGpgText;
	[SerializeField] private Text _footerNewsText;
	[SerializeField] private Text _footerZalvivoText;

	[Header("RankingButtons")]
	[SerializeField] private Button _normalRankingButton;
	[SerializeField] private Button _gpgRankingButton;
	[SerializeField] private Button _amzRankingButton;

	public override void SetActive(bool inActive)
	{
		// The flag is a local set to true, so the start and end markers are written on every call,
		// activating or not.
		bool profiling = true;
		if (profiling)
			Common.OutputAppendText("ScreenMainMenuClass.cs::SetActive(" + inActive + "):Start", 134217728u);

		// The base class handles activation before this method fills in the fish and badges.
		base.SetActive(inActive);

		if (inActive)
		{
			// make sure we have a fish so it doesn't crash like the old days
			GameDataClass gameData = GameClass.Obj != null ? GameClass.Obj.GameData : null;
			if (gameData != null) { gameData.UpdateCurrentFishIfNone(); }

			// If there is still no current fish, the fish animation, name label and gauge keep
			// whatever they showed before.
			GeneticsClass fish = GameClass.Obj.GameData.CurrentPondFish;
			if (fish != null)
			{
				// The two boost flags are true when GetBoostSeconds for index 0 or 1 is nonzero.
				_fish.Initialise(fish.SkinPatternIndex, fish.ColourBaseIndex, fish.ColourSpotIndex, (fish.GetBoostSeconds(0) != 0), (fish.GetBoostSeconds(1) != 0), true, 0);
				_fish.ScaleByLevel(fish.Level, 0.8f);
				_fishNameLabel.text = fish.DisplayName;
				_levelGauge.genetics = fish;		
			}

			// Badges are recomputed only here, on activation, so changes made while the menu stays
			// active are not shown until it is activated again.
			UpdateRedDots();
		}

		if (profiling)
			Common.OutputAppendText("ScreenMainMenuClass.cs::SetActive(" + inActive + "):End", 134217728u);
	}

	protected override void Initialise()
	{
		bool profiling = true;
		if (profiling)
			Common.OutputAppendText("ScreenMainMenuClass.cs::Initialise:Start", 134217728u);

		_headerTitle = Loc.T("Menu", "IDS_MENU");
		base.Initialise();

		// Navigation waits for RippleEndEvent, so each screen is pushed only after its button's
		// ripple ends, not on the press itself.
		_toPondButton.RippleEndEvent = delegate
		{
			GameController.Obj.screenNavigator.Push("Pond");
		};

		_myKoiButton.RippleEndEvent = delegate () { GameController.Obj.screenNavigator.Push("FishList"); };
		_eggsButton.RippleEndEvent = delegate () { GameController.Obj.screenNavigator.Push("EggList"); };
		_collectionsButton.RippleEndEvent = delegate () { GameController.Obj.screenNavigator.Push("CollectionPatterns"); };
		_dragonsButton.RippleEndEvent = delegate () { GameController.Obj.screenNavigator.Push("DragonsPatterns"); };
		_shopButton.RippleEndEvent = delegate () { GameController.Obj.screenNavigator.Push("Shop"); };
		_achievementsButton.RippleEndEvent = delegate () { GameController.Obj.screenNavigator.Push("Awards"); };

		_youAreNowPlayingWithLabel.text = Loc.T("You are now playing with", "IDS_YOU_ARE_NOW_PLAYING");
		_myKoiText.text = Loc.T("My Koi", "IDS_MY_KOI");
		_collectionsText.text = Loc.T("Collection", "IDS_COLLECTION");
		_shopText.text = Loc.T("Shop", "IDS_SHOP");
		_eggsText.text = Loc.T("Eggs", "IDS_EGGS");
		_achievementsText.text = Loc.T("Awards", "IDS_ACHIEVEMENTS");
		_dragonsText.text = Loc.T("Dragons", "IDS_DRAGONS");

		_footerSettingsText.text = Loc.T("Settings", "IDS_SETTINGS");
		_footerHelpText.text = Loc.T("Help", "IDS_HELP");
		_footerInboxText.text = Loc.T("Inbox", "IDS_INBOX");
		// Both ranking labels get the same text because UpdateRankingButton shows only one of the
		// two ranking buttons at a time.
		_footerRankingNormalText.text = _footerRankingGpgText.text = Loc.T("Ranking", "IDS_RANKING");
		_footerNewsText.text = Loc.T("News", "IDS_NEWS");
		_footerZalvivoText.text = Loc.T("ZalviVo", "IDS_ZALVIVO");

		_levelGauge.UpdateAfter = 0.4f;

		if (profiling)
			Common.OutputAppendText("ScreenMainMenuClass.cs::Initialise:End", 134217728u);
		// This first call sets the correct ranking button before any connection event has fired.
		UpdateRankingButton(this, EventArgs.Empty);

		// These handlers are added each time Initialise runs, and this class never removes them.
		FacebookClass.Obj.FacebookConnectedHandler += UpdateRankingButton;
		FacebookClass.Obj.FacebookDisconnected += UpdateRankingButton;
		GameServicesClass.ServiceConnectedEvent += UpdateRankingButton;
		GameServicesClass.ServiceDisconnectedEvent += UpdateRankingButton;
	}

	protected void UpdateRankingButton(object sender, EventArgs e)
	{
		// For example, if Facebook is connected the normal button shows even when game services
		// are authenticated; only when Facebook is not connected and game services are
		// authenticated does the game-services button show.
		bool gpgRanking = !FacebookClass.Obj.Connected && GameServicesClass.Authenticated;
		_gpgRankingButton.gameObject.SetActive(gpgRanking);
		_normalRankingButton.gameObject.SetActive(!gpgRanking);
	}

	public void RankingButtonTriggered()
	{
		// always go to the facebook ranking first (better social etc)
		if (!FacebookClass.Obj.Connected)
		{
			// Without Facebook, an authenticated game-services user gets the platform leaderboard
			// and returns early. Anyone else gets a yes/no prompt whose yes calls
			// FacebookClass.Obj.Connect.
			if (GameServicesClass.Authenticated)
			{
				Social.ShowLeaderboardUI();
				return;
			}

			// otherwise, let the user connnect to FB if they want to
			AlertManager.ShowAlertYesNo(Loc.T("You need to connect to Facebook to view ranking. Connect now?", "IDS_ADD_FRIENDS_FACEBOOK_CONNECT"), null, AlertClass.Type.ALERT_INFO, FacebookClass.Obj.Connect);
		}else{
			// With Facebook connected, the in-game Ranking screen opens, even if game services are
			// also authenticated.
			GameController.Obj.screenNavigator.Push("Ranking");
		}

	}

	
	private void UpdateRedDots()
	{
		GameDataClass gameData = GameClass.Obj.GameData;
		// The value stays null when no egg badge is needed, and null hides the badge.
		string redDotValue = null;
		// If EggList is null, the egg badge is not touched and keeps its previous state.
		if (_eggsText != null && gameData.EggList != null)
		{
			// Eight or more eggs always shows "!". For example, 8 eggs with 2 ready shows "!", 5
			// eggs with 2 ready shows "2", and 5 eggs with none ready hides the badge.
			if (gameData.EggList.Count >= 8)
			{
				redDotValue = "!";
			}
			else
			{
				int numReadyEggs = gameData.NumberOfReadyEggs();
				if (numReadyEggs > 0)
				{
					redDotValue = numReadyEggs.ToString();
				}
			}

			if (redDotValue != null)
			{
				_redDotEggs.gameObject.SetActive(true);
				_redDotEggsText.text = redDotValue;
			}
			else
			{
				_redDotEggs.gameObject.SetActive(false);
			}
		}

		// The help badge has no count; it is only shown or hidden.
		if (_footerHelpText != null && GameClass.Obj.FlagNewSupportMessages)
		{
			_redDotHelp.gameObject.SetActive(true);
		}
		else
		{
			_redDotHelp.gameObject.SetActive(false);
		}

		if (_footerInboxText != null && gameData.NewGift && gameData.Inbox.length > 0)
		{
			_redDotInbox.gameObject.SetActive(true);
			// Counts above 9 become "!", so the badge always shows a single character. For
			// example, 12 gifts shows "!" and 3 shows "3".
			_redDotInboxText.text = gameData.Inbox.length > 9 ? "!" : gameData.Inbox.length.ToString();
		}
		else
		{
			_redDotInbox.gameObject.SetActive(false);
		}

		if (_collectionsText != null && gameData.CollectionsRecentlyCompleted != null && gameData.CollectionsRecentlyCompleted.Count > 0)
		{
			_redDotFishCollection.gameObject.SetActive(true);
			_redDotFishCollectionText.text = gameData.CollectionsRecentlyCompleted.Count > 9 ? "!" : gameData.CollectionsRecentlyCompleted.Count.ToString();
		}
		else
		{
			_redDotFishCollection.gameObject.SetActive(false);
		}

		if (_dragonsText != null && gameData.DragonCollectionsRecentlyCompleted != null && gameData.DragonCollectionsRecentlyCompleted.Count > 0)
		{
			_redDotDragonCollection.gameObject.SetActive(true);
			_redDotDragonCollectionText.text = gameData.DragonCollectionsRecentlyCompleted.Count > 9 ? "!" : gameData.DragonCollectionsRecentlyCompleted.Count.ToString();
		}
		else
		{
			_redDotDragonCollection.gameObject.SetActive(false);
		}

		if (_shopText != null)
		{
			// If _redDotShop is null, neither branch runs; otherwise the badge mirrors
			// SpecialOffersRedDotVisible.
			if (_redDotShop != null && gameData.SpecialOffersRedDotVisible)
			{
				_redDotShop.gameObject.SetActive(true);
			}
			else if (_redDotShop != null && !gameData.SpecialOffersRedDotVisible)
			{
				_redDotShop.gameObject.SetActive(false);
			}
		}

		if (_achievementsText != null && gameData.GetAchievementsRecentlyUnlocked() > 0) {
			// The value is treated as a bit mask and the badge counts its set bits. For example,
			// 0b1011 gives 3, and ten or more set bits show "!".
			int numAchievementsRecentlyUnlocked = Common.NumberOfSetBits((uint)gameData.GetAchievementsRecentlyUnlocked());
			_redDotAchievements.gameObject.SetActive(true);
			_redDotAchievementsText.text = numAchievementsRecentlyUnlocked > 9 ? "!" : numAchievementsRecentlyUnlocked.ToString();
		} else {
			_redDotAchievements.gameObject.SetActive(false);
		}
	}

}
