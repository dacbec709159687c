/*
 * Runs a duel one numeric question at a time. The player types an answer digit by digit into a row
 * of slots before a 30-second countdown ends, and the answer is scored as a percentage of the true
 * value. OnEnable rebuilds the slot list and calls Init, which picks the correct value, shows one
 * integer slot per digit plus two decimal slots, and places the cursor. applyNumber, onclickDigit
 * and clearNumbers then move that cursor. Update drives QuestionTime until the time runs out and
 * Reply stores the score and the saved progress. Continue and the rating buttons call Next, which
 * reloads through OnEnable or, after the fifth question, submits the duel.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


public class Duel : UIBase
{
  
  public GameObject statQuestion;
  public GameObject statComplete;
  public Text textTime;
  public Image slideTime;
  /// <summary>
  /// Cursor position, counted from the end of digits: 0 is digitCinco and 6 is deci1. The slot
  /// under the cursor is the one whose button is non-interactable.
  /// </summary>
  private int countDigit=0;
  /// <summary>
  /// Realtime stamp of the last timer tick. Update ticks once 0.1 s have passed since it, and Next
  /// sets it to 0 so the first tick comes at once.
  /// </summary>
  private float timeUpdate=0f;
  
  public Text genero;
  public Text titulo;
  public Image imagen;
  public GameObject resposta;
  
  public GameObject digitBase;
  public GameObject digitDos;
  public GameObject digitTres;
  public GameObject digitCuatro;
  public GameObject digitCinco;
  public GameObject deci1;
  public GameObject deci2;

  public Text realAnswer;
  public Text yourAnswer;
  public Text percentage;

  public List<GameObject> butNumeros;
  /// <summary>
  /// Filled in OnEnable in a fixed order: deci1, deci2, digitBase, digitDos, digitTres,
  /// digitCuatro, digitCinco. Read from the end, this runs from the most significant integer slot
  /// down to the last decimal.
  /// </summary>
  private List<GameObject> digits;
  private List<GameObject> espais;

  public List<Button> powerupButtons;
  public GameObject power1Active;
  public GameObject power2Active;
  public GameObject power3Active;
  public GameObject power4Active;
  
  public Text generoComplete;
  public Text tituloComplete;
  public Image imagenComplete;

  /// <summary>
  /// countDigit of the slot filled by the extra-digit power-up, or -1 when there is none. Cursor
  /// moves skip it and onclickDigit ignores taps on it.
  /// </summary>
  private int lockedDigito;
  
  /// <summary>
  /// Correct value for the current question, set by prepareRespuesta and read by scoring and by
  /// every power-up.
  /// </summary>
  private float respostaNum;
  private bool hasCheckedTutoiralTimeLimit = false;
  ArrayList botones;
  /// <summary>
  /// Set while a spendCash request is pending, so a second tap cannot start another purchase.
  /// </summary>
  bool usingPowerUp =false;

  /// <summary>
  /// countDigit of the most significant shown slot, where typing starts. revealErrors and
  /// digitoExtra count from it.
  /// </summary>
  int firstCountDigit;
  public bool isReply=false;
	public bool isSuccess;
	/// <summary>
	/// timeTotal scales the progress bar. timeCount is the remaining seconds, lowered by 0.1 per
	/// tick and raised by power-up 2.
	/// </summary>
	private float timeTotal=30;
	private float timeCount=30;
	public override void Start ()
	{
		base.Start();
	}

	public override void OnEnable ()
	{
		base.OnEnable ();
    
    power1Active.SetActive(false);
    power2Active.SetActive(false);
    power3Active.SetActive(false);
    power4Active.SetActive(false);
    
    // The cursor restarts at 0 before the list is rebuilt, which generateAnswerSpaces relies on.
    countDigit=0;
    // Entries whose name starts with digit_ are destroyed. The list is then refilled from the
    // seven serialized slots, in the order every index calculation depends on.
    if (digits != null) {
      foreach(GameObject dig in digits){
        if(dig.name.StartsWith("digit_")){
          Destroy(dig);
        }
      }
      digits.Clear();
    } else {
      digits = new List<GameObject>();
    }
    if (espais != null) {
      foreach(GameObject esp in espais){
        Destroy(esp);
      }
      espais.Clear();
    } else {
      espais = new List<GameObject>();
    }
    digits.Add(deci1);
    digits.Add(deci2);
    digits.Add(digitBase);
    digits.Add(digitDos);
    digits.Add(digitTres);
    digits.Add(digitCuatro);
    digits.Add(digitCinco);
    
    // Each power-up button's label shows its coin cost from config, so powerupButtons needs at
    // least four entries.
    powerupButtons[0].transform.FindChild("Text").GetComponent<Text>().text = God.config.powerup_duelo_1.ToString();
    powerupButtons[1].transform.FindChild("Text").GetComponent<Text>().text = God.config.powerup_duelo_2.ToString();
    powerupButtons[2].transform.FindChild("Text").GetComponent<Text>().text = God.config.powerup_duelo_3.ToString();
    powerupButtons[3].transform.FindChild("Text").GetComponent<Text>().text = God.config.powerup_duelo_4.ToString();
 
		statQuestion.SetActive(true);
    statComplete.SetActive(false);
    
    lockedDigito = -1;

    // Re-enables the power-ups and number buttons that usePowerUp and noUsados disabled on the
    // previous question, and hides the error and lock markers.
    foreach(Button b in powerupButtons){
      b.interactable = true;
    }
    foreach (GameObject b in butNumeros) {
      b.SetActive(true);
    }
    foreach(GameObject dig in digits){
      dig.GetComponent<Button>().interactable = true;
      dig.SetActive(true);
      if(dig.transform.FindChild("ErrorPowerUp")!=null){
        dig.transform.FindChild("ErrorPowerUp").gameObject.SetActive(false);
      }
      if(dig.transform.FindChild("LockedPowerUp")!=null){
        dig.transform.FindChild("LockedPowerUp").gameObject.SetActive(false);
      }
    }
    // Marks countDigit 0 (digitCinco) as the cursor; generateAnswerSpaces then moves it to the
    // first shown slot.
    digits[digits.Count-countDigit-1].GetComponent<Button>().interactable=false;
    
    // Resumes an interrupted duel. A saved index of 2 restarts at question 3. A saved 0 means
    // nothing to resume, since Next stores 0 after the last question, and a saved 4 (the fifth
    // answered) leaves no question to resume at.
    int savedQuestionIndex = God.gameStates.LoadState<int>(God.app.partidaActual.duelo.id + "-duelo-progreso-pregunta");
    if(God.app.partidaActual.duelo.numero_pregunta_duelo == 0 && savedQuestionIndex > 0 && savedQuestionIndex < 4) {
      God.app.partidaActual.duelo.numero_pregunta_duelo = savedQuestionIndex + 1;
      God.app.partidaActual.pregunta = God.app.partidaActual.duelo.preguntas[God.app.partidaActual.duelo.numero_pregunta_duelo];
    }
    Init(God.app.partidaActual.pregunta);
	}
	
	public override void Update ()
	{
		base.Update ();
		// Ticks on real time every 0.1 s, independent of Time.timeScale, until an answer is given.
		// After a reply, the bar and time text are cleared every frame.
		if(Time.realtimeSinceStartup-timeUpdate>0.1f && !isReply){
			timeUpdate=Time.realtimeSinceStartup;
			QuestionTime();
		} else if(isReply){
			slideTime.fillAmount=0;
            textTime.text = string.Empty;
		}
	}
	
	private void DelayScreenFalse ()
	{
		this.gameObject.SetActive (false);
	}

	public override void ScreenIn()
	{
		this.gameObject.SetActive (true);
		statQuestion.SetActive(true);
    this.GetComponent<Animator> ().Play ("In");
	}

	public override void ScreenOut (Delegate_OnOutFinished _callback)
	{
        base.ScreenOut(_callback);
        this.GetComponent<Animator>().Play("Out");
	}
  
  /// <summary>
  /// Moves the cursor to a tapped slot by finding the countDigit whose entry has the same name.
  /// Tapping the locked slot does nothing. Otherwise every slot becomes tappable again, and the
  /// tapped one becomes the cursor with its error marker hidden.
  /// </summary>
  public void onclickDigit(GameObject thisDigit){
    for(int i=0; i<digits.Count;i++){
      if(digits[digits.Count-i-1].name.Equals(thisDigit.name)){
        if(i==lockedDigito){
          return;
        }
        countDigit=i;
      }
    }
    foreach(GameObject dig in digits){
      dig.GetComponent<Button>().interactable = true;
    }
    thisDigit.transform.FindChild("ErrorPowerUp").gameObject.SetActive(false);
    thisDigit.GetComponent<Button>().interactable = false;
  }
  
  /// <summary>
  /// Blanks every slot except a locked one, then returns the cursor to the first shown unlocked
  /// slot, searching from countDigit 0 with wrap-around. For a three-digit answer it skips the
  /// hidden 0 and 1 and lands on 2. If 2 is locked, it lands on 3 and firstCountDigit becomes 3.
  /// </summary>
  public void clearNumbers(){
    initializeDigits();
    digits[digits.Count-countDigit-1].GetComponent<Button>().interactable=true;
    countDigit=0;
    while(!digits[digits.Count-countDigit-1].activeSelf || lockedDigito == countDigit){
      countDigit++;
      if(countDigit>=digits.Count){
        countDigit=0;
      }
      digits[digits.Count-countDigit-1].GetComponent<Button>().interactable=true;
    }
    firstCountDigit = countDigit;
    digits[digits.Count-countDigit-1].GetComponent<Button>().interactable=false;
  }
  
  

  /// <summary>
  /// powerNum 2, 3 and 4 pick their own cost. Any other value is charged the power-up 1 price, and
  /// only 1 to 4 have an effect in the switch.
  /// </summary>
  public void usePowerUp(int powerNum){
    if (usingPowerUp) {
      return;
    }
    usingPowerUp=true;
    int coinsPow=God.config.powerup_duelo_1;
    if (powerNum == 2) {
      coinsPow=God.config.powerup_duelo_2;
    }else if (powerNum == 3) {
      coinsPow=God.config.powerup_duelo_3;
    }else if (powerNum == 4) {
      coinsPow=God.config.powerup_duelo_4;
    }
    // Effects run only after spendCash reports success. On success all power-up buttons are
    // disabled, so at most one power-up applies per question until OnEnable re-enables them. The
    // pending flag is cleared whether or not the purchase went through.
    God.cash.spendCash(coinsPow, delegate(bool isok) {
      if (isok) {
        switch(powerNum) {
        case 1:
          digitoExtra();
          power1Active.SetActive(true);
          break;
        case 2:
          // Adds 10 seconds to the remaining time; timeTotal stays unchanged.
          timeCount+=10;
          power2Active.SetActive(true);
          break;
        case 3:
                    noUsados();
          power3Active.SetActive(true);
          break;
        case 4:
          revealErrors();
          power4Active.SetActive(true);
          break;
        }
        foreach(Button b in powerupButtons){
          b.interactable = false;
        }
        Tracker.trackGame("Duel","Powerup" + powerNum, 1);
      }
      usingPowerUp= false;
    });    
  }

  /// <summary>
  /// Compares each shown slot with the correct value written with exactly two decimals, so 123.45
  /// becomes "123.45". It walks from the most significant shown slot toward deci1 and skips the
  /// point. With firstCountDigit 2, digitTres, digitDos, digitBase, deci2 and deci1 are checked
  /// against 1, 2, 3, 4 and 5. A slot still showing _ never matches and is flagged.
  /// </summary>
  private void revealErrors(){
    string repS= respostaNum.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
    int ierror=0;
    for(int i= digits.Count - firstCountDigit - 1;i >= 0; i--){
      if(repS.Substring(ierror,1)=="."){
        ierror++;
      }
      if(digits[i].transform.FindChild("number").GetComponent<Text>().text!=repS.Substring(ierror,1)){
        digits[i].transform.FindChild("ErrorPowerUp").gameObject.SetActive(true);
      }else{
        digits[i].transform.FindChild("ErrorPowerUp").gameObject.SetActive(false);
      }
      ierror++;
    }
  }
  
  /// <summary>
  /// Hides every number button whose label appears nowhere in the correct value's default string
  /// form. entro starts true for each button and turns false on any matching character. For 120.5,
  /// the buttons 1, 2, 0 and 5 stay visible.
  /// </summary>
  private void noUsados(){
    string repS= respostaNum.ToString();
    bool entro=false;
    foreach(GameObject dig in butNumeros){
      entro=true;
      for(int i =0; i < repS.Length ; i++){
        if(dig.transform.FindChild("Text").GetComponent<Text>().text ==repS.Substring(i,1)){
          entro=false;
        }
      }
      if(entro){
        dig.SetActive(false);
      }
    }
  }

  /// <summary>
  /// Reveals one random digit of the integer part and locks its slot. randRes 0 is the most
  /// significant digit. For 123 with firstCountDigit 2, randRes 1 writes 2 into countDigit 3
  /// (digitDos) and sets lockedDigito to 3.
  /// </summary>
  private void digitoExtra (){
    int intRes= (int)respostaNum;
    int lenRes=intRes.ToString().Length;
    int randRes=UnityEngine.Random.Range(0,lenRes);
    digits[digits.Count - firstCountDigit-randRes-1].transform.FindChild("number").GetComponent<Text>().text=intRes.ToString().Substring(randRes,1);
    digits[digits.Count - firstCountDigit-randRes-1].transform.FindChild("LockedPowerUp").gameObject.SetActive(true);
    lockedDigito=firstCountDigit+randRes;
    // If the cursor sits on the newly locked slot, it steps one place toward the decimals. The
    // locked slot is at most countDigit 4, so the step stays inside the list.
    if(lockedDigito == countDigit){
      digits[digits.Count-countDigit-1].GetComponent<Button>().interactable=true;
      countDigit++;
      digits[digits.Count-countDigit-1].GetComponent<Button>().interactable=false;
    }
  }
  
  /// <summary>
  /// One tick of the countdown, taking 0.1 s off each call, so 30 s take 300 ticks. The clock
  /// pauses while the tutorial panel is shown. Once timeCount falls below zero, the current entry
  /// is submitted through Reply, which stops further ticks.
  /// </summary>
  public void QuestionTime ()
	{
    if (timeCount >= 0)
    {
      if (!God.tutorial.tutorial_panel.activeSelf)
      {
          timeCount -= 0.1f;
          slideTime.fillAmount = (timeTotal - timeCount) / timeTotal;
          textTime.text = (int)timeCount + "'";
      }

      // The last-ten-seconds tutorial is requested at most once for the life of this component,
      // since nothing resets the flag.
      if(timeCount <= 10 && !hasCheckedTutoiralTimeLimit)
      {
        God.tutorial.showTutorial(TutorialManager.KEY_DueloQuestionLast10Seconds);
        hasCheckedTutoiralTimeLimit = true;
      }
    }else{
    God.sound.playSound("pregunta_end");
			Reply ();
      Tracker.trackGame("Duel","Time over", 1);
    }
  }
  
  
	/// <summary>
	/// Scores the entry against the correct value rounded to two places. The slot string is read as
	/// hundredths: typing 1, 2, 3, 4, 5 gives 12345, which is 123.45. Any overshoot scores 0 and
	/// shows busted. Otherwise the score is the truncated ratio, so 100.00 against 123.45 gives 81.
	/// </summary>
	public void Reply ()
	{
		isReply = true;
		double realNum=Math.Round(respostaNum,2);
		
		realAnswer.text = Utils.formatNumber(realNum);
		int answer= int.Parse (parseAnswerText ());
		double yourNum = answer / 100.0;
		yourAnswer.text = Utils.formatNumber(yourNum);
    int persentNum=0;
		if(realNum < yourNum ) {
      God.sound.playSound("respuesta_no");
      persentNum= 0;
      percentage.text = LocaleManager.getLiteral("result_busted");
      Tracker.trackGame("Duel", "Reply OVER", 1);
    }else{
      God.sound.playSound("respuesta_si");
      persentNum= (int)((yourNum /realNum)*100);
      percentage.text = persentNum.ToString()+ "%";
      Tracker.trackGame("Duel","Reply OK", persentNum);
    }
    // Red for an overshoot or under 45%, orange from 45 to 74, green from 75 up.
    if(realNum<yourNum){
      percentage.color= new Color32 (200, 100, 100, 255);
    }else   if (persentNum>=75){
      percentage.color = new Color32 (100,200,100 , 255);
    }else if (persentNum>=45){
      percentage.color = new Color32 (200,100,0 , 255);
    }else{
      percentage.color = new Color32 (200, 100, 100, 255);
    }
    
    // Stores the score at the current question index and saves that index, so OnEnable can resume
    // at the question after it.
    God.app.partidaActual.duelo.respuestasTu[God.app.partidaActual.duelo.numero_pregunta_duelo]= persentNum;  
    God.gameStates.SaveState(God.app.partidaActual.duelo.id + "-duelo-progreso-pregunta", God.app.partidaActual.duelo.numero_pregunta_duelo);
    Success ();
    God.tutorial.showTutorial(TutorialManager.KEY_DueloFirstProduct);
	}

  /// <summary>
  /// Builds the entry from the most significant shown slot down to deci1, skipping hidden slots and
  /// reading _ as 0. It also sets countDigit past the end of the list; OnEnable resets it before
  /// the next question.
  /// </summary>
  string parseAnswerText (){
    countDigit=digits.Count;
    string answer=String.Empty;
    for (int i = digits.Count-1; i >= 0; i--) {
      if(!digits[i].activeSelf){
        continue;
      }
      if (digits[i].transform.FindChild("number").GetComponent<Text>().text == "_" || digits[i].transform.FindChild("number").GetComponent<Text>().text == null){
        answer += "0";
      } else {
        answer += digits[i].transform.FindChild("number").GetComponent<Text>().text;
      }
    }
    return answer;
  }

	/// <summary>
	/// Called by name through Invoke from Error, 1.5 s later.
	/// </summary>
	void DelayError ()
	{
		statQuestion.SetActive (false);
		statComplete.SetActive (true);
	}
	
	void DelaySuccess ()
	{
		statQuestion.SetActive (false);
		statComplete.SetActive (true);
	}
	
	void Error ()
	{
		isSuccess = false;
		this.Invoke ("DelayError", 1.5f);
	}

	/// <summary>
	/// Unlike Error, switches to the completion panel without delay.
	/// </summary>
	void Success ()
	{
		isSuccess = true;
		DelaySuccess ();
	}

	public void Continue ()
	{
		Next();
	}
	
	/// <summary>
	/// Advances through five questions, indices 0 to 4. After the fifth, the saved progress is
	/// reset to 0 and the answers are submitted; the result screen opens on server success and the
	/// home screen otherwise. Before that point, it resets the timer and panels, loads the next
	/// question and reruns OnEnable to rebuild the slots.
	/// </summary>
	void Next ()
	{
		God.app.partidaActual.duelo.numero_pregunta_duelo ++;
		if (God.app.partidaActual.duelo.numero_pregunta_duelo > 4) {
            God.gameStates.SaveState(God.app.partidaActual.duelo.id + "-duelo-progreso-pregunta", 0);
            God.app.responderDuelo(delegate(bool ServerSuccess){
        God.ui.header.gameObject.SetActive(true);
        if(ServerSuccess)
          God.ui.OpenUI(God.ui.resultado, true);
        else
          God.ui.OpenUI(God.ui.home, true);
      });
		} else {
			statQuestion.SetActive(true);
			statComplete.SetActive (false);
			isReply = false;
			timeCount = timeTotal;
      timeUpdate = 0;
			God.app.partidaActual.pregunta = God.app.partidaActual.duelo.preguntas [God.app.partidaActual.duelo.numero_pregunta_duelo];
			OnEnable ();
		}
	}
	
	/// <summary>
	/// Writes the digit into the cursor slot and advances the cursor, wrapping from the last
	/// decimal back to countDigit 0 and skipping hidden and locked slots. The loop ends because
	/// both decimal slots are always shown and at most one slot is locked. With three integer
	/// digits, after deci1 (6) it passes 0 and 1 and returns to 2.
	/// </summary>
	public void applyNumber(int number){
    digits[digits.Count-countDigit-1].GetComponent<Button>().interactable=true;
    digits[digits.Count-countDigit-1].transform.FindChild("number").GetComponent<Text>().text=number.ToString();
    do{
      countDigit++;
      if(countDigit>=digits.Count){
        countDigit=0;
      }
    } while(!digits[digits.Count-countDigit-1].activeSelf || countDigit == lockedDigito);
    digits[digits.Count-countDigit-1].transform.FindChild("ErrorPowerUp").gameObject.SetActive(false);
    digits[digits.Count-countDigit-1].GetComponent<Button>().interactable=false;
  }

	/// <summary>
	/// prepareRespuesta must run before generateAnswerSpaces, which sizes the slots from the
	/// integer part of the correct value. Sprites are cleared first so the previous question's
	/// picture is not left in place.
	/// </summary>
	public void Init (CPregunta P)
	{
		genero.text = God.app.categorias[P.id_genero].nombre;
		titulo.text = P.titulo;
    tituloComplete.text = P.titulo;
    imagen.sprite = null;
    imagenComplete.sprite = null;
    God.app.cachePreguntas.loadImage (P.id, imagen);
    God.app.cachePreguntas.loadImage (P.id, imagenComplete);
    prepareRespuesta();
    generateAnswerSpaces((int)respostaNum);
    initializeDigits();
    God.tutorial.showTutorial(TutorialManager.KEY_DueloQuestionStart);
	}
  
  /// <summary>
  /// res selects which of p1 to p4 is the correct value; any other res falls back to p1.
  /// </summary>
  void prepareRespuesta(){
    switch(God.app.partidaActual.pregunta.res){
      case 0:
      respostaNum = God.app.partidaActual.pregunta.p1;
      break;
      case 1:
      respostaNum = God.app.partidaActual.pregunta.p2;
      break;
      case 2:
      respostaNum = God.app.partidaActual.pregunta.p3;
      break;
      case 3:
      respostaNum = God.app.partidaActual.pregunta.p4;
      break;
      default:
      respostaNum = God.app.partidaActual.pregunta.p1;
      break;
    }
  }

  /// <summary>
  /// Decimal slots are always blanked to _. An integer slot keeps its text while its LockedPowerUp
  /// marker is shown, so a digit revealed by digitoExtra survives clearNumbers.
  /// </summary>
  void initializeDigits(){
    deci1.transform.FindChild("number").GetComponent<Text>().text="_";
    deci2.transform.FindChild("number").GetComponent<Text>().text="_";
    if(!digitBase.transform.FindChild("LockedPowerUp").gameObject.activeSelf){
      digitBase.transform.FindChild("number").GetComponent<Text>().text="_";
    }
    if(!digitDos.transform.FindChild("LockedPowerUp").gameObject.activeSelf){
      digitDos.transform.FindChild("number").GetComponent<Text>().text="_";
    }
    if(!digitTres.transform.FindChild("LockedPowerUp").gameObject.activeSelf){
      digitTres.transform.FindChild("number").GetComponent<Text>().text="_";
    }
    if(!digitCuatro.transform.FindChild("LockedPowerUp").gameObject.activeSelf){
      digitCuatro.transform.FindChild("number").GetComponent<Text>().text="_";
    }
    if(!digitCinco.transform.FindChild("LockedPowerUp").gameObject.activeSelf){
      digitCinco.transform.FindChild("number").GetComponent<Text>().text="_";
    }
  }

    /// <summary>
    /// Shows one integer slot per digit of the integer part, and the two decimal slots are always
    /// shown. For 123.45, digitBase, digitDos and digitTres stay visible. Expects countDigit to be
    /// 0, as OnEnable sets it, so the cursor starts on the most significant shown slot.
    /// </summary>
    void generateAnswerSpaces(int respostaNum)
    {
        int lenResp = respostaNum.ToString().Length;
        for (int i = 2; i < digits.Count; i++)
        {
            if (i - 1 > lenResp)
            {
                digits[i].SetActive(false);
            } else {
                digits[i].SetActive(true);
            }
        }

        while (!digits[digits.Count - countDigit - 1].activeSelf)
        {
            countDigit++;
            if (countDigit >= digits.Count)
            {
                countDigit = 0;
            }
            digits[digits.Count - countDigit - 1].GetComponent<Button>().interactable = true;
        }
        firstCountDigit = countDigit;
        digits[digits.Count - countDigit - 1].GetComponent<Button>().interactable = false;
    }

	/// <summary>
	/// Both rating buttons add one Rate achievement step and advance to the next question. Only
	/// this one plays the close sound, and each tracks its own label.
	/// </summary>
	public void AburridaClick()
	{
    God.sound.playSound("close");
		Debug.Log ("RESULTADO FINAL:");
		Debug.Log (isSuccess);
    God.logros.AddCountLogro(Logros.Rate, 1);
		Next();
		Tracker.trackGame("Duel","aburrida", 1);
    
	}

	public void DivertidaClick()
	{
		Debug.Log ("RESULTADO FINAL:");
		Debug.Log (isSuccess);
    God.logros.AddCountLogro(Logros.Rate, 1);
		Next();		
    Tracker.trackGame("Duel","divertida", 1);
	}
  
  /// <summary>
  /// Opens the store redirect page for the current question id, then advances as Continue does.
  /// </summary>
  public void AmazonClick()
  {
    Application.OpenURL(Connection.precioUrl +"store_redirect.php?id="+God.app.partidaActual.pregunta.id);
    Continue();
    Tracker.trackGame("Duel","amazon", 1);
  }
}
