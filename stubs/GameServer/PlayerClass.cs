// Stands in for the game's server: what it keeps for each player (pearls, dragon points, slots, koi, eggs, collections, flags, inbox, friends, support messages) and the koi record in the client's genetics string format.
using System;
using System.Collections.Generic;
using System.Text;

public class KoiClass
{
	public int Fid;
	public int Skin;
	public int Colour;
	public int Spot;
	public string MaxVelocity;
	public string AgilityBonus;
	public uint BoostAgility;
	public uint BoostSpeed;
	public string Intelligence;
	public int Xp;
	public uint GiftCount;
	public uint LastUpdate;
	public string Gems;
	public bool Ascended;
	public string AltName = string.Empty;	// Base64, as the client sends it

	public const float XP_MULT = 4.0f;
	public const float XP_POW = 3.4f;

	// GeneticsClass.LevelFromXp.
	public static int LevelFromXp(int inXp)
	{
		return (int)MathF.Floor(MathF.Pow((inXp + XP_MULT + 0.2f) / XP_MULT, 1f / XP_POW));
	}

	public int Level { get { return LevelFromXp(Xp); } }

	// GeneticsClass.InitialiseFromString: 14 fields (with fid and ascended) or 12 (without). Null when malformed.
	public static KoiClass FromString(string inData)
	{
		if (string.IsNullOrEmpty(inData)) return null;
		string[] e = inData.Split('~');
		if (e.Length != 12 && e.Length != 14) return null;
		int o = e.Length == 14 ? 1 : 0;
		try
		{
			KoiClass koi = new KoiClass();
			koi.Fid = o == 1 ? int.Parse(e[0]) : 0;
			koi.Skin = int.Parse(e[o]);
			koi.Colour = int.Parse(e[o + 1]);
			koi.Spot = int.Parse(e[o + 2]);
			koi.MaxVelocity = e[o + 3];
			koi.AgilityBonus = e[o + 4];
			string[] boosts = e[o + 5].Split('^');
			koi.BoostAgility = uint.Parse(boosts[0]);
			koi.BoostSpeed = uint.Parse(boosts[2]);
			koi.Intelligence = e[o + 6];
			koi.Xp = Math.Max(0, int.Parse(e[o + 7]));
			koi.GiftCount = (uint)Math.Max(0, int.Parse(e[o + 9]));
			koi.LastUpdate = uint.Parse(e[o + 10]);
			koi.Gems = e[o + 11];
			koi.Ascended = o == 1 && e[13] != "0";
			return koi;
		}
		catch (Exception)
		{
			return null;
		}
	}

	// GeneticsClass.ToFullString.
	public string ToFullString()
	{
		return Fid + "~" + Skin + "~" + Colour + "~" + Spot + "~" + MaxVelocity + "~" + AgilityBonus + "~" +
			BoostAgility + "^0^" + BoostSpeed + "~" + Intelligence + "~" + Xp + "~100~" + GiftCount + "~" + LastUpdate + "~" +
			Gems + "~" + (Ascended ? "1" : "0");
	}

	// The fishList entry that GeneticsClass(JSONClass) reads.
	public string ToJson()
	{
		StringBuilder s = new StringBuilder("{");
		s.Append(JsonPair("fid", Fid.ToString())).Append(',');
		s.Append(JsonPair("skin", Skin.ToString())).Append(',');
		s.Append(JsonPair("colour", Colour.ToString())).Append(',');
		s.Append(JsonPair("spot", Spot.ToString())).Append(',');
		s.Append(JsonPair("maxVelocity", MaxVelocity)).Append(',');
		s.Append(JsonPair("agilityBonus", AgilityBonus)).Append(',');
		s.Append(JsonPair("boosts", BoostAgility + "^0^" + BoostSpeed)).Append(',');
		s.Append(JsonPair("intelligence", Intelligence)).Append(',');
		s.Append(JsonPair("xp", Xp.ToString())).Append(',');
		s.Append(JsonPair("alt_name", AltName)).Append(',');
		s.Append(JsonPair("ascended", Ascended ? "1" : "0")).Append(',');
		s.Append(JsonPair("giftCount", GiftCount.ToString())).Append(',');
		s.Append(JsonPair("lastUpdate", LastUpdate.ToString())).Append(',');
		s.Append(JsonPair("gems", Gems));
		return s.Append('}').ToString();
	}

	public static string JsonPair(string inKey, string inValue)
	{
		return System.Text.Json.JsonSerializer.Serialize(inKey) + ":" + System.Text.Json.JsonSerializer.Serialize(inValue ?? string.Empty);
	}

	public KoiClass Copy()
	{
		return (KoiClass)MemberwiseClone();
	}
}

public class EggRecordClass
{
	public int Egid;
	public string TriggerFishData;
	public string PartnerData;
	public int Created;
}

public class InboxItemRecordClass
{
	public string SenderUid = string.Empty;
	public string SenderFbid = string.Empty;
	public KoiClass Koi;

	// The inbox string format shared with the client's InboxClass: senderUid^senderFbid^<14-field genetics>.
	public override string ToString()
	{
		return SenderUid + "^" + SenderFbid + "^" + Koi.ToFullString();
	}
}

public class SupportMessageClass
{
	public bool Admin;
	public string Text;
	public int Created;
}

public class PlayerClass
{
	public string Uid;
	public int Pearls;
	public int DragonPoints;
	public int FishSlots;
	public int Flags = 3;
	public int Achievements;
	public int BoostAgility;
	public int BoostSpeed;
	public int Created;
	public int LastSeen;
	public int CurrentFid = -1;
	public int NextFid = 1;
	public int NextEgid = 1;
	public List<KoiClass> Fish = new List<KoiClass>();
	public List<EggRecordClass> Eggs = new List<EggRecordClass>();
	public uint[] Collection = new uint[100];
	public uint[] Dragons = new uint[100];
	public List<InboxItemRecordClass> Inbox = new List<InboxItemRecordClass>();
	public bool InboxChanged;
	public List<string> Friends = new List<string>();
	public string FacebookUid;
	public string GooglePlayUid;
	public string SupportEmail = string.Empty;
	public List<SupportMessageClass> Support = new List<SupportMessageClass>();
	public Dictionary<int, string> Partners = new Dictionary<int, string>();
	public string Treasure;
	public int TreasureSeed = -1;
	public HashSet<string> Sessions = new HashSet<string>();
	public int LoginStreak;
	public int LastLoginDay;

	public KoiClass GetFish(int inFid)
	{
		return Fish.Find(f => f.Fid == inFid);
	}

	public EggRecordClass GetEgg(int inEgid)
	{
		return Eggs.Find(e => e.Egid == inEgid);
	}

	public string InboxString()
	{
		List<string> items = Inbox.ConvertAll(i => i.ToString());
		return string.Join("#", items);
	}
}
