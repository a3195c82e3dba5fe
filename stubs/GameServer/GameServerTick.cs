// Stands in for the game's server: CommunicationsTick, which acknowledges the client's pond sessions, applies their fish, food and actions to the state, and answers with partners, eggs, hatched koi, gems, treasure and inbox changes.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

public partial class GameServerStandIn
{
	public const int PER_BOOST_DURATION = 300;	// ScreenFishDetailsClass.PER_BOOST_DURATION

	private static readonly int[] INCENTIVE_TOKEN_PAIRS = { 0, 25, 73, 96, 12, 30, 8, 24, 31, 64, 20, 65, 40, 85, 3, 26, 52, 75, 18, 34, 71, 94, 20, 55 };

	// What one tick answers besides the acknowledged sessions.
	private class TickClass
	{
		public string Mate;
		public string Egg;
		public string Gems;
		public string ClaimFish;
		public bool SocialIdsChanged;
		public HashSet<int> PartnerSettled = new HashSet<int>();
	}

	private ReplyClass CommunicationsTick(RequestClass inRequest, PlayerClass inPlayer)
	{
		JsonArray sessions;
		try
		{
			sessions = JsonNode.Parse(inRequest["var4"] ?? "[]") as JsonArray ?? new JsonArray();
		}
		catch (Exception e)
		{
			Console.WriteLine("GameServer: unreadable sessions from " + inRequest.Device + ": " + e.Message);
			sessions = new JsonArray();
		}

		TickClass tick = new TickClass();
		List<string> acknowledged = new List<string>();
		KoiClass pondFish = null;
		foreach (JsonNode entry in sessions)
		{
			JsonNode session = entry == null ? null : entry["class PondSessionClass"];
			if (session == null) continue;
			string id = ServerDataClass.Str(session["clientStart"]) + "^" + ServerDataClass.Str(session["start"]);
			acknowledged.Add(id);
			if (!inPlayer.Sessions.Add(id)) continue;

			KoiClass koi = ApplySessionFish(inPlayer, session);
			foreach (JsonNode action in ServerDataClass.Array(session["actions"]))
			{
				ApplyAction(inPlayer, session, koi, ServerDataClass.Str(action), tick);
			}
			if (koi != null && inPlayer.Fish.Contains(koi))
			{
				koi.BoostAgility = (uint)Math.Max(0, ServerDataClass.Int(session["aBoost"], (int)koi.BoostAgility));
				koi.BoostSpeed = (uint)Math.Max(0, ServerDataClass.Int(session["sBoost"], (int)koi.BoostSpeed));
				pondFish = koi;
			}
		}

		ReplyClass reply = new ReplyClass("ok");
		reply.Add("sessions", string.Join("~", acknowledged));
		reply.Add("flags", inPlayer.Flags);
		if (inPlayer.InboxChanged)
		{
			reply.Add("inboxData", inPlayer.InboxString());
			inPlayer.InboxChanged = false;
		}
		if (tick.SocialIdsChanged)
		{
			string games = GamesMatchingSocialIds(inPlayer);
			if (games.Length > 0) reply.Add("SOCIAL_ID_UPDATE", games);
		}
		if (pondFish != null)
		{
			string partner = OfferPartner(inPlayer, pondFish, tick);
			if (partner != null) reply.Add("partner", partner);
			string treasure = OfferTreasure(inPlayer, pondFish);
			if (treasure != null) reply.Add("treasure", treasure);
		}
		if (tick.Mate != null) reply.Add("MATE", tick.Mate);
		if (tick.Egg != null) reply.Add("EGG", tick.Egg);
		if (tick.Gems != null) reply.Add("GEMS", tick.Gems);
		if (tick.ClaimFish != null) reply.Add("CLAIM_FISH", tick.ClaimFish);
		return reply;
	}

