/*
 * Runs one timed price question: OnEnable resets the answer buttons, power-ups and timer and fills
 * the screen through Init, then Update calls QuestionTime every 100 ms of real time until isReply
 * is set. Reply checks the tapped button against the answer index and calls Success or Error. Both
 * lock the buttons and, 2 seconds later via Invoke, switch to the completed panel through
 * gotoComplete. The rating and store buttons then call Continue, which reports the result and
 * opens the next screen. usePowerUp spends cash and changes timeCount, savemePowerActive, the
 * visible buttons or the question itself.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class Question : UIBase 
{
	/// <summary>
	/// Only one of these two panels is active at a time: the question while answering, the
	/// completed panel after a reply or a timeout.
	/// </summary>
	public GameObject statQuestion;
	public GameObject statComplete;

	//////////////////////////////////////////////////////////////////////////
	// QUESTION	./////////////////////////////////////////////////////////

	// TIEMPO
	public Text textTime;
	public Image slideTime;
	/// <summary>
	/// Seconds in the round; OnEnable copies it into timeCount, and the time bar fill is computed
	/// against it.
	/// </summary>
	private float timeTotal = 30;
	/// <summary>
	/// Seconds left. Each tick subtracts 0.1, and a value below 1 ends the round as a timeout.
	/// </summary>
	private float timeCount = 30;
	/// <summary>
	/// Real time of the last tick, so ticks stay 100 ms apart whatever the frame rate.
	/// </summary>
	float timeUpdate;

	// GENERO
	public Text genero;

	// TITULO
	public Text titulo;

	// IMAGEN
	public Image imagen;

	// PRECIOS
	public Text p01;
	public Text p02;
	public Text p03;
	public Text p04;

	// POWERS
	public GameObject power1;
	public GameObject power2;
	public GameObject power3;
	public GameObject power4;

	public GameObject power1Active;
	public GameObject power2Active;
	public GameObject power3Active;
	public GameObject power4Active;

	public Animator power1Anim;
	public Animator power2Anim;
	public Animator power3Anim;
	public Animator power4Anim;
	// COMPLETED ....///////////////////////////////////////////////

	public Text generoComplete;
	public Text tituloComplete;
	public Image imagenComplete;

	public Image imagenDeseadoOff;
	public Image imagenDeseadoOn;

	/// <summary>
	/// Disabled together after any paid power-up, so only one power-up can be bought per question;
	/// OnEnable enables them again.
	/// </summary>
	public List<Button> powerupButtons = new List<Button>();
	//////////////////////////////////////////////////////////////////////////
	// PROPERTIES........./////////////////////////////////////////////////
	public GameObject button01;
	public GameObject button02;
	public GameObject button03;
	public GameObject button04;

	/// <summary>
	/// Once true, Update stops ticking the timer and blanks the time display.
	/// </summary>
	public bool isReply = false;
	public bool isSuccess = false;

	public GameObject buttonChat;
	/// <summary>
	/// Points from the last correct single-player answer, shown by DelaySuccess and posted to the
	/// ranking in Continue.
	/// </summary>
	private int lastPointsWon;
	/// <summary>
	/// When set, the next wrong answer is forgiven once instead of ending the question.
	/// </summary>
	private bool savemePowerActive = false;
	/// <summary>
	/// Not reset in OnEnable, so the last-10-seconds tutorial check runs at most once per instance.
	/// </summary>
	private bool hasCheckedTutoiralTimeLimit = false;

	/////////////////////////////////////////////////////////////////

	ArrayList botones;

	/// <summary>
	/// Fills botones in the same order as the answer indexes: button01 is index 0 and button04 is
	/// index 3. Reply and elminiaRespuestas rely on this order.
	/// </summary>
	public override void Start() {
		base.Start();
		botones = new ArrayList();
		botones.Add(button01);
		botones.Add(button02);
		botones.Add(button03);
		botones.Add(button04);
	}

	/// <summary>
	/// Resets everything for the current question. Unity calls OnEnable before Start on the first
	/// activation, so botones can still be null here, hence the check below.
	/// </summary>
	public override void OnEnable() {
		base.OnEnable();
		lastPointsWon = 0;

		statQuestion.SetActive(true);
		statComplete.SetActive(false);

		button01.GetComponent<Button>().interactable = true;
		button02.GetComponent<Button>().interactable = true;
		button03.GetComponent<Button>().interactable = true;
		button04.GetComponent<Button>().interactable = true;

		button01.GetComponent<Image>().color = Color.white;
		button02.GetComponent<Image>().color = Color.white;
		button03.GetComponent<Image>().color = Color.white;
		button04.GetComponent<Image>().color = Color.white;

		power1Active.SetActive(false);
		power2Active.SetActive(false);
		power3Active.SetActive(false);
		power4Active.SetActive(false);


		// The power-up labels show their cash prices from config here; updateFooterData writes
		// owned quantities into the same labels instead.
		power1.transform.FindChild("Text").GetComponent<Text>().text = God.config.powerup_question_1.ToString();
		power2.transform.FindChild("Text").GetComponent<Text>().text = God.config.powerup_question_2.ToString();
		power3.transform.FindChild("Text").GetComponent<Text>().text = God.config.powerup_question_3.ToString();
		power4.transform.FindChild("Text").GetComponent<Text>().text = God.config.powerup_question_4.ToString();

		isReply = false;
		timeCount = timeTotal;
		timeUpdate = 0;
		savemePowerActive = false;

		foreach(Button button in powerupButtons)
		{
			button.interactable = true;
		}

		if(botones != null)
		{
			for(int i = 0; i < botones.Count; i++)
			{
				GameObject button = botones[i] as GameObject;
				button.SetActive(true);
			}
		}

		// Init must come after the resets above because it only fills texts and images.
		Init(God.app.partidaActual.pregunta);
	}

	public override void Update() {
		base.Update();
		// Ticks at most every 0.1 s. Each tick removes a fixed 0.1 from timeCount, so a slow frame
		// does not remove more time.
		if(Time.realtimeSinceStartup-timeUpdate> 100f/1000f && !isReply) {
			timeUpdate = Time.realtimeSinceStartup;
			QuestionTime();
		} else if(isReply) {
			slideTime.fillAmount = 0;
			textTime.text = string.Empty;
		}
	}

	/// <summary>
	/// Reads quantities at indexes 1 to 4, which match the power-up numbers passed to usePowerUp.
	/// </summary>
	void updateFooterData()
	{
		power1.transform.FindChild("Text").GetComponent<Text>().text = God.powerups.quantities[1].ToString();
		power2.transform.FindChild("Text").GetComponent<Text>().text = God.powerups.quantities[2].ToString();
		power3.transform.FindChild("Text").GetComponent<Text>().text = God.powerups.quantities[3].ToString();
		power4.transform.FindChild("Text").GetComponent<Text>().text = God.powerups.quantities[4].ToString();
	}

	/// <summary>
	/// Set while a spendCash request is pending, so a second tap cannot buy twice before the
	/// callback.
	/// </summary>
	private bool usingPowerUp;

	public void usePowerUp(int powerNum) 
	{
		if(usingPowerUp)
		{
			return;
		}

		usingPowerUp = true;

		// Any number other than 2, 3 or 4 is charged the price of power-up 1.
		int CashToSpend = God.config.powerup_question_1;

		if (powerNum == 2)
		{
			CashToSpend = God.config.powerup_question_2;
		}
		else if (powerNum == 3)
		{
			CashToSpend = God.config.powerup_question_3;
		}
		else if (powerNum == 4)
		{
			CashToSpend = God.config.powerup_question_4;
		}

		// Everything after this happens in the callback. If spending fails, only the guard is
		// cleared and nothing else changes.
		God.cash.spendCash(CashToSpend, delegate(bool isok)
		{

			if(isok)
			{
				switch(powerNum) 
				{
					case 1:
						elminiaRespuestas();
						power1Anim.Play("PowerUpIcon");
						power1Active.SetActive(true);
						break;
					case 2:
						// Adds 10 seconds with no cap: with 15 s left this gives 25 s, and the
						// total may exceed timeTotal.
						timeCount+=10;
						power2Anim.Play("PowerUpIcon");
						power2Active.SetActive(true);
						break;
					case 3:
						LoadingIn();
						power3Anim.Play("PowerUpIcon");
						// Asks for a different question in the same category, replaces the current
						// one and reruns OnEnable. That resets the timer, buttons and power-up
						// state for the new question, and the loading overlay is hidden half a
						// second later.
						God.app.cachePreguntas.getPreguntaDistinta(God.app.partidaActual.pregunta.id, God.app.partidaActual.pregunta.id_genero, true, delegate(CPregunta P) {
							God.app.partidaActual.pregunta = P;
							OnEnable();
							Invoke("retardedLoadingOut", 0.5f);
						});
						power3Active.SetActive(true);

						break;
					case 4:
						// Read and consumed by Reply on the next wrong answer.
						savemePowerActive = true;
						power4Anim.Play("PowerUpIcon");
						power4Active.SetActive(true);
						break;
				}

				foreach(Button button in powerupButtons)
				{
					button.interactable = false;
				}

				Tracker.trackGame("Question", "Powerup"+powerNum);
			}

			// Cleared whether or not the purchase went through, so the power-ups can be used again
			// after a failed spend.
			usingPowerUp = false;

		});
	}

	/// <summary>
	/// Hides two of the three wrong answers. With res 2, the candidates are indexes 0, 1 and 3. One
	/// random candidate is hidden and removed from the list, then one of the two left is hidden, so
	/// the right answer and one wrong answer remain.
	/// </summary>
	void elminiaRespuestas() 
	{
		List<GameObject> botonesQuedan = new List<GameObject>();
		for(int i=0; i<botones.Count; i++) 
		{
			if(God.app.partidaActual.pregunta.res != i) {
				GameObject go = botones[i] as GameObject;
				botonesQuedan.Add(go);
			}
		}
		int rand = Random.Range(0,botonesQuedan.Count);
		botonesQuedan[rand].SetActive(false);
		botonesQuedan.RemoveAt(rand);
		rand = Random.Range(0,botonesQuedan.Count);
		botonesQuedan[rand].SetActive(false);
	}

	/// <summary>
	/// Builds a DesiredProduct from the current question only to check whether it is already in the
	/// wishlist and show the matching icon.
	/// </summary>
	void gotoComplete()
	{
		statQuestion.SetActive(false);
		statComplete.SetActive(true);
		DesiredProduct productoDeseado = new DesiredProduct(God.app.partidaActual.pregunta.id, God.app.partidaActual.pregunta.id_genero, God.app.partidaActual.pregunta.asin, God.app.partidaActual.pregunta.titulo, "" , CPregunta.dameUrlImagen(God.app.partidaActual.pregunta.id), Utils.formatNumber(God.app.partidaActual.pregunta.precio())) ;
		if(God.HasDesiredProduct(productoDeseado))
		{
			imagenDeseadoOff.gameObject.SetActive(false);
			imagenDeseadoOn.gameObject.SetActive(true);
		}
		else
		{
			imagenDeseadoOff.gameObject.SetActive(true);
			imagenDeseadoOn.gameObject.SetActive(false);	
		}
	}

	void retardedLoadingOut( ) {
		LoadingOut();
	}


	// METODOS ...
	void DelayScreenFalse() {
			gameObject.SetActive(false);
	}

	public override void ScreenIn()	{
		gameObject.SetActive(true);
		statQuestion.SetActive(true);
		GetComponent<Animator>().Play("In");
	}
	
	public override void ScreenOut(UIBase.Delegate_OnOutFinished _callback = null) {
		base.ScreenOut(_callback);
		GetComponent<Animator>().Play("Out");
	}

	/// <summary>
	/// Called by Update every tick until a reply.
	/// </summary>
	public void QuestionTime() {
		if(timeCount>=1f) {
			// The countdown pauses while the tutorial panel is open, but the timeout check below
			// still runs.
			if(!God.tutorial.tutorial_panel.activeSelf) {
				timeCount-= 100f/1000f;
				// At timeCount 30 the fill is (30-29)/30, about 0.03. At timeCount 1 it is 30/30 =
				// 1, just before the timeout.
				slideTime.fillAmount = (timeTotal-(timeCount-1)) / timeTotal;
				textTime.text = ((int)timeCount)+"'";
			}
		} else {
			God.sound.playSound("pregunta_end");
			isReply = true;
			isSuccess = false;
			gotoComplete();
			Tracker.trackGame("Question", "Time over");
		}
		if (timeCount <= 10 && !hasCheckedTutoiralTimeLimit)
		{
			God.tutorial.showTutorial(TutorialManager.KEY_QuestionLast10Seconds);
			hasCheckedTutoiralTimeLimit = true;
		}
	}

	/// <summary>
	/// buttonNumber is 1-based and res is a 0-based index. Tapping button 3 sends 3,
	/// which matches res 2.
	/// </summary>
	public void Reply(int buttonNumber ) {
		// Save current state for the persistent load
		God.gameStates.SaveState(God.app.partidaActual.id+"-pregunta_activa", -1);

		if(God.app.partidaActual.pregunta.res == buttonNumber-1 ) {
			God.sound.playSound("respuesta_si");
			God.stats.responderPregunta((StatsController.CategoryType) God.app.partidaActual.pregunta.id_genero, true);
			Success();
			// ////////////////////////////////////////////////////
			// //// Success LOGROS ////////////////////////////////

			switch((StatsController.CategoryType)God.app.partidaActual.pregunta.id_genero) {
			// A correct answer in DUELO, or in any unlisted category, adds no category
			// achievement.
			case StatsController.CategoryType.DEPORTES:			//DEPORTES
				God.logros.AddCountLogro(Logros.Sport, 1);
				break;
			case StatsController.CategoryType.DUELO:			//DUELO
				break;
			case StatsController.CategoryType.ENTRETENIMIENTO:	//ENTRETENIMIENTO
				God.logros.AddCountLogro(Logros.Entertaintment, 1);
				break;
			case StatsController.CategoryType.HOGAR:			//HOGAR
				God.logros.AddCountLogro(Logros.Home, 1);
				break;
			case StatsController.CategoryType.MODA:				//MODA
				God.logros.AddCountLogro(Logros.Trend, 1);
				break;
			case StatsController.CategoryType.TECNOLOGIA:		//TECNOLOGIA
				God.logros.AddCountLogro(Logros.Tech, 1);
				break;
			case StatsController.CategoryType.JUGUETES:			//JUGUETES
				God.logros.AddCountLogro(Logros.Vehicle, 1);
				break;
			default:
				break;
			}
			//////////////////////////////////////////////////////
		} else {

			// The saveme power forgives a wrong answer by marking it red and returning early.
			// isReply stays false, so the timer keeps running, Error is never called, and the
			// other buttons stay tappable.
			if (savemePowerActive)
			{
				((GameObject)botones[buttonNumber-1]).GetComponent<Image>().color = Color.red;
				savemePowerActive = false;
				return;
			}

			God.stats.responderPregunta((StatsController.CategoryType) God.app.partidaActual.pregunta.id_genero, false);
			God.sound.playSound("respuesta_no");
			Error();

		}
		// On a correct answer the chosen and correct buttons are the same, so green overwrites
		// red. On a wrong one, the chosen button stays red and the right one turns green.
		isReply = true;
		((GameObject)botones[buttonNumber-1]).GetComponent<Image>().color = Color.red;
		((GameObject)botones[God.app.partidaActual.pregunta.res]).GetComponent<Image>().color = Color.green;
	}

	/// <summary>
	/// Runs 2 seconds after Error through Invoke and picks the failure tutorial by game mode.
	/// </summary>
	void DelayError() {
		gotoComplete();
		God.ui.animations.AnimStop();
		if (!God.app.partidaActual.isSinglePlayer)
		{
			God.tutorial.showTutorial(TutorialManager.KEY_MultiplayerFailedQuestion);
		}
		else
		{
			God.tutorial.showTutorial(TutorialManager.KEY_SinglePlayerFailedQuestion);
		}
	}

	/// <summary>
	/// Runs 2 seconds after Success through Invoke. Points are only shown in single player.
	/// </summary>
	void DelaySuccess() {

		gotoComplete();
		God.ui.animations.AnimStop();

		if(God.app.partidaActual.isSinglePlayer) {
			God.ui.animations.AnimTextPointsShow(lastPointsWon);
		}

		// La llegar al siguiente paso no se muestra el popup, se debe mostrar en este momento.
		if (!God.app.partidaActual.isSinglePlayer)
		{
			God.tutorial.showTutorial(TutorialManager.KEY_MultiplayerWheelPostPriceWin);
		}
		God.tutorial.showTutorial(TutorialManager.KEY_QuestionWin);

	}

	void Error() {
		isSuccess = false;

		button01.GetComponent<Button>().interactable = false;
		button02.GetComponent<Button>().interactable = false;
		button03.GetComponent<Button>().interactable = false;
		button04.GetComponent<Button>().interactable = false;

		God.ui.animations.AnimIncorrecto();
		// The name string must match the method name, or Invoke silently does nothing.
		Invoke("DelayError", 2);
 
		Tracker.trackGame("Question","Error");

	}

	/// <summary>
	/// Both modes lock the answer buttons; only single player scores points here.
	/// </summary>
	void Success() {
		isSuccess = true;
		God.logros.AddCountLogro(Logros.RightResp, 1);

		button01.GetComponent<Button>().interactable = false;
		button02.GetComponent<Button>().interactable = false;
		button03.GetComponent<Button>().interactable = false;
		button04.GetComponent<Button>().interactable = false;

		God.ui.animations.AnimCorrecto();

		if(God.app.partidaActual.isSinglePlayer) 
		{
			// Points are the whole seconds left, with at least 1: answering with 17.4 s left gives
			// 17.
			lastPointsWon = (int)Mathf.Max(1,timeCount);

			God.app.partidaActual.numRespsIndividual++;
			God.app.partidaActual.scoreAccumulatedIndividual+=lastPointsWon;				
			
			if(God.app.partidaActual.singleRankingFriends!=null) 
			{
				God.app.partidaActual.singleRankingFriends.score+=lastPointsWon;								
			}
				
			God.Perfil.darXP(3);
			Tracker.trackGame("Question", "Single-success");
		} 
		else 
		{
			Tracker.trackGame("Question", "success");
		}

		Invoke("DelaySuccess", 2);
	}

	/// <summary>
	/// option is 0 from the store button, 1 from AburridaClick and 2 from DivertidaClick.
	/// </summary>
	public void Continue(int option) 
	{

		if(!God.app.partidaActual.isSinglePlayer) {
			// Sends 1 for a right answer and 2 for a wrong or timed-out one.
			God.app.responderPregunta(isSuccess?1:2, option, delegate(bool ServerSuccess) {
				if(ServerSuccess) {
					// The wheel opens only while both players have fewer than 6 quesitos. If
					// either has 6, nothing opens here.
					if(God.app.partidaActual.quesitos_usuario_1.Count < 6 && God.app.partidaActual.quesitos_usuario_2.Count<6) {
						God.ui.OpenUI(God.ui.wheel, true);
					}
				} else {
					God.ui.header.gameObject.SetActive(true);
					God.ui.OpenUI(God.ui.home, true);
					InterstialManager.showInterstitial(InterstialManager.KeyPoint.PostGame);
				}
			});
		} else {
			// Removes the answered question from the cache in single player, right or wrong.
			God.app.cachePreguntas.borrarPreguntaPorID(God.app.partidaActual.pregunta.id);
			if(isReply && isSuccess) {
				//GIRAR RULETA - PREGUNTA ACERTADA
				God.ui.OpenUI(God.ui.wheel, true);
				God.ui.animations.AnimTextPointsMove();

				Dictionary<string,string> dic = new Dictionary<string, string>();
				dic.Add("acc","ranking_single");
				dic.Add("sc",lastPointsWon.ToString());
				God.connection.postUrl(Connection.precioUrl+"set.php", dic, delegate(string text, bool success) {
				});
				
			} else {
				// A wrong or timed-out answer ends the run, so the stored best count is raised if
				// this run answered more, then read back into God.recordSinglePlayer.
				int maxResult = God.gameStates.LoadState<int>("max-singleplayer-results");
				if (maxResult < God.app.partidaActual.numRespsIndividual)
				{
					God.gameStates.SaveState("max-singleplayer-results", God.app.partidaActual.numRespsIndividual);
				}
				God.recordSinglePlayer = God.gameStates.LoadState<int>("max-singleplayer-results");

				// POPUP
				God.popups.OpenContinueSinglePlayerPopup(delegate(int result) {
					// Popup result 0 ends the game; any other value goes back to the wheel.
					if(result == 0) {
						God.ui.OpenUI(God.ui.singlePlayerEndGame, true);
						InterstialManager.showInterstitial(InterstialManager.KeyPoint.PostGame);
					} else {
						God.ui.OpenUI(God.ui.wheel, true);
					}
				});
			}

			// Ratings are posted only in single player, and option 0 (the store button) posts
			// none.
			if(option != 0) {
				Dictionary<string,string> dicPuntuar = new Dictionary<string, string>();
				dicPuntuar.Add("acc","puntuar_producto");
				dicPuntuar.Add("op",option.ToString());
				dicPuntuar.Add("idp",God.app.partidaActual.pregunta.id.ToString());
				God.connection.postUrl(Connection.precioUrl+"set.php", dicPuntuar, delegate(string text, bool success) {
				});
			}
		}
	}

	public void AburridaClick() {

		God.sound.playSound("close");
		God.logros.AddCountLogro(Logros.Rate, 1);
		Continue(1);
		Tracker.trackGame("Question", "aburrida");
	}

	public void DivertidaClick() {

		God.logros.AddCountLogro(Logros.Rate, 1);
		Continue(2);
		Tracker.trackGame("Question", "divertida");
	}

	public void AmazonClick() {

		// Opens the store redirect for the current question, then continues without a rating.
		Application.OpenURL(Connection.precioUrl+"store_redirect.php?id="+God.app.partidaActual.pregunta.id);
		Continue(0);
		Tracker.trackGame("Question", "amazon");
	}

	/// <summary>
	/// Toggles the product in the wishlist and swaps the on and off icons to match.
	/// </summary>
	public void AnadirADeseadosClick()
	{
		DesiredProduct productoDeseado = new DesiredProduct(God.app.partidaActual.pregunta.id, God.app.partidaActual.pregunta.id_genero, God.app.partidaActual.pregunta.asin, God.app.partidaActual.pregunta.titulo, "" , CPregunta.dameUrlImagen(God.app.partidaActual.pregunta.id), Utils.formatNumber(God.app.partidaActual.pregunta.precio())) ;
		if(God.HasDesiredProduct(productoDeseado))
		{
			God.RemoveProductoADeseados(productoDeseado);
			imagenDeseadoOff.gameObject.SetActive(true);
			imagenDeseadoOn.gameObject.SetActive(false);
		}
		else {
			God.AnadirProductoADeseados(productoDeseado);
			imagenDeseadoOff.gameObject.SetActive(false);
			imagenDeseadoOn.gameObject.SetActive(true);
		}
		Tracker.trackGame("Question", "deseados");
	}

	/// <summary>
	/// Category names are looked up by id_genero as an index into God.app.categorias.
	/// </summary>
	public void Init(CPregunta P) {
		genero.text = God.app.categorias[P.id_genero].nombre;
		titulo.text = P.titulo;
		StoresJuego store = God.getStore(P.store);

		// coinAfter decides whether the currency symbol follows or precedes the formatted price on
		// all four options.
		if(store.coinAfter==true) {
			p01.text = Utils.formatNumber(P.p1)+" "+store.coin;
			p02.text = Utils.formatNumber(P.p2)+" "+store.coin;
			p03.text = Utils.formatNumber(P.p3)+" "+store.coin;
			p04.text = Utils.formatNumber(P.p4)+" "+store.coin;
		} else {
			p01.text = store.coin+" "+Utils.formatNumber(P.p1);
			p02.text = store.coin+" "+Utils.formatNumber(P.p2);
			p03.text = store.coin+" "+Utils.formatNumber(P.p3);
			p04.text = store.coin+" "+Utils.formatNumber(P.p4);
		}

		tituloComplete.text = P.titulo;

		// Both sprites are cleared first, so the previous product's picture is not shown while the
		// new one loads.
		imagen.sprite = null;
		imagenComplete.sprite = null;
		God.app.cachePreguntas.loadImage(P.id, imagenComplete);
		God.app.cachePreguntas.loadImage(P.id, imagen);

		if (God.stats.isWorstCategory(P.id_genero))
		{
			God.tutorial.showTutorial(TutorialManager.KEY_QuestionStartWorstCategory);
		}
	}
}
