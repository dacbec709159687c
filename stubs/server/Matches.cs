// Game-server stand-in (stands in for the game's PHP server): questions and matches —
// get.php (question top-up, duel start), getPartidas.php, crearPartida.php,
// responderPregunta.php (answers, tokens, turns, duels) and partida.php (delete, give up).
using System;
using System.Collections.Generic;
using System.Linq;

public partial class GameServer
{
	static readonly string[] Generos = { "duelo", "entretenimiento", "tecnologia", "deportes", "moda", "juguetes", "hogar" };

	static int MySeat(Match m, Player me) { return m.U1 == me.Id ? 1 : m.U2 == me.Id ? 2 : 0; }

	static string TokenList(List<int> q) { return "[" + string.Join(",", q) + "]"; }

	static object QuestionJson(Product p)
	{
		return new {
			id = p.Id, id_genero = p.Cat, genero = Generos[p.Cat], titulo = p.Title,
			p1 = p.P[0], p2 = p.P[1], p3 = p.P[2], p4 = p.P[3], res = p.Res, asin = p.Asin, store = p.Store };
	}

	// Questions
	// ------------------------------------------------------------------
	// Tops each category up to three: tipo_N is how many of category N the client holds. A
	// cursor per player, store and category hands out the next products in turn.
	List<object> TopUp(Req r, string store)
	{
		List<object> list = new List<object>();
		Dictionary<string, int> cursor = r.Me != null ? r.Me.Cursor : anonCursor;
		for (int cat = 1; cat <= 6; cat++)
		{
			List<Product> pool = catalogue.Where(p => p.Store == store && p.Cat == cat).ToList();
			string key = store + "/" + cat;
			int at;
			cursor.TryGetValue(key, out at);
			int need = Math.Min(3 - r.I("tipo_" + cat), pool.Count);
			for (int i = 0; i < need; i++) list.Add(QuestionJson(pool[(at + i) % pool.Count]));
			cursor[key] = at + Math.Max(0, need);
		}
		return list;
	}

	Reply Get(Req r)
	{
		if (r.S("duelo") == "1") return PedirDuelo(r);
		string store = StoreOf(r.S("store") ?? (r.Me != null ? r.Me.Store : null));
		if (r.Me != null && !string.IsNullOrEmpty(r.S("store"))) r.Me.Store = r.S("store");
		return Json(TopUp(r, store));
	}

	// Match lists
	// ------------------------------------------------------------------
	Dictionary<string, object> MatchLists(Req r)
	{
		Player me = r.Me;
		List<Match> mine = matches.Values.Where(m => MySeat(m, me) > 0 && !m.BorradaPor.Contains(me.Id))
			.OrderByDescending(m => m.Actualizada).ThenByDescending(m => m.Id).ToList();
		var oponentes = mine.Select(m => MySeat(m, me) == 1 ? m.U2 : m.U1).Where(id => id != 0).Distinct().Select(id => players[id])
			.Select(o => new { id = o.Id, nombre = o.Name, pais = o.Pais, nivel = o.Level, img = AvatarUrl(r, o.Id), notId = o.NotId });
		return new Dictionary<string, object> {
			{ "tu", new { id = me.Id, nombre = me.Name, pais = me.Pais, nivel = me.Level, tiradas = me.Tiradas } },
			{ "oponentes", oponentes },
			{ "partidas", mine.Select(m => MatchJson(m, me)) },
			{ "id_partida_actual", 0 } };
	}

	Dictionary<string, object> MatchJson(Match m, Player me)
	{
		Dictionary<string, object> j = new Dictionary<string, object> {
			{ "id", m.Id }, { "id_usuario1", m.U1 }, { "id_usuario2", m.U2 }, { "turno", m.Turno }, { "estado", m.Estado },
			{ "fecha_creacion", m.Creada }, { "fecha_actualizacion", m.Actualizada }, { "store", m.Store }, { "ronda", m.Ronda },
			{ "q_usuario_1", TokenList(m.Q1) }, { "q_usuario_2", TokenList(m.Q2) } };
		Duel d = m.Duel;
		int seat = MySeat(m, me);
		// duelo: a duel this player still has to play (the challenger first, then the other side).
		if (d != null && !d.Cerrado && d.Resp[seat - 1] == null && (seat == d.Retador || d.Resp[d.Retador - 1] != null)) j["duelo"] = DuelJson(d);
		// duelo_pendiente: the settled duel's result, for the side that played first, until set.php ver_duelo.
		if (d != null && d.Cerrado && !d.Visto && seat == d.PrimerSeat) j["duelo_pendiente"] = DuelJson(d);
		return j;
	}