	// The koi as the session began (abilities, xp, gems), plus what it ate during the session.
	private KoiClass ApplySessionFish(PlayerClass inPlayer, JsonNode inSession)
	{
		KoiClass sent = KoiClass.FromString(ServerDataClass.Str(inSession["fish"]));
		KoiClass koi = sent == null ? null : inPlayer.GetFish(sent.Fid);
		if (koi == null) return null;

		koi.MaxVelocity = sent.MaxVelocity;
		koi.AgilityBonus = sent.AgilityBonus;
		koi.Intelligence = sent.Intelligence;
		koi.Xp = Math.Max(koi.Xp, sent.Xp);
		koi.Ascended = sent.Ascended;
		GemProgressClass kept = GemProgressClass.Parse(_data, koi.Gems);
		GemProgressClass started = GemProgressClass.Parse(_data, sent.Gems);
		if (kept == null || started == null || started.Level >= kept.Level)
		{
			// A session begun before the server moved the koi to its next portal level keeps the newer gems.
			koi.Gems = sent.Gems;
		}

		GemProgressClass gems = GemProgressClass.Parse(_data, koi.Gems);
		bool countTowardsPortal = ServerDataClass.Str(inSession["countTowardsPortal"]) == "true";
		foreach (JsonNode food in ServerDataClass.Array(inSession["food"]))
		{
			int type = ServerDataClass.Int(food["Type"]);
			int count = ServerDataClass.Int(food["Count"]);
			koi.Xp += _data.PreyXp(type) * count;
			for (int i = 0; countTowardsPortal && gems != null && i < count; i++)
			{
				gems.PreyEaten(type);
			}
		}
		if (gems != null) koi.Gems = gems.ToString();

		int end = ServerDataClass.Int(inSession["end"]);
		koi.LastUpdate = (uint)(end > 0 ? ServerDataClass.Int(inSession["clientStart"]) + end / 1000 : Now());
		inPlayer.CurrentFid = koi.Fid;
		return koi;
	}

	private void ApplyAction(PlayerClass inPlayer, JsonNode inSession, KoiClass inKoi, string inAction, TickClass inTick)
	{
		if (string.IsNullOrEmpty(inAction)) return;
		int bar = inAction.IndexOf('|');
		string name = bar < 0 ? inAction : inAction.Substring(0, bar);
		string rest = bar < 0 ? string.Empty : inAction.Substring(bar + 1);
		string[] args = rest.Split('|');
		int number;
		int.TryParse(args[0], out number);
		KoiClass koi;

		switch (name)
		{
			case "BUY":
				Buy(inPlayer, args, inTick);
				break;
			case "SET_USER_FLAGS":
				inPlayer.Flags = number;
				break;
			case "SET_FACEBOOK_ID":
				inPlayer.FacebookUid = rest;
				inTick.SocialIdsChanged = true;
				break;
			case "SET_GPG_ID":
				inPlayer.GooglePlayUid = rest;
				inTick.SocialIdsChanged = true;
				break;
			case "CHANGE_NAME":
				koi = inPlayer.GetFish(number);
				if (koi != null && args.Length > 1) koi.AltName = args[1];
				break;
			case "USE_BOOST":
				koi = args.Length > 1 && int.TryParse(args[1], out number) ? inPlayer.GetFish(number) : null;
				if (koi != null && args[0] == "AGILITY" && inPlayer.BoostAgility > 0)
				{
					inPlayer.BoostAgility--;
					koi.BoostAgility += PER_BOOST_DURATION;
				}
				else if (koi != null && args[0] == "SPEED" && inPlayer.BoostSpeed > 0)
				{
					inPlayer.BoostSpeed--;
					koi.BoostSpeed += PER_BOOST_DURATION;
				}
				break;
			case "NUKE_FISH":
				RemoveFish(inPlayer, inPlayer.GetFish(number));
				break;
			case "NUKE_EGG":
				inPlayer.Eggs.RemoveAll(e => e.Egid == number);
				break;
			case "HATCH":
				Hatch(inPlayer, number, true, inTick);
				break;
			case "MATE":
				Mate(inPlayer, number, inTick);
				break;
			case "SPURN":
				inPlayer.Partners.Remove(number);
				inTick.PartnerSettled.Add(number);
				break;
			case "CRAFT":
				Craft(inKoi, rest);
				break;
			case "OPEN_PORTAL":
				OpenPortal(inPlayer, inKoi, inTick);
				break;
			case "OPEN_TREASURE":
				OpenTreasure(inPlayer, rest);
				break;
			case "CLAIM_INBOX_ITEM":
				ClaimInboxItem(inPlayer, rest, inTick);
				break;
			case "NUKE_INBOX_ITEM":
				InboxItemRecordClass item = FindInboxItem(inPlayer, rest);
				if (item != null)
				{
					inPlayer.Inbox.Remove(item);
					inPlayer.InboxChanged = true;
				}
				break;
			case "CLAIM_INCENTIVISED_REWARD":
				JsonNode reward = _data.IncentivisedItem(args[0]);
				if (reward != null && args.Length > 1 && IncentiveTokenValid(args[1], ServerDataClass.Int(inSession["start"])))
				{
					inPlayer.Pearls += ServerDataClass.Int(reward["quantity"]);
				}
				else
				{
					Console.WriteLine("GameServer: refused " + inAction);
				}
				break;
			default:
				Console.WriteLine("GameServer: unknown action " + inAction);
				break;
		}
	}

