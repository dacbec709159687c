/*
 * Tracks the player's lives count and the time of the last regeneration, saves both to encrypted
 * prefs and server keys, and refreshes the home UI. Start loads the local values. Update then adds
 * one life per elapsed time_per_life interval up to the maximum, advancing lastTime by whole
 * intervals so partial progress is kept. hasLifes gates play and opens a popup whose answer is
 * handled by videsResponse.
 */
using System;
using UnityEngine;

public class LifesController : MonoBehaviour {

	private static String LIFES_KEY = "lifes";
	private static String LAST_TIME_KEY = "last_time_life";
	private int lifes;
	public int Lifes { get { return lifes;} }
	/// <summary>
	/// The epoch acts as the "never set" marker that initFromUser checks.
	/// </summary>
	private DateTime lastTime = Utils.UnixEpoch;

	public DateTime LastTime { get { return lastTime;} }

	/// <summary>
	/// Starting at -10 makes the first Update pass run its check right away.
	/// </summary>
	private float timecounterSeconds = -10;

	public void Start(){
		lifes = PlayerPrefsEncrypted.GetInt(LIFES_KEY, 0);
		string lastTimeLife = PlayerPrefsEncrypted.GetString(LAST_TIME_KEY, string.Empty);
		// With no stored lives and no timestamp, one life is granted without saving. lastTime
		// stays at the epoch, so the next Update pass fills lives up to the maximum.
		if (lifes == 0 && string.IsNullOrEmpty(lastTimeLife)) {
			addLife (false);
		} else {
			try{
				lastTime = DateTime.Parse(lastTimeLife, System.Globalization.CultureInfo.InvariantCulture);
			}catch (Exception e){
				Debug.Log(e.Message);
				addLife (true);
			}
		}
		God.ui.home.UpdateData();
	}

	public void Update(){
		if (timecounterSeconds + 1 < Time.timeSinceLevelLoad) {
			bool changed = false;
			// Example: time_per_life 600, lastTime 25 minutes ago, 1 life, max 5. The loop runs
			// twice, adding 2 lives and moving lastTime 20 minutes forward, which leaves 5 minutes
			// of progress.
			while (Lifes < God.config.getMaxLifes() && lastTime.AddSeconds(God.config.time_per_life) < System.DateTime.Now){
				lastTime = lastTime.AddSeconds (God.config.time_per_life);
				addLife (false);
				changed =true;
			}
			if (changed){
				PlayerPrefsEncrypted.SetInt(LIFES_KEY, lifes);
				PlayerPrefsEncrypted.SetString(LAST_TIME_KEY, lastTime.ToString(System.Globalization.CultureInfo.InvariantCulture));
				ServerData.setKeyValue(LIFES_KEY, lifes);
				ServerData.setKeyValue(LAST_TIME_KEY, lastTime);
				God.ui.home.UpdateData();
			}
			timecounterSeconds = Time.timeSinceLevelLoad;
		}
	}
	
	public void initFromUser(){
		ServerData.getKeyValue(LIFES_KEY, delegate(System.Object newVal) {
			// A null server value falls back to init_lifes.
			lifes = newVal != null ? (int) Connection.parseShitData(newVal, "int") : God.config.init_lifes;
			// Zero lives with the epoch marker is treated as a first login and gets
			// init_max_lifes. Otherwise the value is clamped to the maximum.
			if (lifes == 0 && lastTime == Utils.UnixEpoch){ // just logged with no account 
				lifes = God.config.init_max_lifes;		// First time
			}else if (lifes > God.config.getMaxLifes()){ // regular behaviour
				lifes = God.config.getMaxLifes();		
			}
		});
		ServerData.getKeyValue(LAST_TIME_KEY, delegate(System.Object newVal) {
			// A missing timestamp restarts the timer from now.
			lastTime = newVal != null ? (DateTime) newVal : DateTime.Now;
		});
	}
	
	public void spendLife(){
		lifes--;
		if (lifes < 0) {
			lifes = 0;
		}
		ServerData.setKeyValue (LIFES_KEY, lifes);
		PlayerPrefsEncrypted.SetInt(LIFES_KEY, lifes);
		// The timer restarts only when more than one interval has passed since lastTime, so a
		// countdown already in progress keeps running.
		var timeElapsed = (int) DateTime.Now.Subtract(lastTime).TotalSeconds;
		if(timeElapsed > God.config.time_per_life){
			lastTime = DateTime.Now;
			ServerData.setKeyValue (LAST_TIME_KEY, lastTime);
			PlayerPrefsEncrypted.SetString(LAST_TIME_KEY, lastTime.ToString(System.Globalization.CultureInfo.InvariantCulture));
		}
		God.ui.home.UpdateData();
	}
	
	public void replenish(){
		lifes = God.config.getMaxLifes ();
		ServerData.setKeyValue (LIFES_KEY, lifes);
		PlayerPrefsEncrypted.SetInt (LIFES_KEY, lifes);
		God.ui.home.UpdateData();
	}
	
	public void addLife(bool saveNow){
		lifes ++;
		// Clamps at the maximum. With saveNow false, saving is left to the caller, as Update does
		// after its loop.
		if (lifes > God.config.getMaxLifes()) {
			lifes = God.config.getMaxLifes();
		}
		if (saveNow) {
			ServerData.setKeyValue (LIFES_KEY, lifes);
			PlayerPrefsEncrypted.SetInt(LIFES_KEY, lifes);
		}
		God.ui.home.UpdateData();
	}
	
	public bool hasLifes(){//	Before any awkward moment, get the popup to work it out (this will ask how to solve the issue: via ad or purchase)
		var canPlay= false;
		// Returns false and opens the lives popup, so the caller should not start play.
		if (lifes <= 0) {
			God.popups.OpenPopup (God.popups.vides, null, videsResponse);
		} else {
			canPlay= true;
		}
		return canPlay;
	}

	/// <summary>
	/// The lives popup's answer, from hasLifes and from Home's lives button.
	/// </summary>
	public void videsResponse(int response) {
		if (response == 0) { //se ha pulsado en cerrar
			God.ui.OpenUI (God.ui.home, false);
		} else if (response == 1) { // comprar vidas
			// 7 is a product id for RequestPurchase(int).
			God.inapps.RequestPurchase (7);
		} else if (response == 2) { // ver anuncio
			// When no rewarded video is available, nothing happens. The reward adds one life and
			// saves it immediately.
			if (AdVideoManager.isAwardedVideoAvailable("Life-popup")){
				God.ui.uiActual.LoadingIn();
				AdVideoManager.ShowAwardedVideo("Life-popup", delegate(string name, int num) {
					God.lifes.addLife (true);
					God.ui.uiActual.LoadingOut();
				});
			}
		}
	}
}
