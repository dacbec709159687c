/*
 * Popup with an in-app button, a rewarded-video button and a cancel button, each reporting the
 * choice through toCallback before closing. The callback is cleared after use, so one assignment
 * serves one choice.
 */
using UnityEngine;
using UnityEngine.UI;

public class Vides : PopupBase {

	public Button buttonVideo;
	public VidesCallback toCallback;

	/// <summary>
	/// Codes sent: 0 for cancel, 1 for the in-app button, 2 for the video button.
	/// </summary>
	public delegate void VidesCallback(int isBuyOrVideo);

    void DelayScreenFalse(){
        God.popups.gameObject.SetActive (false);
        this.gameObject.SetActive (false);
        God.popups.popupActual = null;
    }

    public override void PopupIn(){
        base.PopupIn ();

		// The video button is clickable only if a rewarded video is available for the "Life-popup"
		// placement when the popup opens; it is not rechecked while open.
		if (AdVideoManager.isAwardedVideoAvailable("Life-popup")){
			buttonVideo.interactable = true;
		}else{
			buttonVideo.interactable = false;
		}
        
        God.popups.gameObject.SetActive (true);
        this.gameObject.SetActive (true);
        GetComponent<Animator>().Play("In");
    }

    public override void PopupOut() {
        GetComponent<Animator>().Play("Out");
        DelayScreenFalse ();
    }

    public void PopupVides() {
        God.popups.OpenPopup( God.popups.vides );
    }

	public void InappButton(){
		if (toCallback != null) {
			toCallback (1);
		}
		// Cleared after the call, so a later press without a newly assigned callback only closes
		// the popup.
		toCallback = null;
        PopupOut();
	}
        

	public void VideoButton(){
		if (toCallback != null) {
			toCallback (2);
		}
		toCallback = null;
        PopupOut();
	}
         
	public void Cancel(){
        // Only cancelling plays the close sound.
        God.sound.playSound( "close" );
		if (toCallback != null) {
			toCallback (0);
		}
		toCallback = null;
        PopupOut();
	}

 }
