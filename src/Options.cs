/*
 * Settings screen, a UIBase screen rather than a popup, for sound, notifications, Facebook and
 * game-services login, the current store and promo codes. ScreenIn calls Init to sync the controls
 * with the current state before the screen shows. The promo-code and notification actions post to
 * Connection.precioUrl and change the UI only in their response callbacks. Update polls once per
 * second so the game-services label follows a sign-in that completes after the button press.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Options : UIBase {

	public Button buttonSoundOn;
	public Button buttonSoundOff;
    public GameObject boxGoogle;
    public GameObject boxRestaurar;
    public Text notif_text;
    public Button fb_button;
    public Button gp_button;
    public Text fb_button_text;
    public Image bgButtonSoundOn;
    public Image bgButtonSoundOff;
    public Image iconSoundOn;
    public Image iconSoundOff;
    public Image iconStore;
    public Text textStore;
    public InputField promo_code;

    private float timeCountSeconds;
    /// <summary>
    /// Set on the first press of the game-services button; until then Update never relabels it.
    /// </summary>
    private bool hasPressedGameServices = false;

    // Use this for initialization

    void Init () {

        // Init only disables the Facebook button; nothing in Init re-enables it.
        if (God.facebookPJusto.isLoggedIn())
        {
            fb_button.interactable = false;
        }

        if (GameServicesBase.isLoggedGames())
        {
            gp_button.transform.FindChild("Text").GetComponent<Text>().text = LocaleManager.getLiteral("_logout_google");
        }
        
        // SoundOn and SoundOff also call setSoundState, so each opening re-applies the stored
        // sound state.
        if(God.sound.soundEnabled)
        {
            SoundOn ();
        }
        else
        {
            SoundOff();
        }

		// Init runs on every ScreenIn, so old listeners are removed first; otherwise each opening
		// would stack another immersive-mode handler.
		promo_code.onEndEdit.RemoveAllListeners();
		promo_code.onEndEdit.AddListener(delegate(string Text) {
			this.mobileIntegration.setImmersiveMode();
		});

        checkStoreIcon();

            // These two boxes are set the same way whatever the current state: Google shown,
            // restore hidden.
            boxGoogle.SetActive(true);
            boxRestaurar.SetActive(false);

        if (God.Perfil.Notificate == 1)
        {
            notif_text.text = LocaleManager.getLiteral("_yes");
        }
        else
        {
            notif_text.text = LocaleManager.getLiteral("_no");
        }

    }

    public override void Update()
    {
        base.Update();

        // Throttles the check to about once a second; with the last poll at 10.0 s, the next runs
        // once timeSinceLevelLoad passes 11.0 s.
        if (timeCountSeconds + 1f < Time.timeSinceLevelLoad)
        {
            if (hasPressedGameServices && GameServicesBase.isLoggedGames())
            {
                gp_button.transform.FindChild("Text").GetComponent<Text>().text = LocaleManager.getLiteral("_logout_google");
            }
            timeCountSeconds = Time.timeSinceLevelLoad;
        }
    }

	private void DelayScreenFalse(){

		gameObject.SetActive (false);
	}

    public void checkStoreIcon()
    {
        foreach (string key in God.storesJuego.Keys)
        {
            StoresJuego i_store = God.storesJuego[key];
            // Every store whose id matches the profile's store is applied. Its sprite spans the
            // full texture, with a bottom-left pivot and 128 pixels per unit.
            if (God.Perfil.Store == i_store.id)
            {
                textStore.text = i_store.nombre;
                if (i_store.texture != null)
                {
                    Sprite sp = Sprite.Create(i_store.texture, new Rect(0, 0, i_store.texture.width, i_store.texture.height), new Vector2(0, 0), 128f);
                    if (iconStore != null)
                        iconStore.sprite = sp;
                }
            }
        }
    }

    public void facebookButton()
    {
        // A failed login restores the login label and keeps the button usable; a successful login,
        // or an existing session, disables the button.
        if (!FB.IsLoggedIn)
        {
            God.facebookPJusto.LoginFB((res)=>
            {
                if (res)
                {
                    fb_button.interactable = false;
                }
                else
                {
                    fb_button_text.text = LocaleManager.getLiteral("_fb_login");
                    fb_button.interactable = true;
                }
            });
        }
        else
        {
            fb_button.interactable = false;
        }
    }

    public void ButtongooglePlus()
    {
        hasPressedGameServices = true;

        // Sign-in finishes later, so its label is set by Update; sign-out relabels the button
        // immediately.
        if(!GameServicesBase.isLoggedGames())
        {
            GameServicesBase.signInGames();
        }
        else
        {
            GameServicesBase.signOutGames();
            gp_button.transform.FindChild("Text").GetComponent<Text>().text = LocaleManager.getLiteral("_login_google");
        }

    }

    public void ButtonRenmetra()
	{
		Application.OpenURL ("https://play.google.com/store/apps/dev?id=0000000000000000000");
	}

	public void restorePurchases()
	{
    }

	public void promoCodeButtonClick()
	{
		string secret = "YOUR_PROMO_CODE_SECRET";
		Dictionary<string,string> postData = new Dictionary<string,string>();
		postData.Add("game","pricemadness");
		postData.Add("code",promo_code.text);
		postData.Add("device",SystemInfo.deviceUniqueIdentifier);
		
		God.connection.postUrl(Connection.precioUrl + "consume_promocode.php", postData, delegate(string data, bool success) {
			bool correct = false;
			// A valid reply reads 1#payload#hash, where the payload is base64 text. The MD5 of the
			// decoded payload followed by the secret must equal the third part. The text after the
			// last '|' is then dropped, and the rest picks the coin amount, checked in the order
			// coins1, coins2, coins3. A verified code that matches none of them awards nothing.
			if (success && data.StartsWith("1")) {
				string[] dataParts = data.Split("#".ToCharArray());
				string validString = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(dataParts[1]));
				string checkString = Utils.Md5Sum(validString + secret);
				if (checkString == dataParts[2]) {
					correct = true;
					validString = validString.Substring(0,validString.LastIndexOf("|"));
					string configType = validString;
					if (configType.Contains("promocode_coins1")) {
						God.cash.awardCash( God.config.promocode_coins1 );
					} else if (configType.Contains("promocode_coins2")) {
						God.cash.awardCash( God.config.promocode_coins2 );
					} else if (configType.Contains("promocode_coins3")) {
						God.cash.awardCash( God.config.promocode_coins3 );
					}
				}
			}
			
			// A transport failure, a reply not starting with 1 or a hash mismatch all show the
			// not-valid message, with a callback that does nothing.
			if (!correct) {
				God.popups.OpenConfirmationPopup(LocaleManager.getLiteral("_promo_not_valid_title"),LocaleManager.getLiteral("_promo_not_valid_text"),
				                                 delegate(bool isSuccess) {
				});
			}
		},3);
	}

	public override void ScreenIn()
	{
        Init();
		gameObject.SetActive (true);
		GetComponent<Animator> ().Play ("In");
	}

	public override void ScreenOut(Delegate_OnOutFinished _callback)
	{
		base.ScreenOut (_callback);
		GetComponent<Animator> ().Play ("Out");
	}

	public void SoundOn()
	{
        // SoundOn and SoundOff mirror each other. The chosen option gets its background, becomes
        // non-interactive and has its icon tinted blue; the other is made clickable again with a
        // white icon.
        bgButtonSoundOn.enabled = true;
		buttonSoundOn.interactable = false;
		iconSoundOn.color = new Color32 (0, 150, 255, 255);
        bgButtonSoundOff.enabled = false;
        buttonSoundOff.interactable = true;
		iconSoundOff.color = new Color32 (255, 255, 255, 255);

        God.sound.setSoundState(true);
    }

	public void SoundOff()
	{
        bgButtonSoundOn.enabled = false;
        buttonSoundOn.interactable = true;
		iconSoundOn.color = new Color32 (255, 255, 255, 255);
        bgButtonSoundOff.enabled = true;
        buttonSoundOff.interactable = false;
		iconSoundOff.color = new Color32 (0, 150, 255, 255);

        God.sound.setSoundState(false);
	}
    
    public void toggleNotifications()
    {
        Dictionary<string, string> postData = new Dictionary<string, string>();
        postData.Add("acc", "notif");
        // Sends the flipped value, (Notificate + 1) % 2, so 0 is sent as 1 and 1 as 0. The local
        // flag and label flip only when the server reports success.
        postData.Add("not_state", ((God.Perfil.Notificate + 1) % 2).ToString());

        God.connection.postUrl(Connection.precioUrl + "set.php", postData, delegate (string text, bool success)
        {
            if(success)
            {
                God.Perfil.Notificate = (God.Perfil.Notificate + 1) % 2;

                if (God.Perfil.Notificate == 1)
                {
                    notif_text.text = LocaleManager.getLiteral("_yes");
                }
                else
                {
                    notif_text.text = LocaleManager.getLiteral("_no");
                }
            }

        }, 3);
    }
}
