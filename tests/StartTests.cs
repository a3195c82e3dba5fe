using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GoogleMobileAds.Api;
using lib.locale;
using Prime31;
using UnityEngine;
using Xunit;

// Section A: start, server and save data, through the running game against the server stand-in (and, for the answers the stand-in never gives, a listener of this file).
[Collection("Game")]
public class StartTests
{
	public StartTests(GameFixture inFixture) { }

	const string CONNECT_TEXT = "Cannot connect to game server";
	const string CRASH_TEXT = "We've encountered an error";

	static GameDataClass Data { get { return GameClass.Obj.GameData; } }
	static PlayerClass Player { get { return GameFixture.Server.GetPlayer(GameFixture.DeviceId); } }

	// the ping gets no answer: the retry alert, and Retry pings again.
	[Fact]
	public void StartServerThatDoesNotAnswerShowsTheRetryAlertAndRetries()
	{
		bool failedEvent = false;
		EventHandler failed = (o, e) => failedEvent = true;
		using (StartListener listener = new StartListener((path, form) => null))
		{
			string root = SetRootUrl(listener.Url);
			GameClass.ServerInitialiseFailedEvent += failed;
			try
			{
				GameClass.Obj.ServerPhp.Initialise(ServerConnectResponseHandler());
				Assert.True(GameFixture.RunUntil(() => GameFixture.FindAlert(CONNECT_TEXT) != null, 20), "no retry alert");
				Assert.True(failedEvent);
				Assert.True(GameClass.Obj.ServerIsOffline);
				int pings = listener.Received("CDN/cache/VersionLookup.json").Count;
				Press(GameFixture.FindAlert(CONNECT_TEXT), "Retry");
				// Pings are counted before Retry is pressed, so only a new ping can meet this
				// condition.
				Assert.True(GameFixture.RunUntil(() => listener.Received("CDN/cache/VersionLookup.json").Count > pings && GameFixture.FindAlert(CONNECT_TEXT) != null, 20), "Retry did not ping again");
			}
			finally
			{
				SetRootUrl(root);
				GameClass.ServerInitialiseFailedEvent -= failed;
				CloseAlerts(CONNECT_TEXT);
				// Reset so that later tests do not start with the server marked as offline.
				GameClass.Obj.ServerPhp.ServerIsOffline = false;
			}
		}
	}

	// a minClientVersion above 1.10.9 (compared number by number) shows the endless update alert with the store link.
	[Fact]
	public void StartOutdatedClientShowsTheUpdateAlert()
	{
		const string UPDATE_TEXT = "Please download the newest version from the Google Play Store.";
		string lookup = File.ReadAllText(DataFile("cache/VersionLookup.json")).Replace("\"1.0.0\"", "\"1.10.10\"");
		using (StartListener listener = new StartListener((path, form) => path.EndsWith("VersionLookup.json") ? lookup : "result=ok"))
		{
			string root = SetRootUrl(listener.Url);
			try
			{
				GameClass.Obj.ServerPhp.Initialise(ServerConnectResponseHandler());
				Assert.True(GameFixture.RunUntil(() => GameFixture.FindAlert(UPDATE_TEXT) != null, 20), "no update alert");
				AlertClass alert = GameFixture.FindAlert(UPDATE_TEXT);
				Assert.Equal("New version available", alert.Note);
				Assert.True(PondClass.Paused);
				EngineHost.LastOpenedURL = null;
				Press(alert, "OK");
				Assert.Equal("market://details?id=air.com.rendatix.zenkoi.android", EngineHost.LastOpenedURL);
				// The update alert stays after OK, so a client this old can go no further.
				Assert.NotNull(GameFixture.FindAlert(UPDATE_TEXT));
			}
			finally
			{
				SetRootUrl(root);
				CloseAlerts(UPDATE_TEXT);
				PondClass.Paused = false;
			}
		}
	}

