// Stands in for the game's server: the start data, daily login, gifting, friends, restore, support and error-report requests.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json.Nodes;

public partial class GameServerStandIn
{
	private PlayerClass NewPlayer(string inDevice)
	{
		int now = Now();
		PlayerClass player = new PlayerClass
		{
			Uid = "n" + inDevice,
			Pearls = NEW_PLAYER_PEARLS,
			FishSlots = NEW_PLAYER_SLOTS,
			Created = now,
			LastSeen = now,
			LastLoginDay = now / 86400,
			LoginStreak = -1,
		};
		KoiClass first = MakeKoi(player.NextFid++, 0, _random.Next(4), _random.Next(4));
		player.Fish.Add(first);
		player.CurrentFid = first.Fid;
		RegisterFish(player, first);
		_players.Add(player);
		_devices[inDevice] = player;
		return player;
	}

	private ReplyClass GetGameStartData(RequestClass inRequest)
	{
		PlayerClass player;
		bool isNew = !_devices.TryGetValue(inRequest.Device, out player);
		if (isNew)
		{
			player = NewPlayer(inRequest.Device);
		}
		string login = isNew ? null : DailyLogin(player);

		ReplyClass reply = new ReplyClass(isNew ? "ok_newUser" : "ok");
		reply.Add("t", Now());
		reply.Add("dp", player.DragonPoints);
		reply.Add("pc", player.Pearls);
		reply.Add("fishSlots", player.FishSlots);
		reply.Add("flags", player.Flags);
		reply.Add("created", player.Created);
		reply.Add("fishList", "[" + string.Join(",", player.Fish.ConvertAll(f => f.ToJson())) + "]");
		if (player.GetFish(player.CurrentFid) != null)
		{
			reply.Add("currentFishID", player.CurrentFid);
		}
		reply.Add("collection", CollectionJson(player.Collection));
		reply.Add("dragons", CollectionJson(player.Dragons));
		reply.Add("eggs", "[" + string.Join(",", player.Eggs.ConvertAll(EggJson)) + "]");
		if (player.Inbox.Count > 0)
		{
			reply.Add("inboxData", player.InboxString());
		}
		player.InboxChanged = false;
		if (!string.IsNullOrEmpty(player.FacebookUid))
		{
			reply.Add("FacebookUid", player.FacebookUid);
		}
		if (!string.IsNullOrEmpty(player.GooglePlayUid))
		{
			reply.Add("GooglePlayUid", player.GooglePlayUid);
		}
		List<string> friends = new List<string>();
		foreach (string uid in player.Friends)
		{
			PlayerClass friend = FindPlayerByUid(uid);
			friends.Add("{" + KoiClass.JsonPair("PlatformId", friend == null ? string.Empty : friend.FacebookUid) + "," + KoiClass.JsonPair("Uid", uid) + "}");
		}
		reply.Add("friendsProfiles", "[" + string.Join(",", friends) + "]");
		reply.Add("achievements", player.Achievements);
		reply.Add("boostA", player.BoostAgility);
		reply.Add("boostS", player.BoostSpeed);
		if (login != null)
		{
			reply.Add("login", login);
		}
		return reply;
	}

	private static string CollectionJson(uint[] inCollection)
	{
		List<string> entries = new List<string>();
		for (int i = 0; i < inCollection.Length; i++)
		{
			if (inCollection[i] != 0)
			{
				entries.Add(KoiClass.JsonPair(i.ToString(), i + "~" + inCollection[i].ToString("X")));
			}
		}
		return "{" + string.Join(",", entries) + "}";
	}

	private static string EggJson(EggRecordClass inEgg)
	{
		return "{" + KoiClass.JsonPair("egid", inEgg.Egid.ToString()) + "," + KoiClass.JsonPair("triggerFishData", inEgg.TriggerFishData) + "," +
			KoiClass.JsonPair("partnerData", inEgg.PartnerData) + "," + KoiClass.JsonPair("created", inEgg.Created.ToString()) + "}";
	}

