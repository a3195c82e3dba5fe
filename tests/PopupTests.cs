using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// Popups: each popup opened where the running game opens it, and each of its buttons to its result.
[Collection("Game")]
public class PopupTests
{
	public PopupTests(GameFixture inFixture)
	{
		// the new player's first life (the starter koi breed the first koi) ends with the player's own koi in the pond
		Assert.True(GameFixture.RunUntil(() => PondClass.Obj.Fish is PlayerFishClass && AndroidBackButtonHandler.IsBackButtonEnabled, 60), Log());
	}

	static GameDataClass Data { get { return GameClass.Obj.GameData; } }
	static PlayerClass Player { get { return GameFixture.Server.GetPlayer(GameFixture.DeviceId); } }
	static ScreenNavigator Nav { get { return GameController.Obj.screenNavigator; } }

	// the first start of a new day brings the server's login string; the daily reward popup shows today's reward, Claim opens the claimed reward and Continue closes it.
	[Fact]
	public void PopupDailyRewardShownAtStartAndClaimed()
	{
		int pearls = Player.Pearls;
		PopupBaseClass daily = StartNewDay(0);
		Assert.Equal(pearls + 1, Player.Pearls);
		Assert.Equal(pearls + 1, Data.PremiumCurrency);
		Assert.Equal("1 Pearl", Get<Text>(daily, "_todaysRewardLabel").text);
		Assert.Equal("6/7", Get<Text>(daily, "_weeklyDaysLeftText").text);
		Assert.Equal("29/30", Get<Text>(daily, "_monthlyDaysLeftText").text);

		Tap(daily, "_claimButton");
		PopupBaseClass claim = PopupManagerClass.Obj.GetPopup(typeof(PopupClaimRewardsClass));
		Assert.True(GameFixture.RunUntil(() => claim.gameObject.activeSelf && !daily.gameObject.activeSelf, 10), Log());
		Assert.Equal("1 Pearl", Get<Text>(claim, "_todaysRewardText").text);
		Assert.Equal("Current Pearls: " + (pearls + 1), Get<Text>(claim, "_todaysRewardCountText").text);
		Tap(claim, "_continueButton");
		Assert.True(GameFixture.RunUntil(() => !claim.gameObject.activeSelf, 10), Log());
		Assert.False(PondClass.Paused);
	}

	// the reward of the day in the streak (a koi prize shown as the koi), and tomorrow's reward marked special when it is the weekly one and mystery when it is the monthly one.
	[Theory]
	[InlineData(5, "1 Agility Boost\n1 Speed Boost", true, "Special")]
	[InlineData(6, "Missing Koi", false, null)]
	[InlineData(28, "5 Pearls", true, "Mystery")]
	public void PopupDailyRewardDayAndRarity(int inDay, string inToday, bool inTomorrowMarked, string inTomorrowLabel)
	{
		PopupBaseClass daily = StartNewDay(inDay);
		Assert.Equal(inToday, Get<Text>(daily, "_todaysRewardLabel").text);
		PopupClaimRewardsClass claim = (PopupClaimRewardsClass)PopupManagerClass.Obj.GetPopup(typeof(PopupClaimRewardsClass));
		RewardsObjectClass tomorrow = Get<RewardsObjectClass>(claim, "_tomorrowsRewardObject");
		Assert.Equal(inTomorrowMarked, Get<Image>(tomorrow, "_rewardBannerImage").gameObject.activeSelf);
		if (inTomorrowMarked) Assert.Equal(inTomorrowLabel, Get<Text>(tomorrow, "_rewardPeriodTypeLabel").text);
		bool koiPrize = inToday == "Missing Koi";
		Assert.Equal(koiPrize, Get<FishAnimationClass>(claim, "_uiKoi").gameObject.activeSelf);
		if (koiPrize)
		{
			KoiClass prize = Player.Inbox.Last().Koi;
			Assert.Equal(FishNamesClass.Name(prize.Skin + "~" + prize.Colour + "~" + prize.Spot), Get<Text>(claim, "_todaysRewardText").text);
		}
		Tap(daily, "_claimButton");
		Assert.True(GameFixture.RunUntil(() => claim.gameObject.activeSelf && !daily.gameObject.activeSelf, 10), Log());
		Tap(claim, "_continueButton");
		Assert.True(GameFixture.RunUntil(() => !claim.gameObject.activeSelf, 10), Log());
	}