	// the device id is the Android id (no fallback, no platform error at start), the player is "n" + it, and a request carries var1/var2/var3.
	[Fact]
	public void StartRequestsCarryTheDeviceIdPlatformAndHash()
	{
		string deviceId = PlatformInterfaceClass.DeviceId;
		Assert.Matches("^[0-9a-f]{16}$", deviceId);
		Assert.False(PlayerPrefs.HasKey("lastResortIdKey"));
		Assert.Null(PlatformInterfaceClass.Error);
		Assert.Equal("n" + deviceId, PlatformInterfaceClass.Uid);
		Assert.Equal("n" + deviceId, Data.PlayerProfile.Uid);
		Assert.Equal("n" + deviceId, Player.Uid);

		Dictionary<string, string> form;
		using (StartListener listener = new StartListener((path, f) => "result=ok&friends=[]"))
		{
			string root = SetRootUrl(listener.Url);
			try
			{
				GameClass.Obj.ServerPhp.GetServerFriendsData();
			}
			finally
			{
				// The root is put back straight after the call. The test relies on the request
				// already carrying the listener's URL.
				SetRootUrl(root);
			}
			Assert.True(GameFixture.RunUntil(() => listener.Received("GetServerFriendsData.php").Count == 1, 10));
			form = listener.Received("GetServerFriendsData.php")[0];
		}
		Assert.Equal(deviceId, form["var1"]);
		Assert.Equal("Android", form["var2"]);
		Assert.Matches("^[0-9a-f]{32}$", form["var3"]);
		Assert.Equal(GameClass.Obj.ServerPhp.Hash, form["var3"]);
	}

	// a refresh asks GetGameStartData again and loads the server's state into GameDataClass.
	[Fact]
	public void StartRefreshRestoresTheGameStateFromTheServer()
	{
		PlayerClass player = Player;
		player.Pearls += 7;
		player.DragonPoints += 5;
		player.FishSlots += 1;
		RefreshAndWait(() => GameClass.Obj.RequestGameRefresh());

		Assert.Equal(player.Pearls, Data.PremiumCurrency);
		Assert.Equal(player.DragonPoints, Data.DragonPoints);
		Assert.Equal(player.FishSlots, Data.FishSlotCount);
		Assert.Equal(player.Flags, Data.PreferenceFlags);
		Assert.Equal(player.Fish.Select(f => f.Fid).OrderBy(f => f), Data.FishList.Select(f => f.Fid).OrderBy(f => f));
		Assert.Equal(player.CurrentFid, Data.CurrentPondFish.Fid);
		Assert.Same(Data.CurrentPondFish, PondClass.Obj.Fish.Genetics);
	}

	// the tick sends the closed sessions with their actions; the server applies them and its acknowledgement clears them.
	[Fact]
	public void StartTickSavesTheSessionsAndTheAcknowledgementClearsThem()
	{
		bool music = GameClass.Obj.FlagMusic;
		try
		{
			GameClass.Obj.FlagMusic = !music;
			int flags = Data.PreferenceFlags;
			GameClass.Obj.CommunicationsTickHandler();
			List<string> sent = Data.SentSessionQueue.Select(s => s.SessionId).ToList();
			Assert.NotEmpty(sent);
			Assert.True(GameFixture.RunUntil(() => !Data.SentSessionQueue.Any(s => sent.Contains(s.SessionId)), 20), "the sessions were not acknowledged");
			Assert.Subset(Player.Sessions, new HashSet<string>(sent));
			Assert.Equal(flags, Player.Flags);
		}
		finally
		{
			GameClass.Obj.FlagMusic = music;
		}
	}

	// a tick reply without result=, or with another seq, is reported to the server, shows the error alert, and OK refreshes the game.
	[Theory]
	[InlineData("<html>Service Unavailable</html>", "result= is missing")]
	[InlineData("result=ok&seq={wrongSeq}&sessions=", "ResponseSequence")]
	public void StartBadTickReplyIsReportedAndRefreshesTheGame(string inReply, string inReported)
	{
		int reports = GameFixture.Server.ErrorReports.Count;
		string root = null;
		// The wrong seq is the sent seq plus 7, e.g. 12 becomes 19, so it always differs from the
		// one the game expects.
		using (StartListener listener = new StartListener((path, form, body) => path.EndsWith("CommunicationsTick.php") ? inReply.Replace("{wrongSeq}", (uint.Parse(form["seq"]) + 7).ToString()) : PassOn(root, path, body)))
		{
			SendTickThrough(listener, out root);
			Assert.True(GameFixture.RunUntil(() => GameFixture.FindAlert(CRASH_TEXT) != null, 10), "no error alert");
		}
		// Reports from before this test are skipped. A report marked "(silent)" does not count,
		// because this error must be shown to the player.
		Assert.True(GameFixture.RunUntil(() => GameFixture.Server.ErrorReports.Skip(reports).Any(r => r.Contains(inReported) && !r.Contains("(silent)")), 10), "not reported");
		// After the bad reply, the fish list stays empty until the game is refreshed.
		Assert.Null(Data.FishList);
		RefreshAndWait(() => Press(GameFixture.FindAlert(CRASH_TEXT), "OK"));
		Assert.Equal(Player.Fish.Count, Data.FishList.Count);
	}

