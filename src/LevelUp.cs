/*
 * Popup that shows the localized level-up text with the player's current level. PopupIn activates
 * both the shared popup container and this popup. PopupOut plays the closing animation, then
 * deactivates both and clears popupActual. Fbfeed posts a feed story only when logged in to
 * Facebook.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelUp : PopupBase {

	public Text texto;
	
	const string feedTitle = "feedTitle", feedText = "feedText";
	
	
	void Start () {
		
	}
	
	public void Fbfeed () {
		
		if(!FB.IsLoggedIn) {
			return;
		}
		
		FB.Feed(link:"http://www.melrotia.com/en/price-madness/redir", linkName: LocaleManager.getLiteral(feedTitle), picture:"", linkCaption: LocaleManager.getLiteral(feedText), callback: (FBResult result) => {});
	}
	
	void DelayScreenFalse() {
		God.popups.gameObject.SetActive(false);
		gameObject.SetActive(false);
		God.popups.popupActual = null;
	}
	
	public override void PopupIn () {
		texto.text = LocaleManager.getLiteral("_texto_level_up","t1",God.Perfil.Level.ToString());

		God.popups.gameObject.SetActive(true);
		gameObject.SetActive(true);
		GetComponent<Animator>().Play("In");
	}
	
	public override void PopupOut () {
		God.sound.playSound("close");
		GetComponent<Animator>().Play("Out");
		// The 0.1 second delay lets the Out animation start before the objects are deactivated.
		Invoke("DelayScreenFalse", .1f);
	}
	
	public void PopupLevelUp(){
		God.popups.OpenPopup(God.popups.levelUp, null, null);
	}
	
	public void Back(){
		PopupOut ();
	}
}