	// the final symbol activated in the level unlock popup (CRAFT of its row); after the ascension the rewards popup gives the ascension's dragon points and pearls,
	// the dragon points unlock the first collector's pattern, and its popup leads to the collector's koi shop.
	[Fact]
	public void PopupLevelUnlockAscensionRewardsAndCollectorsPattern()
	{
		KoiClass stays = AscendingKoi(false);
		int pearls = Data.PremiumCurrency, fid = PondClass.Obj.Fish.Genetics.Fid;
		PondClass.Obj.GemCraftingButtonController.GemCraftingButton.onClick.Invoke();
		PopupLevelUnlockClass unlock = (PopupLevelUnlockClass)PopupManagerClass.Obj.GetPopup("LevelUnlock");
		Assert.True(Shown(unlock), Log());
		List<CraftPanelClass> rows = Get<List<CraftPanelClass>>(unlock, "_unlockEquationRowList");
		CraftPanelClass portalRow = rows.Last(r => r.gameObject.activeSelf);
		Assert.Equal("Activate", portalRow.CraftButton.name);
		portalRow.CraftButton.onClick.Invoke();
		Assert.True(GameFixture.RunUntil(() => !unlock.gameObject.activeSelf, 10), Log());

		PopupShareClass share = (PopupShareClass)PopupManagerClass.Obj.GetPopup("Share");
		SwimToThePortalUntil(() => IsShown(share));
		Tap(share, "_continueButton");
		PopupRewardsClass rewards = (PopupRewardsClass)PopupManagerClass.Obj.GetPopup("Rewards");
		Assert.True(Shown(rewards), Log());
		Assert.Equal(100, Data.DragonPoints);
		Assert.Equal(pearls + 5, Data.PremiumCurrency);
		// the server had the CRAFT of the symbol's row, then OPEN_PORTAL: the koi became a dragon
		Assert.True(GameFixture.RunUntil(() => Player.GetFish(fid) == null && Player.DragonPoints == 100, 5), Log());

		Tap(rewards, "_continueButton");
		PopupUnlockCollectorsPatternClass collectors = (PopupUnlockCollectorsPatternClass)PopupManagerClass.Obj.GetPopup(typeof(PopupUnlockCollectorsPatternClass));
		Assert.True(Shown(collectors), Log());
		Tap(collectors, "_yesButton");
		Assert.True(GameFixture.RunUntil(() => Nav.activeScreen.name == "Screen_ShopChooseCollectorsPattern", 10), Log());
		BackToThePond(stays);
	}

	// a koi accepted from the inbox completes its pattern's common colours: the server's CLAIM_FISH reply opens the rewards popup,
	// and the collection's reward (pearls and dragon points) is given on the client and the server.
	[Fact]
	public void PopupRewardsForACompletedCollection()
	{
		KoiClass gift = null;
		int fid = PondClass.Obj.Fish.Genetics.Fid;
		RefreshWith(() =>
		{
			Player.Collection[1] = 0x0F0F0F0E;	// every common colour of pattern 1 but base 0, spot 0
			gift = Player.GetFish(fid).Copy();
			gift.Fid = Player.NextFid++;
			gift.Skin = 1;
			gift.Colour = 0;
			gift.Spot = 0;
			Player.Inbox.Add(new InboxItemRecordClass { SenderUid = "LSG", Koi = gift });
			Player.InboxChanged = true;
			Player.FishSlots = Math.Max(Player.FishSlots, Player.Fish.Count + 1);
		});
		int pearls = Data.PremiumCurrency, points = Data.DragonPoints, serverPearls = Player.Pearls, serverPoints = Player.DragonPoints;
		Nav.Push("Inbox");
		Assert.True(GameFixture.RunUntil(() => !Nav.IsInTransition && Nav.activeScreen is ScreenInboxClass, 10), Log());
		ListItemInboxItemClass item = null;
		Assert.True(GameFixture.RunUntil(() => (item = Nav.activeScreen.GetComponentsInChildren<ListItemInboxItemClass>().FirstOrDefault(i => i.Data != null && ((ListItemDataInboxItemClass)i.Data).InboxItem.Genetics.Fid == gift.Fid)) != null, 5), Log());
		Tap(item, "_acceptButton");
		PopupBaseClass rewards = PopupManagerClass.Obj.GetPopup("Rewards");
		Assert.True(Shown(rewards, 10), Log());
		Assert.Equal(pearls + 3, Data.PremiumCurrency);
		Assert.Equal(points + 20, Data.DragonPoints);
		Assert.Equal(serverPearls + 3, Player.Pearls);
		Assert.Equal(serverPoints + 20, Player.DragonPoints);
		Tap(rewards, "_continueButton");
		Assert.True(GameFixture.RunUntil(() => !rewards.gameObject.activeSelf, 10), Log());
		Assert.Equal("Screen_FishList", Nav.activeScreen.name);
		BackToThePond(Player.GetFish(fid));
	}