	// a French device gets the offline strings at once, then Carpe_fr.xml from the server through WWWCacheLoader.
	[Fact]
	public void StartFrenchDeviceLoadsItsTranslationsFromTheServer()
	{
		CultureInfo culture = CultureInfo.CurrentUICulture;
		FieldInfo loaded = typeof(Loc).GetField("_loadedForGetterSetterOnly", BindingFlags.NonPublic | BindingFlags.Static);
		try
		{
			CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
			Assert.Equal("fr", Loc.DetermineLanguage());
			OfflineLoc.Initialise();
			Assert.Equal("Réessayer", Loc.T("Retry", "IDS_RETRY"));
			Assert.Equal("?????", Loc.T("Quit Game?", "IDS_QUIT_GAME_TITLE"));

			// This field is private, so it is reset through reflection. Without the reset, Load
			// would see the file as already loaded.
			loaded.SetValue(null, false);	// as on a start: the language file is not loaded yet
			Loc.Load(GameClass.ProcessServerFileLoadResult);
			Assert.True(GameFixture.RunUntil(() => Loc.Loaded, 10), "Carpe_fr.xml not loaded");
			Assert.Equal("Quitter le jeu ?", Loc.T("Quit Game?", "IDS_QUIT_GAME_TITLE"));
			Assert.Equal("QUITTER LE JEU ?", Loc.TU("Quit Game?", "IDS_QUIT_GAME_TITLE"));
			Assert.True(File.Exists(Path.Combine(Application.temporaryCachePath, "NORRATRACache", "Carpe_fr.xml.v1")));
		}
		finally
		{
			CultureInfo.CurrentUICulture = culture;
			Loc.DetermineLanguage();
			OfflineLoc.Initialise();
			// The field is set back to loaded so that later tests do not fetch the language file
			// again.
			loaded.SetValue(null, true);
		}
		Assert.Equal("Quit Game?", Loc.T("Quit Game?", "IDS_QUIT_GAME_TITLE"));
	}

	// going to the background turns the sound off and flushes the sessions to the server at once; coming back turns it on again.
	[Fact]
	public void StartPauseFlushesTheSessionsToTheServer()
	{
		List<string> sent;
		EngineHost.SendApplicationPause(true);
		try
		{
			Assert.False(AudioClass.MusicOn);
			Assert.False(AudioClass.SoundOn);
			sent = Data.SentSessionQueue.Select(s => s.SessionId).ToList();
			Assert.NotEmpty(sent);
			Assert.True(GameFixture.RunUntil(() => sent.All(id => Player.Sessions.Contains(id)), 10), "the sessions did not reach the server");
		}
		finally
		{
			EngineHost.SendApplicationPause(false);
		}
		Assert.Equal(GameClass.Obj.FlagMusic, AudioClass.MusicOn);
		Assert.Equal(GameClass.Obj.FlagSound, AudioClass.SoundOn);
	}

