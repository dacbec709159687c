/*
 * Lets the player edit their display name. PopupIn fills the field from the profile; Success posts
 * the new name to the server, updates the wheel label, reports true, closes the popup and then
 * shows the pre-wheel tutorial.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Name : PopupBase {
	public Confirmation.ConfirmationCallback toCallback;
	public InputField inputText;
	
	void DelayScreenFalse(){
		God.popups.gameObject.SetActive (false);
        gameObject.SetActive (false);
        God.popups.popupActual = null;
    }
	
	public override void PopupIn ()
	{
		base.PopupIn ();
		inputText.text = God.Perfil.Name;
		God.popups.gameObject.SetActive (true);
		gameObject.SetActive (true);
		GetComponent<Animator> ().Play ("In");
	}
	
	public override void PopupOut ()
	{
		GetComponent<Animator> ().Play ("Out");
		DelayScreenFalse ();
	}
	
	public void PopupName()
	{
		God.popups.OpenPopup (God.popups.nom);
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
        string newName = inputText.text;

        Dictionary<string, string> postData = new Dictionary<string, string>();
        postData.Add("acc", "username");
        postData.Add("n", newName);

        // The post is asynchronous, and the profile is renamed and saved locally only when the
        // server reports success. The wheel label, callback and close below run at once without
        // waiting for the reply. Immersive mode is restored whatever the result.
        God.connection.postUrl(Connection.precioUrl + "set.php", postData, delegate (string text, bool success)
        {
            if(success)
            {
                God.Perfil.Name = newName;
                God.SaveLocalPerfil();
            }
            this.mobileIntegration.setImmersiveMode();
        }, 3);

        God.ui.wheel.nameSingleYo.text = newName;

        if (toCallback != null)
        {
            toCallback(true);
        }
        toCallback = null;

        PopupOut ();

		God.tutorial.showTutorial(TutorialManager.KEY_PreWheel,string.Empty);

    }
}
