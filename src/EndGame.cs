/*
 * Shows the end-of-match screen for the current match. OnEnable decides between suspended, won and
 * lost, shows each player's earned category icons, and fills in names and photos. A match counts
 * as suspended while neither player holds six categories, and the winner earns two coins per
 * category of lead. The buttons return home, start a new match against the same opponent, or ask
 * the server to delete the match before returning home.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EndGame : UIBase
{

  public Image[] iconosA;
  public Image[] iconosB;
  public Text winLose;
  public Image winImage;
  public Image loseImage;
  public Image suspImage;
  public Text nombre1;
  public Text nombre2;
  public Text numMonedas;
  public Image foto1;
  public Image foto2;

  void DelayScreenFalse ()
  {
    this.gameObject.SetActive (false);
  }

  public override void ScreenIn()
  {
    this.gameObject.SetActive (true);
    this.GetComponent<Animator> ().Play ("In");
  }
  /// <summary>
  /// With no player at six, the match is suspended. Otherwise player 1 wins when ahead and player 2
  /// wins in every other case, so a six-six tie counts for player 2. For example, player 1 with 6
  /// against 4 shows 4 coins to player 1 and 0 to player 2.
  /// </summary>
  public override void OnEnable(){
    base.OnEnable ();
    if(God.app.partidaActual.quesitos_usuario_1.Count <6 && God.app.partidaActual.quesitos_usuario_2.Count<6){
      winLose.text = LocaleManager.getLiteral("_partida_suspendida");
      suspImage.gameObject.SetActive(true);
      winImage.gameObject.SetActive(false);
      loseImage.gameObject.SetActive(false);
    }else{

      suspImage.gameObject.SetActive(false);
      if(God.app.partidaActual.quesitos_usuario_1.Count > God.app.partidaActual.quesitos_usuario_2.Count){
        if(God.app.partidaActual.id_usuario1 == God.Perfil.Id){
          winImage.gameObject.SetActive(true);
          loseImage.gameObject.SetActive(false);
          numMonedas.text = (2*(God.app.partidaActual.quesitos_usuario_1.Count - God.app.partidaActual.quesitos_usuario_2.Count)) + "";
          winLose.text = LocaleManager.getLiteral("_enhorabuena_ganas_partida");
        }else{
          winImage.gameObject.SetActive(false);
          loseImage.gameObject.SetActive(true);
          numMonedas.text = "0";
          winLose.text = LocaleManager.getLiteral("_has_perdido_pratida");
        }
      }else if (God.app.partidaActual.id_usuario2 == God.Perfil.Id){
        winImage.gameObject.SetActive(true);
        loseImage.gameObject.SetActive(false);
        numMonedas.text = (2*(God.app.partidaActual.quesitos_usuario_2.Count - God.app.partidaActual.quesitos_usuario_1.Count)) + "";
        winLose.text = LocaleManager.getLiteral("_enhorabuena_ganas_partida");
      }else{
        winImage.gameObject.SetActive(false);
        loseImage.gameObject.SetActive(true);
        numMonedas.text = "0";
        winLose.text = LocaleManager.getLiteral("_has_perdido_pratida");
      }
    }
    // Category ids run from 1 to 6. Icon i is shown when that player's list holds i+1, so both
    // icon arrays need six entries.
    for(int i=0; i<6;i++){
      if(God.app.partidaActual.quesitos_usuario_1.Contains((i+1))){
        iconosA[i].gameObject.SetActive(true);
      }else{
        iconosA[i].gameObject.SetActive(false);
      }
      if(God.app.partidaActual.quesitos_usuario_2.Contains((i+1))){
        iconosB[i].gameObject.SetActive(true);
      }else {
        iconosB[i].gameObject.SetActive(false);
      }
    }
    datosJugadores();
  }

  /// <summary>
  /// Posts a delete request for the current match and returns home when the request calls back,
  /// whatever its result.
  /// </summary>
  public void deletePartida(){
    God.sound.playSound("close");
    Dictionary<string,string> parameters = new Dictionary<string,string>();
    parameters.Add("acc","delete");
    parameters.Add("p",God.app.partidaActual.id + "");
    God.connection.postUrl(Connection.precioUrl + "partida.php",parameters,
      delegate(string text, bool success) {
        God.ui.uiActual.ScreenHome(true);
      }, 3);
  }

  /// <summary>
  /// Slot 1 always shows player 1 and slot 2 player 2. The local profile fills the side that
  /// matches its position, and the opponent record fills the other.
  /// </summary>
  void datosJugadores(){
    Coponente oppData = God.app.buscaOponente (God.app.partidaActual.id_oponente);
      if (God.Perfil.Id == God.app.partidaActual.id_usuario1) {
        nombre1.text = God.Perfil.Name;
        nombre2.text = oppData.nombre;
        God.connection.loadImage (God.Perfil.Image, foto1);
        God.connection.loadImage (oppData.imageUrl, foto2);
      } else {
        nombre2.text = God.Perfil.Name;
        nombre1.text = oppData.nombre;
        God.connection.loadImage (God.Perfil.Image, foto2);
        God.connection.loadImage (oppData.imageUrl, foto1);
      }
  }

  public void buttonContinue(){
    God.ui.uiActual.ScreenHome(true);
  }

  /// <summary>
  /// Starts a new match against the same opponent.
  /// </summary>
  public void buttonRegame(){
    God.app.crearPartida(God.app.partidaActual.id_oponente, false);
  }

  public override void ScreenOut (Delegate_OnOutFinished _callback)
  {
        base.ScreenOut (_callback);
        this.GetComponent<Animator>().Play("Out");
  }
}
