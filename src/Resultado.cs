/*
 * Shows a duel's result: five per-question scores for the local player (Tu, side a) against the
 * opponent (Otro, side b). ScreenIn picks the active duel, or else the pending one, and in that
 * case also posts a ver_duelo notice for the match. It then fills scores and product images, marks
 * each question's winner, sums both totals to choose the win and lose images, and calls
 * datosJugadores for names, photos and the six category icons. buttonBack clears a pending duel
 * and goes to the wheel; otherwise it goes home.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;


public class Resultado : UIBase {
	public Text res_preg_1a;
	public Text res_preg_2a;
	public Text res_preg_3a;
	public Text res_preg_4a;
	public Text res_preg_5a;
	
	public Text res_preg_1b;
	public Text res_preg_2b;
	public Text res_preg_3b;
	public Text res_preg_4b;
	public Text res_preg_5b;
	
	public Text res_total_a;
	public Text res_total_b;
	
	public Image producto_1;
	public Image producto_2;
	public Image producto_3;
	public Image producto_4;
	public Image producto_5;
	
	public Image producto_1a;
	public Image producto_2a;
	public Image producto_3a;
	public Image producto_4a;
	public Image producto_5a;
	
	public Image producto_1b;
	public Image producto_2b;
	public Image producto_3b;
	public Image producto_4b;
	public Image producto_5b;
	
	public GameObject imagewin1;
	public GameObject imagewin2;
	public GameObject imagelose1;
	public GameObject imagelose2;
	
	public Text nombre1;
	public Text nombre2;
	
	public Image foto1;
	public Image foto2;
	
	public GameObject[] iconosA;
	public GameObject[] iconosB;

	public CDuelo dueloToShow;
	
	/// <summary>
	/// Clearing duelo_pendiente before going to the wheel means a later ScreenIn with no active
	/// duel finds no pending one.
	/// </summary>
	public override void buttonBack() 
	{ 
		if (God.app.partidaActual.duelo_pendiente != null)
		{
			God.app.partidaActual.duelo_pendiente = null;
			ScreenWheel();
		}
		else
		{
			ScreenHome(true);			
		}
	}

	void DelayScreenFalse() { 
		this.gameObject.SetActive(false);
	}
	
	public override void ScreenIn() {
		// The server is only notified when a pending duel is shown, not for the current duel.
		if(God.app.partidaActual.duelo!=null) {
			dueloToShow = God.app.partidaActual.duelo;
		} else {
			dueloToShow = God.app.partidaActual.duelo_pendiente;
			Dictionary<string,string> dic = new Dictionary<string,string>();
			dic.Add("acc","ver_duelo");
			dic.Add("idp",God.app.partidaActual.id.ToString());
			God.connection.postUrl(Connection.precioUrl+"set.php", dic, delegate(string text, bool success) {
				
			});
		}
		
		// respuestasTu, respuestasOtro and preguntas must each hold at least five entries.
		res_preg_1a.text = dueloToShow.respuestasTu[0]+"";
		res_preg_2a.text = dueloToShow.respuestasTu[1]+"";
		res_preg_3a.text = dueloToShow.respuestasTu[2]+"";
		res_preg_4a.text = dueloToShow.respuestasTu[3]+"";
		res_preg_5a.text = dueloToShow.respuestasTu[4]+"";
		
		res_preg_1b.text = dueloToShow.respuestasOtro[0]+"";
		res_preg_2b.text = dueloToShow.respuestasOtro[1]+"";
		res_preg_3b.text = dueloToShow.respuestasOtro[2]+"";
		res_preg_4b.text = dueloToShow.respuestasOtro[3]+"";
		res_preg_5b.text = dueloToShow.respuestasOtro[4]+"";
		
		God.app.cachePreguntas.loadImage(dueloToShow.preguntas[0].id, producto_1);
		God.app.cachePreguntas.loadImage(dueloToShow.preguntas[1].id, producto_2);
		God.app.cachePreguntas.loadImage(dueloToShow.preguntas[2].id, producto_3);
		God.app.cachePreguntas.loadImage(dueloToShow.preguntas[3].id, producto_4);
		God.app.cachePreguntas.loadImage(dueloToShow.preguntas[4].id, producto_5);
		
		// Uses >=, so a tied question is credited to side a.
		if(dueloToShow.respuestasTu[0] >= dueloToShow.respuestasOtro[0]) {
			producto_1a.gameObject.SetActive(true);
			producto_1b.gameObject.SetActive(false);
		} else {
			producto_1a.gameObject.SetActive(false);
			producto_1b.gameObject.SetActive(true);
		}
		
		if(dueloToShow.respuestasTu[1] >= dueloToShow.respuestasOtro[1])  {
			producto_2a.gameObject.SetActive(true);
			producto_2b.gameObject.SetActive(false);
		} else {
			producto_2a.gameObject.SetActive(false);
			producto_2b.gameObject.SetActive(true);
		}
		
		if(dueloToShow.respuestasTu[2] >= dueloToShow.respuestasOtro[2])  {
			producto_3a.gameObject.SetActive(true);
			producto_3b.gameObject.SetActive(false);
		} else {
			producto_3a.gameObject.SetActive(false);
			producto_3b.gameObject.SetActive(true);
		}
		
		if(dueloToShow.respuestasTu[3] >= dueloToShow.respuestasOtro[3])  {
			producto_4a.gameObject.SetActive(true);
			producto_4b.gameObject.SetActive(false);
		} else {
			producto_4a.gameObject.SetActive(false);
			producto_4b.gameObject.SetActive(true);
		}
		
		if(dueloToShow.respuestasTu[4] >= dueloToShow.respuestasOtro[4])  {
			producto_5a.gameObject.SetActive(true);
			producto_5b.gameObject.SetActive(false);
		} else {
			producto_5a.gameObject.SetActive(false);
			producto_5b.gameObject.SetActive(true);
		}
		
		// Totals decide the winner, not the count of questions won. For example, 3+5+2+4+1 = 15
		// against 4+5+1+4+2 = 16 shows side b winning.
		float p1 = dueloToShow.respuestasTu[0]+dueloToShow.respuestasTu[1]+dueloToShow.respuestasTu[2]+dueloToShow.respuestasTu[3]+dueloToShow.respuestasTu[4];
		float p2 = dueloToShow.respuestasOtro[0]+dueloToShow.respuestasOtro[1]+dueloToShow.respuestasOtro[2]+dueloToShow.respuestasOtro[3]+dueloToShow.respuestasOtro[4];
		
		res_total_a.text = p1.ToString();
		res_total_b.text = p2.ToString();
		
		if(p1>p2) {
			imagewin1.SetActive(true);
			imagewin2.SetActive(false);
			imagelose1.SetActive(false);
			imagelose2.SetActive(true);
		} else if (p1<p2) {
			imagewin1.SetActive(false);
			imagewin2.SetActive(true);
			imagelose1.SetActive(true);
			imagelose2.SetActive(false);
		} else {
			imagewin1.SetActive(true);
			imagewin2.SetActive(true);
			imagelose1.SetActive(false);
			imagelose2.SetActive(false);
		}
		
		datosJugadores();
		
		// ANIMACION DE SALIDA
		gameObject.SetActive(true);
		GetComponent<Animator>().Play("In");

		// The interstitial is requested after the In animation starts.
		InterstialManager.showInterstitial(InterstialManager.KeyPoint.GameDeadPoint);
	}
	
	void datosJugadores() {
		Coponente partner = God.app.buscaOponente(God.app.partidaActual.id_oponente);
		
		nombre1.text = God.Perfil.Name;
		nombre2.text = partner.nombre;
		
		God.connection.loadImage(God.Perfil.Image, foto1);
		God.connection.loadImage(partner.imageUrl, foto2);
		
		
		// Side a shows quesitos_usuario_2 and side b quesitos_usuario_1.
		var quesitosA = God.app.partidaActual.quesitos_usuario_2;
		var quesitosB = God.app.partidaActual.quesitos_usuario_1;
		
		// Category ids 1 to 6 map to icon indexes 0 to 5, so a list containing 3 lights icon 2.
		// Both icon arrays need six entries.
		for(int i=0;i<6;i++) {
			if(quesitosA.Contains(i+1)) {
				iconosA[i].SetActive(true);
			} else {
				iconosA[i].SetActive(false);
			}
			if(quesitosB.Contains(i+1)) {
				iconosB[i].SetActive(true);
			} else {
				iconosB[i].SetActive(false);
			}
		}
	}
	
	public override void ScreenOut(UIBase.Delegate_OnOutFinished _callback = null) {
		base.ScreenOut(_callback);
		GetComponent<Animator>().Play("Out");
	}
	

}
