/*
 * Shows the end-of-game screen for a single-player run. OnEnable resets the three counters to "0"
 * and their animators to idle. ScreenIn fills in the name and avatar, then staggers three roll-ups
 * at 0.25, 0.75 and 1.5 s through Invoke by method name. Each roll plays its text animation first
 * and only then checks that its data exists. A new-record sound plays once per time
 * esFinalConRecord is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class SinglePlayerEndGame : UIBase {

	public Image avatar;
	public Text nombre;
	public Text racha;
	public Text puntuacion;
	public Text posicion;
	public Animator animTextRacha;
	public Animator animTextPuntuacion;
	public Animator animTextPosicion;
	public bool esFinalConRecord = false;

	public override void Start()
	{
		
	}

	/// <summary>
	/// Empty override without base.Update, so the Escape back handling in UIBase does not run on
	/// this screen.
	/// </summary>
	public override void Update()
	{

	}

	public override void OnEnable()
	{
		animTextRacha.Play("idle");
		animTextPuntuacion.Play("idle");
		animTextPosicion.Play("idle");
		racha.text="0";
		posicion.text = "0";
		puntuacion.text = "0";
	}

	void DelayScreenFalse()
	{
		this.gameObject.SetActive (false);
	}
	
	public override void ScreenIn()
	{
		nombre.text = God.Perfil.Name;
		God.connection.loadImage (God.Perfil.Image, avatar);
		Invoke ("rollRacha", .25f);
		Invoke ("rollScore", .75f);
		Invoke ("rollPosition", 1.5f);
		// The flag is cleared after use, so the sound plays only on the showing right after it was
		// set.
		if(esFinalConRecord)
		{
			God.sound.playSound ("single_player_new_record");
			esFinalConRecord = false;
		}
		this.gameObject.SetActive (true);
		this.GetComponent<Animator> ().Play ("In");
		InterstialManager.showInterstitial (InterstialManager.KeyPoint.GameDeadPoint);

	}

	private void rollRacha()
	{
		animTextRacha.Play ("TextSinglePlayerEnd");
		if (racha == null )
		{
			return;
		}
		
		if (God.app.partidaActual == null )
		{
			return;
		}

		// Counts up from 0 to numRespsIndividual over 0.5 s.
		God.ui.AddRollerCounter ( racha,0,God.app.partidaActual.numRespsIndividual,.5f );
	}

	private void rollPosition()
	{
		animTextPosicion.Play ("TextSinglePlayerEnd");
		if (posicion == null )
		{
			return;
		}
		
		if (God.app.partidaActual == null )
		{
			return;
		}
		
		if (God.app.partidaActual.singleRankingFriends == null )
		{
			return;
		}
		if(posicion!=null)
		{
			// Counts from 0 to the player's position among friends. The position is cast to int.
			God.ui.AddRollerCounter (posicion, 0, (int)God.app.partidaActual.singleRankingFriends.pos, .7f);
		}
	}

	private void rollScore()
	{
		animTextPuntuacion.Play ("TextSinglePlayerEnd");
		if (puntuacion == null )
		{
			return;
		}
		
		if (God.app.partidaActual == null )
		{
			return;
		}
		
		God.ui.AddRollerCounter (puntuacion,0,God.app.partidaActual.scoreAccumulatedIndividual,.7f);
	}

	public override void ScreenOut(Delegate_OnOutFinished _callback)
	{
		// Stores the callback, which the base runs from AnimEventOutComplete.
		base.ScreenOut (_callback);
		if (animator != null) {
			animator.Play ("Out");
		}
	}

	public void ButtonPlayAgain()
	{
		God.app.crearPartida(0,true);
	}
	
	public void ButtonGoToHome()
	{
		ScreenHome(true);
	}
}
