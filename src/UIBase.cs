/*
 * Base for full screens. It caches the Animator and maps the Escape key to a back action that
 * picks what to close by priority: an open popup, the single chat, then the current screen. It
 * also stores an Out callback that runs from AnimEventOutComplete and offers wrappers that open
 * each screen through God.ui. Subclasses that override Update without calling base lose the Escape
 * handling.
 */
using UnityEngine;

public class UIBase : MonoBehaviour
{
    protected Animator animator;
    private Delegate_OnOutFinished callback_Out;
    /// <summary>
    /// Time of this instance's last handled Escape release.
    /// </summary>
    float lastBack = 0;
    public MobileIntegration mobileIntegration;

    void Awake()
    {
        this.animator = this.GetComponent<Animator>();
    }
    public virtual void OnEnable()
    {
    }
    public virtual void Start()
    {
    }
    public virtual void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            // Ignores a second release within 0.1 s for this instance.
            if (Time.time - lastBack < .1f)
            {
                return;
            }
            lastBack = Time.time;
            buttonBack();

        }
    }


    public virtual void buttonBack()
    {
        God.sound.playSound("close");
        if (God.popups.popupActual != null)
        {
            
            // While the question-theme popup is open, Back does nothing.
            if (God.popups.popupActual is QuestionTheme)
            {
                return;
            }
            God.popups.popupActual.PopupOut();
        }
        else if(God.ui.singleChat.gameObject.activeSelf)
        {
            God.chats.ClosePopup();
        }
        else if (God.ui.uiActual != null)
        {
            if (God.ui.uiActual is Home || God.ui.uiActual is Login)
            {

                // On Home or Login, Back asks for confirmation before quitting.
                God.popups.OpenPopup(God.popups.confirmation, delegate(bool isOk)
                {
                    if (isOk)
                    {
                        Application.Quit();
                    }
                });
            }
            else if (God.ui.uiActual is Wheel)
            {
                // On the wheel, Back goes home only while its cancel button is usable.
                if(God.ui.wheel.buttonCancel.IsInteractable())
                {
                    ScreenHome();
                }

            }
            else
            {
                ScreenHome();
            }
        }
    }


    /// <summary>
    /// The Out callback runs only through this method, and only if ScreenOut stored one.
    /// </summary>
    private void AnimEventOutComplete()
    {
        if (this.callback_Out != null)
        {
            this.callback_Out();
        }
    }
    public virtual void ScreenIn()
    {
    }
    public virtual void ScreenOut(Delegate_OnOutFinished _callback)
    {
        // Replaces any earlier callback, so only the latest caller is notified.
        this.callback_Out = _callback;
    }

    public void ResetListPos(GameObject contentToReset)
    {
        // Changes only world y. x and z are kept.
        Vector3 posAux = contentToReset.transform.position;
        posAux.y = 0;
        contentToReset.transform.position = posAux;
    }


    

    // Screen Wrapper Functions
    // ------------------------------------------------------------------
    #region UI Wrappers
    public void ScreenLogin()
    {
        God.ui.OpenUI(God.ui.login, true);
    }
    public void ScreenLoginMail()
    {
        God.ui.OpenUI(God.ui.loginMail, true);
    }
    public void ScreenHome(bool isLoading = true)
    {
        // Push notifications are configured again on every trip home.
        God.serverNotifications.configurePushNotifications();

        God.ui.OpenUI(God.ui.home, isLoading);

    }
    public void ScreenChat()
    {
        God.ui.OpenUI(God.ui.chat);
    }
    public void ScreenFriends()
    {
        God.ui.OpenUI(God.ui.friends);
    }
    public void ScreenLeaderboard()
    {
        God.ui.OpenUI(God.ui.leaderboard);
    }
    public void ScreenOptions()
    {
        God.ui.OpenUI(God.ui.options);
    }
    public void ScreenProfile()
    {
        God.ui.OpenUI(God.ui.profile);
    }
    public void ScreenNewGame()
    {
        God.ui.OpenUI(God.ui.newGame, true);
    }
    public void ScreenQuestion()
    {
        God.ui.OpenUI(God.ui.question, true);
    }
    public void ScreenDuelo()
    {
        God.ui.OpenUI(God.ui.duelo, true);
    }
    public void ScreenWheel()
    {
        God.ui.OpenUI(God.ui.wheel, true);
    }
    public void ScreenStats()
    {
        God.ui.OpenUI(God.ui.stats, true);
    }
    public void ScreenResultado() {
        God.ui.OpenUI(God.ui.resultado, true);
    }
	public void ScreenDailyRewards() {
		God.ui.OpenUI(God.ui.dailyRewards, true);
	}
	public void ScreenDailyQuestion() {
		God.ui.OpenUI(God.ui.dailyQuestion);
	}
	public void ScreenEndGame(){
		God.ui.OpenUI(God.ui.endGame,true);
	}
	public void ScreenSinglePlayerLeaderboard() {
		God.ui.OpenUI(God.ui.singlePlayerLeaderboard,true);
	}

    public void LoadingIn() {
        God.ui.loading.gameObject.SetActive(true);
    }
    public void LoadingOut() {
        God.ui.loading.gameObject.SetActive(false);
    }

    public void ShowStore() {
        God.popups.store.PopupStore();
    }
    #endregion

    public delegate void Delegate_OnOutFinished();
}
