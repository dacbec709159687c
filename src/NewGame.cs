/*
 * Game-mode selection screen. Continue checks the toggles in order (friends, then random, then
 * single player), and the first two modes need a social connection, otherwise the social popup
 * opens instead. SinglePlayerPlay creates the game and asks for a name on the first play.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewGame : UIBase {

	public Toggle toggleAmigos;
	public Toggle toggleAleatorio;
	public Toggle toggleSoloplayer;

	public override void Start ()
	{
		base.Start ();
	}

	public override void buttonBack() {
		ScreenHome(true);		
	}
	
	void DelayScreenFalse() {
		gameObject.SetActive(false);
	}
	
	public override void ScreenIn () {
		this.gameObject.SetActive (true);
		GetComponent<Animator>().Play("In");
	}
	
	public override void ScreenOut (Delegate_OnOutFinished _callback)
	{
		base.ScreenOut (_callback);
		GetComponent<Animator>().Play("Out");
	}

	public void Continue()
	{
		if(toggleAmigos.isOn) {
			if(!God.Perfil.isSocialConnected()) {
				God.popups.OpenPopup(God.popups.social);
			} else {
				God.ui.OpenUI(God.ui.friends,true);
			}
		} else if(toggleAleatorio.isOn) {
			if(!God.Perfil.isSocialConnected()) {
				God.popups.OpenPopup(God.popups.social);
			} else {
				God.app.crearPartida(0,false);
			}
		} else {
			SinglePlayerPlay();
		}
	}

	public void SinglePlayerPlay(){
		God.app.crearPartida (0, true);

		// The flag is saved right after the name popup opens, so the popup appears only on the
		// first single-player game, whether or not a name is entered.
		if ( !God.gameStates.LoadState<bool>("user-has-entered-name-already")){
			if (God.popups == null){
				Debug.Log("godpopups is null!! ");
			}
			God.popups.OpenPopup(God.popups.nom);
			God.gameStates.SaveState("user-has-entered-name-already", true);
		}

	}
	
}
