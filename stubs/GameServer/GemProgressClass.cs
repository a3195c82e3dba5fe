// Stands in for the game's server: a koi's gem progress string ("level-state^idIndex-count^…", as GemProgressDataClass writes it) worked on with the recipes of GemsData, for prey eaten, crafting, bonus gems and portals.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

public class GemProgressClass
{
	private class ItemClass
	{
		public int Row;
		public bool First;
		public int IdIndex;
		public int Count;
		public JsonNode Recipe;
	}

	private int _level;
	private int _state;		// 0 collecting, 1 portal crafted, 2 portal opened
	private JsonArray _rows;
	private List<ItemClass> _items = new List<ItemClass>();

	public int Level { get { return _level; } }
	public bool PortalCrafted { get { return _state >= 1; } }

	public static string InitialString(ServerDataClass inData, int inLevel)
	{
		string result = inLevel + "-0";
		JsonArray rows = inData.GemLevel(inLevel);
		if (rows == null)
		{
			return result + "^0-0^0-0^0-0";
		}
		foreach (JsonNode row in rows)
		{
			if (ServerDataClass.Has(row, "first")) result += "^0-0";
			if (ServerDataClass.Has(row, "second")) result += "^0-0";
		}
		return result;
	}

	// Null when the string or the recipes cannot be read.
	public static GemProgressClass Parse(ServerDataClass inData, string inGems)
	{
		if (string.IsNullOrEmpty(inGems)) return null;
		string[] parts = inGems.Split('^');
		string[] head = parts[0].Split('-');
		GemProgressClass gems = new GemProgressClass();
		if (head.Length < 2 || !int.TryParse(head[0], out gems._level) || !int.TryParse(head[1], out gems._state)) return null;
		gems._rows = inData.GemLevel(gems._level);
		if (gems._rows == null) return null;
		int part = 1;
		for (int r = 0; r < gems._rows.Count; r++)
		{
			foreach (string key in new[] { "first", "second" })
			{
				if (!ServerDataClass.Has(gems._rows[r], key)) continue;
				ItemClass item = new ItemClass { Row = r, First = key == "first", Recipe = gems._rows[r][key] };
				if (part < parts.Length)
				{
					string[] pair = parts[part].Split('-');
					int.TryParse(pair[0], out item.IdIndex);
					if (pair.Length > 1) int.TryParse(pair[1], out item.Count);
				}
				part++;
				gems._items.Add(item);
			}
		}
		return gems;
	}

	public override string ToString()
	{
		string result = _level + "-" + _state;
		foreach (ItemClass item in _items)
		{
			result += "^" + item.IdIndex + "-" + item.Count;
		}
		return result;
	}

	private string Type(ItemClass inItem) { return ServerDataClass.Str(inItem.Recipe["type"]); }
	private int Needed(ItemClass inItem) { return ServerDataClass.Int(inItem.Recipe["count"]); }

	private int Id(ItemClass inItem)
	{
		JsonArray ids = ServerDataClass.Array(inItem.Recipe["id"]);
		return ids.Count == 0 ? 0 : ServerDataClass.Int(ids[Math.Min(inItem.IdIndex, ids.Count - 1)]);
	}

	private JsonNode Result(int inRow) { return _rows[inRow]["result"]; }

	private ItemClass GemItem(int inSymbol)
	{
		foreach (ItemClass item in _items)
		{
			if (Type(item) == "gem" && (Id(item) & 0x0f) == inSymbol) return item;
		}
		return null;
	}

	private int FinalGemOf(ItemClass inItem)
	{
		JsonNode result = Result(inItem.Row);
		return ServerDataClass.Str(result["type"]) == "gem" ? ServerDataClass.Int(result["id"]) & 0x0f : 0;
	}

	private int RequiredForPortal(int inSymbol)
	{
		ItemClass item = GemItem(inSymbol);
		if (item == null) return 0;
		int finalGem = FinalGemOf(item);
		return Needed(item) * (finalGem != 0 ? RequiredForPortal(finalGem) : 1);
	}

	private int HaveForPortal(int inSymbol)
	{
		ItemClass item = GemItem(inSymbol);
		if (item == null) return 0;
		int finalGem = FinalGemOf(item);
		return item.Count + (finalGem != 0 ? Needed(item) * HaveForPortal(finalGem) : 0);
	}

	private bool IsRowCompleted(int inRow)
	{
		JsonNode result = Result(inRow);
		if (ServerDataClass.Str(result["type"]) == "portal") return PortalCrafted;
		int symbol = ServerDataClass.Int(result["id"]) & 0x0f;
		return HaveForPortal(symbol) >= RequiredForPortal(symbol);
	}

	public void PreyEaten(int inPreyId)
	{
		if (PortalCrafted) return;
		for (int r = 0; r < _rows.Count; r++)
		{
			if (IsRowCompleted(r)) continue;
			bool found = false;
			foreach (ItemClass item in _items)
			{
				if (item.Row == r && Type(item) == "prey" && Id(item) == inPreyId)
				{
					item.Count++;
					found = true;
				}
			}
			if (found) return;
		}
	}

	public void Craft(int inRow)
	{
		if (inRow < 0 || inRow >= _rows.Count) return;
		List<ItemClass> row = _items.FindAll(i => i.Row == inRow);
		if (row.Exists(i => i.Count < Needed(i))) return;
		foreach (ItemClass item in row)
		{
			item.Count -= Needed(item);
		}
		JsonNode result = Result(inRow);
		if (ServerDataClass.Str(result["type"]) == "portal")
		{
			_state = 1;
			return;
		}
		int symbol = ServerDataClass.Int(result["id"]) & 0x0f;
		ItemClass target = _items.Find(i => Type(i) == ServerDataClass.Str(result["type"]) && (Id(i) & 0x0f) == symbol);
		if (target != null) target.Count++;
	}

	public void AwardBonusGem(int inGemId)
	{
		ItemClass item = GemItem(inGemId & 0x0f);
		if (item != null) item.Count++;
	}

	// A gem of the current level, for a bonus-gem treasure; 0 when the level has none.
	public int AnyGemId()
	{
		ItemClass item = _items.Find(i => Type(i) == "gem");
		return item == null ? 0 : Id(item);
	}
}