	// a new egg from mating; Add to egg list keeps it, Hatch now buys its hatching (BUY|HCH) and the koi hatches, Release (confirmed) sends NUKE_EGG.
	[Theory]
	[InlineData("_addToEggListButton")]
	[InlineData("_hatchNowButton")]
	[InlineData("_releaseEggButton")]
	public void PopupNewEggKeptHatchedOrReleased(string inButton)
	{
		PopupNewEggClass popup = MateForNewEgg();
		EggDataClass egg = Data.NewEgg;
		Assert.NotNull(Player.GetEgg(egg.Egid));
		int pearls = Data.PremiumCurrency, eggs = Data.EggList.Count, fish = Player.Fish.Count, koi = Data.FishList.Count, price = egg.HatchNowCost;
		Tap(popup, inButton);
		if (inButton == "_releaseEggButton")
		{
			Assert.True(GameFixture.RunUntil(() => GameFixture.FindAlert("release egg") != null, 10), Log());
			GameFixture.FindAlert("release egg").PressButton("Yes");
			GameClass.Obj.CommunicationsTickHandler();	// the next tick
		}
		Assert.True(GameFixture.RunUntil(() => !popup.gameObject.activeSelf, 10), Log());
		Assert.Null(Data.NewEgg);
		switch (inButton)
		{
			case "_addToEggListButton":
				Assert.Equal(eggs + 1, Data.EggList.Count);
				Assert.Contains(Data.EggList, e => e.Egid == egg.Egid);
				Assert.NotNull(Player.GetEgg(egg.Egid));
				break;
			case "_hatchNowButton":
				Assert.Equal(pearls - price, Data.PremiumCurrency);
				Assert.True(GameFixture.RunUntil(() => Player.GetEgg(egg.Egid) == null && Player.Fish.Count == fish + 1, 5), Log());
				Assert.Equal(pearls - price, Player.Pearls);
				Assert.True(GameFixture.RunUntil(() => Data.FishList.Count == koi + 1, 10), Log());
				break;
			case "_releaseEggButton":
				Assert.Equal(eggs, Data.EggList.Count);
				Assert.True(GameFixture.RunUntil(() => Player.GetEgg(egg.Egid) == null, 5), Log());
				Assert.Equal(fish, Player.Fish.Count);
				break;
		}
	}

	// signed in with Google Play Games from the account login that Settings' Restore opens, the games kept under that account are listed (not one played
	// in the last 300 s); restoring one (confirmed) makes it this device's game on the server, and the game's refresh loads it.
	[Fact]
	public void PopupRestoreGameFromASocialAccount()
	{
		string account = "gpg-" + Guid.NewGuid().ToString("N").Substring(0, 8);
		PlayerClass kept = OtherDevicesGame(account, 3600);
		OtherDevicesGame(account, 100);
		Nav.Push("Settings");
		Assert.True(GameFixture.RunUntil(() => !Nav.IsInTransition && Nav.activeScreen is ScreenSettingsClass, 10), Log());
		ScreenSettingsClass settings = (ScreenSettingsClass)Nav.activeScreen;
		// signed out of both social accounts
		foreach (string toggle in new[] { "_facebookToggle", "_gameSocialPlatformToggle" })
		{
			if (Get<CustomToggleButton>(settings, toggle).IsOn) TapToggle(Get<CustomToggleButton>(settings, toggle));
		}
		EngineHost.SignInForTest(account);
		Tap(settings, "_restoreButton");
		PopupAccountLoginClass login = (PopupAccountLoginClass)PopupManagerClass.Obj.GetPopup(typeof(PopupAccountLoginClass));
		Assert.True(Shown(login), Log());
		TapToggle(Get<CustomToggleButton>(login, "_gameServicesToggle"));
		PopupRestoreGameClass restore = (PopupRestoreGameClass)PopupManagerClass.Obj.GetPopup(typeof(PopupRestoreGameClass));
		Assert.True(Shown(restore), Log());
		Assert.Equal(account, Player.GooglePlayUid);
		ListCollectionBaseClass list = Get<ListCollectionBaseClass>(restore, "_listCollection");
		Func<ListItemAccountClass[]> listed = () => list.GetComponentsInChildren<ListItemAccountClass>(true).Where(i => i.Data != null).ToArray();
		GameFixture.RunUntil(() => false, 0.5f);
		Assert.Equal(new[] { kept.Uid }, listed().Select(i => ((ListItemDataAccountClass)i.Data).Uid));

		Tap(listed()[0], "_listItemButton");
		Assert.True(GameFixture.RunUntil(() => GameFixture.FindAlert("Restore this game?") != null, 10), Log());
		PlayerFishClass old = PondClass.Obj.Fish;
		GameFixture.FindAlert("Restore this game?").PressButton("Yes");
		Assert.True(GameFixture.RunUntil(() => Player == kept && PondClass.Obj.Fish is PlayerFishClass && PondClass.Obj.Fish != old && !AlertManager.IsWaitingForServer, 20), Log());
		Assert.Equal(kept.Pearls, Data.PremiumCurrency);
		Assert.True(GameFixture.RunUntil(() => !restore.gameObject.activeSelf, 10), Log());
	}