	// a rewarded video that plays through shows the thank-you popup, earns the pearls and the server credits them from the session's claim.
	[Fact]
	public void StartRewardedVideoEarnsPearlsTheServerCredits()
	{
		PopupVideoAdWatchedClass popup = (PopupVideoAdWatchedClass)GameController.Obj.GetPopup(typeof(PopupVideoAdWatchedClass));
		int quantity = GameClass.Obj.GetItemDataPearls().Children.SelectMany(g => g.Children).First(i => i["type"].Value == "incentivisedAds")["quantity"].AsInt;
		int clientPearls = Data.PremiumCurrency;
		int serverPearls = Player.Pearls;
		RewardBasedVideoAd.Instance.LoadForTest();
		Assert.True(GameFixture.RunUntil(() => AdsManager.Obj.RewardVideoAvailable(), 5), "no video");
		AdsManager.Obj.TryShowRewardVideo();
		try
		{
			Assert.True(GameFixture.RunUntil(() => popup.gameObject.activeSelf, 5), "no thank-you popup");
			Assert.Equal(clientPearls + quantity, Data.PremiumCurrency);
			GameClass.Obj.CommunicationsTickHandler();
			Assert.True(GameFixture.RunUntil(() => Player.Pearls == serverPearls + quantity, 20), "the server did not credit the pearls");
		}
		finally
		{
			popup.StartHide();
		}
	}

	// a new egg schedules the ready notification at its hatch time (the last egg's, "all ready"); releasing it cancels it.
	[Fact]
	public void StartNewEggSchedulesItsReadyNotification()
	{
		PlayerClass player = Player;
		KoiClass koi = player.Fish[0];
		EggRecordClass egg = new EggRecordClass { Egid = player.NextEgid++, TriggerFishData = koi.ToFullString(), PartnerData = koi.ToFullString(), Created = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds() };
		player.Eggs.Add(egg);
		try
		{
			// A MATE egg the pond cannot show goes straight to the egg list (GameClass.ProcessMateAction).
			Data.AddEggToList(new EggDataClass(egg.Egid, egg.TriggerFishData, egg.PartnerData, egg.Created));
			int remaining = Data.GetEgg(egg.Egid).ClientSecondsRemainingUntilHatch;
			int latest = Data.EggList.Max(e => e.ClientSecondsRemainingUntilHatch);
			Assert.True(remaining > 0);
			AndroidNotificationConfiguration last = EtceteraAndroid.ScheduledNotifications.Last();
			// One second either side allows for the clock moving between the scheduling and this
			// read. The last notification is for the egg that hatches latest.
			Assert.InRange(last.secondsFromNow, latest - 1, latest + 1);
			Assert.Equal("Zen Koi", last.title);
			Assert.Equal("All your eggs are ready to hatch!", last.subtitle);
		}
		finally
		{
			player.Eggs.Remove(egg);
			if (Data.GetEgg(egg.Egid) != null) Data.DeleteEgg(egg.Egid);
		}
		// The notification list is only checked for empty when no egg at all is left.
		if (Data.EggList.Count == 0) Assert.Empty(EtceteraAndroid.ScheduledNotifications);
	}

	// the tick reply's flags, achievements, BOUGHT_FISH and CLAIM_FISH reach their handlers (the stand-in's own reply, with the field added; the stand-in's state is kept in step).
	[Fact]
	public void StartTickReplyFlagsMarkNewSupportMessages()
	{
		try
		{
			TickWithReplyField("flags", (Player.Flags | GameDataClass.NEW_SUPPORT_MESSAGES).ToString());
			Assert.True(GameClass.Obj.FlagNewSupportMessages);
		}
		finally
		{
			GameClass.Obj.FlagNewSupportMessages = false;
		}
	}

