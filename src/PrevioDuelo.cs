/*
 * Drives the pre-round popup in which the player either challenges the opponent to a duel or plays
 * a quesito round. PopupIn resets the match's accumulated win count and shows the two mode
 * buttons. configurarDuelo or configurarQuesito then lays out the rows of six category buttons.
 * The category button handlers store the picks in quesitoSeleccionado1/2 and start the round.
 * isDuelo, set by the configure methods, decides whether one pick on the player's own row starts a
 * round at once or waits for an opponent pick.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PrevioDuelo : PopupBase {
    /// <summary>
    /// Category ids picked from the player's row and the opponent's row; 0 means nothing picked
    /// yet, since button index i stands for id i+1.
    /// </summary>
    int quesitoSeleccionado1 = 0;
    int quesitoSeleccionado2 = 0;

    public Text textNoDuelo;
    public Button botDuelo;
    public Button botQuesito;

    public Text titlePopup;

    /// <summary>
    /// Each row is indexed 0 to 5 for category ids 1 to 6; Reset and both configure methods assume
    /// every array here has at least six entries.
    /// </summary>
    public Button[] botMis;
    public Button[] botSus;

    public GameObject[] botMisDisabledBg;
    public GameObject[] botSusDisabledBg;
    public GameObject[] botMisActiveBg;
    public GameObject[] botSusActiveBg;
    public GameObject[] botMisSelectedBg;
    public GameObject[] botSusSelectedBg;

    public GameObject[] botMisActiveIcon;
    public GameObject[] botSusActiveIcon;
    public GameObject[] botMisDisabledIcon;
    public GameObject[] botSusDisabledIcon;

    public GameObject sectionButtonMis;
    public GameObject sectionButtonSus;

    /// <summary>
    /// True only after configurarDuelo, so botonCategoria1 records the pick instead of starting a
    /// quesito round.
    /// </summary>
    bool isDuelo;

    /// <summary>
    /// Hides the shared popup container and this popup and clears the popup manager's current-popup
    /// reference.
    /// </summary>
    void DelayScreenFalse(){
        God.popups.gameObject.SetActive (false);
        this.gameObject.SetActive (false);
        God.popups.popupActual = null;
    }

    public override void PopupIn(){
        base.PopupIn ();
        // The accumulated win count is zeroed both in saved preferences, keyed by match id, and on
        // the in-memory match.
        PlayerPrefs.SetInt("winAcum_"+God.app.partidaActual.id,0);
        God.app.partidaActual.winAcum = 0;

        // All category buttons start hidden; they appear only once a mode is configured.
        foreach (Button b in botMis) {
            b.gameObject.SetActive (false);
        }

        foreach (Button b in botSus) {
            b.gameObject.SetActive (false);
        }

        if(!God.app.partidaActual.isSinglePlayer){
            titlePopup.text = LocaleManager.getLiteral("_duelo_o_quesito");
        }else{
            titlePopup.text = LocaleManager.getLiteral("_elige_categoria");
        }

        sectionButtonMis.SetActive (false);
        sectionButtonSus.SetActive (false);

        // A duel needs both players to hold at least one category; if either list is empty the
        // explanatory text replaces the duel button. The quesito button is offered either way.
        if (God.app.partidaActual.quesitos_usuario_1.Count == 0 || God.app.partidaActual.quesitos_usuario_2.Count == 0) {
            textNoDuelo.gameObject.SetActive (true);
            botDuelo.gameObject.SetActive (false);

            God.tutorial.showTutorial(TutorialManager.KEY_NoDueloMultiplayer);
        } else {
            textNoDuelo.gameObject.SetActive (false);
            botDuelo.gameObject.SetActive (true);

            God.tutorial.showTutorial(TutorialManager.KEY_SelloDueloMultiplayer);
        }
		
        botQuesito.gameObject.SetActive (true);

        // Cleared so a category pick made before any configure call takes the quesito path.
        isDuelo = false;
        God.popups.gameObject.SetActive (true);
        this.gameObject.SetActive (true);
        GetComponent<Animator>().Play("In");
    }

    public override void PopupOut() {
        GetComponent<Animator>().Play("Out");
        DelayScreenFalse ();
    }

    /// <summary>
    /// Makes all twelve buttons clickable again and hides every background and icon overlay, so the
    /// previous configuration leaves nothing behind.
    /// </summary>
    void Reset(){
        for (int i = 0; i < 6; i++) {
            botMis [i].interactable = true;
            botMisDisabledBg [i].SetActive (false);
            botMisActiveBg [i].SetActive (false);
            botMisSelectedBg [i].SetActive (false);
            botMisActiveIcon [i].SetActive (false);
            botMisDisabledIcon [i].SetActive (false);

            botSus [i].interactable = true;
            botSusDisabledBg [i].SetActive (false);
            botSusActiveBg [i].SetActive (false);
            botSusSelectedBg [i].SetActive (false);
            botSusActiveIcon [i].SetActive (false);
            botSusDisabledIcon [i].SetActive (false);
        }
    }

	public void configurarDuelo(){
        Reset();
        isDuelo = true;
        quesitoSeleccionado1 = quesitoSeleccionado2 = 0;

        List<int> misQuesitos;
        List<int> susQuesitos;

        // The signed-in profile may be either player, so its id decides which list counts as the
        // player's own and which as the opponent's.
        if(God.Perfil.Id==God.app.partidaActual.id_usuario1){
            misQuesitos = God.app.partidaActual.quesitos_usuario_1;
            susQuesitos = God.app.partidaActual.quesitos_usuario_2;
        }else{
            misQuesitos = God.app.partidaActual.quesitos_usuario_2;
            susQuesitos = God.app.partidaActual.quesitos_usuario_1;
        }

        // In duel mode a button stays clickable only for a category its owner holds; with
        // misQuesitos {2,5}, indices 1 and 4 stay interactable and the rest show the same icon but
        // cannot be pressed.
        for (int i = 0; i < 6; i++) {
            if (misQuesitos.Contains (i + 1)) {
                botMis [i].gameObject.SetActive (true);
                botMisDisabledBg [i].SetActive (false);
                botMisActiveBg [i].SetActive (false);
                botMisSelectedBg [i].SetActive (false);
                botMisActiveIcon [i].SetActive (true);
                botMisDisabledIcon [i].SetActive (false);
            } else {
                botMis [i].gameObject.SetActive (true);
                botMis [i].interactable = false;
                botMisDisabledBg [i].SetActive (false);
                botMisActiveBg [i].SetActive (false);
                botMisSelectedBg [i].SetActive (false);
                botMisActiveIcon [i].SetActive (true);
                botMisDisabledIcon [i].SetActive (false);
            }
        }

        for (int i = 0; i < 6; i++) {
            if (susQuesitos.Contains (i + 1)) {
                botSus [i].gameObject.SetActive (true);
                botSusDisabledBg [i].SetActive (false);
                botSusActiveBg [i].SetActive (false);
                botSusSelectedBg [i].SetActive (false);
                botSusActiveIcon [i].SetActive (true);
                botSusDisabledIcon [i].SetActive (false);
            } else {
                botSus [i].gameObject.SetActive (true);
                botSus [i].interactable = false;
                botSusDisabledBg [i].SetActive (false);
                botSusActiveBg [i].SetActive (false);
                botSusSelectedBg [i].SetActive (false);
                botSusActiveIcon [i].SetActive (true);
                botSusDisabledIcon [i].SetActive (false);
            }
        }

        sectionButtonMis.SetActive (true);
        sectionButtonSus.SetActive (true);

        // The mode controls are hidden, so switching modes needs the popup to be opened again.
        textNoDuelo.gameObject.SetActive (false);
        botDuelo.gameObject.SetActive (false);
        botQuesito.gameObject.SetActive (false);

        God.tutorial.showTutorial(TutorialManager.KEY_DueloStart);
	}

	public void configurarQuesito(){
        Reset();

        isDuelo = false;
        // Flags the match as a quesito round before any question is requested.
        God.app.partidaActual.esQuesito = true;

        List<int> misQuesitos;

        if (God.Perfil.Id == God.app.partidaActual.id_usuario1) {
            misQuesitos = God.app.partidaActual.quesitos_usuario_1;
        } else {
            misQuesitos = God.app.partidaActual.quesitos_usuario_2;
        }

        // The reverse of the duel rule: only categories missing from the player's list stay
        // clickable; {2,5} leaves indices 0, 2, 3 and 5 pressable.
        for (int i = 0; i < 6; i++) {
            if (!misQuesitos.Contains (i + 1)) {
                botMis [i].gameObject.SetActive (true);
                botMisDisabledBg [i].SetActive (false);
                botMisActiveBg [i].SetActive (false);
                botMisSelectedBg [i].SetActive (false);
                botMisActiveIcon [i].SetActive (true);
                botMisDisabledIcon [i].SetActive (false);
            } else {
                botMis [i].gameObject.SetActive (true);
                botMis [i].interactable = false;
                botMisDisabledBg [i].SetActive (false);
                botMisActiveBg [i].SetActive (false);
                botMisSelectedBg [i].SetActive (false);
                botMisActiveIcon [i].SetActive (true);
                botMisDisabledIcon [i].SetActive (false);
            }
        }

        sectionButtonMis.SetActive (true);
        sectionButtonSus.SetActive (false);

        textNoDuelo.gameObject.SetActive (false);
        botDuelo.gameObject.SetActive (false);
        botQuesito.gameObject.SetActive (false);

        if(!God.app.partidaActual.isSinglePlayer){
            God.tutorial.showTutorial(TutorialManager.KEY_SelloStart);
        }
	}

	/// <summary>
	/// Outside duel mode the pick starts the quesito round after half a second; in duel mode it
	/// only records the player's own category.
	/// </summary>
	public void botonCategoria1(int idCat){
		quesitoSeleccionado1 = idCat;
        if(!isDuelo)
		    Invoke ("iniciarRondaQuesito", 0.5f);
	}

	public void botonCategoria2(int idCat){
        quesitoSeleccionado2 = idCat;
		// Only this handler starts a duel, so the opponent category must be chosen after the
		// player's own; picking it first just stores it.
		if (quesitoSeleccionado1 > 0) {
			iniciarRondaDuelo ();
		}
	}


	public void iniciarRondaQuesito(){
		// Asks the question cache for a question of the chosen category; when it arrives, the
		// question is stored on the match, the question screen opens and the popup closes.
		God.app.cachePreguntas.getPreguntaPorGenero (quesitoSeleccionado1, true, delegate(CPregunta P) {
			God.app.partidaActual.pregunta = P;
			God.ui.OpenUI(God.ui.question);

            God.popups.ClosePopup();
		});
	}

	public void iniciarRondaDuelo(){
		// Sends both category ids to pedirDuelo; its callback opens the duel screen and closes the
		// popup.
		God.app.pedirDuelo (quesitoSeleccionado1, quesitoSeleccionado2, delegate() {
            God.ui.OpenUI(God.ui.duelo);
            God.popups.ClosePopup();
		});
	}
}