	// the restore list keeps only the games last played more than 300 s ago (uid^dragon points^pearls^seconds since played, '~' between games).
	[Theory]
	[InlineData("n1^0^10^301", true)]
	[InlineData("n1^0^10^300", false)]
	[InlineData("n1^0^10^100~n2^5^20^299", false)]
	[InlineData("", false)]
	public void PopupRestoreGameListDropsGamesPlayedInTheLast300Seconds(string inList, bool inListed)
	{
		PopupRestoreGameClass.UpdateDataList(inList);
		Assert.Equal(inListed, PopupRestoreGameClass.HasData());
	}

	// after the ascension cutscene the share popup opens; Share hands the new dragon's picture and text to the device's share sheet and the popup stays.
	[Fact]
	public void PopupShareTheDragonAfterAscension()
	{
		KoiClass stays = AscendingKoi(true);
		GeneticsClass dragon = PondClass.Obj.Fish.Genetics;
		PopupShareClass share = (PopupShareClass)PopupManagerClass.Obj.GetPopup("Share");
		SwimToThePortalUntil(() => IsShown(share));
		int shares = NativeShare.Shares.Count;
		Tap(share, "_shareButton");
		Assert.True(GameFixture.RunUntil(() => NativeShare.Shares.Count == shares + 1, 10), Log());
		Assert.StartsWith("I have ascended a new " + FishNamesClass.Name(dragon.SkinPatternIndex, dragon.ColourBaseIndex, dragon.ColourSpotIndex) + " to become a dragon.", NativeShare.LastShare.Body);
		Assert.True(File.Exists(NativeShare.LastShare.FilePath));
		Assert.True(share.gameObject.activeSelf);
		// the ascension finished as the player does: Continue, past the rewards and the unlocked collector's pattern (No) to the koi list
		Tap(share, "_continueButton");
		PopupBaseClass rewards = PopupManagerClass.Obj.GetPopup("Rewards");
		Assert.True(Shown(rewards), Log());
		Tap(rewards, "_continueButton");
		PopupBaseClass collectors = PopupManagerClass.Obj.GetPopup(typeof(PopupUnlockCollectorsPatternClass));
		Assert.True(Shown(collectors), Log());
		Tap(collectors, "_noButton");
		Assert.True(GameFixture.RunUntil(() => Nav.activeScreen.name == "Screen_FishList" && PopupManagerClass.Obj.NumActivePopups == 0, 10), Log());
		BackToThePond(stays);
	}

	// Another device's game kept on the server under the Google Play account inAccount, last played inSecondsAgo, with 77 pearls and its koi past its first life.
	static PlayerClass OtherDevicesGame(string inAccount, int inSecondsAgo)
	{
		string device = "other-" + Guid.NewGuid().ToString("N");
		using (HttpClient http = new HttpClient())
		{
			http.GetStringAsync("http://127.0.0.1:" + GameFixture.Port + "/Carpe/GetGameStartData.php?var1=" + device).Wait();
		}
		PlayerClass game = GameFixture.Server.GetPlayer(device);
		game.GooglePlayUid = inAccount;
		game.Pearls = 77;
		game.Fish[0].Xp = 50;
		game.LastSeen = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds() - inSecondsAgo;
		return game;
	}