	// an achievement earned while signed in to Google Play Games reaches the sign-in service too
	[Fact]
	public void StartTickReplyAchievementsUnlockAndReward()
	{
		// This takes the first achievement not yet started. The reply sends it as the bit 1 <<
		// index, so the index has to stay below 32.
		int index = Enumerable.Range(0, GameClass.Obj.GameServicesData["achievements"].Count).First(i => Data.GetAchievementProgress(i) == 0f);
		string rewards = GameClass.Obj.GameServicesData["achievements"][index]["rewards"].Value;
		string googlePlayId = GameClass.Obj.GameServicesData["achievements"][index]["googlePlayGamesID"].Value;
		EngineHost.SignInForTest("gpg-achiever");
		GameServicesClass.Connect();
		// Waiting for an empty session queue makes sure the sign-in has reached the server before
		// the tick is sent.
		Assert.True(GameFixture.RunUntil(() => Player.GooglePlayUid == "gpg-achiever" && Data.SentSessionQueue.Count == 0, 10), "not signed in on the server");
		int pearls = Data.PremiumCurrency;
		int dragonPoints = Data.DragonPoints;
		try
		{
			TickWithReplyField("achievements", (1 << index).ToString());
		}
		finally
		{
			GameServicesClass.Disconnect();
		}
		Assert.Equal(100.0, Social.ReportedProgress[googlePlayId]);
		Assert.Equal(1f, Data.GetAchievementProgress(index));
		Assert.Equal(pearls + GameClass.Obj.PondData["rewards"][rewards]["pearls"].AsInt, Data.PremiumCurrency);
		Assert.Equal(dragonPoints + GameClass.Obj.PondData["rewards"][rewards]["d_points"].AsInt, Data.DragonPoints);
		Player.Achievements |= 1 << index;
		Player.Pearls += Data.PremiumCurrency - pearls;
		Player.DragonPoints += Data.DragonPoints - dragonPoints;
	}

	[Fact]
	public void StartTickReplyBoughtFishJoinsTheSlots()
	{
		PlayerClass player = Player;
		// A slot is added to both sides when the slots are full, so the bought fish has room to
		// join.
		if (Data.FishList.Count >= Data.FishSlotCount)
		{
			player.FishSlots++;
			Data.FishSlotCount++;
		}
		KoiClass koi = player.Fish[0].Copy();
		// The copy gets a new fid so it does not clash with the koi it came from.
		koi.Fid = player.NextFid++;
		koi.Xp = 0;
		koi.GiftCount = 0;
		player.Fish.Add(koi);
		try
		{
			TickWithReplyField("BOUGHT_FISH", "SLOTS|" + koi.ToFullString());
			GeneticsClass bought = Data.GetFish(koi.Fid);
			Assert.NotNull(bought);
			Assert.Equal(koi.Skin, bought.SkinPatternIndex);
		}
		finally
		{
			player.Fish.Remove(koi);
			if (Data.GetFish(koi.Fid) != null) Data.RemoveFishFromSlots(Data.GetFish(koi.Fid));
		}
	}

	[Fact]
	public void StartTickReplyClaimFishFailedShowsTheGiftAlert()
	{
		TickWithReplyField("CLAIM_FISH", "failed");
		AlertClass alert = GameFixture.FindAlert("There was a problem processing the gift");
		Assert.NotNull(alert);
		Press(alert, "OK");
	}

	// ---- helpers ----

	// Sends a tick through a listener that passes it on to the server stand-in and sets inKey=inValue in the stand-in's reply.
	static void TickWithReplyField(string inKey, string inValue)
	{
		// This is still null when the listener starts. SendTickThrough writes it through its out
		// parameter before the tick is sent, so the lambda reads the real root by the time a
		// request arrives.
		string root = null;
		using (StartListener listener = new StartListener((path, form, body) =>
		{
			string reply = PassOn(root, path, body);
			if (!path.EndsWith("CommunicationsTick.php")) return reply;
			List<string> fields = reply.Split('&').Where(f => !f.StartsWith(inKey + "=")).ToList();
			fields.Add(inKey + "=" + inValue);
			return string.Join("&", fields);
		}))
		{
			SendTickThrough(listener, out root);
			List<string> sent = Data.SentSessionQueue.Select(s => s.SessionId).ToList();
			// The sessions leave the queue only once the game has handled the tick reply. Leaving
			// the using block before that would stop the listener while the reply is still held.
			Assert.True(GameFixture.RunUntil(() => !Data.SentSessionQueue.Any(s => sent.Contains(s.SessionId)), 10), "no tick reply");
		}
	}

	// Points the game at the listener and sends a tick; once the listener has it, points the game back at the server stand-in (its root URL in outRoot) and lets the listener answer.
	static void SendTickThrough(StartListener inListener, out string outRoot)
	{
		// The gate is closed before the game is pointed here, so the tick's reply cannot arrive
		// before the root URL has been put back.
		inListener.Gate.Reset();
		outRoot = SetRootUrl(inListener.Url);
		try
		{
			GameClass.Obj.CommunicationsTickHandler();
			Assert.True(GameFixture.RunUntil(() => inListener.Received("CommunicationsTick.php").Count > 0, 10), "no tick sent");
		}
		finally
		{
			SetRootUrl(outRoot);
			inListener.Gate.Set();
		}
	}

