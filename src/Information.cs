/*
 * Single-action information popup; preparePopup sets the title, the description and the
 * accept-button label before PopupIn. cancel and Success pass false or true to the optional
 * callback, clear it, and then close both the popup and the shared popups root.
 */
using UnityEngine;
using UnityEngine.UI;

public class Information : PopupBase {

	public Text title;
	public Text description;
    public Text acceptText;
    /// <summary>
    /// Popups.OpenInfoPopup assigns this only when a non-null callback is passed. Clearing it after
    /// each use stops an earlier caller's callback from firing on a later open.
    /// </summary>
    public Confirmation.ConfirmationCallback toCallback;

	void DelayScreenFalse(){
		God.popups.gameObject.SetActive (false);
		gameObject.SetActive (false);
		God.popups.popupActual = null;
	}

    public void preparePopup(string _title, string _description, string _acceptText)
	{
		title.text = _title;
		description.text = _description;
        acceptText.text = _acceptText;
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

	public void PopupInformation()
	{
		God.popups.OpenPopup (God.popups.information);
	}

	public void cancel()
	{
        if (toCallback != null)
        {
            toCallback(false);
        }
        toCallback = null;

        PopupOut ();
    }

	public void Success()
	{
        if (toCallback != null)
        {
            toCallback(true);
        }
        toCallback = null;

        PopupOut ();
	}
}