	static void TapToggle(CustomToggleButton inToggle)
	{
		PointerEventData pointer = new PointerEventData(EventSystem.current);
		inToggle.OnPointerDown(pointer);
		inToggle.OnPointerUp(pointer);
	}

	// The pond koi grown up, fast and agile on the server (and a free koi slot), the game's refresh; the partner of the next tick is chased until wooed (the koi steered
	// to it) and mated, the server's MATE reply gives the egg: the new egg popup opens.
	static PopupNewEggClass MateForNewEgg()
	{
		RefreshWith(() =>
		{
			KoiClass koi = Player.GetFish(PondClass.Obj.Fish.Genetics.Fid);
			koi.Xp = Math.Max(koi.Xp, 1000);
			koi.MaxVelocity = "0^10^10";
			koi.AgilityBonus = "0^10^10";
			Player.FishSlots = Math.Max(Player.FishSlots, Player.Fish.Count + 1);
		});
		// the next ticks: a partner the refresh sent away is spurned first, then a new one comes
		for (int i = 0; i < 4 && PondClass.Obj.PartnerFish == null; i++)
		{
			GameClass.Obj.CommunicationsTickHandler();
			GameFixture.RunUntil(() => PondClass.Obj.PartnerFish != null, 2);
		}
		PartnerFishClass partner = PondClass.Obj.PartnerFish;
		Assert.True(partner != null, Log());
		bool mating = GameFixture.RunUntil(() =>
		{
			if (PondClass.Obj.IsMating) return true;
			EngineHost.SetMouse(Camera.main.WorldToScreenPoint(new Vector3(partner.x, partner.y, 0)), true);
			return false;
		}, 90);
		EngineHost.SetMouse(Vector3.zero, false);
		Assert.True(mating, Log());
		PopupNewEggClass popup = (PopupNewEggClass)PopupManagerClass.Obj.GetPopup(typeof(PopupNewEggClass));
		Assert.True(Shown(popup, 30), Log());
		return popup;
	}

	// A second koi on the server at the last portal level (its final symbol activated or, with inActivated false, ready to activate), young (no partner comes) and fast,
	// played in the pond after the game's refresh; no dragon points yet, nor the first collector's pattern. Returns the koi that stays.
	static KoiClass AscendingKoi(bool inActivated)
	{
		KoiClass stays = null;
		RefreshWith(() =>
		{
			stays = Player.GetFish(PondClass.Obj.Fish.Genetics.Fid);
			KoiClass koi = stays.Copy();
			koi.Fid = Player.NextFid++;
			koi.Gems = LastPortalGems(inActivated);
			koi.Xp = 1;
			koi.MaxVelocity = "0^10^10";
			Player.Fish.Add(koi);
			Player.FishSlots = Math.Max(Player.FishSlots, Player.Fish.Count);
			Player.CurrentFid = koi.Fid;
			Player.DragonPoints = 0;
			Player.Collection[8] = 0;
		});
		return stays;
	}

	// The koi steered to the last portal symbol until inCondition (the ascension's popup).
	static void SwimToThePortalUntil(Func<bool> inCondition)
	{
		DecorationPondSymbolClass portal = DecoratorManagerClass.Obj.Symbols[PondClass.Obj.PondSizeIndex];
		bool done = GameFixture.RunUntil(() =>
		{
			if (inCondition()) return true;
			EngineHost.SetMouse(Camera.main.WorldToScreenPoint(new Vector3(portal.x, portal.y, 0)), !PondClass.Obj.IsAscending);
			return false;
		}, 120);
		EngineHost.SetMouse(Vector3.zero, false);
		PondClass pond = PondClass.Obj;
		Assert.True(done, "fish " + pond.Fish.x + "," + pond.Fish.y + " portal " + portal.x + "," + portal.y + " size " + pond.PondSizeIndex + " syms " + DecoratorManagerClass.Obj.Symbols.Count + " gems " + pond.Fish.Genetics.SVR_gems + " asc " + pond.IsAscending + " paused " + PondClass.Paused + " screen " + Nav.activeScreen.name + " popups " + PopupManagerClass.Obj.NumActivePopups + " alerts " + string.Join("|", AlertManager.CurrentAlerts.Select(a => a.Text)) + "\n" + Log());
	}