	// The daily reward, on the first start of each day: credited here, shown by PopupDailyRewardsClass from the login string
	// <day>^<today's index>^<tomorrow's index>^<weekly index>^<weekly days left>^7^<monthly index>^<monthly days left>^30[^<pattern~base~spot of a prize koi>].
	private string DailyLogin(PlayerClass inPlayer)
	{
		int today = Now() / 86400;
		if (inPlayer.LastLoginDay == today)
		{
			return null;
		}
		inPlayer.LoginStreak = inPlayer.LastLoginDay == today - 1 ? inPlayer.LoginStreak + 1 : 0;
		inPlayer.LastLoginDay = today;
		JsonArray days = _data.PondData == null ? null : _data.PondData["dailyLogin"] as JsonArray;
		if (days == null || days.Count == 0)
		{
			return null;
		}
		int n = inPlayer.LoginStreak;
		int weekly = n + (6 - n % 7);
		int monthly = n + (29 - n % 30);
		string login = (n + 1) + "^" + (n % days.Count) + "^" + ((n + 1) % days.Count) + "^" + (weekly % days.Count) + "^" + (weekly - n) + "^7^" +
			(monthly % days.Count) + "^" + (monthly - n) + "^30";

		JsonNode prize = days[n % days.Count];
		int count = Math.Max(1, ServerDataClass.Int(prize["count"], 1));
		switch (ServerDataClass.Str(prize["prize"]))
		{
			case "pearls":
				inPlayer.Pearls += count;
				break;
			case "boost_agility":
				inPlayer.BoostAgility += count;
				break;
			case "boost_speed":
				inPlayer.BoostSpeed += count;
				break;
			case "boost_speed_and_agility":
				inPlayer.BoostAgility += count;
				inPlayer.BoostSpeed += count;
				break;
			case "gem":
				KoiClass koi = inPlayer.GetFish(inPlayer.CurrentFid);
				GemProgressClass gems = koi == null ? null : GemProgressClass.Parse(_data, koi.Gems);
				if (gems != null)
				{
					for (int i = 0; i < count; i++) gems.AwardBonusGem(gems.AnyGemId());
					koi.Gems = gems.ToString();
				}
				break;
			case "missing_koi_colour":
			case "koi":
				KoiClass prizeKoi = ServerDataClass.Str(prize["prize"]) == "koi" ? CollectorsKoi() : MissingColourKoi(inPlayer);
				AddToInbox(inPlayer, prizeKoi, "LSG", string.Empty);
				login += "^" + prizeKoi.Skin + "~" + prizeKoi.Colour + "~" + prizeKoi.Spot;
				break;
		}
		return login;
	}

	// A koi of a colour the player's collection lacks, for a pattern the player has.
	private KoiClass MissingColourKoi(PlayerClass inPlayer)
	{
		foreach (uint mask in new[] { COMMON_MASK, RARE_MASK })
		{
			for (int p = 0; p < inPlayer.Collection.Length; p++)
			{
				if (inPlayer.Collection[p] == 0) continue;
				for (int bit = 0; bit < 32; bit++)
				{
					if ((mask & (1u << bit)) != 0 && (inPlayer.Collection[p] & (1u << bit)) == 0)
					{
						return MakeKoi(0, p, bit / 8, bit % 8);
					}
				}
			}
		}
		return RandomKoi(0, 0, false);
	}

	// A collectors' koi (PondData.collectorsKoi patterns).
	private KoiClass CollectorsKoi()
	{
		JsonArray collectors = _data.PondData == null ? null : _data.PondData["collectorsKoi"] as JsonArray;
		int skin = collectors != null && collectors.Count > 0 ? ServerDataClass.Int(collectors[_random.Next(collectors.Count)]["pattern"]) : _random.Next(_data.CommonPatternCount);
		return RandomKoi(0, skin, false);
	}

	private ReplyClass ReportError(RequestClass inRequest, PlayerClass inPlayer)
	{
		string report = "device=" + inRequest.Device + " name=" + inRequest["var4"] + (inRequest["var10"] == "silent" ? " (silent)" : string.Empty) + ": " + inRequest["var5"];
		_errorReports.Add(report);
		Console.WriteLine("GameServer: error report " + report);
		return new ReplyClass("ok");
	}

	private PlayerClass FindPlayerByUid(string inUid)
	{
		if (string.IsNullOrEmpty(inUid)) return null;
		return _players.Find(p => p.Uid == inUid || p.Uid == "n" + inUid);
	}