	// A request the listener does not answer itself goes on to the server stand-in.
	static string PassOn(string inRoot, string inPath, string inBody)
	{
		return StartListener.Post(inRoot + inPath.Substring(inPath.LastIndexOf('/') + 1), inBody);
	}

	static string DataFile(string inName, [System.Runtime.CompilerServices.CallerFilePath] string inPath = null)
	{
		// CallerFilePath gives this source file's path at compile time, so the data folder is
		// found beside tests/ whatever the working directory.
		return Path.Combine(Path.GetDirectoryName(inPath), "..", "data", inName);
	}

	// Points the game's server interface at another root URL; returns the one it had.
	static string SetRootUrl(string inUrl)
	{
		FieldInfo field = typeof(ServerInterfaceClass).GetField("_rootUrl", BindingFlags.NonPublic | BindingFlags.Static);
		string old = (string)field.GetValue(null);
		field.SetValue(null, inUrl);
		return old;
	}

	// The handler the game gives ServerInterfaceClass.Initialise for its ping.
	static URLLoader.CallbackDelegate ServerConnectResponseHandler()
	{
		MethodInfo method = typeof(GameClass).GetMethod("ServerConnectResponseHandler", BindingFlags.NonPublic | BindingFlags.Instance);
		return (URLLoader.CallbackDelegate)Delegate.CreateDelegate(typeof(URLLoader.CallbackDelegate), GameClass.Obj, method);
	}

	static void Press(AlertClass inAlert, string inLabel)
	{
		int index = inAlert.Buttons.FindIndex(b => b.Text == inLabel);
		Assert.True(index >= 0, "no button " + inLabel + " on " + inAlert);
		// Buttons and ButtonObjects are read by the same index, so the two lists must stay in the
		// same order.
		inAlert.ButtonObjects[index].onClick.Invoke();
	}

	static void CloseAlerts(string inTextPart)
	{
		// FindAlert is asked again after each Destroy. This stops only once Destroy takes the
		// alert out of what FindAlert returns.
		for (AlertClass alert = GameFixture.FindAlert(inTextPart); alert != null; alert = GameFixture.FindAlert(inTextPart))
		{
			alert.Destroy();
		}
	}

	// Runs the game's refresh and waits until it has started the pond again (a player with only the first koi is shown the in-app purchase notice first).
	static void RefreshAndWait(Action inTrigger)
	{
		bool started = false;
		EventHandler handler = (o, e) => started = true;
		GameClass.Obj.StartGameEvent += handler;
		try
		{
			inTrigger();
			Assert.True(GameFixture.RunUntil(() =>
			{
				AlertClass notice = GameFixture.FindAlert("In-App Purchases");
				if (notice != null) Press(notice, "OK");
				// Done only once the start event has fired, no server wait is showing and the pond
				// has a fish. The event alone comes before the pond is ready.
				return started && !AlertManager.IsWaitingForServer && PondClass.Obj.Fish != null;
			}, 30), "the game did not start again:\n" + string.Join("\n", EngineHost.LogLines.TakeLast(40)));
		}
		finally
		{
			GameClass.Obj.StartGameEvent -= handler;
		}
	}
}

// A second tiny HTTP server on its own free loopback port: records each request's form and gives the answer the test chooses (null: closes without answering).
sealed class StartListener : IDisposable
{
	private readonly TcpListener _tcp;
	private readonly Func<string, Dictionary<string, string>, string, string> _answer;
	private readonly List<KeyValuePair<string, Dictionary<string, string>>> _requests = new List<KeyValuePair<string, Dictionary<string, string>>>();

	// While reset, answers wait (the test first points the game back at the server stand-in).
	public readonly ManualResetEventSlim Gate = new ManualResetEventSlim(true);

	public StartListener(Func<string, Dictionary<string, string>, string> inAnswer) : this((path, form, body) => inAnswer(path, form))
	{
	}

