/*
 * Shows a yes/no popup with a title and description, and reports the choice through a one-shot
 * toCallback that Popups assigns before PopupIn. Success and Cancel each pass the result to the
 * callback, clear it and close the popup. Closing hides the shared popups root and clears
 * God.popups.popupActual.
 */
using UnityEngine;
using UnityEngine.UI;

public class Confirmation : PopupBase {
	public delegate void ConfirmationCallback(bool isSuccess);

	public Text title;
	public Text description;
	public ConfirmationCallback toCallback;

	public void preparePopup(string _title, string _description)
	{
		title.text = _title;
		description.text = _description;
	}

	void DelayScreenFalse(){
		God.popups.gameObject.SetActive (false);
        gameObject.SetActive (false);
        God.popups.popupActual = null;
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
		// When the current UI screen is a Wheel, confirming first shows the header again and
		// returns to the home screen, and only then runs the callback.
		if(God.ui.uiActual.GetType() == typeof(Wheel))
		{
			God.ui.header.gameObject.SetActive(true);
			God.ui.OpenUI(God.ui.home, true);
		}

		if (toCallback != null) {
			toCallback (true);
		}
		toCallback = null;

		PopupOut ();
	}

	public void Cancel()
	{
		God.sound.playSound("close");
		// Cancel closes before calling back, the reverse of Success, so the callback here runs
		// after popupActual has already been cleared.
		PopupOut ();
		if (toCallback != null) {
			toCallback (false);
		}
		toCallback = null;
	}
}
