/*
 * Home screen that shows the player's matches in three sections (your turn, their turn, finished)
 * along with lives, the life timer and cash. Start runs first-launch steps and ScreenIn calls
 * carga. carga redraws the counters from memory, then posts a single getPartidas request at a
 * time. The reply updates the question cache and the match data, and dibuja then draws rows,
 * reusing existing row objects by index and destroying any left over. entraPartida routes a tapped
 * match to the wheel, the duel question popup or the result screen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Home : UIBase
{
    public GameObject singlePanel;

    public GameObject multiPanel;

    public GameObject boxPartida;

    public GameObject misPartidasContainer;

	public GameObject suTurnoContainer;

    public GameObject finalizadosContainer;

	public Text timeLifes;

	public Text numLifes;

	public Text numCash;

	public GameObject contentGeneral;

    private List<UIBoxPartida> misPartidas;

    private List<UIBoxPartida> suTurno;

    private List<UIBoxPartida> finalizados;

    /// <summary>
    /// Level time of the last timer refresh. It starts at 0, so the first refresh comes once level
    /// time passes one second.
    /// </summary>
    private float timecounterSeconds;

    public float timecounterRefresh;

    private bool waitingData;
    
    public override void Start()
    {
        base.Start();

        this.misPartidas = new List<UIBoxPartida>();
        this.suTurno = new List<UIBoxPartida>();
        this.finalizados = new List<UIBoxPartida>();

		// The language popup appears only until the flag is saved, which happens right after
		// opening it, so it shows on one launch.
		if (!God.gameStates.LoadState<bool>("hasSelectedCustomLanguage")) {
            God.popups.OpenPopup(God.popups.idiomas, null, null);

            God.gameStates.SaveState("hasSelectedCustomLanguage", true);
        }

        God.ui.dailyRewards.Init();

		// Init runs before newRetoAvailable is read.
		if (God.ui.dailyRewards.newRetoAvailable) {
            God.ui.OpenUI(God.ui.dailyRewards, false);
        }

        God.tutorial.showTutorial(TutorialManager.KEY_GameList, string.Empty);

        // Tried to show advertisement
        InterstialManager.showInterstitial(InterstialManager.KeyPoint.PostLoadScreen);
    }

    public override void Update()
    {
        base.Update();
        // Refreshes the life countdown at most once per second of level time, and only while the
        // screen is active.
        if(this.gameObject.activeSelf && timecounterSeconds + 1  < Time.timeSinceLevelLoad)
        {
            setTimeLifes();
            this.timecounterSeconds = Time.timeSinceLevelLoad;
        }
    }
    public void UpdateData()
    {
		if (!God.Perfil.isSocialConnected())
        {
            this.singlePanel.SetActive(true);
            this.multiPanel.SetActive(false);
        }
        else
        {
            this.singlePanel.SetActive(false);
            this.multiPanel.SetActive(true);
        }
		// setTimeLifes reads both lifes and config, so it is skipped unless both exist.
		if (God.lifes != null && God.config != null) {
			setTimeLifes();
		}
		if (God.lifes != null) {
			numLifes.text = "" + God.lifes.Lifes;
		}
		if (God.cash != null) {
			numCash.text = Utils.formatNumber(God.cash.Get());
		}
    }

    public void setTimeLifes(){
		// Example: time_per_life 600 and LastTime 250 s ago give sgs = 350. After more than 600 s
		// the value is negative and clamps to 0. At max lives the localized "_full" literal is
		// shown instead.
		if (God.lifes.Lifes < God.config.getMaxLifes()) {
			int sgs = (int)(God.config.time_per_life - System.DateTime.Now.Subtract(God.lifes.LastTime).TotalSeconds);
			timeLifes.text = Utils.formatTimeCounter(Mathf.Max (0, sgs));
		} else {
			timeLifes.text = LocaleManager.getLiteral("_full");
		}
	}

    private void DelayScreenFalse()
    {
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns null when the opponent id is not positive or is unknown in God.app.oponentes.
    /// Otherwise it uses indivContainer as the row when given, or a new boxPartida instance, and
    /// initialises it with the match and opponent.
    /// </summary>
    public UIBoxPartida partidaFila(CPartida partida, GameObject container, GameObject indivContainer = null)
    {
		Coponente comp = new Coponente();
		if (partida.id_oponente > 0 && God.app.oponentes.ContainsKey(partida.id_oponente)) {
			comp = God.app.oponentes[partida.id_oponente];
		}
		else{
			return null;
		}


        GameObject GO;

        if (indivContainer == null)
        {
			GO = (GameObject)GameObject.Instantiate(this.boxPartida, Vector3.zero, Quaternion.identity);
        }
        else
        {
            GO = indivContainer;
        }

        // The false argument keeps the row's local layout values when it is re-parented into the
        // section.
        GO.transform.SetParent(container.transform, false);
        
        UIBoxPartida up = GO.GetComponent<UIBoxPartida>();
        up.Init(partida, comp);
        
        return up;
    }

    public void entraPartida(int id) {
        // Own matches are checked first. If none is found, the general lookup is used and the
        // wheel opens.
        God.app.partidaActual = God.app.buscaMiPartida(id);
        if (God.app.partidaActual == null)
        {
            God.app.partidaActual = God.app.buscaPartida(id);

            this.ScreenWheel();
        } else if (God.app.partidaActual.duelo != null) {
            // A duel always restarts at question 0, and that question is set as the current one
            // before the theme popup opens.
            God.app.partidaActual.duelo.numero_pregunta_duelo = 0;
            God.app.partidaActual.pregunta = God.app.partidaActual.duelo.preguntas[God.app.partidaActual.duelo.numero_pregunta_duelo];

            God.popups.OpenPopup(God.popups.questionTheme, null, null);
        } else if(God.app.partidaActual.duelo_pendiente != null) {
            God.ui.OpenUI(God.ui.resultado, true);
        }
        else
        {
            this.ScreenWheel();
        }
    }

    void dibuja(){
        int count = 0;

        foreach (CPartida partida in God.app.partidas_tu_turno)
        {
			// Matches with no known opponent are skipped, so partidaFila does not return null in
			// any list.
			if (partida.id_oponente == 0 || !(God.app.oponentes.ContainsKey (partida.id_oponente))) {
				continue;
			}

            // Rows are reused by position: the match at index count fills the existing row at that
            // index, and a new row is added only when the list is shorter.
            if (this.misPartidas != null && this.misPartidas.Count > count && this.misPartidas[count] != null) {
                this.misPartidas[count] = this.partidaFila(partida, this.misPartidasContainer, this.misPartidas[count].gameObject);
            }
            else {
                this.misPartidas.Add(this.partidaFila(partida, this.misPartidasContainer));
            }

            this.misPartidas[count].GetComponent<Image>().color = count % 2 == 0 ? new Color32 (255, 255, 255, 255) : new Color32 (233, 233, 233, 255);
            this.misPartidas[count].transform.FindChild("Marco").GetComponent<Image>().color = count % 2 == 0 ? new Color32(255, 255, 255, 255) : new Color32(233, 233, 233, 255);
            count++;
        }
        // Visibility follows the source list, not the drawn rows, so a section whose matches were
        // all skipped stays active with no rows.
        if (God.app.partidas_tu_turno.Count == 0)
        {
            this.misPartidasContainer.SetActive(false);
        }
        else
        {
            this.misPartidasContainer.SetActive(true);
        }
        // Example: 5 old rows and 3 drawn matches leave count = 3, and rows 3 and 4 are destroyed.
        // RemoveAt keeps the index at count until the list shrinks to it.
        while (count < this.misPartidas.Count)
        {
            Destroy(this.misPartidas[count].gameObject);
            this.misPartidas.RemoveAt(count);
        }

        count = 0;
        
        foreach (CPartida partida in God.app.partidas_su_turno)
        {
			if (partida.id_oponente == 0 || !(God.app.oponentes.ContainsKey (partida.id_oponente))) {
				continue;
			}

            if (this.suTurno != null && this.suTurno.Count > count && this.suTurno[count] != null){
                this.suTurno[count] = this.partidaFila(partida, this.suTurnoContainer, this.suTurno[count].gameObject);
            }
            else {
                this.suTurno.Add(this.partidaFila(partida, this.suTurnoContainer));
            }
            this.suTurno[count].GetComponent<Image>().color = count % 2 == 0 ? new Color32(255, 255, 255, 255) : new Color32(233, 233, 233, 255);
            this.suTurno[count].transform.FindChild("Marco").GetComponent<Image>().color = count % 2 == 0 ? new Color32(255, 255, 255, 255) : new Color32(233, 233, 233, 255);
            count++;
        }
        if (God.app.partidas_su_turno.Count == 0)
        {
            this.suTurnoContainer.SetActive(false);
        }
        else
        {
            this.suTurnoContainer.SetActive(true);
        }
        while (count < this.suTurno.Count)
        {
            Destroy(this.suTurno[count].gameObject);
            this.suTurno.RemoveAt(count);
        }
		
		count = 0;
        foreach (CPartida partida in God.app.partidas_finalizadas)
        {
			if (partida.id_oponente == 0 || !(God.app.oponentes.ContainsKey (partida.id_oponente))) {
				continue;
			}

            if (this.finalizados != null && this.finalizados.Count > count && this.finalizados[count] != null){
                this.finalizados[count] = this.partidaFila(partida, this.finalizadosContainer, this.finalizados[count].gameObject);
            }
            else {
                this.finalizados.Add(this.partidaFila(partida, this.finalizadosContainer));
            }
            // Unlike the other two sections, this one checks for a null row before colouring it.
            if (this.finalizados[count] != null){
                this.finalizados[count].GetComponent<Image>().color = count % 2 == 0 ? new Color32(255, 255, 255, 255) : new Color32(233, 233, 233, 255);
                this.finalizados[count].transform.FindChild("Marco").GetComponent<Image>().color = count % 2 == 0 ? new Color32(255, 255, 255, 255) : new Color32(233, 233, 233, 255);
            }
            count++;
        }
        if (God.app.partidas_finalizadas.Count == 0)
        {
            this.finalizadosContainer.SetActive(false);
        }
        else
        {
            this.finalizadosContainer.SetActive(true);
        }
        // The trim also stops at the first null entry, leaving any entries after it in place.
        while (count < this.finalizados.Count && this.finalizados[count] != null)
        {
            Destroy(this.finalizados[count].gameObject);
            this.finalizados.RemoveAt(count);
        }
    }

    public void carga() {
        // Load cache categories
        God.app.cachePreguntas.loadPreguntasFromDisk();

        // Load data from memory
        this.UpdateData();

        // If waiting, exit
        if (this.waitingData) {
            return;
        }

        // Load loading
        this.LoadingIn();

        // The request parameters come from the question cache and name the question types it still
        // lacks.
        Dictionary<string, string> param = God.app.cachePreguntas.getUrlTiposFaltan();

        // Set before posting and cleared first thing in the callback, so a carga made while
        // waiting still redraws the counters but sends no second request.
        this.waitingData = true;
        God.connection.postUrl(Connection.precioUrl + "getPartidas.php", param, (string text, bool success) => {
            this.waitingData = false;

            // The auth-error reply is recognised only by this exact string. It hides the loading
            // view and skips parsing.
            if (text == "{\"error\" : \"1\", \"causa\" : \"Auth error\"}") {

                this.LoadingOut();

                return;
            }

            // Parse data
            try {
                // Any SystemException raised while parsing, caching or drawing is logged with the
                // raw reply, and LoadingOut below still runs.
                JSONObject json = new JSONObject(text);
                //Parse cache questions
                God.app.cachePreguntas.loadPreguntasFromJSON(json.GetField("preguntas"));

                // Save cache questions in device
                PlayerPrefsEncrypted.SetString("preguntas", God.app.cachePreguntas.getJsonPreguntas());

                // Parse data
                God.app.parsea(json);
                this.dibuja();
            }
            catch (System.SystemException e) {
                Debug.Log("Excepcion: " + e.Message);
                Debug.Log("Excepcion: " + e.StackTrace);
                Debug.Log(text);
            }

            this.LoadingOut();

        }, 3);

	}

    public void ButtonNewGameSingle(){
		God.ui.newGame.SinglePlayerPlay();
	}

    public void ButtonMoreVidas()
    {
        God.popups.OpenPopup(God.popups.vides, null, God.lifes.videsResponse);
    }

	public override void ScreenIn(){

        // The screen is activated before carga, so the memory counters and loading view are drawn
        // on a visible screen.
        this.gameObject.SetActive(true);
        this.carga();
		this.GetComponent<Animator>().Play("In");
	}
	public override void ScreenOut(Delegate_OnOutFinished _callback){
        base.ScreenOut(_callback);
		this.GetComponent<Animator>().Play("Out");
	}

    public void ButtonFacebook()
    {
        God.ui.login.OnButtonFB();
    }

    public void ButtonGoogle()
    {
        God.ui.login.ButtongooglePlus();
    }
    
}