	private void RemoveFish(PlayerClass inPlayer, KoiClass inKoi)
	{
		if (inKoi == null) return;
		inPlayer.Fish.Remove(inKoi);
		inPlayer.Partners.Remove(inKoi.Fid);
		if (inPlayer.CurrentFid == inKoi.Fid) inPlayer.CurrentFid = -1;
	}

	private bool Charge(PlayerClass inPlayer, string inId, int inPrice)
	{
		if (inPrice < 0)
		{
			Console.WriteLine("GameServer: no price for " + inId + " in ItemData.json; not charged");
			return true;
		}
		if (inPlayer.Pearls < inPrice)
		{
			Console.WriteLine("GameServer: " + inPlayer.Uid + " has " + inPlayer.Pearls + " pearls, " + inId + " costs " + inPrice + "; not bought");
			return false;
		}
		inPlayer.Pearls -= inPrice;
		return true;
	}

	private int ItemPriceInt(string inId, int inDefault = -1)
	{
		int price;
		return int.TryParse(_data.ItemPrice(inId), out price) ? price : inDefault;
	}

	// BUY|<id>[|…]: the items GameShopClass sells.
	private void Buy(PlayerClass inPlayer, string[] inArgs, TickClass inTick)
	{
		string id = inArgs[0];
		int a1 = 0, a2 = 0, a3 = 0;
		if (inArgs.Length > 1) int.TryParse(inArgs[1], out a1);
		if (inArgs.Length > 2) int.TryParse(inArgs[2], out a2);
		if (inArgs.Length > 3) int.TryParse(inArgs[3], out a3);
		switch (id)
		{
			case "SLT":
				if (inPlayer.FishSlots < MAX_SLOTS && Charge(inPlayer, id, _data.SlotPrice(inPlayer.FishSlots)))
				{
					inPlayer.FishSlots++;
				}
				break;
			case "HCH":
				EggRecordClass egg = inPlayer.GetEgg(a1);
				if (egg == null) break;
				int cost = HatchNowCost(egg);
				int perInterval = ServerDataClass.Int(_data.ItemData == null ? null : _data.ItemData["Hatch_costPerInterval"]);
				if (inArgs.Length > 2 && a2 >= cost - perInterval) cost = a2;	// the client's price, unless it is off by more than the clock can explain
				if (inTick.Egg == null && inPlayer.Fish.Count < inPlayer.FishSlots && Charge(inPlayer, id, cost))
				{
					Hatch(inPlayer, a1, false, inTick);
				}
				break;
			case "CLC":
			case "CLR":
				if (Charge(inPlayer, id, ItemPriceInt(id, 90)))
				{
					AddToInbox(inPlayer, MakeKoi(0, a1, a2, a3), string.Empty, string.Empty);
				}
				break;
			case "NKO":
			case "NRK":
			case "CKO":
			case "CRK":
				if (Charge(inPlayer, id, ItemPriceInt(id)))
				{
					AddToInbox(inPlayer, RandomKoi(0, a1, id == "NRK" || id == "CRK"), string.Empty, string.Empty);
				}
				break;
			case "BA1": case "BA2": case "BA3": case "BA4":
			case "BS1": case "BS2": case "BS3": case "BS4":
				if (Charge(inPlayer, id, ItemPriceInt(id)))
				{
					int count = new[] { 1, 3, 10, 30 }[id[2] - '1'];
					if (id[1] == 'A') inPlayer.BoostAgility += count;
					else inPlayer.BoostSpeed += count;
				}
				break;
			default:
				Charge(inPlayer, id, ItemPriceInt(id));
				break;
		}
	}

