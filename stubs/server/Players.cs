// Game-server stand-in (stands in for the game's PHP server): players and everything social —
// login.php, startSession.php, set.php, server_data.php, notifications.php, amigos.php, chat.php,
// ranking.php, ranking_single.php, consume_promocode.php and the two small pages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;

public partial class GameServer
{
	// The secret written in Options.promoCodeButtonClick.
	const string PromoSecret = "YOUR_PROMO_CODE_SECRET";

	// Sessions
	// ------------------------------------------------------------------
	Player NewPlayer()
	{
		Player p = new Player { Id = nextPlayer++, Cookie = Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(16)) };
		p.Name = "Player " + p.Id;
		p.Store = DefaultStore;
		p.Pais = "US";
		players[p.Id] = p;
		byCookie[p.Cookie] = p;
		return p;
	}

	// Device (mid), Facebook (fid), Google (gid) or e-mail sign-in. A social or e-mail sign-in not
	// seen before is attached to the player the request already is (cookie, else device) when
	// that player has none of that kind yet, so progress is kept.
	Reply Login(Req r)
	{
		string mid = r.S("mid"), fid = r.S("fid"), gid = r.S("gid"), email = r.S("email");
		Player cur = r.Me ?? (string.IsNullOrEmpty(mid) ? null : players.Values.FirstOrDefault(x => x.Mid == mid));
		Player p;
		if (email != null)
		{
			email = email.Trim().ToLowerInvariant();
			if (email.Length == 0) return Error("E-mail required");
			p = players.Values.FirstOrDefault(x => x.Email == email);
			if (p != null && p.Password != (r.S("password") ?? "")) return Error("Wrong password");
			if (p == null)
			{
				p = cur != null && cur.Email == null ? cur : NewPlayer();
				p.Email = email;
				p.Password = r.S("password") ?? "";
			}
		}
		else if (!string.IsNullOrEmpty(fid))
		{
			p = players.Values.FirstOrDefault(x => x.Fid == fid) ?? (cur != null && cur.Fid == null ? cur : NewPlayer());
			p.Fid = fid;
		}
		else if (!string.IsNullOrEmpty(gid))
		{
			p = players.Values.FirstOrDefault(x => x.Gid == gid) ?? (cur != null && cur.Gid == null ? cur : NewPlayer());
			p.Gid = gid;
		}
		else
		{
			p = cur ?? NewPlayer();
		}
		if (p.Mid == null && !string.IsNullOrEmpty(mid)) p.Mid = mid;
		if (!string.IsNullOrWhiteSpace(r.S("name"))) p.Name = r.S("name").Trim();
		string lang = r.S("lang");
		if (!string.IsNullOrEmpty(lang))
		{
			p.Store = StoreOf(lang);
			p.Pais = lang == "en" ? "US" : lang.ToUpperInvariant();
		}
		// Facebook friend ids ("12,34,"): registered players among them become friends.
		foreach (string f in (r.S("fr") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
		{
			foreach (Player o in players.Values.Where(x => x.Fid == f.Trim() && x != p))
			{
				p.Friends.Add(o.Id);
				o.Friends.Add(p.Id);
			}
		}
		return Profile(r, p);
	}

	Reply StartSession(Req r) { return Profile(r, r.Me); }

	// error 0 plus ProfileData's properties, which God.SetPerfil reads (XP stays on the device).
	Reply Profile(Req r, Player p)
	{
		return Json(new Dictionary<string, object> {
			{ "error", 0 }, { "Id", p.Id }, { "Name", p.Name }, { "Image", AvatarUrl(r, p.Id) }, { "Store", p.Store },
			{ "Cookie", p.Cookie }, { "FacebookID", p.Fid ?? "" }, { "GoogleID", p.Gid ?? "" }, { "MobileID", p.Mid ?? "" },
			{ "NotID", p.NotId }, { "Notificate", p.Notificate }, { "Level", p.Level }, { "Longlife", p.Longlife } });
	}

	// set.php: one small change to the player per "acc".
	Reply Set(Req r)
	{
		Player me = r.Me;
		switch (r.S("acc"))
		{
			case "username":
				if (string.IsNullOrWhiteSpace(r.S("n"))) return Error("Empty name");
				me.Name = r.S("n").Trim();
				break;
			case "add_level": me.Level++; break;
			case "ranking_single": me.SinglePoints += Math.Max(0, r.I("sc")); break;
			case "puntuar_producto": Rate(r.I("idp"), r.I("op")); break;
			case "ver_duelo":
				Match m;
				if (matches.TryGetValue(r.I("idp"), out m) && m.Duel != null && m.Duel.Cerrado && MySeat(m, me) == m.Duel.PrimerSeat) m.Duel.Visto = true;
				break;
			case "longlife": me.Longlife = 1; break;
			case "notif": me.Notificate = r.I("not_state") == 0 ? 0 : 1; break;
			default: return Error("Unknown acc");
		}
		return Json(new { error = 0 });
	}

	void Rate(int productId, int op)
	{
		if (op < 1 || op > 2 || !productById.ContainsKey(productId)) return;
		if (!ratings.ContainsKey(productId)) ratings[productId] = new int[2];
		ratings[productId][op - 1]++;
	}

	// server_data.php: the player's key/value store; v holds JSON, given back as it came ("null" when absent).
	Reply ServerData(Req r)
	{
		string k = r.S("k") ?? "";
		if (r.P.ContainsKey("v"))
		{
			r.Me.Data[k] = r.S("v");
			return Json(new { error = 0 });
		}
		string v;
		return Text(r.Me.Data.TryGetValue(k, out v) ? v : "null", JsonType);
	}

	Reply Notifications(Req r)
	{
		if (r.S("t") != "init") return Error("Unknown t");
		r.Me.NotId = r.S("notId") ?? "";
		return Json(new { error = 0 });
	}

	// Friends
	// ------------------------------------------------------------------
	Reply Amigos(Req r)
	{
		Player me = r.Me;
		if (r.S("acc") == "add")
		{
			Player o;
			if (!players.TryGetValue(r.I("id"), out o) || o == me) return Error("Unknown player");
			me.Friends.Add(o.Id);
			o.Friends.Add(me.Id);
			return Json(new { error = -1 });
		}
		if (r.S("acc") != "bus") return Error("Unknown acc");
		// An empty search lists the player's friends; otherwise names containing the text.
		string txt = (r.S("txt") ?? "").Trim();
		IEnumerable<Player> found = txt.Length == 0
			? me.Friends.Select(id => players[id])
			: players.Values.Where(x => x != me && x.Name.Contains(txt, StringComparison.OrdinalIgnoreCase));
		var amigos = found.OrderByDescending(x => me.Friends.Contains(x.Id)).ThenBy(x => x.Id).Take(20).Select(x => new {
			id = x.Id, nombre = x.Name, url = AvatarUrl(r, x.Id), nivel = x.Level, lvl = x.Level, isFr = me.Friends.Contains(x.Id) ? 1 : 0 });
		return Json(new { error = -1, amigos = amigos });
	}

	// Chat
	// ------------------------------------------------------------------
	Reply Chat(Req r)
	{
		Player me = r.Me;
		switch (r.S("acc"))
		{
			case "send":
				Player to;
				if (!players.TryGetValue(r.I("ido"), out to) || to == me) return Error("Unknown player");
				if (string.IsNullOrEmpty(r.S("msg"))) return Error("Empty message");
				ChatRow row = new ChatRow { Id = nextChat++, From = me.Id, To = to.Id, Fecha = Now(), Texto = r.S("msg") };
				chatRows.Add(row);
				return Json(new { error = -1, id = row.Id });
			case "read":
				foreach (ChatRow c in chatRows.Where(c => c.To == me.Id && c.From == r.I("ido"))) c.Leido = true;
				return Json(new { error = -1 });
			case "load":
				long last = (long)r.D("last");
				List<ChatRow> rows = chatRows.Where(c => c.Id > last && (c.From == me.Id || c.To == me.Id)).ToList();
				return Json(new {
					chatRows = rows.Select(c => new {
						id = c.Id, idOponente = c.From == me.Id ? c.To : c.From, fecha = c.Fecha, texto = c.Texto,
						mio = c.From == me.Id, nuevo = c.To == me.Id && !c.Leido }),
					oponentes = rows.Select(c => c.From == me.Id ? c.To : c.From).Distinct().Select(id => new {
						Id = id, Name = players[id].Name, Image = AvatarUrl(r, id), Level = players[id].Level }) });
		}
		return Error("Unknown acc");
	}

	// Rankings: {ranking: [...], pos, score}, one page of n rows from page p (0-based)
	// ------------------------------------------------------------------
	Reply Ranking(Req r)
	{
		Player me = r.Me;
		IEnumerable<Player> who;
		switch (r.S("t"))
		{
			case "friends": who = me.Friends.Select(id => players[id]).Append(me); break;
			case "country": who = players.Values.Where(x => x.Pais == me.Pais); break;
			case "world": who = players.Values; break;
			default: return Error("Unknown t");
		}
		return RankingPage(r, who, x => x.Xp);
	}

	Reply RankingSingle(Req r) { return RankingPage(r, players.Values, x => x.SinglePoints); }

	Reply RankingPage(Req r, IEnumerable<Player> who, Func<Player, int> score)
	{
		List<Player> sorted = who.OrderByDescending(score).ThenBy(x => x.Id).ToList();
		int n = Math.Max(1, r.P.ContainsKey("n") ? r.I("n") : 10), page = Math.Max(0, r.I("p"));
		var rows = sorted.Select((x, i) => new {
			Id = x.Id, Name = x.Name, Image = AvatarUrl(r, x.Id), Level = x.Level, Result = score(x), RankingPosition = i + 1 })
			.Skip(page * n).Take(n);
		return Json(new { ranking = rows, pos = sorted.IndexOf(r.Me) + 1, score = score(r.Me) });
	}

	// Promo codes: each code once per device; the reply is signed as Options.promoCodeButtonClick checks it.
	// ------------------------------------------------------------------
	Reply ConsumePromocode(Req r)
	{
		string code = (r.S("code") ?? "").Trim().ToUpperInvariant(), device = r.S("device") ?? "";
		string reward;
		if (device.Length == 0 || !promoCodes.TryGetValue(code, out reward) || !promoUsed.Add(code + "|" + device)) return Text("0");
		string text = reward + "|" + code;
		return Text("1#" + Convert.ToBase64String(Encoding.UTF8.GetBytes(text)) + "#" + Md5(text + PromoSecret));
	}

	// Pages
	// ------------------------------------------------------------------
	Reply StoreRedirect(Req r)
	{
		Product p;
		if (!productById.TryGetValue(r.I("id"), out p)) return Text("<html><body><p>Unknown product</p></body></html>", "text/html; charset=utf-8", 404);
		int[] votes;
		ratings.TryGetValue(p.Id, out votes);
		votes = votes ?? new int[2];
		return Text("<html><body><h1>" + WebUtility.HtmlEncode(p.Title) + "</h1><p>Store: " + p.Store + " &middot; ASIN " + p.Asin +
			" &middot; " + p.P[p.Res].ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + "</p><p>Players found it fun " +
			votes[1] + " times, boring " + votes[0] + " times.</p></body></html>", "text/html; charset=utf-8");
	}

	Reply WebIndex(Req r)
	{
		return Text("<html><body><h1>The price quiz game</h1><p>Guess the price of " + catalogue.Count + " products against " +
			players.Count + " players.</p></body></html>", "text/html; charset=utf-8");
	}
}