	public StartListener(Func<string, Dictionary<string, string>, string, string> inAnswer)
	{
		_answer = inAnswer;
		// Port 0 lets the system choose a free port, so several listeners never clash. Url reads
		// back the port it chose.
		_tcp = new TcpListener(IPAddress.Loopback, 0);
		_tcp.Start();
		Task.Run(AcceptLoop);
	}

	public string Url { get { return "http://127.0.0.1:" + ((IPEndPoint)_tcp.LocalEndpoint).Port + "/Carpe/"; } }

	public List<Dictionary<string, string>> Received(string inPathEnd)
	{
		lock (_requests)
		{
			return _requests.Where(r => r.Key.EndsWith(inPathEnd)).Select(r => r.Value).ToList();
		}
	}

	// Posts a form body as the game does, and returns the reply.
	public static string Post(string inUrl, string inBody)
	{
		using (System.Net.Http.HttpClient client = new System.Net.Http.HttpClient())
		{
			System.Net.Http.StringContent content = new System.Net.Http.StringContent(inBody, Encoding.UTF8, "application/x-www-form-urlencoded");
			return client.PostAsync(inUrl, content).Result.Content.ReadAsStringAsync().Result;
		}
	}

	public void Dispose()
	{
		// Opening the gate releases any reply still waiting. Stop makes the pending accept throw,
		// which ends AcceptLoop.
		Gate.Set();
		_tcp.Stop();
	}

	private async Task AcceptLoop()
	{
		while (true)
		{
			TcpClient client;
			try
			{
				client = await _tcp.AcceptTcpClientAsync();
			}
			catch (Exception)
			{
				return;
			}
			// Each connection is served on its own task, so a reply held by the gate does not stop
			// new connections from being accepted.
			_ = Task.Run(() => Serve(client));
		}
	}

	private void Serve(TcpClient inClient)
	{
		using (inClient)
		{
			try
			{
				NetworkStream stream = inClient.GetStream();
				List<byte> head = new List<byte>();
				// The header is read one byte at a time up to the blank line (CR LF CR LF), so no
				// body byte is taken into the header. If the stream ends first, nothing is
				// recorded or answered.
				while (head.Count < 4 || !(head[head.Count - 4] == '\r' && head[head.Count - 3] == '\n' && head[head.Count - 2] == '\r' && head[head.Count - 1] == '\n'))
				{
					int b = stream.ReadByte();
					if (b < 0) return;
					head.Add((byte)b);
				}
				string[] lines = Encoding.ASCII.GetString(head.ToArray()).Split("\r\n");
				string path = lines[0].Split(' ')[1].Split('?')[0];
				int length = 0;
				foreach (string line in lines)
				{
					// 15 is the length of "Content-Length:". Without that header the length stays
					// 0 and the form is empty.
					if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)) length = int.Parse(line.Substring(15).Trim());
				}
				byte[] body = new byte[length];
				for (int read = 0; read < length;)
				{
					int n = stream.Read(body, read, length - read);
					if (n <= 0) return;
					read += n;
				}
				Dictionary<string, string> form = new Dictionary<string, string>();
				foreach (string field in Encoding.UTF8.GetString(body).Split('&', StringSplitOptions.RemoveEmptyEntries))
				{
					// The split stops at the first '=', so a value may contain '='. A field
					// without '=' maps to an empty string, and for a repeated key the last one
					// wins.
					string[] pair = field.Split('=', 2);
					form[WebUtility.UrlDecode(pair[0])] = pair.Length > 1 ? WebUtility.UrlDecode(pair[1]) : string.Empty;
				}
				lock (_requests)
				{
					_requests.Add(new KeyValuePair<string, Dictionary<string, string>>(path, form));
				}
				string reply = _answer(path, form, Encoding.UTF8.GetString(body));
				Gate.Wait(10000);
				// A null answer closes the connection with no response, which the game sees as a
				// server that does not answer.
				if (reply == null) return;
				byte[] bytes = Encoding.UTF8.GetBytes(reply);
				byte[] header = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: " + bytes.Length + "\r\nConnection: close\r\n\r\n");
				stream.Write(header, 0, header.Length);
				stream.Write(bytes, 0, bytes.Length);
			}
			catch (Exception)
			{
			}
		}
	}
}