	private PlayerClass FindPlayerBySocialId(string inId, PlayerClass inNot)
	{
		if (string.IsNullOrEmpty(inId)) return null;
		return _players.Find(p => p != inNot && (p.FacebookUid == inId || p.GooglePlayUid == inId)) ?? FindPlayerByUid(inId);
	}

	private ReplyClass SendGiftRequest(RequestClass inRequest, PlayerClass inPlayer)
	{
		int fid;
		KoiClass koi = int.TryParse(inRequest["var5"], out fid) ? inPlayer.GetFish(fid) : null;
		if (koi == null)
		{
			return new ReplyClass("ok_waitForServer");
		}
		PlayerClass friend = FindPlayerBySocialId(inRequest["var4"], inPlayer);
		if (friend == null || friend == inPlayer)
		{
			return new ReplyClass("ok_fail_friendNotFound");
		}
		JsonNode pond = _data.PondData;
		if (ServerDataClass.Has(pond, "maxTimesFishCanBeGifted") && koi.GiftCount >= ServerDataClass.Int(pond["maxTimesFishCanBeGifted"]))
		{
			return new ReplyClass("ok_fail_maxTimesFishCanBeGifted_exceeded");
		}
		if (ServerDataClass.Has(pond, "maxLevelFishCanBeGifted") && koi.Level > ServerDataClass.Int(pond["maxLevelFishCanBeGifted"]))
		{
			return new ReplyClass("ok_fail_maxLevelFishCanBeGifted_exceeded");
		}
		if (friend.Inbox.Count >= MAX_GIFT_INBOX_SLOTS)
		{
			return new ReplyClass("ok_inbox_full");
		}
		if (PatternLocked(friend, koi.Skin))
		{
			return new ReplyClass("ok_pattern_locked");
		}
		inPlayer.Fish.Remove(koi);
		inPlayer.Partners.Remove(koi.Fid);
		if (inPlayer.CurrentFid == koi.Fid)
		{
			inPlayer.CurrentFid = -1;
		}
		KoiClass gift = koi.Copy();
		gift.GiftCount++;
		AddToInbox(friend, gift, inPlayer.Uid, inPlayer.FacebookUid);
		return new ReplyClass("ok");
	}

	// A collectors' pattern is locked for a player who has neither collected it nor the dragon points that unlock it.
	private bool PatternLocked(PlayerClass inPlayer, int inSkin)
	{
		JsonArray collectors = _data.PondData == null ? null : _data.PondData["collectorsKoi"] as JsonArray;
		if (collectors == null || inSkin < 0 || inSkin >= inPlayer.Collection.Length || inPlayer.Collection[inSkin] != 0) return false;
		foreach (JsonNode entry in collectors)
		{
			if (ServerDataClass.Int(entry["pattern"], -1) == inSkin && inPlayer.DragonPoints < ServerDataClass.Int(entry["d_points"]))
			{
				return true;
			}
		}
		return false;
	}

	private ReplyClass UpdateServerFriendsData(RequestClass inRequest, PlayerClass inPlayer)
	{
		ReplyClass reply = new ReplyClass("ok");
		if (inRequest["var6"] == "add")
		{
			string fbid = inRequest["var5"] ?? string.Empty;
			PlayerClass friend = _players.Find(p => p != inPlayer && !string.IsNullOrEmpty(fbid) && p.FacebookUid == fbid);
			if (friend == null)
			{
				reply.Add("friends_uid", "no_match_found");
			}
			else
			{
				if (!inPlayer.Friends.Contains(friend.Uid)) inPlayer.Friends.Add(friend.Uid);
				reply.Add("friends_uid", friend.Uid);
			}
			reply.Add("friends_fbid", fbid);
		}
		else if (inRequest["var6"] == "remove")
		{
			inPlayer.Friends.Remove(inRequest["var4"]);
		}
		return reply;
	}