	// EggDataClass.HatchNowCost.
	private int HatchNowCost(EggRecordClass inEgg)
	{
		JsonNode items = _data.ItemData;
		float seconds = items == null ? 0f : ServerDataClass.Float(items["Hatch_intervalSeconds"]);
		int perInterval = items == null ? 0 : ServerDataClass.Int(items["Hatch_costPerInterval"]);
		if (seconds <= 0f) return 0;
		float remaining = HatchTime(inEgg) - Now() + 1;
		return Math.Max(0, (int)Math.Ceiling(remaining / seconds) * perInterval);
	}

	private int HatchTime(EggRecordClass inEgg)
	{
		KoiClass parent1 = KoiClass.FromString(inEgg.TriggerFishData);
		KoiClass parent2 = KoiClass.FromString(inEgg.PartnerData);
		return inEgg.Created + (parent1 == null || parent2 == null ? 0 : _data.IncubationSeconds(parent1.Skin, parent2.Skin));
	}

	// HATCH|egid (or a hatch-now purchase): the egg becomes a koi in the player's slots, sent back as EGG=SLOTS|<genetics>.
	private void Hatch(PlayerClass inPlayer, int inEgid, bool inCheckTime, TickClass inTick)
	{
		EggRecordClass egg = inPlayer.GetEgg(inEgid);
		if (egg == null || inTick.Egg != null || inPlayer.Fish.Count >= inPlayer.FishSlots)
		{
			Console.WriteLine("GameServer: egg " + inEgid + " of " + inPlayer.Uid + " not hatched");
			return;
		}
		if (inCheckTime && Now() + INCUBATION_DISCREPENCY_ALLOWED < HatchTime(egg))
		{
			Console.WriteLine("GameServer: egg " + inEgid + " of " + inPlayer.Uid + " is not ready until " + HatchTime(egg));
			return;
		}
		KoiClass parent1 = KoiClass.FromString(egg.TriggerFishData) ?? RandomKoi(0, 0, false);
		KoiClass parent2 = KoiClass.FromString(egg.PartnerData) ?? parent1;
		KoiClass child = Breed(inPlayer.NextFid++, parent1, parent2);
		inPlayer.Eggs.Remove(egg);
		inPlayer.Fish.Add(child);
		RegisterFish(inPlayer, child);
		inTick.Egg = "SLOTS|" + child.ToFullString();
	}

