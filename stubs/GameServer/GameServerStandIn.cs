// Stands in for the game's server: an HTTP server on 127.0.0.1 that serves data/ as the CDN (/Carpe/CDN/<path>) and answers the client's /Carpe/<Name>.php requests in its own reply format (result=…&k=v), from state kept per device id (var1).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

public partial class GameServerStandIn
{
	public const int NEW_PLAYER_PEARLS = 10;
	public const int NEW_PLAYER_SLOTS = 2;		// GameDataClass.STARTING_SLOT_COUNT
	public const int MAX_SLOTS = 25;			// GameDataClass.MAX_SLOTS
	public const int MAX_ATTRIBUTE = 10;		// Settings.MAX_ATTRIBUTE
	public const int MIN_ADULT_LEVEL = 4;		// Settings.MIN_ADULT_LEVEL
	public const int MAX_EGG_SLOTS = 8;			// Settings.MAX_EGG_SLOTS
	public const int MAX_GIFT_INBOX_SLOTS = 8;	// Settings.MAX_GIFT_INBOX_SLOTS
	public const int INCUBATION_DISCREPENCY_ALLOWED = 10;

	private HttpListener _listener;
	private Task _loop;
	private ServerDataClass _data;
	private readonly object _lock = new object();
	private Dictionary<string, PlayerClass> _devices = new Dictionary<string, PlayerClass>();
	private List<PlayerClass> _players = new List<PlayerClass>();
	private List<string> _errorReports = new List<string>();
	private Dictionary<string, string> _lastQueuedReply = new Dictionary<string, string>();
	private Random _random = new Random();

	private class RequestClass
	{
		public string Name;
		public string Device;
		public Dictionary<string, string> Form = new Dictionary<string, string>();

		public string this[string inKey]
		{
			get { string v; return Form.TryGetValue(inKey, out v) ? v : null; }
		}
	}

	private class ReplyClass
	{
		private List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();

		public ReplyClass(string inResult)
		{
			Add("result", inResult);
		}

		public ReplyClass Add(string inKey, object inValue)
		{
			_fields.Add(new KeyValuePair<string, string>(inKey, inValue == null ? string.Empty : inValue.ToString()));
			return this;
		}

		public override string ToString()
		{
			List<string> pairs = _fields.ConvertAll(f => f.Key + "=" + f.Value);
			return string.Join("&", pairs);
		}
	}

	public List<string> ErrorReports { get { return _errorReports; } }

	public void Start(int inPort, string inDataFolder)
	{
		_data = new ServerDataClass(Path.GetFullPath(inDataFolder ?? FindDataFolder()));
		_listener = new HttpListener();
		_listener.Prefixes.Add("http://127.0.0.1:" + inPort + "/");
		_listener.Start();
		_loop = Task.Run(ListenLoop);
		Console.WriteLine("GameServer: listening on http://127.0.0.1:" + inPort + "/Carpe/ with data from " + _data.Folder);
	}

	public void Stop()
	{
		if (_listener == null) return;
		_listener.Close();
		_listener = null;
		try { _loop.Wait(2000); } catch (Exception) { }
		Console.WriteLine("GameServer: stopped");
	}

	public PlayerClass GetPlayer(string inDeviceId)
	{
		lock (_lock)
		{
			PlayerClass player;
			return _devices.TryGetValue(inDeviceId, out player) ? player : null;
		}
	}

	// The repo's data/ folder: beside ZenKoi.sln above the working directory or the executable.
	public static string FindDataFolder()
	{
		foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
		{
			for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
			{
				if (File.Exists(Path.Combine(dir.FullName, "ZenKoi.sln")) && Directory.Exists(Path.Combine(dir.FullName, "data")))
				{
					return Path.Combine(dir.FullName, "data");
				}
			}
		}
		return Path.Combine(Directory.GetCurrentDirectory(), "data");
	}

	private async Task ListenLoop()
	{
		HttpListener listener = _listener;
		while (listener.IsListening)
		{
			HttpListenerContext context;
			try
			{
				context = await listener.GetContextAsync();
			}
			catch (Exception)
			{
				return;
			}
			_ = Task.Run(() => HandleContext(context));
		}
	}

