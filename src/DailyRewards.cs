/*
 * Tracks a five-level daily challenge whose progress is saved: dailyReto is the level to play next
 * and dailyTime is when it last changed. Init loads both and resets progress after a long absence.
 * It then calls UpdateData, which first asks isRetoAvailable whether a new level is open today,
 * judged by calendar day, and then redraws the five slots. superarNivelDaily pays the tier for the
 * finished level, then advances, wraps and saves the level. Update counts down to midnight and
 * reruns Init once it passes.
 */
using System;
using UnityEngine.UI;
using UnityEngine;
using System.Collections.Generic;


public class DailyRewards : UIBase {

	/// <summary>
	/// dailyReto wraps to 0 on reaching this value, and every slot list must hold at least this
	/// many entries.
	/// </summary>
	public const int maxReto = 5;	

	public List<Text> rewards;
	public List<Text> texts;
	public List<GameObject> actives;
	public List<GameObject> disableds;
	public List<GameObject> checks;
	public List<GameObject> cross;
	public List<GameObject> backround;

	public Text timerText;
	public GameObject butJugar;
	public GameObject butVuelve;
	public System.DateTime dailyTime;
	/// <summary>
	/// Zero-based; in DailyQuestion, the level at index n needs n + 1 correct answers in a row.
	/// </summary>
	public int dailyReto = 0;
	public bool newRetoAvailable;
	public Text empezarReto;
	/// <summary>
	/// The start of the next day; isRetoAvailable sets it, and Update counts down to it.
	/// </summary>
	public System.DateTime tomorrow;

	public float timeWaitforSecond = 0;

	// Hemos venido de otra ventana para volver
	public bool heCameBack;

    static string TIME_KEY = "daily_time";
    static string RETO_KEY = "daily_reto_key";

    public void Init(){
		
		dailyReto = God.gameStates.LoadState<int >(RETO_KEY);
		dailyTime = God.gameStates.LoadState<System.DateTime> (TIME_KEY);

		// A player still on the first level whose last progress is over seven days old gets
		// dailyTime set to now and saved.
		if (dailyReto < 1) {
			if (dailyTime.AddDays (7) < Utils.getNow ()) {
				dailyReto = 0;
				dailyTime = Utils.getNow ();

				saveTimeAndReto();
			}
		}

		UpdateData ();

		if (newRetoAvailable) {
			butJugar.SetActive (true);
			butVuelve.SetActive (false);
            God.ui.header.daily.gameObject.SetActive(true);
        } else {
			butJugar.SetActive (false);
			butVuelve.SetActive (true);
            God.ui.header.daily.gameObject.SetActive(false);
        }
	}



	/// <summary>
	/// A level opens only if the last progress fell on the previous calendar day. Example: at
	/// Wednesday 10:00, a dailyTime of Tuesday 20:00 opens one. A dailyTime of Monday resets
	/// progress to level 0 and stamps now, so nothing opens until tomorrow. A dailyTime from today
	/// keeps it closed.
	/// </summary>
	public bool isRetoAvailable(){
		tomorrow = Utils.getNow ().Subtract (Utils.getNow ().TimeOfDay).AddDays(1);
		TimeSpan oneDay = new TimeSpan (1, 0, 0, 0);
		DateTime startOfToday = Utils.getNow ().Subtract (Utils.getNow ().TimeOfDay);
		DateTime startOfYesterday = startOfToday.Subtract (oneDay);

		if (dailyTime < startOfToday && dailyTime >= startOfYesterday) {
			newRetoAvailable = true;
		} else if (dailyTime < startOfYesterday) {
			
			dailyReto = 0;
			dailyTime = Utils.getNow ();
			newRetoAvailable = false;

			saveTimeAndReto();

		}else{
			newRetoAvailable = false;
		}

		empezarReto.text = LocaleManager.getLiteral ("_empezar_ahora_daily_rewards","n",(dailyReto + 1).ToString ());
		return newRetoAvailable;
	}


