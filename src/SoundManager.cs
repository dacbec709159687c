/*
 * Plays the game's sound effects and background music and remembers on/off settings in player
 * prefs. Start maps effect names to resource paths, creates an empty clip cache and applies saved
 * settings to the attached audio source. Effects are loaded from Resources on first use and played
 * at a fixed point, and every button release also plays the click sound.
 */
using UnityEngine;
using System.Collections.Generic;

using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SoundManager : MonoBehaviour
{
    public float soundVolume = 1.0f;
    public bool soundEnabled = true;
    public bool musicEnabled = true;

    /// <summary>
    /// Maps effect names used by callers to paths under Resources; several names share the same
    /// clip.
    /// </summary>
    private Dictionary<string, string> sounds;
    /// <summary>
    /// Clips already loaded, by effect name, so each name is loaded at most once.
    /// </summary>
    private Dictionary<string, AudioClip> soundPool;
    /// <summary>
    /// Stays at the origin; every effect is played there.
    /// </summary>
    private Vector3 pos;

    // NOTES: You may want to have the sound effects and the music attached to different
    // objects for fine control of volume, and also if you might want one to not be destroyed
    // when a new level is loaded, for example if the sound continues across multiple levels

    // Use this for initialization
    void Start()
    {
        pos = Vector3.zero;
        this.sounds = new Dictionary<string, string>();
        #region Load Sounds
        //Main
        this.sounds["click"] = "Sounds/Click_3";
        this.sounds["close"] = "Sounds/misc_menu";

        //Questin answer
        this.sounds["respuesta_si"] = "Sounds/Premio";
        this.sounds["respuesta_no"] = "Sounds/negative";
        this.sounds["pregunta_end"] = "Sounds/load";

        //Ruleta
        this.sounds["init_ruleta"] = "Sounds/abrir_regalo";
        this.sounds["paso_ruleta"] = "Sounds/click_2";

        //Popup sound
        this.sounds["pupup_in"] = "Sounds/Popup";

        //Give coins
        this.sounds["dar_monedas"] = "Sounds/estrelles";

        //Achievements
        this.sounds["logro_popup"] = "Sounds/Premio";
        this.sounds["logro_reward"] = "Sounds/Premio";

        //Single player
        this.sounds["single_player_new_record"] = "Sounds/high_score";
        this.sounds["single_player_overtake"] = "Sounds/abrir_regalo_1";

        //Multiplayer
        this.sounds["multi_get_sello"] = "Sounds/Premio";

        //Chats
        this.sounds["chat_new_post"] = "Sounds/Popup";

        #endregion Load Sounds

        this.soundPool = new Dictionary<string, AudioClip>();

        this.loadState();
    }

    void Update()
    {
        // Fires on a left mouse button release while the UI's selected object has a Button, which
        // covers button clicks.
        if (Input.GetMouseButtonUp(0) && EventSystem.current != null && EventSystem.current.currentSelectedGameObject && EventSystem.current.currentSelectedGameObject.GetComponent<Button>() != null) {
            this.playSound("click");
        }
    }

    public void playMusic()
    {
        this.audio.Play();
        this.musicEnabled = true;
        this.saveState();
    }

    public void stopMusic()
    {
        this.audio.Stop(); 
        this.musicEnabled = false;
        this.saveState();
    }

    public void pauseMusic()
    {
        this.audio.Pause();
        // Pausing keeps music marked as enabled, unlike stopMusic.
        this.musicEnabled = true;
        this.saveState();
    }

    public void setSoundState(bool enabled)
    {
        // One switch sets both effects and music.
        this.soundEnabled = enabled;
        this.musicEnabled = enabled;
        if (this.musicEnabled) {
            this.audio.Play();
        }
        else {
            this.audio.Stop();
        }

        this.saveState();
    }

    public void playSound(string name)
    {
        if (soundEnabled) {
            // Unknown names are ignored silently.
            if (this.sounds.ContainsKey(name)) {
                AudioClip ac;
                if (this.soundPool.ContainsKey(name)) {
                    ac = this.soundPool[name];
                }
                else {
                    ac = (AudioClip)Resources.Load(this.sounds[name]);
                    // A failed load caches null, so later calls skip playback without trying the
                    // load again.
                    this.soundPool[name] = ac;
                }

                if (ac != null) {
                    // PlayClipAtPoint makes a temporary source per call, so effects can overlap.
                    AudioSource.PlayClipAtPoint(ac, this.pos, this.soundVolume);
                }
            }
        }
    }

    private void saveState()
    {
        PlayerPrefs.SetInt("musicEnabled-game", (this.musicEnabled) ? 1 : 0);
        PlayerPrefs.SetInt("soundEnabled-game", (this.soundEnabled) ? 1 : 0);
    }

    private void loadState()
    {
        // Missing prefs default to 1, so both are enabled on first run.
        this.musicEnabled = (PlayerPrefs.GetInt("musicEnabled-game", 1) == 1) ? true : false;
        this.soundEnabled = (PlayerPrefs.GetInt("soundEnabled-game", 1) == 1) ? true : false;

        if (this.musicEnabled) {
            this.audio.Play();
        }
        else {
            this.audio.Stop();
        }
    }
}
