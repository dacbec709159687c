/*
 * Describes one game between two seats as the client sees it. The full constructor decodes both
 * quesito lists from JSON text. It then uses God.app.id to work out which seat the player holds:
 * lugar 1 or 2, the opponent's id, quesitos for and against, and whether it is the player's move.
 * The parameterless constructor leaves the quesito lists null.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class CPartida
{
	public RankingData singleRankingFriends;

	public int id;
	public int id_usuario1;
	public int id_usuario2;
	public int id_oponente;

	public int ronda;

	public List<int> quesitos_usuario_1;
	public List<int> quesitos_usuario_2;

	public int estado;
	public int turno;
	public DateTime creacion;
	public int actualizacion;
	public string store;
	public int qfavor;
	public int qcontra;

	public bool me_toca;

	public CDuelo duelo = new CDuelo();
	public CDuelo duelo_pendiente = new CDuelo();
	public CPregunta pregunta = new CPregunta();
	public int lugar;

	public int numRespsIndividual;
	public int scoreAccumulatedIndividual;

	/// <summary>
	/// -1 means no newly won quesito is waiting to be shown; responderPregunta sets it.
	/// </summary>
	public int missingQuesitoToShow = -1;
	
	public bool esQuesito;

	public bool isSinglePlayer;

	public int tipo;

	public int winAcum;

	public CPartida()
	{

	}
    
    public CPartida(int Fid, int Fid_usuario1, int Fid_usuario2, int Fronda, JSONObject Fq_usuario_1, JSONObject Fq_usuario_2, int Festado, int Fturno, int Fcreacion, int Factualizacion, string Fstore, bool FisSinglePlayer = false)
    {
		quesitos_usuario_1 = new  List<int>();
		quesitos_usuario_2 = new  List<int>();

		isSinglePlayer = FisSinglePlayer;

		// Each list comes from re-parsing the str text of the given JSON. When that parse yields
		// no list, the player's list stays empty.
		JSONObject quesitosJson1 = new JSONObject(Fq_usuario_1.str);
		JSONObject quesitosJson2 = new JSONObject(Fq_usuario_2.str);
		
		if (quesitosJson1.list != null)
		{
			foreach (JSONObject quesito in quesitosJson1.list)
			{
				quesitos_usuario_1.Add(quesito.getI());
			}
		}
		
		if (quesitosJson2.list != null)
		{
			foreach (JSONObject quesito in quesitosJson2.list)
			{
				quesitos_usuario_2.Add(quesito.getI());
			}
		}

        id = Fid;
        id_usuario1 = Fid_usuario1;
        id_usuario2 = Fid_usuario2;
        ronda = Fronda;
		
        estado = Festado;
        turno = Fturno;

		// The player holds seat one when their id matches id_usuario1, and seat two otherwise. For
		// example, with 3 quesitos for seat one and 1 for seat two, the seat-two player gets
		// qfavor 1 and qcontra 3.
		if (God.app.id == id_usuario1)
		{
			id_oponente = id_usuario2;

			qfavor = quesitos_usuario_1.Count;			
			qcontra = quesitos_usuario_2.Count;
			
			lugar = 1;
		}
		else
		{
			id_oponente = id_usuario1;
			
			qfavor = quesitos_usuario_2.Count;			
			qcontra = quesitos_usuario_1.Count;
			
			lugar = 2;
		}

		creacion = Utils.formatTime(Fcreacion);
        actualizacion = Factualizacion;
        
        store = Fstore;


		// turno 0 is seat one's move and turno 1 is seat two's, the same rule cargaPartida uses to
		// file games.
		if ((God.app.id == id_usuario1) && (turno == 0)
		    ||
		    (God.app.id == id_usuario2) && (turno == 1)
		)
		{
			me_toca = true;
		}
		else
		{
			me_toca = false;
		}

	}
}