	static object DuelJson(Duel d)
	{
		return new {
			id = d.Id, preguntas = d.Preguntas.Select(QuestionJson),
			resp_jug_1 = d.Resp[0] ?? new int[5], resp_jug_2 = d.Resp[1] ?? new int[5] };
	}

	Reply GetPartidas(Req r)
	{
		Dictionary<string, object> j = MatchLists(r);
		List<object> preguntas = TopUp(r, StoreOf(r.Me.Store));
		if (preguntas.Count > 0) j["preguntas"] = preguntas;
		return Json(j);
	}

	// oponente 0: joins the oldest match waiting for an opponent (id_usuario2 0), else a random
	// other player without an open match against this one, else a new match waits for the next
	// one who asks. oponente N: that player; an open match against them is given back
	// (nueva_creada 0).
	Reply CrearPartida(Req r)
	{
		Player me = r.Me;
		int oponente = r.I("oponente");
		Func<Match, int, bool> openBetween = (m, other) => m.Estado != 2 && MySeat(m, me) > 0 && (m.U1 == other || m.U2 == other);
		Match match = null;
		bool nueva = true;
		if (oponente > 0)
		{
			if (!players.ContainsKey(oponente) || oponente == me.Id) return Error("Unknown player");
			match = matches.Values.FirstOrDefault(m => openBetween(m, oponente) && !m.BorradaPor.Contains(me.Id));
			nueva = match == null;
		}
		else
		{
			match = matches.Values.Where(m => m.U2 == 0 && m.U1 != me.Id && m.Estado != 2 && !matches.Values.Any(x => openBetween(x, m.U1)))
				.OrderBy(m => m.Id).FirstOrDefault();
			if (match != null) match.U2 = me.Id;
			else
			{
				List<Player> free = players.Values.Where(o => o != me && !matches.Values.Any(m => openBetween(m, o.Id))).ToList();
				if (free.Count > 0) oponente = free[random.Next(free.Count)].Id;
			}
		}
		if (match == null)
		{
			long now = Now();
			match = new Match { Id = nextMatch++, U1 = me.Id, U2 = oponente, Creada = now, Actualizada = now, Store = StoreOf(me.Store) };
			matches[match.Id] = match;
		}
		Dictionary<string, object> j = MatchLists(r);
		j["id_partida_actual"] = match.Id;
		j["nueva_creada"] = nueva ? 1 : 0;
		return Json(j);
	}

	// Answers
	// ------------------------------------------------------------------
	// The match must be open and it must be this player's turn.
	Match MyTurnMatch(Req r, out string causa)
	{
		Match m;
		causa = null;
		if (!matches.TryGetValue(r.I("id_partida"), out m) || MySeat(m, r.Me) == 0) causa = "Unknown match";
		else if (m.Estado == 2) causa = "Match finished";
		else if (m.Turno != MySeat(m, r.Me) - 1) causa = "Not your turn";
		return causa == null ? m : null;
	}

	// Ends the match once a side holds all six tokens; gives the winning seat or 0.
	static int Ganador(Match m)
	{
		int g = m.Q1.Count >= 6 ? 1 : m.Q2.Count >= 6 ? 2 : 0;
		if (g > 0) m.Estado = 2;
		return g;
	}

	static void PassTurn(Match m, int toSeat)
	{
		if (toSeat == 1 && m.Turno == 1) m.Ronda++;
		m.Turno = toSeat - 1;
	}

	// resp 1 right / 2 wrong. A right token question (ques 1) wins the question's category; a
	// wrong answer passes the turn.
	Reply ResponderPregunta(Req r)
	{
		if (r.S("duelo") == "1") return ResponderDuelo(r);
		string causa;
		Match m = MyTurnMatch(r, out causa);
		if (m == null) return Error(causa);
		int seat = MySeat(m, r.Me);
		bool correcta = r.I("resp") == 1;
		Product p;
		productById.TryGetValue(r.I("id_pregunta"), out p);
		int xp = correcta ? 5 : 0;
		if (correcta && r.I("ques") == 1 && p != null && !m.Tokens(seat).Contains(p.Cat))
		{
			m.Tokens(seat).Add(p.Cat);
			xp += 5;
		}
		if (!correcta) PassTurn(m, m.Other(seat));
		if (p != null) Rate(p.Id, r.I("op"));
		r.Me.Xp += xp;
		r.Me.Tiradas++;
		m.Actualizada = Now();
		return Json(new { error = -1, correcta = correcta ? 1 : 0, xp = xp, ques1 = TokenList(m.Q1), ques2 = TokenList(m.Q2), ganador = Ganador(m) });
	}