	// MATE|fid: the koi and the partner it was offered make an egg, sent back as MATE=1|created|egid|koi|partner.
	private void Mate(PlayerClass inPlayer, int inFid, TickClass inTick)
	{
		inTick.PartnerSettled.Add(inFid);
		KoiClass koi = inPlayer.GetFish(inFid);
		string partner;
		if (!inPlayer.Partners.TryGetValue(inFid, out partner))
		{
			partner = MakePartner();
		}
		inPlayer.Partners.Remove(inFid);
		if (koi == null || inTick.Mate != null || inPlayer.Eggs.Count >= MAX_EGG_SLOTS)
		{
			Console.WriteLine("GameServer: koi " + inFid + " of " + inPlayer.Uid + " made no egg");
			return;
		}
		EggRecordClass egg = new EggRecordClass { Egid = inPlayer.NextEgid++, TriggerFishData = koi.ToFullString(), PartnerData = partner, Created = Now() };
		inPlayer.Eggs.Add(egg);
		inTick.Mate = "1|" + egg.Created + "|" + egg.Egid + "|" + egg.TriggerFishData + "|" + egg.PartnerData;
	}

	private string MakePartner()
	{
		return MakeKoi(0, _random.Next(_data.CommonPatternCount), _random.Next(4), _random.Next(8)).ToFullString();
	}

	// An adult koi without a partner is offered one (partner=<genetics>|fid); one still waiting is checked (PossibleMissingSpurn|fid).
	private string OfferPartner(PlayerClass inPlayer, KoiClass inKoi, TickClass inTick)
	{
		if (inTick.PartnerSettled.Contains(inKoi.Fid) || inTick.Mate != null || inKoi.Level < MIN_ADULT_LEVEL)
		{
			return null;
		}
		if (inPlayer.Partners.ContainsKey(inKoi.Fid))
		{
			return "PossibleMissingSpurn|" + inKoi.Fid;
		}
		if (inPlayer.Eggs.Count >= MAX_EGG_SLOTS)
		{
			return "EggSlotsFull|" + inKoi.Fid;
		}
		string partner = MakePartner();
		inPlayer.Partners[inKoi.Fid] = partner;
		return partner + "|" + inKoi.Fid;
	}

	// A treasure for the pond koi (fid|seed|type: 2 speed boost, 3 agility boost, 4 pearl, 100+gem id a bonus gem), until it is opened.
	private string OfferTreasure(PlayerClass inPlayer, KoiClass inKoi)
	{
		GemProgressClass gems = GemProgressClass.Parse(_data, inKoi.Gems);
		if (gems != null && gems.PortalCrafted)
		{
			return null;
		}
		if (inPlayer.Treasure == null || !inPlayer.Treasure.StartsWith(inKoi.Fid + "|"))
		{
			List<int> types = new List<int> { 2, 3, 4 };
			int gemId = gems == null ? 0 : gems.AnyGemId();
			if (gemId > 0) types.Add(100 + gemId);
			inPlayer.TreasureSeed = _random.Next(2, int.MaxValue);
			inPlayer.Treasure = inKoi.Fid + "|" + inPlayer.TreasureSeed + "|" + types[_random.Next(types.Count)];
		}
		return inPlayer.Treasure;
	}

	// OPEN_TREASURE|fid^seed^type^t: the offered treasure is taken; a pearl or a bonus gem is credited here, boosts come with the session.
	private void OpenTreasure(PlayerClass inPlayer, string inArgs)
	{
		string[] parts = inArgs.Split('^');
		int fid, seed, type;
		if (parts.Length < 3 || !int.TryParse(parts[0], out fid) || !int.TryParse(parts[1], out seed) || !int.TryParse(parts[2], out type)) return;
		if (inPlayer.Treasure == null || seed != inPlayer.TreasureSeed) return;
		type = int.Parse(inPlayer.Treasure.Split('|')[2]);
		inPlayer.Treasure = null;
		KoiClass koi = inPlayer.GetFish(fid);
		if (type == 4)
		{
			inPlayer.Pearls++;
		}
		else if (type >= 100 && type <= 299 && koi != null)
		{
			GemProgressClass gems = GemProgressClass.Parse(_data, koi.Gems);
			if (gems != null)
			{
				gems.AwardBonusGem(type - 100);
				koi.Gems = gems.ToString();
			}
		}
	}

