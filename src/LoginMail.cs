/*
 * Email sign-in form that posts the email, name, password and current language, with an empty
 * friend list, to login.php. A successful transfer always stores the reply as the profile, but
 * only a profile id above 0 hides the header and opens the home screen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoginMail : UIBase
{

	public InputField email;
	public InputField password;
	public InputField nombre;

	public override void Start ()
	{
		base.Start ();
	}
	
	public override void Update ()
	{
		base.Update ();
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

	public void Continue(){
		// send data.
		Dictionary<string, string> form = new Dictionary<string, string>();

		form.Add("email", email.text); 
		form.Add("name", nombre.text); 
		form.Add("password", password.text );

		// Sends the current language as it is, with no fallback to "en".
		form.Add("lang", LocaleManager.currentLanguage);
		form.Add("fr", "");
		
		// request auth.
		God.connection.postUrl(Connection.precioUrl+"login.php",form, delegate(string text, bool success) {
			if(success) { // all is okey
				
				God.SetPerfil(text);
				// No error field is read here, so an id of 0 or below leaves the user on this
				// screen.
				if (God.Perfil.Id > 0){
					God.ui.header.gameObject.SetActive (false);
					God.ui.OpenUI(God.ui.home, true);
				}
			} else {
				Debug.LogError("login not correctly done");
			}
		});

	}

}
