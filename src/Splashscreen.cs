/*
 * Entry screen that signs into game services and gets a server session before going home. A stored
 * profile id above 0 loads cash, lives, power-ups and achievements locally, then resumes the
 * session through startSession.php. Otherwise, or when resuming fails, login.php creates a session
 * from the device id and language. Both paths end in ScreenHome, whether the request succeeds or
 * not.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Splashscreen : UIBase
{
    public Splashscreen()
    {
    }

    // Use this for initialization
    public override void Start()
    {
        base.Start();
        GameServicesBase.signInGames();
        // Id 0 or below means no stored profile.
        if (God.Perfil.Id > 0)
        {
            God.cash.initFromUser();
            God.lifes.initFromUser();
            God.powerups.initFromUser();
            God.logros.updateLogrosFromUser();
            this.initAutoLogin();
        }
        else
        {
            this.createFirstSession();
        }
    }

    // Update is called once per frame
    public override void Update()
    {
        base.Update();
    }

    // Login
    // ------------------------------------------------------------------
    private void createFirstSession()
    {
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("mid", SystemInfo.deviceUniqueIdentifier);
        // Falls back to "en" when the current language has no entry in God.storesJuego.
        if (God.storesJuego.ContainsKey(LocaleManager.currentLanguage))
        {
            dic.Add("lang", LocaleManager.currentLanguage);
        }
        else
        {
            dic.Add("lang", "en");
        }
        God.connection.postUrl(Connection.precioUrl + "login.php", dic, delegate(string text, bool success)
        {
            JSONObject json = new JSONObject(text, -2, false, false);
            // Counts as success only when the request succeeded and the JSON error field is 0.
            if (success && json.getI("error") == 0)
            {
                God.SetPerfil(text);
                
                God.ui.header.gameObject.SetActive(false);

                God.logros.setLevel(God.Perfil.Level);
            }
            else
            {
                UnityEngine.Debug.LogError("create session not correctly done");
                UnityEngine.Debug.LogError(text);
            }
            // Runs on failure too, so the app always leaves the splash screen.
            this.ScreenHome(true);
        },3);
    }

    public void initAutoLogin()
    {
        God.connection.postUrl(Connection.precioUrl + "startSession.php", null, delegate(string text, bool success)
        {
            JSONObject json = new JSONObject(text, -2, false, false);
            if (success && json.getI("error") == 0)
            {
                God.SetPerfil(text);
                God.ui.header.gameObject.SetActive(false);
            }
            else
            {
                UnityEngine.Debug.LogError("login not correctly done");
                // A failed resume falls back to creating a new session. ScreenHome runs when that
                // request returns.
                this.createFirstSession();
                return;
            }
            this.ScreenHome(true);
        },3);
    }
    // UI
    // ------------------------------------------------------------------
    public override void ScreenIn()
    {
        base.ScreenIn();
        
        
        
        this.gameObject.SetActive(true);
    }
    public override void ScreenOut(Delegate_OnOutFinished _callback)
    {
        base.ScreenOut(_callback);
        if (this.animator != null)
        {
            this.animator.Play("Out");
        }
        else
        {
            // Without an animator, no Out animation event will arrive, so the callback runs here
            // directly.
            if (null != _callback)
            {
                _callback();
            }
        }
    }

    void DelayScreenFalse()
    {
        this.gameObject.SetActive(false);
    }
}
