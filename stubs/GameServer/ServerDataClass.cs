// Stands in for the game's server: reads the data documents in data/ (PondData, GemsData, ItemData), as the client does, for prices, prey xp, rewards, incubation times and gem recipes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;

public class ServerDataClass
{
	public const int MAX_PORTAL_LEVEL = 8;

	private string _folder;
	private Dictionary<string, JsonNode> _docs = new Dictionary<string, JsonNode>();
	private Dictionary<string, DateTime> _docTimes = new Dictionary<string, DateTime>();

	public ServerDataClass(string inFolder)
	{
		_folder = inFolder;
	}

	public string Folder { get { return _folder; } }

	public JsonNode PondData { get { return Doc("PondData.json"); } }
	public JsonNode GemsData { get { return Doc("GemsData.json"); } }
	public JsonNode ItemData { get { return Doc("ItemData.json"); } }

	// A document is read again when its file changes.
	private JsonNode Doc(string inName)
	{
		string path = Path.Combine(_folder, inName);
		if (!File.Exists(path))
		{
			return null;
		}
		DateTime time = File.GetLastWriteTimeUtc(path);
		DateTime known;
		if (!_docTimes.TryGetValue(inName, out known) || known != time)
		{
			try
			{
				_docs[inName] = JsonNode.Parse(File.ReadAllText(path));
			}
			catch (Exception e)
			{
				Console.WriteLine("GameServer: cannot read " + inName + ": " + e.Message);
				_docs[inName] = null;
			}
			_docTimes[inName] = time;
		}
		return _docs[inName];
	}

	public static int Int(JsonNode inNode, int inDefault = 0)
	{
		if (inNode == null) return inDefault;
		int i;
		if (inNode is JsonValue && int.TryParse(inNode.ToString(), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out i)) return i;
		float f;
		if (inNode is JsonValue && float.TryParse(inNode.ToString(), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out f)) return (int)f;
		return inDefault;
	}

	public static float Float(JsonNode inNode, float inDefault = 0f)
	{
		float f;
		if (inNode is JsonValue && float.TryParse(inNode.ToString(), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out f)) return f;
		return inDefault;
	}

	public static string Str(JsonNode inNode)
	{
		return inNode == null ? null : (inNode is JsonValue ? inNode.ToString() : inNode.ToJsonString());
	}

	public static JsonArray Array(JsonNode inNode)
	{
		return inNode as JsonArray ?? new JsonArray();
	}

	public static bool Has(JsonNode inNode, string inKey)
	{
		return inNode is JsonObject && ((JsonObject)inNode).ContainsKey(inKey);
	}

	// ItemData items[id].price, as GameShopClass reads it; SLT holds a CSV list of slot prices.
	public string ItemPrice(string inId)
	{
		JsonNode data = ItemData;
		if (data == null) return null;
		foreach (JsonNode item in Array(data["items"]))
		{
			if (item != null && Str(item["id"]) == inId)
			{
				return Str(item["price"]);
			}
		}
		return null;
	}

	public int SlotPrice(int inSlotCount)
	{
		string list = ItemPrice("SLT");
		if (string.IsNullOrEmpty(list)) return -1;
		string[] prices = list.Split(',');
		int index = Math.Min(inSlotCount, prices.Length - 1);
		int price;
		return int.TryParse(prices[index].Trim(), out price) ? price : -1;
	}

	// The pearl pack of ItemData.pearls_18_27 with that store product id.
	public JsonNode PearlProduct(string inProductId)
	{
		if (ItemData == null) return null;
		foreach (JsonNode section in Array(ItemData["pearls_18_27"]))
		{
			foreach (JsonNode item in Array(section))
			{
				if (item != null && Str(item["type"]) == "inAppPurchase" && Str(item["id"]) == inProductId) return item;
			}
		}
		return null;
	}

	// The reward-video item of ItemData.pearls_18_27 with that incentiveId.
	public JsonNode IncentivisedItem(string inIncentiveId)
	{
		JsonNode data = ItemData;
		if (data == null) return null;
		foreach (JsonNode section in Array(data["pearls_18_27"]))
		{
			foreach (JsonNode item in Array(section))
			{
				if (item != null && Str(item["type"]) == "incentivisedAds" && Str(item["incentiveId"]) == inIncentiveId)
				{
					return item;
				}
			}
		}
		return null;
	}

	public int PreyXp(int inPreyId)
	{
		JsonNode pond = PondData;
		if (pond == null) return 0;
		foreach (JsonNode prey in Array(pond["prey"]))
		{
			if (prey != null && Int(prey["id"], -1) == inPreyId)
			{
				return Int(prey["xp"]);
			}
		}
		return 0;
	}

	public int PondInt(string inKey, int inDefault)
	{
		JsonNode pond = PondData;
		return Has(pond, inKey) ? Int(pond[inKey], inDefault) : inDefault;
	}

	// PondData.rewards, with the same fall-backs as GameDataClass.GetRewardsData.
	public JsonNode Rewards(string inRewardType)
	{
		JsonNode pond = PondData;
		JsonNode rewards = pond == null ? null : pond["rewards"];
		if (rewards == null) return null;
		if (Has(rewards, inRewardType)) return rewards[inRewardType];
		string[] prefixes = { "patternRare", "patternCommon", "pattern", "dragonRare", "dragonCommon", "dragon" };
		foreach (string prefix in prefixes)
		{
			if (inRewardType.StartsWith(prefix))
			{
				return rewards[prefix + "Default"];
			}
		}
		return null;
	}

	// EggDataClass.IncubationSeconds.
	public int IncubationSeconds(int inPattern1, int inPattern2)
	{
		JsonNode pond = PondData;
		if (pond == null) return 0;
		JsonArray list = Array(pond["patternIncubationHours"]);
		float[] hours = new float[list.Count];
		for (int i = 0; i < hours.Length; i++)
		{
			hours[i] = Float(list[i]);
		}
		float increment = Float(pond["patternIncubationIncrementHours"]);
		float max = Float(pond["patternIncubationMaxHours"]);
		float h1 = inPattern1 < hours.Length ? hours[inPattern1] : hours[hours.Length - 1] + increment * (inPattern1 - (hours.Length - 1));
		float h2 = inPattern2 < hours.Length ? hours[inPattern2] : hours[hours.Length - 1] + increment * (inPattern2 - (hours.Length - 1));
		if (h1 > max) h1 = max;
		if (h2 > max) h2 = max;
		return (int)((h1 + h2) / 2f * 60 * 60);
	}

	// Skin patterns a partner or a bought koi may have: those below the collectors' koi.
	public int CommonPatternCount
	{
		get
		{
			int count = PondInt("numberOfSkinPatterns", 1);
			int firstCollectors = PondInt("firstCollectorsSkinIndex", count);
			return Math.Max(1, Math.Min(count, firstCollectors));
		}
	}

	public JsonArray GemLevel(int inLevel)
	{
		JsonNode gems = GemsData;
		return gems == null ? null : gems[inLevel.ToString()] as JsonArray;
	}
}
