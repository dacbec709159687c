/*
 * Coin popup showing a description. Confirming reports true, closes the popup and opens the store
 * popup; cancelling plays the close sound, closes the popup and reports false.
 */
using UnityEngine;
using UnityEngine.UI;

public class Monedes : PopupBase {
	public Confirmation.ConfirmationCallback toCallback;
	public Text description;
	
	void DelayScreenFalse(){
		God.popups.gameObject.SetActive (false);
        gameObject.SetActive (false);
        God.popups.popupActual = null;
    }
	
	public void preparePopup(string _description)
	{
		description.text = _description;
	}
	
	public override void PopupIn ()
	{
		base.PopupIn ();
		God.popups.gameObject.SetActive (true);
		gameObject.SetActive (true);
		GetComponent<Animator> ().Play ("In");
	}
	
	public override void PopupOut ()
	{
		GetComponent<Animator> ().Play ("Out");
		DelayScreenFalse ();
	}
	
	public void PopupConfirmation()
	{
		God.popups.OpenPopup (God.popups.confirmation);
	}
	
	public void Success()
	{
		if (toCallback != null) {
			toCallback (true);
		}
		toCallback = null;
		
		PopupOut ();

		// This runs after PopupOut has already nulled popupActual, so OpenPopup closes nothing
		// else and makes the store the current popup.
		God.popups.OpenPopup(God.popups.store);
	}
	
	public void Cancel()
	{
		God.sound.playSound("close");
		PopupOut ();
		if (toCallback != null) {
			toCallback (false);
		}
		toCallback = null;
	}
}
