/*
 * Login screen with three ways in: Facebook, Google game services and direct play. The Facebook
 * and Google paths build a form with the device id, the account id, the name and a language, then
 * post it to login.php. A reply with error 0 stores the profile and reloads the home screen. Game
 * services sign-in finishes outside this class, so ButtongooglePlus sets a flag and Update polls
 * once a second until sign-in is complete, then calls startGameServicesLogin.
 */
using UnityEngine;
using System.Collections.Generic;

public class Login : UIBase {
	private float timeCountSeconds = 0;
	private bool hasPressedGameServices = false;
	public GameObject buttonGoogle;

	public override void Start ()
	{
		base.Start ();

		this.buttonGoogle.SetActive(true);

		Debug.Log ("iniciamo auto-login (aqui faltara un poc de loading screen y tal pascual)");

	}

	public override void Update ()
	{
		base.Update ();

		// Checks at most once a second. If the last check ran at 3.2 s, the next one runs after
		// 4.2 s.
		if( timeCountSeconds + 1 < Time.timeSinceLevelLoad){
			if( this.hasPressedGameServices &&GameServicesBase.isLoggedGames ()){
				this.startGameServicesLogin();
			}

			this.timeCountSeconds = Time.timeSinceLevelLoad;
		}
	}

	void DelayScreenFalse() {
		gameObject.SetActive(false);
	}
	
	public void loginHelp(){
		
	}
	
	public void OnButtonFB()
	{
		God.facebookPJusto.LoginFB(delegate(bool res) {
			if(res){
				
				// send data.
				Dictionary<string, string> form = new Dictionary<string, string>();
				form.Add("mid", SystemInfo.deviceUniqueIdentifier);
				
				form.Add("fid", God.facebookPJusto.me.id);
				form.Add("name", God.facebookPJusto.me.name);
				form.Add("img", God.facebookPJusto.me.picture);
				// Falls back to "en" when the current language has no entry in storesJuego.
				if(!God.storesJuego.ContainsKey(LocaleManager.currentLanguage)){
					form.Add("lang", "en");
				}else{
					form.Add("lang", LocaleManager.currentLanguage);
				}
				
				string friends = "";
				
				foreach(FBprofile friend in God.facebookPJusto.me.friends) {
					// The friend ids become a comma list with a trailing comma, such as "12,34,";
					// no friends gives an empty string.
					friends += friend.id + ",";
				}
				
				form.Add("fr", friends);
				
				// request auth.
				God.connection.postUrl(Connection.precioUrl+"login.php",form,delegate(string text, bool success) {
					JSONObject json = new JSONObject(text);
					// Requires both a successful transfer and an error value of 0 in the JSON
					// reply.
					if(success && json.getI("error") == 0) { // all is okey
						God.SetPerfil(text);
						God.logros.AddCountLogro(Logros.RegisterFB, 1);
						God.logros.setLevel(God.Perfil.Level);
						God.ui.home.Start();
						God.ui.home.carga();
						God.ui.friends.carga();
						
						Tracker.trackSocial("Facebook", "login-ok", 1);
					} else {
						Debug.LogError("login not correctly done");
						Debug.LogError(text);
					}
				});
			}else{

			}
		});	

		// Tracked as soon as the Facebook login is requested, before its callback runs.
		Tracker.trackSocial ("Facebook", "login-start", 1);
	}

	public void ButtonDirectPlay()
	{
		this.LoadingIn ();

		// Loading stays shown until the questions arrive; the single-player game then starts in
		// the callback.
		God.app.cachePreguntas.pedirPreguntas (delegate {

			Debug.Log("SinglePlayerPlay");
			God.ui.newGame.SinglePlayerPlay();
		});
	}
	
	public void ButtongooglePlus(){
		this.hasPressedGameServices = true;

		if( !GameServicesBase.isLoggedGames ()){
			GameServicesBase.signInGames();			
			Tracker.trackSocial ("Google", "login-start", 1);
		}else{
			this.startGameServicesLogin();
		}
		
	}

	public void startGameServicesLogin(){
		// Cleared first so the poll in Update does not start a second login.
		this.hasPressedGameServices = false;
		// send data.
			
			Dictionary<string, string> form = new Dictionary<string, string>();
			form.Add("mid", SystemInfo.deviceUniqueIdentifier);
			
			form.Add("gid", GameServicesBase.getPlayerID ());
			form.Add("name", GameServicesBase.getShowName ());
			if(!God.storesJuego.ContainsKey(LocaleManager.currentLanguage)){
				form.Add("lang", "en");
			}else{
				form.Add("lang", LocaleManager.currentLanguage);
			}
			// request auth.
			God.connection.postUrl(Connection.precioUrl+"login.php",form, delegate(string text, bool success) {
				JSONObject json = new JSONObject(text);
				if(success && json.getI("error") == 0) { // all is okey
					God.SetPerfil(text);
					God.ui.header.gameObject.SetActive (false);
					God.logros.setLevel(God.Perfil.Level);
					God.ui.home.Start();
					God.ui.home.carga();
				} else {
					Debug.LogError("login not correctly done");
					Debug.LogError(text);
				}
			});

		
		// Tracked when the request is sent, not when the reply succeeds.
		Tracker.trackSocial ("Google", "login-ok", 1);
	}
	
	public override void ScreenIn () {
		base.ScreenIn ();

		gameObject.SetActive(true);
		GetComponent<Animator>().Play("In");
	}
	
	public override void ScreenOut (Delegate_OnOutFinished _callback)
	{
		base.ScreenOut (_callback);
		GetComponent<Animator>().Play("Out");
	}
}
