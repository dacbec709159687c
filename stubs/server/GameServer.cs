// Game-server stand-in (stands in for the game's PHP server under Connection.precioUrl and for the
// cloud-score server CloudScore calls, neither of which can be had): one HttpListener on
// 127.0.0.1, state in memory, every reply computed from the request and that state in the shape
// the client's parsers read. This file: hosting, request parameters, session cookie, routing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public partial class GameServer
{
	// The exact text Home.carga compares against.
	const string AuthError = "{\"error\" : \"1\", \"causa\" : \"Auth error\"}";
	const string DefaultStore = "en";		// the language the client falls back to
	const string JsonType = "application/json; charset=utf-8";

	readonly object gate = new object();
	readonly List<Product> catalogue;
	readonly Dictionary<int, Product> productById;
	readonly Dictionary<string, string> promoCodes;
	readonly byte[] placeholderPng;

	readonly Dictionary<int, Player> players = new Dictionary<int, Player>();
	readonly Dictionary<string, Player> byCookie = new Dictionary<string, Player>();
	readonly Dictionary<int, Match> matches = new Dictionary<int, Match>();
	readonly List<ChatRow> chatRows = new List<ChatRow>();
	readonly Dictionary<int, int[]> ratings = new Dictionary<int, int[]>();	// product id -> [boring, fun]
	readonly HashSet<string> promoUsed = new HashSet<string>();				// "code|device"
	readonly Dictionary<string, int> anonCursor = new Dictionary<string, int>();
	readonly Random random = new Random();
	int nextPlayer = 1, nextMatch = 1, nextDuel = 1, nextChat = 1;

	HttpListener listener;

	public GameServer()
	{
		string dir = Path.Combine(AppContext.BaseDirectory, "data");
		catalogue = DataFiles.LoadCatalogue(dir);
		productById = catalogue.ToDictionary(p => p.Id);
		promoCodes = DataFiles.LoadPromoCodes(dir);
		placeholderPng = File.ReadAllBytes(Path.Combine(dir, "blank.png"));
	}

	public void Start(int port)
	{
		listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		HttpListener l = listener;
		Task.Run(async () => {
			while (l.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = await l.GetContextAsync(); }
				catch (Exception) { return; }
				_ = Task.Run(() => Serve(ctx));
			}
		});
	}

	public void Stop()
	{
		if (listener == null) return;
		listener.Close();
		listener = null;
	}

	// Request and reply
	// ------------------------------------------------------------------
	class Req
	{
		public string Path, Base, Cookie;
		public Dictionary<string, string> P = new Dictionary<string, string>();
		public Player Me;

		public string S(string k) { string v; return P.TryGetValue(k, out v) ? v : null; }
		public int I(string k) { return (int)Math.Round(D(k)); }
		public double D(string k)
		{
			double v;
			return double.TryParse(S(k), NumberStyles.Float, CultureInfo.InvariantCulture, out v) && !double.IsNaN(v) ? v : 0;
		}
	}

	class Reply
	{
		public int Status = 200;
		public string Type;
		public byte[] Body;
	}

	static Reply Text(string s, string type = "text/plain; charset=utf-8", int status = 200)
	{
		return new Reply { Body = Encoding.UTF8.GetBytes(s), Type = type, Status = status };
	}

	static Reply Json(object o) { return Text(JsonConvert.SerializeObject(o), JsonType); }

	static Reply Error(string causa) { return Json(new { error = "2", causa = causa }); }

	void Serve(HttpListenerContext ctx)
	{
		Reply rep;
		string path = ctx.Request.Url.AbsolutePath.TrimStart('/');
		try
		{
			Req r = ReadRequest(ctx, path);
			lock (gate)
			{
				byCookie.TryGetValue(r.Cookie ?? "", out r.Me);
				rep = Route(r);
			}
		}
		catch (Exception e)
		{
			Console.Error.WriteLine(e);
			rep = Text("server error: " + e.Message, status: 500);
		}
		Console.WriteLine("[server] " + ctx.Request.HttpMethod + " /" + path + " -> " + rep.Status + " (" + rep.Body.Length + " bytes)");
		try
		{
			ctx.Response.StatusCode = rep.Status;
			ctx.Response.ContentType = rep.Type;
			ctx.Response.ContentLength64 = rep.Body.Length;
			ctx.Response.OutputStream.Write(rep.Body, 0, rep.Body.Length);
			ctx.Response.Close();
		}
		catch (Exception) { }
	}

	// Query and body become one parameter map: form (urlencoded or multipart) or a raw JSON object.
	static Req ReadRequest(HttpListenerContext ctx, string path)
	{
		HttpListenerRequest hr = ctx.Request;
		Req r = new Req { Path = path, Base = hr.Url.Scheme + "://" + hr.Url.Authority + "/" };
		Add(r.P, HttpUtility.ParseQueryString(hr.Url.Query));

		string body = "";
		if (hr.HasEntityBody)
		{
			using (StreamReader sr = new StreamReader(hr.InputStream, Encoding.UTF8)) body = sr.ReadToEnd();
		}
		string type = hr.ContentType ?? "";
		if (type.Contains("multipart/form-data"))
		{
			string boundary = "--" + type.Substring(type.IndexOf("boundary=") + 9).Trim('"');
			foreach (string part in body.Split(boundary))
			{
				int nameAt = part.IndexOf("name=\"");
				int split = part.IndexOf("\r\n\r\n");
				if (nameAt < 0 || split < 0) continue;
				string name = part.Substring(nameAt + 6, part.IndexOf('"', nameAt + 6) - nameAt - 6);
				string value = part.Substring(split + 4);
				r.P[name] = value.EndsWith("\r\n") ? value.Substring(0, value.Length - 2) : value;
			}
		}
		else if (!type.Contains("urlencoded") && (type.Contains("json") || body.TrimStart().StartsWith("{")))
		{
			JObject o = JObject.Parse(body);
			foreach (JProperty p in o.Properties()) r.P[p.Name] = p.Value.Type == JTokenType.String ? (string)p.Value : p.Value.ToString(Formatting.None);
		}
		else if (body.Length > 0)
		{
			Add(r.P, HttpUtility.ParseQueryString(body));
		}

		// The session cookie: a "cookie" field, else a Cookie header holding the value (bare or as name=value).
		r.Cookie = r.S("cookie");
		if (string.IsNullOrEmpty(r.Cookie) && hr.Headers["Cookie"] != null)
		{
			foreach (string piece in hr.Headers["Cookie"].Split(';'))
			{
				string v = piece.Contains('=') ? piece.Substring(piece.IndexOf('=') + 1) : piece;
				r.Cookie = v.Trim();
				if (r.Cookie.Length > 0) break;
			}
		}
		return r;
	}

	static void Add(Dictionary<string, string> to, System.Collections.Specialized.NameValueCollection from)
	{
		foreach (string k in from.AllKeys)
		{
			if (k != null) to[k] = from[k];
		}
	}

	// Routing
	// ------------------------------------------------------------------
	Reply Route(Req r)
	{
		// Reached before the client has a session (or from outside the game): no cookie needed.
		if (r.Path.StartsWith("img/")) return Png();
		switch (r.Path)
		{
			case "login.php": return Login(r);
			case "consume_promocode.php": return ConsumePromocode(r);
			case "dameFoto.php":
			case "dameIcon.php": return Png();
			case "store_redirect.php": return StoreRedirect(r);
			case "web/index.php": return WebIndex(r);
			case "scores.php": return Scores(r);
			case "do.php": return CloudSave(r);
		}
		// CachePreguntas asks with single=1 when the profile has no id, so no session yet.
		if (r.Path == "get.php" && r.Me == null && r.S("single") == "1" && r.S("duelo") != "1") return Get(r);

		Func<Req, Reply> handler;
		switch (r.Path)
		{
			case "startSession.php": handler = StartSession; break;
			case "getPartidas.php": handler = GetPartidas; break;
			case "crearPartida.php": handler = CrearPartida; break;
			case "get.php": handler = Get; break;
			case "responderPregunta.php": handler = ResponderPregunta; break;
			case "partida.php": handler = Partida; break;
			case "set.php": handler = Set; break;
			case "server_data.php": handler = ServerData; break;
			case "notifications.php": handler = Notifications; break;
			case "amigos.php": handler = Amigos; break;
			case "chat.php": handler = Chat; break;
			case "ranking.php": handler = Ranking; break;
			case "ranking_single.php": handler = RankingSingle; break;
			default: return Text("not found: /" + r.Path, status: 404);
		}
		if (r.Me == null) return Text(AuthError, JsonType);
		return handler(r);
	}

	// Shared helpers
	// ------------------------------------------------------------------
	Reply Png() { return new Reply { Body = placeholderPng, Type = "image/png" }; }

	static long Now() { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }

	static string Md5(string s) { return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(s))); }

	static string AvatarUrl(Req r, int id) { return r.Base + "img/" + id + ".jpg"; }

	// The catalogue's store for that id, else the default store's.
	string StoreOf(string store)
	{
		return !string.IsNullOrEmpty(store) && catalogue.Any(p => p.Store == store) ? store : DefaultStore;
	}
}
