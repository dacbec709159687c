/*
 * Switches the app between its screens and animates numeric text fields that count up. OpenUI
 * records the outgoing and incoming screens and asks the outgoing one to play its exit. That
 * exit's callback deactivates it and calls DelayedOpenUI, which sets up the shared header for
 * whatever uiActual is at that moment and then runs that screen's entry. Update advances every
 * queued RollerCounter each frame and drops the finished ones. The counter list is created in
 * Start, so AddRollerCounter must not run before Start.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class UIController : MonoBehaviour {

    public Login login;
    public LoginMail loginMail;
	public Header header;
    public Home home;
    public UIChat chat;
    public SingleChat singleChat;
    public Friends friends;
    public Leaderboard leaderboard;
    public Options options;
    public NewGame newGame;
    public Question question;
    public Duel duelo;
    public Wheel wheel;
    public Stats stats;
    public Loading loading;
    public Profile profile;
    public Splashscreen splashscreen;
    public Resultado resultado;
    public DailyRewards dailyRewards;
    public DailyQuestion dailyQuestion;
    public EndGame endGame;
    public AlertAchievement alertAchievement;
    public SinglePlayerLeaderboard singlePlayerLeaderboard;
    public Animations animations;
    public SinglePlayerEndGame singlePlayerEndGame;

	/// <summary>
	/// Updated together by OpenUI: previousUI takes the old uiActual before uiActual is set to the
	/// requested screen.
	/// </summary>
	public UIBase previousUI;
	public UIBase uiActual;
    /// <summary>
    /// Pending count-up animations; null until Start runs, so adding one earlier throws
    /// NullReferenceException.
    /// </summary>
    private List<RollerCounter> rollerCounterBucket;
    /// <summary>
    /// Header tab colours: blue marks the tab of the current screen, white the others.
    /// </summary>
    private Color32 white = new Color32(255, 255, 255, 255);
    private Color32 blue = new Color32(0, 150, 255, 255);

    void Start () { 
        rollerCounterBucket = new List<RollerCounter>();
        OpenUI(splashscreen);
    }

    void Update () {
        if (rollerCounterBucket.Count > 0) {
            bool delete = false;
            foreach (RollerCounter a in rollerCounterBucket) {
                if(a.start + a.counter < a.end) {
                    // The step shrinks as the counter nears its target, so it slows down at the
                    // end. For example, rest 5000 gives speedValue 1000, and at 60 fps with
                    // multiplier 1 that is 1000 * 1 * (1/60) * 10 ≈ 167 per frame.
                    int rest = (int) (a.end - (a.start + a.counter));
                    int speedValue = 1;
                    if(rest > 100000) {
                        speedValue = 100000;
                    } else if(rest > 10000) {
                        speedValue = 10000;
                    } else if(rest > 1000) {
                        speedValue = 1000;
                    } else if(rest > 100) {
                        speedValue = 100;
                    } 
                    a.counter += speedValue * a.speedMultiplier * Time.deltaTime * 10.0f;
                    // Min clamps any overshoot from the float step, and the int cast truncates, so
                    // the text never shows more than end.
                    a.container.text = Utils.formatNumber(Mathf.Min(a.end, (int)(a.start + a.counter)));
                } else {
                    // Finished entries are pinned to the exact target and flagged for removal
                    // below.
                    a.container.text = Utils.formatNumber(a.end);
                    delete = true;
                }
            }

            if(delete) {
                // Removal happens after the foreach, because changing a List while enumerating it
                // throws InvalidOperationException. The index only advances when nothing was
                // removed at it.
                for(int i = 0; i < rollerCounterBucket.Count; ) {
                    RollerCounter a = rollerCounterBucket[i];
                    if(a.start + a.counter >= a.end) {
                        rollerCounterBucket.RemoveAt(i);
                    } else {
                        i++;
                    }
                }
            }
        }
    }

	public void OpenUI(UIBase newUI, bool isLoading = false) {
        // When a Home screen opens while God.Perfil.Id is 0, its Start is called explicitly before
        // the switch.
        if(newUI is Home && God.Perfil.Id == 0) {
            ((Home) newUI).Start();
        }

		previousUI = uiActual;
		uiActual = newUI;
		// On the first call, or when the same screen is reopened, there is no exit transition; the
		// header and entry logic simply run again.
		if(null != previousUI && previousUI != newUI) {
			// LoadingIn is called on the outgoing screen before its exit, and LoadingOut after it
			// finishes.
			if(isLoading) { previousUI.LoadingIn(); }
			// The callback hides the screen this call closes, even if another screen opens before
			// the exit transition ends.
			UIBase outUI = previousUI;
			previousUI.ScreenOut(delegate {
				if(outUI != null) { outUI.gameObject.SetActive(false); }
				// Runs only once the exit transition completes, so the new screen's header and
				// entry wait for it.
				DelayedOpenUI();
				if(isLoading) { outUI.LoadingOut();}
			});
            // Tracking only happens on an actual switch between two different screens.
            Tracker.trackGUI(newUI.GetType().ToString());
		} else {
			DelayedOpenUI();
		}
	}

    public void DelayedOpenUI() {
        // All header buttons are re-enabled first; the matching branch below then disables only
        // the current screen's tab. Screen types with no branch, such as Stats or Splashscreen,
        // leave the header's visibility as it was.
        God.ui.header.UpdateData();
        God.ui.header.home.interactable = true;
        God.ui.header.chat.interactable = true;
        God.ui.header.ranking.interactable = true;
        God.ui.header.profile.interactable = true;
        God.ui.header.options.interactable = true;
        if(uiActual is Home) {
            God.ui.header.gameObject.SetActive(true);
            God.ui.header.home.interactable = false;
            God.ui.header.iconHome.color = blue;
            God.ui.header.textHome.color = blue;
            God.ui.header.iconRanking.color = white;
            God.ui.header.textRanking.color = white;
            God.ui.header.iconProfile.color = white;
            God.ui.header.textProfile.color = white;
            God.ui.header.iconOptions.color = white;
            God.ui.header.textOptions.color = white;
            God.ui.header.iconChat.color = white;
            God.ui.header.textChat.color = white;
        } else if(uiActual is Friends) {
            God.ui.header.gameObject.SetActive(false);
        } else if(uiActual is Options) {
            God.ui.header.gameObject.SetActive(true);
            God.ui.header.options.interactable = false;
            God.ui.header.iconOptions.color = blue;
            God.ui.header.textOptions.color = blue;
            God.ui.header.iconHome.color = white;
            God.ui.header.textHome.color = white;
            God.ui.header.iconRanking.color = white;
            God.ui.header.textRanking.color = white;
            God.ui.header.iconProfile.color = white;
            God.ui.header.textProfile.color = white;
            God.ui.header.iconChat.color = white;
            God.ui.header.textChat.color = white;
        } else if(uiActual is UIChat) {
            God.ui.header.gameObject.SetActive(true);
            God.ui.header.chat.interactable = false;
            God.ui.header.iconChat.color = blue;
            God.ui.header.textChat.color = blue;
            God.ui.header.iconHome.color = white;
            God.ui.header.textHome.color = white;
            God.ui.header.iconRanking.color = white;
            God.ui.header.textRanking.color = white;
            God.ui.header.iconProfile.color = white;
            God.ui.header.textProfile.color = white;
            God.ui.header.iconOptions.color = white;
            God.ui.header.textOptions.color = white;
        } else if(uiActual is Login) {
            God.ui.header.gameObject.SetActive(false);
        } else if(uiActual is LoginMail) {
            God.ui.header.gameObject.SetActive(false);
        } else if(uiActual is NewGame) {
            God.ui.header.gameObject.SetActive(false);
        } else if(uiActual is Question) {
            God.ui.header.gameObject.SetActive(false);
        } else if(uiActual is Leaderboard) {
            God.ui.header.gameObject.SetActive(true);
            God.ui.header.ranking.interactable = false;
            God.ui.header.iconRanking.color = blue;
            God.ui.header.textRanking.color = blue;
            God.ui.header.iconHome.color = white;
            God.ui.header.textHome.color = white;
            God.ui.header.iconProfile.color = white;
            God.ui.header.textProfile.color = white;
            God.ui.header.iconOptions.color = white;
            God.ui.header.textOptions.color = white;
            God.ui.header.iconChat.color = white;
            God.ui.header.textChat.color = white;
        } else if(uiActual is Wheel) {
            God.ui.header.gameObject.SetActive(false);
        } else if(uiActual is Duel) {
            God.ui.header.gameObject.SetActive(false);
        } else if(uiActual is Profile) {
            God.ui.header.gameObject.SetActive(true);
            God.ui.header.profile.interactable = false;
            God.ui.header.iconProfile.color = blue;
            God.ui.header.textProfile.color = blue;
            God.ui.header.iconHome.color = white;
            God.ui.header.textHome.color = white;
            God.ui.header.iconRanking.color = white;
            God.ui.header.textRanking.color = white;
            God.ui.header.iconOptions.color = white;
            God.ui.header.textOptions.color = white;
            God.ui.header.iconChat.color = white;
            God.ui.header.textChat.color = white;
        } else if(uiActual is Resultado) {
            God.ui.header.gameObject.SetActive(false);
        } else if(uiActual is DailyRewards) {
            God.ui.header.gameObject.SetActive(false);
        } else if(uiActual is DailyQuestion) {
            God.ui.header.gameObject.SetActive(false);
        } else if(uiActual is EndGame) {
            God.ui.header.gameObject.SetActive(false);
        } else if(uiActual is SinglePlayerLeaderboard) {
            God.ui.header.gameObject.SetActive(false);
        } else if(uiActual is SinglePlayerEndGame) {
            God.ui.header.gameObject.SetActive(false);
        }

        // Acts on uiActual as it is now. If OpenUI was called again during an exit, this is the
        // newest screen, not the one from the call that started the transition.
        uiActual.LoadingOut();
        uiActual.ScreenIn();
    }

    public void showAlertAchievement(Logro log) {
        // Deactivating and reactivating restarts the popup so that a repeated call replays it.
        alertAchievement.gameObject.SetActive(false);
        alertAchievement.gameObject.SetActive(true);
        if(log.tier.Count > 1) {
            // The state name scales with progress through the tiers and is capped at 5. For
            // example, with 4 tiers and active 2: 2/4*5+1 = 3.5, giving "Level3"; with active 3:
            // 4.75, giving "Level4".
            alertAchievement.GetComponent<Animator>().Play("Level" + (int) Mathf.Min(log.active / (float) log.tier.Count * 5.0f + 1.0f, 5.0f) + "");
        } else {
            alertAchievement.GetComponent<Animator>().Play("Level5");
        }

        Transform BoxAchievement = alertAchievement.gameObject.transform.FindChild("BoxAchievement");
        // The localized title key is built from the achievement id, and the current tier value is
        // passed with "n".
        BoxAchievement.FindChild("TitleAchievement").GetComponent<Text>().text = LocaleManager.getLiteral("title_logro_" + log.id, "n", "" + log.tier[log.active]);
        BoxAchievement.FindChild("Icon").GetComponent<Image>().sprite = Resources.Load<Sprite>(log.imgs[log.active]);

        // A tier value of 0 hides the progress bar, which also keeps the division below from
        // dividing by zero.
        if(log.tier[log.active] == 0) {
            BoxAchievement.FindChild("BackgroundSlidebar").gameObject.SetActive(false);
        } else {
            // Progress is clamped to the tier. For example, Count 7 with tier 10 fills 0.7 and
            // shows "7 / 10"; Count 15 fills 1.0 and shows "10 / 10".
            BoxAchievement.FindChild("BackgroundSlidebar").FindChild("Slidebar").GetComponent<Image>().fillAmount = (float) Mathf.Min(log.Count, log.tier[log.active]) / (float) log.tier[log.active];
            BoxAchievement.FindChild("BackgroundSlidebar").FindChild("Text").GetComponent<Text>().text = Mathf.Min(log.Count, log.tier[log.active]) + " / " + log.tier[log.active];
        }
    }

    /// <summary>
    /// If start is already at or past end, the final value is written at once and nothing is
    /// queued.
    /// </summary>
    public void AddRollerCounter(Text container, int start, int end, float speedMultiplier = 1.0f) {
        if(start >= end) {
            container.text = Utils.formatNumber(end);
        } else {
            RollerCounter a = new RollerCounter();
            a.container = container;
            a.start = start;
            a.end = end;
            a.speedMultiplier = speedMultiplier;
            rollerCounterBucket.Add(a);
        }
    }
}

/// <summary>
/// State of one count-up animation: the displayed value is start plus counter, and Update clamps it
/// to end.
/// </summary>
public class RollerCounter {
    public Text container;
    public int start;
    public int end;
    /// <summary>
    /// A float, so that the small per-frame increments from Time.deltaTime add up instead of being
    /// lost to rounding.
    /// </summary>
    public float counter = 0;
    public float speedMultiplier = 1.0f;
}
