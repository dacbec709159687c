/*
 * Offers a five-second countdown to continue a single-player game, either by paying coins or by
 * watching a rewarded video. The outcome is reported as an int: 0 for timeout or cancel, 1 for
 * paid, 2 for video. PopupIn resets the timer and enables the video button only when an ad is
 * available, and Update ticks the clock every frame while the object is active. Each path invokes
 * toCallback at most once, nulls it and closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class ContinueSinglePlayer : PopupBase
{
    public delegate void ContinueCallback(int isBuyOrVideo);

    public Button buttonVideo;
    public Image timeLeftClock;
    public Text timeLeftSeconds;
    public Text coinsToContinue;    

    const float totalTime = 5.0f;
    private float timeLeft;

    public ContinueCallback toCallback;

    void DelayScreenFalse()
    {
        God.popups.gameObject.SetActive(false);
        gameObject.SetActive(false);
        God.popups.popupActual = null;
    }

    public void startCounter()
    {
        timeLeft = totalTime;
    }

    void Update()
    {
        timeLeft -= Time.deltaTime;
        // Ceil keeps the whole-second display ahead of the real time, so 4.2 s shows 5 and 0.3 s
        // shows 1. The clock fill grows from 0 to 1, so 4.2 s left gives (5 - 4.2) / 5 = 0.16.
        timeLeftSeconds.text = ((int)Mathf.Ceil(timeLeft)).ToString();
        timeLeftClock.fillAmount = (totalTime - timeLeft) / totalTime;

        // On expiry the display is pinned to 0 and the popup reports 0. PopupOut deactivates the
        // object, which stops further Update calls.
        if (timeLeft < 0)
        {
            timeLeftClock.fillAmount = 1;
            timeLeft = 0;
            timeLeftSeconds.text = "0";

            if (toCallback != null)
            {
                toCallback(0);
            }
            toCallback = null;

            PopupOut();
        }
    }

    public override void PopupIn()
    {
        base.PopupIn();

        coinsToContinue.text = God.config.continue_single_player_game.ToString();
        if(AdVideoManager.isAwardedVideoAvailable("Continue-Game"))
        {
            buttonVideo.interactable = true;
        }
        else
        {
            buttonVideo.interactable = false;
        }

        startCounter();

        God.popups.gameObject.SetActive(true);
        gameObject.SetActive(true);
        GetComponent<Animator>().Play("In");
    }

    public override void PopupOut()
    {
        GetComponent<Animator>().Play("Out");
        DelayScreenFalse();
    }

    public void PopupContinue()
    {
        God.popups.OpenPopup(God.popups.continueGame);
    }

    public void ContinueButton()
    {
        // spendCash answers through a callback. When it fails, the else branch does nothing, so
        // the popup stays open and the countdown keeps running.
        God.cash.spendCash(God.config.continue_single_player_game, delegate (bool isOk)
        {
            if (isOk)
            {
                if (toCallback != null)
                {
                    toCallback(1);
                }
                toCallback = null;

                PopupOut();
            }
            else
            {
            }
        });
    }

    public void VideoButton()
    {
        if (AdVideoManager.isAwardedVideoAvailable("Continue-Game"))
        {
            God.ui.uiActual.LoadingIn();
            
            // The loading overlay is raised before the ad plays. The completion callback reports 2
            // whatever name and number it receives.
            AdVideoManager.ShowAwardedVideo("Continue-Game", delegate (string name, int num)
            {
                if (toCallback != null)
                {
                    toCallback(2);
                }
                toCallback = null;

                PopupOut();
            });
        }
    }

    public void Cancel()
    {
        God.sound.playSound("close");

        if (toCallback != null)
        {
            toCallback(0);
        }
        toCallback = null;

        PopupOut();
    }
}