	static void BackToThePond(KoiClass inKoi)
	{
		RefreshWith(() => Player.CurrentFid = inKoi.Fid);
		PopupManagerClass.Obj.CloseAllPopupsImmediate();
		Nav.ResetStackToScreen("MainMenu");
		Nav.Push("Pond");
		Assert.True(GameFixture.RunUntil(() => !Nav.IsInTransition && PondClass.Obj.Fish != null && PondClass.Obj.Fish.Genetics.Fid == inKoi.Fid, 5), Log());
	}

	// GemsData's last level (8) as the koi's gem progress string: the final symbol activated, or the gems of its row collected.
	static string LastPortalGems(bool inActivated)
	{
		JsonArray rows = JsonNode.Parse(File.ReadAllText(Path.Combine(Path.GetDirectoryName(SourceFile()), "..", "data", "GemsData.json")))["8"].AsArray();
		string gems = "8-" + (inActivated ? 1 : 0);
		for (int r = 0; r < rows.Count; r++)
		{
			foreach (string key in new[] { "first", "second" })
			{
				if (rows[r][key] != null) gems += "^0-" + (!inActivated && r == rows.Count - 1 ? (int)rows[r][key]["count"] : 0);
			}
		}
		return gems;
	}

	// A new day of the login streak (day inDay, from 0) on the server, and the game's refresh: the daily reward popup opens.
	static PopupBaseClass StartNewDay(int inDay)
	{
		RefreshWith(() =>
		{
			Player.LastLoginDay = (int)(DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 86400) - 1;
			Player.LoginStreak = inDay - 1;
		});
		PopupBaseClass daily = PopupManagerClass.Obj.GetPopup(typeof(PopupDailyRewardsClass));
		Assert.True(Shown(daily), Log());
		return daily;
	}

	// The server's state changed by inEdit once the client's sessions are in, then the game's own refresh from the server. The pond koi is one past its first life
	// (a refresh of an untouched first koi replays the first-life breeding), so the refresh ends with it back in the pond.
	static void RefreshWith(Action inEdit)
	{
		GameClass.Obj.CommunicationsTickHandler();
		Assert.True(GameFixture.RunUntil(() => Data.SentSessionQueue.Count == 0, 10), Log());
		PlayerFishClass old = PondClass.Obj.Fish;
		GeneticsClass genetics = old == null ? null : old.Genetics;
		KoiClass koi = old == null ? null : Player.GetFish(genetics.Fid);
		if (koi != null) koi.Xp = Math.Max(koi.Xp, 1);
		inEdit();
		GameClass.Obj.RequestGameRefresh();
		Assert.True(GameFixture.RunUntil(() => PondClass.Obj.Fish != old && PondClass.Obj.Fish is PlayerFishClass && PondClass.Obj.Fish.Genetics != genetics && !AlertManager.IsWaitingForServer, 20), Log());
	}

	// A popup fully faded in (its buttons started).
	static bool IsShown(PopupBaseClass inPopup)
	{
		return inPopup.gameObject.activeSelf && inPopup.GetComponent<CanvasGroup>().alpha >= 1f;
	}

	static bool Shown(PopupBaseClass inPopup, float inSeconds = 5)
	{
		return GameFixture.RunUntil(() => IsShown(inPopup), inSeconds);
	}

	// A tap on a button of a shown popup or screen, a frame after it appeared (its buttons started).
	static void Tap(Component inOwner, string inButton)
	{
		EngineHost.RunFrames(1);
		Get<Button>(inOwner, inButton).onClick.Invoke();
	}

	static string Log()
	{
		return string.Join("\n", EngineHost.LogLines.TakeLast(40)) + "\nerror reports:\n" + string.Join("\n", GameFixture.Server.ErrorReports.Skip(1).TakeLast(5));
	}

	static string SourceFile([System.Runtime.CompilerServices.CallerFilePath] string inPath = null) { return inPath; }

	static T Get<T>(object inOwner, string inField)
	{
		for (Type t = inOwner.GetType(); t != null; t = t.BaseType)
		{
			System.Reflection.FieldInfo field = t.GetField(inField, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
			if (field != null) return (T)field.GetValue(inOwner);
		}
		throw new MissingFieldException(inOwner.GetType().Name, inField);
	}
}
