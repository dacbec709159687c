/*
 * Holds the client-side state of the logged-in player and makes the game's server calls. parsea
 * rebuilds the player, the opponents and the game lists from a server snapshot, and sorts the
 * games into your-turn, their-turn and finished lists. partidaActual is the game that every
 * request method works on: pedirDuelo, responderDuelo and responderPregunta post to the server and
 * write the reply back into it. endPartida turns a finished game into cash, stats and a screen
 * change. Two busy flags drop overlapping requests: waitingData guards duel fetches and game
 * creation, and waitingRespuestaPregunta guards both kinds of answer.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

using UnityEngine;



public class CDatosApp
{
	/// <summary>
	/// Builds the question cache and the fixed category table. Each key equals the category id, and
	/// each string is a locale key that Ccategoria resolves into a display name.
	/// </summary>
	public CDatosApp()
	{
		cachePreguntas = new CachePreguntas();

		categorias = new Dictionary<int, Ccategoria>();
		categorias.Add(	0, new Ccategoria(0, "_duelo", 				"Textures/corona01_full") );
		categorias.Add(	1, new Ccategoria(1, "_entretenimiento", 	"Textures/icon-book") );
		categorias.Add(	2, new Ccategoria(2, "_tecnologia", 		"Textures/icon-mobile") );
		categorias.Add(	3, new Ccategoria(3, "_deportes", 			"Textures/icon-cup") );
		categorias.Add(	4, new Ccategoria(4, "_moda", 				"Textures/icon-shoes") );
		categorias.Add(	5, new Ccategoria(5, "_juguetes", 			"Textures/icon-car") );
		categorias.Add(	6, new Ccategoria(6, "_hogar", 				"Textures/icon-home") );
	}
	
	//variables de la calse
    public int id;
    public string nombre;
    public string pais;
    public int nivel;
	public int tiradas;
    /// <summary>
    /// Holds Camigo entries; cargaAmigos replaces the whole list.
    /// </summary>
    public ArrayList amigos = new ArrayList();

	/// <summary>
	/// Starts as an empty game, so its members can be read before any server data arrives.
	/// </summary>
	public CPartida partidaActual = new CPartida();

	/// <summary>
	/// After parsea the three lists share no game, because cargaPartida files each game into
	/// exactly one of them.
	/// </summary>
	public ArrayList partidas_tu_turno = new ArrayList();
	public ArrayList partidas_su_turno = new ArrayList();
	public ArrayList partidas_finalizadas = new ArrayList();

	/// <summary>
	/// Opponents keyed by user id and filled by cargaOponentes; buscaOponente falls back to
	/// placeholders for ids not found here.
	/// </summary>
	public Dictionary<int, Coponente> oponentes = new Dictionary<int, Coponente>();
	
	public CachePreguntas cachePreguntas;

	public Dictionary<int, Ccategoria> categorias;

	/// <summary>
	/// Set while a duel fetch or a multiplayer game creation is in flight; calls made in the
	/// meantime return without doing anything.
	/// </summary>
	private bool waitingData;

	public delegate void ppDelegate();
	/// <summary>
	/// Requests a duel for the current game with two quesito numbers. The reply is parsed into
	/// partidaActual.duelo for the player's seat, and the question at numero_pregunta_duelo becomes
	/// the current question. Each fetched question is removed from the cache. callback runs only
	/// when a duel could be parsed.
	/// </summary>
	public void pedirDuelo(int ques1, int ques2, ppDelegate callback) {			
		if (waitingData) {
			Debug.Log("waitingData....");
			return;
		}
		waitingData = true;

		Dictionary<string,string> param = new Dictionary<string, string>();
		param.Add("duelo", "1");
		param.Add("id_partida", God.app.partidaActual.id+"");
		param.Add("num_quesito_en_juego1", ques1+"");
		param.Add("num_quesito_en_juego2", ques2+"");
		// The same arguments are handed to the cache before the request is sent.
		cachePreguntas.setDueloArgs(param);
		
		God.connection.getUrl(Connection.precioUrl+"get.php", param, delegate(string text, bool success){
			waitingData = false;
			Debug.Log(text);
			
			JSONObject j = new JSONObject(text);
			God.app.partidaActual.duelo = God.app.parseaDuelo(j, God.app.partidaActual.lugar);
			// parseaDuelo returns null when the question list is missing or parsing fails. The
			// busy flag is already cleared at this point, and callback is not called.
			if (God.app.partidaActual.duelo == null) return;
			God.app.partidaActual.pregunta = God.app.partidaActual.duelo.preguntas[God.app.partidaActual.duelo.numero_pregunta_duelo];
			
			foreach(CPregunta p in God.app.partidaActual.duelo.preguntas)
			{
				// Slots stay null when the server sends fewer than six questions.
				if (p == null) continue;
				
				cachePreguntas.borrarPreguntaPorID(p.id);
			}	
			
			callback();
		}, 3);

		// Logged when the request is sent, not when the reply arrives.
		Tracker.trackGame("Duel", "pedir");
	}
	
	/// <summary>
	/// Resolves an opponent for display, so callers always get an object back. Id -1 is the
	/// computer opponent used by single-player games. Any other id missing from oponentes yields a
	/// placeholder with id 0.
	/// </summary>
	public Coponente buscaOponente(int id)
	{
		if (id == -1)
		{
			return new Coponente(-1, "", "PC", 1, "", "");
		}
		
		if (!oponentes.ContainsKey(id))
		{
			return new Coponente(0, "", "Oponente Aleatorio", 1, "", "");
		}
		return oponentes[id];
	}
	
	/// <summary>
	/// Searches your-turn, then their-turn, then finished games and returns the first game with a
	/// matching id, or null.
	/// </summary>
	public CPartida buscaPartida(int id)
	{
		foreach (CPartida p in partidas_tu_turno)
		{
			if (p.id == id) return p;	
		}
		
		foreach (CPartida p in partidas_su_turno)
		{
			if (p.id == id) return p;	
		}
		
		foreach (CPartida p in partidas_finalizadas)
		{
			if (p.id == id) return p;	
		}
		return null;
	}
	
	/// <summary>
	/// Searches only the games where it is the player's turn.
	/// </summary>
	public CPartida buscaMiPartida(int id)
	{
		foreach (CPartida p in partidas_tu_turno)
		{
			if (p.id == id) return p;	
		}
		return null;	
	}
	
	public string dameUrlAvatar(int Fid)
	{
		// For example, Fid 42 gives precioUrl followed by img/42.jpg.
		return Connection.precioUrl+"img/"+Fid+".jpg";	
	}
	
	public string dameUrlIcono(int Fid)
	{
		return Connection.precioUrl+"dameIcon.php?id="+Fid;	
	}

	public delegate void OnReply(bool success);
	bool waitingRespuestaPregunta;
	
	/// <summary>
	/// Sends the five answers and five option indices of the current duel. On a reply with error -1
	/// it awards any positive XP and replaces each player's quesito list when the reply carries
	/// one. It then calls callBack with true when finalizado is "1" and with false otherwise. With
	/// any other error value, callBack is not called.
	/// </summary>
	public void responderDuelo(OnReply callBack)
	{
		
		if (waitingRespuestaPregunta)
		{
			Debug.Log("esperando antigua conexion");
			return;
		}
		
		Dictionary<string,string> args = new Dictionary<string, string>();
		args.Add("duelo", "1");
		args.Add("id_partida", God.app.partidaActual.id+"");
		
		args.Add("resp1", God.app.partidaActual.duelo.respuestasTu[0]+"");
		args.Add("resp2", God.app.partidaActual.duelo.respuestasTu[1]+"");
		args.Add("resp3", God.app.partidaActual.duelo.respuestasTu[2]+"");
		args.Add("resp4", God.app.partidaActual.duelo.respuestasTu[3]+"");
		args.Add("resp5", God.app.partidaActual.duelo.respuestasTu[4]+"");
		
		args.Add("op1", God.app.partidaActual.duelo.opciones[0]+"");
		args.Add("op2", God.app.partidaActual.duelo.opciones[1]+"");
		args.Add("op3", God.app.partidaActual.duelo.opciones[2]+"");
		args.Add("op4", God.app.partidaActual.duelo.opciones[3]+"");
		args.Add("op5", God.app.partidaActual.duelo.opciones[4]+"");
		
		// This flag is shared with responderPregunta, so only one answer of either kind is in
		// flight at a time.
		waitingRespuestaPregunta = true;

		God.connection.getUrl(Connection.precioUrl+"responderPregunta.php", args, delegate(string text, bool success){			
			waitingRespuestaPregunta = false;
			JSONObject j = new JSONObject(text);

			if (j.getI("error") == -1)
            {
                int xp = j.getI("xp");
                if (xp > 0)
                    God.Perfil.darXP(xp);

                if (j.getS("ques1") != null)
                {
                    JSONObject quesitos_usuario_1 = new JSONObject(j.getS("ques1"));

                    // recorremos los quesitos del usuario 1
                    if (quesitos_usuario_1.list != null)
                    {
                        // The list is cleared and refilled, so it ends up equal to the server's
                        // list rather than merged with the old one.
                        God.app.partidaActual.quesitos_usuario_1.Clear();
                        foreach (JSONObject q in quesitos_usuario_1.list)
                        {
                            God.app.partidaActual.quesitos_usuario_1.Add(q.getI());
                        }
                    }
                }

                if (j.getS("ques2") != null)
                {
                    JSONObject quesitos_usuario_2 = new JSONObject(j.getS("ques2"));

                    // recorremos los quesitos del usuario 2
                    if (quesitos_usuario_2.list != null)
                    {
                        God.app.partidaActual.quesitos_usuario_2.Clear();
                        foreach (JSONObject q in quesitos_usuario_2.list)
                        {
                            God.app.partidaActual.quesitos_usuario_2.Add(q.getI());
                        }
                    }
                }

                if ((j.getS("finalizado") != null) && (j.getS("finalizado") == "1"))
                {
					callBack(true);
					Tracker.trackGame("Duel", "finalizado");
				}
				else
				{
					callBack(false);
				}
				
				Tracker.trackGame("Duel", "responder");
			}
		}, 3);
	}
	
	/// <summary>
	/// Sends the answer to the current single question. i is sent as resp, and i == 1 is also
	/// counted as a local win further down; op is the chosen option. The reply sets acierto from
	/// correcta, grants XP and refreshes both quesito lists. If a winner is reported, the game is
	/// ended instead of calling callBack.
	/// </summary>
	public void responderPregunta(int i, int op, OnReply callBack)
	{		
		if (waitingRespuestaPregunta)
		{
			Debug.Log("esperando antigua conexion");
			return;
		}
		
		Dictionary<string,string> args = new Dictionary<string, string>();
		
		args.Add("id_partida", God.app.partidaActual.id+"");
		args.Add("resp", i+"");
		args.Add("id_pregunta", God.app.partidaActual.pregunta.id+"");
		args.Add("op", op+"");
		// esQuesito is read here, before it is reset at the end of this method.
		args.Add("ques", God.app.partidaActual.esQuesito ? "1" : "0");

		waitingRespuestaPregunta = true;
		
		God.connection.postUrl(Connection.precioUrl+"responderPregunta.php", args, delegate(string text, bool success){
			bool acierto = false;

			waitingRespuestaPregunta = false;
			JSONObject j = new JSONObject(text);
			// A failed request or an error reply still reaches callBack below, with acierto false.
			if (success && j.getI("error") == -1)
            { 
				// Removes the answered question from the cache.
				cachePreguntas.borrarPreguntaPorID(God.app.partidaActual.pregunta.id);
                acierto = j.getI("correcta") == 1;

                int xp = j.getI("xp");
                if (xp > 0)
                    God.Perfil.darXP(xp);

                if (j.getS("ques1") != null)
                {
                    JSONObject quesitos_usuario_1 = new JSONObject(j.getS("ques1"));

                    // recorremos los quesitos del usuario 1
                    if (quesitos_usuario_1.list != null)
                    {
                        // para el quesito que hemos ganado
                        if (God.app.partidaActual.id_usuario1 == God.Perfil.Id)
                        {
                            foreach (JSONObject q in quesitos_usuario_1.list)
                            {
                                if (!God.app.partidaActual.quesitos_usuario_1.Contains(q.getI()))
                                {
                                    God.app.partidaActual.missingQuesitoToShow = q.getI();
                                }
                            }
                        }

                        God.app.partidaActual.quesitos_usuario_1.Clear();
                        foreach (JSONObject q in quesitos_usuario_1.list)
                        {
                            God.app.partidaActual.quesitos_usuario_1.Add(q.getI());
                        }
                    }
                }

                if (j.getS("ques2") != null)
                {
                    JSONObject quesitos_usuario_2 = new JSONObject(j.getS("ques2"));
                
                    // recorremos los quesitos del usuario 2
                    if (quesitos_usuario_2.list != null)
                    {
                        // para el quesito que hemos ganado
                        if (God.app.partidaActual.id_usuario2 == God.Perfil.Id)
                        {
                            foreach (JSONObject q in quesitos_usuario_2.list)
                            {
                                if (!God.app.partidaActual.quesitos_usuario_2.Contains(q.getI()))
                                {
                                    God.app.partidaActual.missingQuesitoToShow = q.getI();
                                }
                            }
                        }

                        God.app.partidaActual.quesitos_usuario_2.Clear();
                        foreach (JSONObject q in quesitos_usuario_2.list)
                        {
                            God.app.partidaActual.quesitos_usuario_2.Add(q.getI());
                        }
                    }
                }

				// ganador is 1 or 2 and names the winning seat. It becomes a win or a loss by
				// comparing the player id with id_usuario1.
				if (j.getI("ganador") > 0)
				{
					int ganador = j.getI("ganador");

					if (God.app.partidaActual.id_usuario1 == God.app.id)
					{
						if (ganador == 1)
							endPartida(true);
						else
							endPartida(false);
						
					}
					else
					{
						if (ganador == 2)
							endPartida(true);
						else
							endPartida(false);						
					}
					
					Tracker.trackGame("Question", "finalizar partida");
					// Returns without calling callBack, because endPartida already switches the
					// screen.
					return;
				}
				else
				{
					Tracker.trackGame("Question", "responder pregunta");
				}
			}
			callBack(acierto);

		}, 3);
		
		// Runs right after the request is sent, not when the reply arrives. For a non-quesito
		// question with i == 1, the per-game counter stored in PlayerPrefs under winAcum_ plus the
		// game id is incremented and copied into partidaActual.winAcum. cargaPartida reads the
		// same key back.
		if (!God.app.partidaActual.esQuesito)
		{
			int numWins = PlayerPrefs.GetInt("winAcum_"+God.app.partidaActual.id, 0);
			if (i == 1)
			{
				numWins++;
				God.app.partidaActual.winAcum = numWins;
				PlayerPrefs.SetInt("winAcum_"+God.app.partidaActual.id, numWins);
			}			
		}
		// Cleared on every call that gets past the busy check, so the next question is not a
		// quesito unless esQuesito is set again.
		God.app.partidaActual.esQuesito = false;
	}
	
	/// <summary>
	/// Settles a game for which the server reported a winner. The game counts as finished only when
	/// either player holds six quesitos. Then a win pays twice the quesito lead (6 against 2 gives
	/// 8), wins and games played are saved, and the end screen opens. Otherwise the home screen
	/// opens and no stats change.
	/// </summary>
	public void endPartida(bool didIWin)
	{
		if (God.app.partidaActual.quesitos_usuario_1.Count == 6 ||
		    God.app.partidaActual.quesitos_usuario_2.Count == 6)
		{
			if (didIWin)
			{
				int puntos = 0;
				if (God.app.partidaActual.id_usuario1 == God.Perfil.Id)
				{
					puntos = 2 * (God.app.partidaActual.quesitos_usuario_1.Count - God.app.partidaActual.quesitos_usuario_2.Count);
				}
				else
				{
					puntos = 2 * (God.app.partidaActual.quesitos_usuario_2.Count - God.app.partidaActual.quesitos_usuario_1.Count);
				}
				
				// Skips the payout when the lead is zero, for example 6 against 6.
				if (puntos > 0)
				{
					God.cash.AddCashFromPartida(puntos);
				}
				
				God.stats.winsPartidas++;
			}
			God.stats.numPartidas++;
			God.stats.saveStats();
			God.ui.uiActual.ScreenEndGame();
		}
		else
		{
			God.ui.uiActual.ScreenHome(true);
		}
	}
	
	//Datos del servidor
	public void cargaAmigos(JSONObject j)
	{
		amigos.Clear();

		foreach (JSONObject j2 in j.list)
		{
			// isFriend is true only when isFr equals 1.
			Camigo a = new Camigo(j2.getI("id"), j2.getS("nombre"), j2.getS("url"), j2.getI("lvl"), j2.getI("isFr") == 1);
			amigos.Add(a);
		}
	}

	/// <summary>
	/// Starts a game only when the player has lives and no request is pending. Single-player builds
	/// a local game against the computer (id -1), makes no server call and spends a life at once.
	/// Multiplayer sends the cache's arguments plus the opponent id, reloads everything through
	/// parsea, and spends a life only when the server reports a newly created game.
	/// </summary>
	public void crearPartida(int caller, bool isSinglePlayer = false)
	{
		if (God.lifes.hasLifes())
		{
			if (waitingData)
			{
				Debug.Log("esperando antigua conexion");
				return;
			}
			
			if (isSinglePlayer == true)
			{
				// Game id 0, seat two set to -1 and fixed timestamps; the final true marks the
				// game as single-player.
				God.app.partidaActual = new CPartida(0, God.Perfil.Id, -1, 1, new JSONObject(), new JSONObject(), 0, 1, 1430207269, 1430207299, God.getStore(God.Perfil.Store).id, true);
				
				
				God.lifes.spendLife();
				God.ui.OpenUI(God.ui.wheel, true);

				Tracker.trackGame("Partida", "Crear single player");
				return;
			}

			// The arguments start from the cache's dictionary, and the opponent key is added on
			// top of it.
			Dictionary<string,string> args = cachePreguntas.getUrlTiposFaltan();
			
			args.Add("oponente", caller+"");
			
			waitingData = true;
			God.connection.postUrl(Connection.precioUrl+"crearPartida.php", args, delegate(string text, bool success){
				waitingData = false;
				
				JSONObject j = new JSONObject(text);
				// A reply without a tu section is ignored, and the current state stays as it was.
				if (!success || !j.HasField("tu")) return;
				
				parsea(j);

				bool isNueva = j.getI("nueva_creada") == 1;
				if (isNueva)
				{
					God.lifes.spendLife();
				}

				God.ui.OpenUI(God.ui.wheel, true);

				Tracker.trackGame("Partida", "Crear multiplayer");
				
				
			}, 3);
		}		
	}
	
	/// <summary>
	/// Asks the server to abandon a game without waiting for its answer. The local games-played
	/// stat is counted and saved whatever the server replies.
	/// </summary>
	public void renunciarPartida(int idPartida)
	{
		Dictionary<string,string> args = new Dictionary<string, string>();
		
		args.Add("acc", "disclaim");
		args.Add("p", idPartida.ToString());

		God.connection.postUrl(Connection.precioUrl+"partida.php", args, delegate(string text, bool success){
		}, 3);

		God.stats.numPartidas++;
		God.stats.saveStats();

		Tracker.trackGame("Partida", "renunciar partida");
	}
	
	/// <summary>
	/// Rebuilds the opponent map. Ids must be unique, because Dictionary.Add throws on a duplicate
	/// key.
	/// </summary>
	void cargaOponentes(JSONObject j)
	{
		oponentes.Clear();

		foreach (JSONObject j2 in j.list)
		{
			Coponente a = new Coponente(
				j2.getI("id"), 
				j2.getS("nombre"),
				j2.getS("pais"),
				j2.getI("nivel"),
				j2.getS("img"),
				j2.getS("notId")
			);
			
			oponentes.Add(a.id, a);
		}
	}
	
	/// <summary>
	/// Turns each server game into a CPartida, parses its current and pending duels for the
	/// player's seat, and restores the local winAcum counter. It then files the game: estado 2 goes
	/// to finished. Otherwise turno 0 means seat one moves and turno 1 means seat two moves, and
	/// the game is yours when that seat holds your id.
	/// </summary>
	void cargaPartida(JSONObject j)
	{
		foreach (JSONObject jj in j.list)
		{
			int Fid = jj.getI("id");
			int Fid_usuario1 = jj.getI("id_usuario1");
			int Fid_usuario2 = jj.getI("id_usuario2");
			int Fturno = jj.getI("turno");
			int Festado = jj.getI("estado");
			int Fcreacion = jj.getI("fecha_creacion");
			int Factualizacion = jj.getI("fecha_actualizacion");
			string Fstore = jj.getS("store");
			
			CPartida p = new CPartida(Fid, Fid_usuario1, Fid_usuario2, jj.getI("ronda"), jj.GetField("q_usuario_1"), jj.GetField("q_usuario_2"), Festado, Fturno, Fcreacion, Factualizacion, Fstore);

			p.duelo = God.app.parseaDuelo(jj.GetField("duelo"), p.lugar);
			
			p.duelo_pendiente = God.app.parseaDuelo(jj.GetField("duelo_pendiente"), p.lugar);

			p.winAcum = PlayerPrefs.GetInt("winAcum_"+p.id, 0);
			
			if (Festado == 2)
			{
				partidas_finalizadas.Add(p);
			}
			else
			{
				if ((God.app.id == Fid_usuario1) && (Fturno == 0)
				    ||
				    (God.app.id == Fid_usuario2) && (Fturno == 1))
				{
					partidas_tu_turno.Add(p);
				}
				else
				{
					partidas_su_turno.Add(p);
				}
			}
		}
	}
	
	/// <summary>
	/// Replaces all loaded state with a server snapshot. The lists are cleared first, so games from
	/// an earlier snapshot don't linger.
	/// </summary>
	public void parsea(JSONObject j)
	{
		oponentes.Clear();

		partidas_tu_turno.Clear();
		partidas_su_turno.Clear();
		partidas_finalizadas.Clear();
		

		JSONObject j2 = j.GetField("tu");
		
		// cargaPartida and the CPartida constructor compare against God.app.id. When this instance
		// is God.app, the player id must be set here before the games load.
		id = j2.getI("id");
		nombre = j2.getS("nombre");
		pais = j2.getS("pais");
		nivel = j2.getI("nivel");
		tiradas = j2.getI("tiradas");

		cargaOponentes(j.GetField("oponentes"));
		cargaPartida(j.GetField("partidas"));

		int currentPartidaId = j.getI("id_partida_actual");
		// An id of 0 keeps the current game. An id that is in none of the lists makes buscaPartida
		// return null, and partidaActual becomes null.
		if (currentPartidaId != 0)
		{
			God.app.partidaActual = buscaPartida(currentPartidaId);
		}
    }

	/// <summary>
	/// Builds a CDuelo from duel JSON, where lugar is the player's seat. With lugar 1, resp_jug_1
	/// fills respuestasTu and resp_jug_2 fills respuestasOtro; with lugar 2 they swap. Every array
	/// has six slots, so a seventh entry throws. Any exception is logged and null is returned, as
	/// it is when the preguntas field is missing.
	/// </summary>
	public CDuelo parseaDuelo(JSONObject jj, int lugar)
	{
        try{	
			CPregunta[] preguntas = new CPregunta[6];
			float[] respuestasTu = new float[6];
			float[] respuestasOtro = new float[6];
			int[] opciones = new int[6];
			
			int n = 0;
			
			int id = jj.getI("id");

			if (jj.HasField("preguntas") == false) return null;
			
			foreach (JSONObject j in jj.GetField("preguntas").list)
			{
                preguntas[n] = new CPregunta(j.getI("id_genero"), j.getS("genero"), j.getS("titulo"), j.getI("id"), j.getF("p1"), j.getF("p2"), j.getF("p3"), j.getF("p4"), j.getI("res"), j.getS("asin"), j.getS("store"));
				n++;
			}
		
			n = 0;
			foreach (JSONObject j in jj.GetField("resp_jug_1").list)
			{
				if (lugar == 1)
				{
					// Integer answers are stored in float arrays.
					respuestasTu[n] = j.getI();
				}
				else
				{
					respuestasOtro[n] = j.getI();
				}
				n++;
			}
			
			n = 0;
			foreach (JSONObject j in jj.GetField("resp_jug_2").list)
			{
				if (lugar == 1)
				{
					respuestasOtro[n] = j.getI();
				}
				else
				{
					respuestasTu[n] = j.getI();
				}
				n++;
			}
            
            return new CDuelo(id, preguntas, respuestasTu, respuestasOtro, opciones);
		}
		catch (Exception e) {
			Debug.LogError(e.Message);
            Debug.LogError(e.StackTrace);
            return null;
		}
	}
}