	private void HandleContext(HttpListenerContext inContext)
	{
		try
		{
			string path = inContext.Request.Url.AbsolutePath;
			if (path.StartsWith("/Carpe/CDN/"))
			{
				ServeFile(inContext, Uri.UnescapeDataString(path.Substring("/Carpe/CDN/".Length)), "CDN");
			}
			else if (path.StartsWith("/Carpe/news/News_") && path.EndsWith(".php"))
			{
				string page = Uri.UnescapeDataString(path.Substring("/Carpe/".Length));
				page = page.Substring(0, page.Length - ".php".Length);
				ServeFile(inContext, File.Exists(Path.Combine(_data.Folder, page + ".html")) ? page + ".html" : page + ".php", "News");
			}
			else if (path == "/Carpe/GetInterstitial.php")
			{
				Respond(inContext, 404, "Not found", "text/plain");
				Console.WriteLine("GetInterstitial            404");
			}
			else if (path.StartsWith("/Carpe/") && path.EndsWith(".php") && path.IndexOf('/', "/Carpe/".Length) < 0)
			{
				RequestClass request = ReadRequest(inContext, path.Substring("/Carpe/".Length, path.Length - "/Carpe/".Length - ".php".Length));
				string reply;
				lock (_lock)
				{
					reply = Answer(request);
				}
				Respond(inContext, 200, reply, "text/plain; charset=utf-8");
				Console.WriteLine(request.Name.PadRight(26) + " device=" + request.Device + " result=" + ResultOf(reply));
			}
			else
			{
				Respond(inContext, 404, "Not found", "text/plain");
				Console.WriteLine(path + " 404");
			}
		}
		catch (Exception e)
		{
			Console.WriteLine("GameServer: " + e);
			try { Respond(inContext, 500, "Server error", "text/plain"); } catch (Exception) { }
		}
	}

	// The result of a reply, for the traffic log.
	private static string ResultOf(string inReply)
	{
		int amp = inReply.IndexOf('&');
		return (amp < 0 ? inReply : inReply.Substring(0, amp)).Substring("result=".Length);
	}

	private void ServeFile(HttpListenerContext inContext, string inRelativePath, string inLogName)
	{
		string full = Path.GetFullPath(Path.Combine(_data.Folder, inRelativePath));
		if (!full.StartsWith(_data.Folder + Path.DirectorySeparatorChar) || !File.Exists(full))
		{
			Respond(inContext, 404, "Not found", "text/plain");
			Console.WriteLine(inLogName.PadRight(26) + " " + inRelativePath + " 404");
			return;
		}
		byte[] bytes = File.ReadAllBytes(full);
		string type = full.EndsWith(".json") ? "application/json" : (full.EndsWith(".html") || full.EndsWith(".php") ? "text/html; charset=utf-8" : (full.EndsWith(".xml") ? "text/xml; charset=utf-8" : "application/octet-stream"));
		Respond(inContext, 200, bytes, type);
		Console.WriteLine(inLogName.PadRight(26) + " " + inRelativePath + " 200");
	}

	private static void Respond(HttpListenerContext inContext, int inStatus, string inBody, string inType)
	{
		Respond(inContext, inStatus, Encoding.UTF8.GetBytes(inBody), inType);
	}

	private static void Respond(HttpListenerContext inContext, int inStatus, byte[] inBody, string inType)
	{
		HttpListenerResponse response = inContext.Response;
		response.StatusCode = inStatus;
		response.ContentType = inType;
		response.ContentLength64 = inBody.Length;
		response.OutputStream.Write(inBody, 0, inBody.Length);
		response.OutputStream.Close();
	}