	// CRAFT|row[^n].
	private void Craft(KoiClass inKoi, string inArgs)
	{
		GemProgressClass gems = inKoi == null ? null : GemProgressClass.Parse(_data, inKoi.Gems);
		if (gems == null) return;
		string[] parts = inArgs.Split('^');
		int row, times = 1;
		if (!int.TryParse(parts[0], out row)) return;
		if (parts.Length > 1) int.TryParse(parts[1], out times);
		for (int i = 0; i < times; i++) gems.Craft(row);
		inKoi.Gems = gems.ToString();
	}

	// OPEN_PORTAL: the koi goes on to the next portal level (GEMS=fid|gems), or, past the last, ascends: it leaves the slots and joins the dragons.
	private void OpenPortal(PlayerClass inPlayer, KoiClass inKoi, TickClass inTick)
	{
		GemProgressClass gems = inKoi == null ? null : GemProgressClass.Parse(_data, inKoi.Gems);
		if (gems == null || !gems.PortalCrafted) return;
		if (gems.Level < ServerDataClass.MAX_PORTAL_LEVEL)
		{
			inKoi.Gems = GemProgressClass.InitialString(_data, gems.Level + 1);
			inTick.Gems = inKoi.Fid + "|" + inKoi.Gems;
		}
		else
		{
			RemoveFish(inPlayer, inKoi);
			GiveRewards(inPlayer, "ascension");
			RegisterDragon(inPlayer, inKoi);
		}
	}

	private InboxItemRecordClass FindInboxItem(PlayerClass inPlayer, string inItem)
	{
		InboxItemRecordClass item = inPlayer.Inbox.Find(i => i.ToString() == inItem);
		if (item != null) return item;
		string[] parts = inItem.Split(new[] { '^' }, 3);
		KoiClass koi = parts.Length == 3 ? KoiClass.FromString(parts[2]) : null;
		return koi == null ? null : inPlayer.Inbox.Find(i => i.Koi.Fid == koi.Fid && i.SenderUid == parts[0]);
	}

	// CLAIM_INBOX_ITEM|<item>: the koi moves into the slots (CLAIM_FISH=SLOTS|<genetics>), or CLAIM_FISH=failed.
	private void ClaimInboxItem(PlayerClass inPlayer, string inItem, TickClass inTick)
	{
		InboxItemRecordClass item = FindInboxItem(inPlayer, inItem);
		if (item == null || inTick.ClaimFish != null || inPlayer.Fish.Count >= inPlayer.FishSlots)
		{
			if (inTick.ClaimFish == null) inTick.ClaimFish = "failed";
			return;
		}
		inPlayer.Inbox.Remove(item);
		inPlayer.InboxChanged = true;
		item.Koi.LastUpdate = (uint)Now();
		inPlayer.Fish.Add(item.Koi);
		RegisterFish(inPlayer, item.Koi);
		inTick.ClaimFish = "SLOTS|" + item.Koi.ToFullString();
	}

	// The reward-video token of PopupVideoAdWatchedClass: 12 two-digit numbers, each within its pair shifted by the session start.
	private static bool IncentiveTokenValid(string inToken, int inSessionStart)
	{
		if (inToken == null || inToken.Length != INCENTIVE_TOKEN_PAIRS.Length) return false;
		for (int k = 0; k < INCENTIVE_TOKEN_PAIRS.Length / 2; k++)
		{
			int lo = (INCENTIVE_TOKEN_PAIRS[2 * k] + inSessionStart) % 100;
			int hi = (INCENTIVE_TOKEN_PAIRS[2 * k + 1] + inSessionStart) % 100;
			if (lo > hi) { int swap = lo; lo = hi; hi = swap; }
			int n;
			if (!int.TryParse(inToken.Substring(2 * k, 2), out n)) return false;
			if (lo == hi ? n != lo : (n < lo || n >= hi)) return false;
		}
		return true;
	}
}
