/*
 * Popup offering sign-in with Google or Facebook; each button calls the login screen's matching
 * handler and closes the popup. cancel reports false through toCallback and then clears it.
 */
using UnityEngine;
using UnityEngine.UI;

public class Social : PopupBase {

	/// <summary>
	/// Only cancel invokes this, with false; the Google and Facebook buttons close without calling
	/// it.
	/// </summary>
	public Confirmation.ConfirmationCallback toCallback;

    void DelayScreenFalse(){
        God.popups.gameObject.SetActive (false);
        this.gameObject.SetActive (false);
        God.popups.popupActual = null;
    }

    public override void PopupIn(){
        base.PopupIn ();
        God.popups.gameObject.SetActive (true);
        this.gameObject.SetActive (true);

        GetComponent<Animator>().Play("In");
    }

    public override void PopupOut() {

        GetComponent<Animator>().Play("Out");
        // Plays the Out animation and deactivates at once, without the delay QuestionTheme uses.
        DelayScreenFalse ();
    }
        
	public void PopupSocial() {
        God.popups.OpenPopup( God.popups.social );
    }

	public void cancel(){
		if (toCallback != null) {
			toCallback (false);
		}
		toCallback = null;
        PopupOut ();
	}

    public void ButtonGoogle()
    {
        God.ui.login.ButtongooglePlus();
        PopupOut();
    }

    public void ButtonFacebook()
    {
        God.ui.login.OnButtonFB();
        PopupOut();
    }
}