	/// <summary>
	/// Pays the config tier for the level just finished. Finishing index 4 pays tier 5 and wraps
	/// dailyReto to 0. Stamping dailyTime with now closes play for the rest of today.
	/// </summary>
	public void superarNivelDaily(){
        if (dailyReto == 0)
        {
            God.cash.awardCash(God.config.daily_rewards_tier_1);
            God.ui.animations.AnimConfetiMonedas();
        }else if (dailyReto == 1)
        {
            God.cash.awardCash(God.config.daily_rewards_tier_2);
            God.ui.animations.AnimConfetiMonedas();
        }
        else if (dailyReto == 2)
        {
            God.cash.awardCash(God.config.daily_rewards_tier_3);
            God.ui.animations.AnimConfetiMonedas();
        }
        else if (dailyReto == 3)
        {
            God.cash.awardCash(God.config.daily_rewards_tier_4);
            God.ui.animations.AnimConfetiMonedas();
        }
        else if (dailyReto == 4)
        {
            God.cash.awardCash(God.config.daily_rewards_tier_5);
            God.ui.animations.AnimConfetiMonedas();
        }

        dailyReto++;
		if (dailyReto >= maxReto) {
			dailyReto = 0;
		}

		dailyTime = Utils.getNow ();
		
		saveTimeAndReto();

		UpdateData ();

    }

	 public void saveTimeAndReto(){
        God.gameStates.SaveState (RETO_KEY, dailyReto);
        God.gameStates.SaveState (TIME_KEY, dailyTime);

    }

	public void UpdateData(){	
		// This runs first because it can reset dailyReto, which the slot loop below reads.
		isRetoAvailable ();
		for (int i = 0; i < maxReto; i++) {
			if(i < dailyReto){
				actives [i].SetActive (true);
				disableds [i].SetActive (false);
				backround [i].SetActive (false);
				checks[i].SetActive(true);
			}else if (i == dailyReto){
				actives [i].SetActive (false);
				backround [i].SetActive (true);
				disableds [i].SetActive (!newRetoAvailable);
				checks[i].SetActive(false);
			}else {
				actives [i].SetActive (false);
				disableds [i].SetActive (true);
				backround [i].SetActive (false);
				checks[i].SetActive(false);

				// Example: with dailyReto 1, slot 2 reads tomorrow and slot 4 shows a count of 3
				// days.
				if( i - dailyReto > 1){
					texts[i].text = LocaleManager.getLiteral ("_faltan_n_dias","n",(i - dailyReto) + "");
				}else{
					texts [i].text = LocaleManager.getLiteral ("_mañana");
				}
			}
		}

	}

	public void buttonStartDaily(int step){
		// step is 1-based. Only the current step starts, and only while it is open.
		if (step - 1 == dailyReto && isRetoAvailable()) {
			ScreenDailyQuestion ();
		}
	}

	/// <summary>
	/// Opens the question screen without the level and day checks that buttonStartDaily makes.
	/// </summary>
	public void buttonStartDailyNow(){		
		ScreenDailyQuestion ();
	}

	public void BotonCerrarDaily(){
		newRetoAvailable = false;
        God.ui.uiActual.ScreenHome(true);
	}

	public override void Update () {
		base.Update ();
		// Refreshes about once a second. At zero or below, Init reruns, so the new day's
		// availability and slots are recomputed.
		if(timeWaitforSecond + 1 < Time.timeSinceLevelLoad){
			int diff = (int)(tomorrow.Subtract (Utils.getNow ()).TotalSeconds);
			timerText.text = Utils.formatTimeCounter(diff); 
			if(diff <= 0 ){
				Init ();
			}

			timeWaitforSecond = Time.timeSinceLevelLoad;
		}
	}

    private void DelayScreenFalse()
    {
        this.gameObject.SetActive(false);
    }

    public override void ScreenIn(){
		// The reward labels are refilled from config each time the screen opens.
		rewards[0].text = "x" + God.config.daily_rewards_tier_1;
        rewards[1].text = "x" + God.config.daily_rewards_tier_2;
        rewards[2].text = "x" + God.config.daily_rewards_tier_3;
        rewards[3].text = "x" + God.config.daily_rewards_tier_4;
        rewards[4].text = "x" + God.config.daily_rewards_tier_5;

        gameObject.SetActive(true);
		GetComponent<Animator>().Play("In");
	}

	public override void ScreenOut(Delegate_OnOutFinished _callback){
		base.ScreenOut(_callback);
		if(animator != null){
			animator.Play("Out");	
		}
	}
}