	// get.php duelo=1: the challenger stakes one of their tokens (num_quesito_en_juego1) against
	// one of the other side's (num_quesito_en_juego2) over five questions: the client's cached
	// ones it sends (id_preguntaN), topped up from the catalogue.
	Reply PedirDuelo(Req r)
	{
		string causa;
		Match m = MyTurnMatch(r, out causa);
		if (m == null) return Error(causa);
		if (m.Duel != null && !m.Duel.Cerrado) return Json(DuelJson(m.Duel));
		List<Product> qs = new List<Product>();
		for (int i = 1; i <= 5; i++)
		{
			Product p;
			if (productById.TryGetValue(r.I("id_pregunta" + i), out p) && !qs.Contains(p)) qs.Add(p);
		}
		List<Product> pool = catalogue.Where(p => p.Store == m.Store && !qs.Contains(p)).ToList();
		for (int i = 0; qs.Count < 5; i++) qs.Add(pool[(nextDuel * 7 + i) % pool.Count]);
		m.Duel = new Duel {
			Id = nextDuel++, Retador = MySeat(m, r.Me), Preguntas = qs,
			ApuestaRetador = r.I("num_quesito_en_juego1"), ApuestaOtro = r.I("num_quesito_en_juego2") };
		m.Actualizada = Now();
		return Json(DuelJson(m.Duel));
	}

	// resp1..resp5 are the side's percent scores. The first side passes the turn; when the second
	// side has played, the higher total takes the other side's staked token (a tie moves none)
	// and the turn goes back to the challenger.
	Reply ResponderDuelo(Req r)
	{
		string causa;
		Match m = MyTurnMatch(r, out causa);
		if (m == null) return Error(causa);
		Duel d = m.Duel;
		int seat = MySeat(m, r.Me);
		if (d == null || d.Cerrado || d.Resp[seat - 1] != null) return Error("No duel to answer");
		d.Resp[seat - 1] = Enumerable.Range(1, 5).Select(i => r.I("resp" + i)).ToArray();
		for (int i = 0; i < 5; i++) Rate(d.Preguntas[i].Id, r.I("op" + (i + 1)));
		int xp = 5;
		bool finalizado = d.Resp[m.Other(seat) - 1] != null;
		if (!finalizado)
		{
			d.PrimerSeat = seat;
			PassTurn(m, m.Other(seat));
		}
		else
		{
			int otro = m.Other(d.Retador);
			int totalRetador = d.Resp[d.Retador - 1].Sum(), totalOtro = d.Resp[otro - 1].Sum();
			if (totalRetador != totalOtro)
			{
				int winner = totalRetador > totalOtro ? d.Retador : otro;
				int token = winner == d.Retador ? d.ApuestaOtro : d.ApuestaRetador;
				if (m.Tokens(m.Other(winner)).Remove(token) && !m.Tokens(winner).Contains(token)) m.Tokens(winner).Add(token);
				if (winner == seat) xp += 5;
			}
			d.Cerrado = true;
			PassTurn(m, d.Retador);
		}
		r.Me.Xp += xp;
		m.Actualizada = Now();
		return Json(new { error = -1, xp = xp, ques1 = TokenList(m.Q1), ques2 = TokenList(m.Q2), finalizado = finalizado ? "1" : "0", ganador = Ganador(m) });
	}

	// partida.php: delete hides the match from this player's lists; disclaim gives it up (finished).
	Reply Partida(Req r)
	{
		Match m;
		if (!matches.TryGetValue(r.I("p"), out m) || MySeat(m, r.Me) == 0) return Error("Unknown match");
		switch (r.S("acc"))
		{
			case "delete": m.BorradaPor.Add(r.Me.Id); break;
			case "disclaim": m.Estado = 2; m.Actualizada = Now(); break;
			default: return Error("Unknown acc");
		}
		return Json(new { error = -1 });
	}
}
