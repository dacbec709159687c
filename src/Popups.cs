/*
 * Holds references to the popup instances and tracks the single open one in popupActual. Each Open
 * method closes the current popup if it is a different one, makes the target current, gives it its
 * callback and text, and calls PopupIn. Confirmation, ContinueSinglePlayer, Idiomas, Information,
 * Monedes and Name also null popupActual in their own PopupOut, so it returns to null when they
 * close.
 */
using UnityEngine;

public class Popups : MonoBehaviour {

	public Information information;
	public Confirmation confirmation;
	public QuestionTheme questionTheme;
    public Vides vides;
    public Idiomas idiomas;
    public Monedes monedes;
	public LevelUp levelUp;
	public Store store;
	public PrevioDuelo previoDuelo;
	public Social social;
	public Name nom;

    public ContinueSinglePlayer continueGame;

    public PopupBase popupActual;

	void Awake () {
	
	}

	void Start () {
	
	}
	
	void Update () {
	
	}

	public void OpenInfoPopup(string title, string description, Confirmation.ConfirmationCallback confirmcallback = null)
	{
		OpenInfoPopup (title, description, LocaleManager.getLiteral ("_aceptar"), confirmcallback);
	}

	public void OpenInfoPopup(string title, string description, string acceptText, Confirmation.ConfirmationCallback confirmcallback = null)
	{
		// Reopening the popup that is already current skips PopupOut, so its contents are
		// refreshed in place.
		if (popupActual != null && popupActual != information) {
			popupActual.PopupOut ();
		}
		popupActual = information;
		// A callback is stored only when one is given; calling without one leaves whatever
		// toCallback Information already holds.
		if(popupActual is Information && confirmcallback != null)
		{
			((Information)popupActual).toCallback = confirmcallback;
        }

        information.preparePopup(title, description, acceptText);

        popupActual.PopupIn ();
	}
	
	public void openMonedesPopup(string description, Confirmation.ConfirmationCallback confirmcallback = null)
	{
		if (popupActual != null && popupActual != monedes) {
			popupActual.PopupOut ();
		}
		popupActual = monedes;
		if(popupActual is Monedes && confirmcallback != null)
		{
			((Monedes)popupActual).toCallback = confirmcallback;
		}
		
		monedes.preparePopup(description);
		
		popupActual.PopupIn ();
	}

	public void OpenPopup(PopupBase newPopup, Confirmation.ConfirmationCallback confirmcallback = null, Vides.VidesCallback videscallback = null)
	{
		if (popupActual != null && popupActual != newPopup) {
			popupActual.PopupOut ();
		} 
		popupActual = newPopup;
		// Only Confirmation, Monedes and Vides receive a callback here, and only when the matching
		// argument is non-null; any other popup simply opens.
		if(popupActual is Confirmation && confirmcallback != null)
		{
			((Confirmation)popupActual).toCallback = confirmcallback;
		}
		else if(popupActual is Monedes && confirmcallback != null)
		{
			((Monedes)popupActual).toCallback = confirmcallback;
		}
		else if(popupActual is Vides && videscallback != null)
		{
			((Vides)popupActual).toCallback = videscallback;
		}
		popupActual.PopupIn ();
	}

	public void OpenConfirmationPopup(string title, string text, Confirmation.ConfirmationCallback confirmcallback = null)
	{
		if (popupActual != null && popupActual != confirmation) {
			popupActual.PopupOut ();
		} 
		popupActual = confirmation;
		// Unlike OpenPopup, this assigns the callback even when it is null, clearing any earlier
		// one.
		confirmation.toCallback = confirmcallback;
		confirmation.preparePopup (title,text);
		popupActual.PopupIn ();
	}

    public void OpenContinueSinglePlayerPopup (ContinueSinglePlayer.ContinueCallback callback)
    {
        if (popupActual != null && popupActual != continueGame)
        {
            popupActual.PopupOut();
        }
        // The callback is set before PopupIn, because PopupIn starts the countdown that may invoke
        // it.
        continueGame.toCallback = callback;
        popupActual = continueGame;
        popupActual.PopupIn();
    }

    public void ClosePopup()
	{
		if (popupActual != null) {
			popupActual.PopupOut ();
		}
		popupActual = null;
	}

}
