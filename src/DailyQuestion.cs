/*
 * Runs a timed four-option quiz in which the player picks the product whose price equals the
 * amount shown. ScreenIn shows loading and requests questions; its callback stores them, runs Init
 * to fill the options and start the timer, then redraws the streak slots. Update ticks the timer
 * until an answer or a timeout reaches OnButtonResponse. OnButtonResponse marks the result and
 * schedules FinalizeAnswer two seconds later, which loads another question, grants the level or
 * ends the run.
 */
using UnityEngine.UI;
using UnityEngine;

public class DailyQuestion : UIBase {


	public Text priceText;
	public Text[] images_desc;
	public Image[] images;
	public GameObject[] botones;

	public GameObject[] imgCompleted;
	public GameObject[] imgError;
	public Text textTime;
	public Image slideTime;

	bool started;
	float timeUpdate;
	bool isReply;
	bool isRight;

	float timeTotal = 30; 
	float timeCount = 30;
	int respuestaCorrecta = -1;
	/// <summary>
	/// Correct answers in a row in this run; it is also the index of the streak slot for the
	/// current question.
	/// </summary>
	int numAciertosConsecutivos = 0;
    public Image[] imgButton;

    CPregunta[] productos = null;
    float precioGlobal = 0;

    public override void Update () {
		base.Update ();	
		// Ticks every 0.1 s of real time, and only while a loaded question is still unanswered.
		if( Time.realtimeSinceStartup - timeUpdate > 0.1f && !isReply && started){
			timeUpdate = Time.realtimeSinceStartup;
			QuestionTime();
		} else if (isReply) {
			slideTime.fillAmount = 0;
			textTime.text = string.Empty;
		}				
	}

    public override void OnEnable()
    {
        foreach (Image img in imgButton)
            img.enabled = false;
    }

	public void QuestionTime(){
		if(timeCount > 0){
			timeCount -= 0.1f;
			// Example: after a tick leaves timeCount at 15, fill is (30 - 14) / 30, about 0.53, so
			// the bar grows as time runs out.
			slideTime.fillAmount = (timeTotal - (timeCount-1)) / timeTotal;

			textTime.text = (int)(timeCount) + "'";
		}else{
            God.sound.playSound("pregunta_end");
			// A timeout passes -1, which never matches respuestaCorrecta and so counts as a wrong
			// answer.
			OnButtonResponse(-1);
		}		
	}

    private void DelayScreenFalse()
    {
        this.gameObject.SetActive(false);
    }

	public void Init(){
        
        timeCount = timeTotal;
		timeUpdate = 0f;
		started = true;
        isReply = false;

        // The currency format comes from the first option's store, and the loop below reads
        // productos at indices 0 to 3.
        StoresJuego store = God.getStore(productos[0].store);
        if (store.coinAfter)
        {
            priceText.text = Utils.formatNumber(precioGlobal) + " " + store.coin;
        }
        else
        {
            priceText.text = store.coin + " " + Utils.formatNumber(precioGlobal);
        }

        for (int i = 0; i < 4; i++)
        {
            
            images_desc[i].text = productos[i].titulo.Length > 20 ? productos[i].titulo.Substring(0,20) : productos[i].titulo;
            God.app.cachePreguntas.loadImage(productos[i].id, images[i]);
            imgButton[i].enabled = false;
            
            // If several options match the shown price, the last matching index becomes the
            // answer.
            if(productos[i].precio() == precioGlobal)
            {
                respuestaCorrecta = i;
            }

            God.app.cachePreguntas.borrarPreguntaPorID(productos[i].id);
        }
	}

	public override void ScreenIn(){		
		gameObject.SetActive(true);
		GetComponent<Animator>().Play("In");		
		started = false;
		LoadingIn();
        God.app.cachePreguntas.updateCountTipos();
        God.app.cachePreguntas.get5Preguntas(true, delegate (CPregunta[] preguntas, float precio)
        {
            productos = preguntas;
            precioGlobal = precio;
            Init();
            printConsecutives();
            LoadingOut();
        });
	}

	public override void ScreenOut(Delegate_OnOutFinished _callback){
		base.ScreenOut(_callback);
		GetComponent<Animator>().Play("Out");
	}

	public void OnButtonResponse(int ind){
		if(isReply) return;

		isReply = true;
		isRight = false;
		if( ind >= 0 && ind <= 3 && respuestaCorrecta == ind){
			isRight = true;
		}

		if(isRight){
			imgCompleted[numAciertosConsecutivos].transform.FindChild("Active").gameObject.SetActive(true);
            God.sound.playSound("respuesta_si");
        }else{
			imgError[numAciertosConsecutivos].SetActive(true);
            God.sound.playSound("respuesta_no");
        }

		if( ind >= 0 && ind <= 3 ){
			// The chosen button turns red and the correct one green; when they are the same
			// button, green is set last and wins.
			imgButton[ind].color = new Color32(202, 0, 0, 255);
			imgButton[respuestaCorrecta].color = new Color32(36, 193, 51, 255);

			imgButton[ind].enabled = true;
			imgButton[respuestaCorrecta].enabled = true;
		}

		Invoke ("FinalizeAnswer", 2f);
	}

	/// <summary>
	/// Shows dailyReto + 1 slots, the streak the current level needs, and lights the first
	/// numAciertosConsecutivos of them.
	/// </summary>
	void printConsecutives(){
		for (int i = 0; i < imgCompleted.Length; i++) {
			imgError[i].SetActive(false);

			if(i < God.ui.dailyRewards.dailyReto + 1){
				imgCompleted[i].SetActive(true);
			}else{
				imgCompleted[i].SetActive(false);
			}

			if(numAciertosConsecutivos > i){
				imgCompleted[i].transform.FindChild("Active").gameObject.SetActive(true);
			}else{
				imgCompleted[i].transform.FindChild("Active").gameObject.SetActive(false);
			}

		}

	}

	public void FinalizeAnswer(){
		if(isRight){
			numAciertosConsecutivos++;

			// Example: with dailyReto 2, the third correct answer in a row grants the level, while
			// the first two only fetch the next question.
			if(numAciertosConsecutivos >= God.ui.dailyRewards.dailyReto + 1){
                God.ui.dailyRewards.superarNivelDaily ();
                God.ui.dailyRewards.Init ();
                ScreenDailyRewards();
			}else{
				ScreenIn ();
			}		
	
		}else{
			// Resetear

			numAciertosConsecutivos = 0;


			// After a miss the streak is back to 0, and the rewards screen opens only when
			// heCameBack is set.
			if(God.ui.dailyRewards.heCameBack){
                God.ui.dailyRewards.Init ();
				ScreenDailyRewards();
			}else{
				God.ui.home.ScreenHome(true);
			}		

		}


	}	
}
