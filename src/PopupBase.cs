/*
 * Base for every popup. PopupIn plays the popup-in sound when a sound manager exists and tracks
 * the popup by its runtime type name. Subclasses override PopupIn and PopupOut to show and hide
 * themselves, and call the base PopupIn first.
 */
using UnityEngine;

public class PopupBase : MonoBehaviour {
	
	public delegate void Delegate_OnOutFinished();
	private Delegate_OnOutFinished callback_Out;
	public MobileIntegration mobileIntegration;
	
	void AnimEventOutComplete(){
		if (callback_Out != null) {
			callback_Out();
		}
	}
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public virtual void PopupIn()
	{
		if (God.sound != null) {
			God.sound.playSound("pupup_in");
		}
		Tracker.trackPopUps(this.GetType().ToString());
	}

	public virtual void PopupOut()
	{
		
	}
}