	private static RequestClass ReadRequest(HttpListenerContext inContext, string inName)
	{
		RequestClass request = new RequestClass { Name = inName };
		string body;
		using (StreamReader reader = new StreamReader(inContext.Request.InputStream, Encoding.UTF8))
		{
			body = reader.ReadToEnd();
		}
		string query = inContext.Request.Url.Query;
		foreach (string source in new[] { query.StartsWith("?") ? query.Substring(1) : query, body })
		{
			foreach (string field in source.Split('&'))
			{
				if (field.Length == 0) continue;
				string[] pair = field.Split(new[] { '=' }, 2);
				string key = Decode(pair[0]);
				if (key.EndsWith("[]")) key = key.Substring(0, key.Length - 2);
				request.Form[key] = pair.Length > 1 ? Decode(pair[1]) : string.Empty;
			}
		}
		request.Device = request["var1"] ?? string.Empty;
		return request;
	}

	private static string Decode(string inText)
	{
		return Uri.UnescapeDataString(inText.Replace('+', ' '));
	}

	private static int Now()
	{
		return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
	}

	// Every /Carpe/<Name>.php request. Queued requests (those that post seq) get it back: as seqReset on GetGameStartData, as seq on the others.
	private string Answer(RequestClass inRequest)
	{
		string seq = inRequest["seq"];
		string hash = inRequest["var3"];
		string repeatKey = inRequest.Device + "|" + hash + "|" + inRequest.Name + "|" + seq;
		string known;
		if (seq != null && !string.IsNullOrEmpty(hash) && inRequest.Name != "GetGameStartData" && _lastQueuedReply.TryGetValue(inRequest.Device, out known) && known.StartsWith(repeatKey + "\n"))
		{
			// The same queued message sent again (its reply was lost): answer it again without applying it twice.
			return known.Substring(repeatKey.Length + 1);
		}

		PlayerClass player;
		_devices.TryGetValue(inRequest.Device, out player);
		if (player != null)
		{
			player.LastSeen = Now();
		}

		ReplyClass reply;
		switch (inRequest.Name)
		{
			case "GetGameStartData":
				reply = GetGameStartData(inRequest);
				break;
			case "ReportError":
				reply = ReportError(inRequest, player);
				break;
			case "CommunicationsTick":
			case "SendGiftRequest":
			case "UpdateServerFriendsData":
			case "GetServerFriendsData":
			case "RestoreGameOverExistingID":
			case "GetGamesMatchingSocialIDs":
			case "SendSupportMessage":
			case "GetSupportHistory":
			case "ProcessInAppPurchase":
				if (player == null)
				{
					// A device this server does not know (e.g. the server was restarted): the client reloads its start data.
					reply = new ReplyClass("serverResettingClient");
					break;
				}
				reply = AnswerPlayer(inRequest, player);
				break;
			default:
				reply = new ReplyClass("ok");
				break;
		}

		if (seq != null)
		{
			reply.Add(inRequest.Name == "GetGameStartData" ? "seqReset" : "seq", seq);
		}
		string text = reply.ToString();
		if (seq != null && !string.IsNullOrEmpty(hash))
		{
			_lastQueuedReply[inRequest.Device] = repeatKey + "\n" + text;
		}
		return text;
	}

	private ReplyClass AnswerPlayer(RequestClass inRequest, PlayerClass inPlayer)
	{
		switch (inRequest.Name)
		{
			case "CommunicationsTick": return CommunicationsTick(inRequest, inPlayer);
			case "SendGiftRequest": return SendGiftRequest(inRequest, inPlayer);
			case "UpdateServerFriendsData": return UpdateServerFriendsData(inRequest, inPlayer);
			case "GetServerFriendsData": return GetServerFriendsData(inPlayer);
			case "RestoreGameOverExistingID": return RestoreGameOverExistingID(inRequest, inPlayer);
			case "GetGamesMatchingSocialIDs": return GetGamesMatchingSocialIDs(inPlayer);
			case "SendSupportMessage": return SendSupportMessage(inRequest, inPlayer);
			case "ProcessInAppPurchase": return ProcessInAppPurchase(inRequest, inPlayer);
			default: return GetSupportHistory(inPlayer);
		}
	}

	#region Koi, collections and rewards

	// An ability as the client's Attribute stores it, base^cap^value: a new koi has no points spent (base and value 0) and a cap of at most MAX_ATTRIBUTE.
	private static string AttributeString(int inCap)
	{
		return "0^" + inCap + "^0";
	}