	private ReplyClass GetServerFriendsData(PlayerClass inPlayer)
	{
		List<string> friends = new List<string>();
		foreach (string uid in inPlayer.Friends)
		{
			PlayerClass friend = FindPlayerByUid(uid);
			if (friend == null) continue;
			friends.Add("{" + KoiClass.JsonPair("uid", friend.Uid) + "," + KoiClass.JsonPair("fbid", friend.FacebookUid) + ",\"score\":" + friend.DragonPoints + "}");
		}
		return new ReplyClass("ok").Add("friends", "[" + string.Join(",", friends) + "]");
	}

	// The device now plays the kept game of that uid; the client then asks for its start data.
	private ReplyClass RestoreGameOverExistingID(RequestClass inRequest, PlayerClass inPlayer)
	{
		PlayerClass target = FindPlayerByUid(inRequest["var4"]);
		if (target == null)
		{
			return new ReplyClass("ok_notFound");
		}
		_devices[inRequest.Device] = target;
		target.LastSeen = Now();
		return new ReplyClass("ok");
	}

	// The other kept games that share this player's Facebook or Google Play id: uid^dp^pc^secsSinceLastPlay~…
	private string GamesMatchingSocialIds(PlayerClass inPlayer)
	{
		int now = Now();
		List<string> games = new List<string>();
		foreach (PlayerClass other in _players)
		{
			if (other == inPlayer) continue;
			bool facebook = !string.IsNullOrEmpty(inPlayer.FacebookUid) && other.FacebookUid == inPlayer.FacebookUid;
			bool googlePlay = !string.IsNullOrEmpty(inPlayer.GooglePlayUid) && other.GooglePlayUid == inPlayer.GooglePlayUid;
			if (facebook || googlePlay)
			{
				games.Add(other.Uid + "^" + other.DragonPoints + "^" + other.Pearls + "^" + (now - other.LastSeen));
			}
		}
		return string.Join("~", games);
	}

	private ReplyClass GetGamesMatchingSocialIDs(PlayerClass inPlayer)
	{
		return new ReplyClass("ok").Add("list", GamesMatchingSocialIds(inPlayer));
	}

	// A store purchase the client has been paid for: the pack's pearls (var4 = product id, var5 = the store's receipt).
	private ReplyClass ProcessInAppPurchase(RequestClass inRequest, PlayerClass inPlayer)
	{
		JsonNode product = _data.PearlProduct(inRequest["var4"]);
		if (product == null || string.IsNullOrEmpty(inRequest["var5"])) return new ReplyClass("ok_invalidPurchase");
		inPlayer.Pearls += ServerDataClass.Int(product["quantity"]);
		return new ReplyClass("ok").Add("pc", inPlayer.Pearls);
	}

	private ReplyClass SendSupportMessage(RequestClass inRequest, PlayerClass inPlayer)
	{
		inPlayer.SupportEmail = FromBase64(inRequest["var4"]);
		string text = FromBase64(inRequest["var5"]);
		inPlayer.Support.Add(new SupportMessageClass { Admin = false, Text = text, Created = Now() });
		Console.WriteLine("GameServer: support message from " + inPlayer.Uid + " <" + inPlayer.SupportEmail + ">: " + text);
		return new ReplyClass("ok");
	}

	private ReplyClass GetSupportHistory(PlayerClass inPlayer)
	{
		List<string> messages = inPlayer.Support.ConvertAll(m => "{\"admin\":" + (m.Admin ? 1 : 0) + "," + KoiClass.JsonPair("text", ToBase64(m.Text)) + ",\"created\":" + m.Created + "}");
		return new ReplyClass("ok").Add("email", ToBase64(inPlayer.SupportEmail)).Add("data", "[" + string.Join(",", messages) + "]");
	}

	private static string ToBase64(string inText)
	{
		return string.IsNullOrEmpty(inText) ? string.Empty : Convert.ToBase64String(Encoding.UTF8.GetBytes(inText));
	}

	// Standard or URL-safe Base64, padded or not.
	private static string FromBase64(string inText)
	{
		if (string.IsNullOrEmpty(inText)) return string.Empty;
		string text = inText.Trim().Replace('-', '+').Replace('_', '/').Replace(' ', '+');
		text = text.PadRight(text.Length + (4 - text.Length % 4) % 4, '=');
		try
		{
			return Encoding.UTF8.GetString(Convert.FromBase64String(text));
		}
		catch (FormatException)
		{
			return inText;
		}
	}
}