	private static int AttributeCap(string inAttribute)
	{
		string[] parts = (inAttribute ?? string.Empty).Split('^');
		int cap;
		return parts.Length > 1 && int.TryParse(parts[1], out cap) ? cap : MAX_ATTRIBUTE;
	}

	private KoiClass MakeKoi(int inFid, int inSkin, int inColour, int inSpot)
	{
		return new KoiClass
		{
			Fid = inFid,
			Skin = inSkin,
			Colour = inColour,
			Spot = inSpot,
			MaxVelocity = AttributeString(_random.Next(1, MAX_ATTRIBUTE + 1)),
			AgilityBonus = AttributeString(_random.Next(1, MAX_ATTRIBUTE + 1)),
			Intelligence = AttributeString(_random.Next(1, MAX_ATTRIBUTE + 1)),
			LastUpdate = (uint)Now(),
			Gems = GemProgressClass.InitialString(_data, 1),
		};
	}

	// A child of two koi: pattern, base colour, spot colour and each ability's cap from one parent or the other.
	private KoiClass Breed(int inFid, KoiClass inParent1, KoiClass inParent2)
	{
		Func<KoiClass> parent = () => _random.Next(2) == 0 ? inParent1 : inParent2;
		KoiClass child = MakeKoi(inFid, parent().Skin, parent().Colour, parent().Spot);
		child.MaxVelocity = AttributeString(AttributeCap(parent().MaxVelocity));
		child.AgilityBonus = AttributeString(AttributeCap(parent().AgilityBonus));
		child.Intelligence = AttributeString(AttributeCap(parent().Intelligence));
		return child;
	}

	private KoiClass RandomKoi(int inFid, int inSkin, bool inRare)
	{
		return MakeKoi(inFid, inSkin, _random.Next(4), inRare ? _random.Next(4, 8) : _random.Next(4));
	}

	private const uint COMMON_MASK = 0x0F0F0F0F;
	private const uint RARE_MASK = 0xF0F0F0F0;

	// GameDataClass.RegisterFishInCollection and the collection rewards the client gives for it.
	private void RegisterFish(PlayerClass inPlayer, KoiClass inKoi)
	{
		RegisterIn(inPlayer, inPlayer.Collection, inKoi, "pattern");
	}

	private void RegisterDragon(PlayerClass inPlayer, KoiClass inKoi)
	{
		RegisterIn(inPlayer, inPlayer.Dragons, inKoi, "dragon");
	}

	private void RegisterIn(PlayerClass inPlayer, uint[] inCollection, KoiClass inKoi, string inRewardPrefix)
	{
		if (inKoi.Skin < 0 || inKoi.Skin >= inCollection.Length) return;
		bool rare = inKoi.Spot >= 4;
		uint mask = rare ? RARE_MASK : COMMON_MASK;
		bool before = (inCollection[inKoi.Skin] & mask) == mask;
		inCollection[inKoi.Skin] |= 1u << (inKoi.Colour * 8 + inKoi.Spot);
		if (!before && (inCollection[inKoi.Skin] & mask) == mask)
		{
			GiveRewards(inPlayer, inRewardPrefix + (rare ? "Rare" : "Common") + inKoi.Skin.ToString("00"));
		}
	}

	private void GiveRewards(PlayerClass inPlayer, string inRewardType)
	{
		System.Text.Json.Nodes.JsonNode rewards = _data.Rewards(inRewardType);
		if (rewards == null) return;
		inPlayer.Pearls += ServerDataClass.Int(rewards["pearls"]);
		inPlayer.DragonPoints += ServerDataClass.Int(rewards["d_points"]);
	}

	private void AddToInbox(PlayerClass inPlayer, KoiClass inKoi, string inSenderUid, string inSenderFbid)
	{
		inKoi.Fid = inPlayer.NextFid++;
		inPlayer.Inbox.Add(new InboxItemRecordClass { SenderUid = inSenderUid ?? string.Empty, SenderFbid = inSenderFbid ?? string.Empty, Koi = inKoi });
		inPlayer.InboxChanged = true;
	}

	#endregion
}
