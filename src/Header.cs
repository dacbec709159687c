/*
 * Top bar of the game screens, holding the navigation buttons, their icons and labels, and two
 * alert markers. Awake sets the profile alert from unpaid achievements, UpdateData sets the chat
 * alert from the new-message count, and the daily button opens the daily rewards screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class Header : MonoBehaviour
{
    public Button home;

    public Button chat;

    public Button ranking;

    public Button profile;

    public Button options;

    public Button daily;

    public Image iconHome;

    public Image iconChat;

    public Image iconRanking;

    public Image iconProfile;

    public Image iconOptions;

    public Text textHome;

    public Text textChat;

    public Text textRanking;

    public Text textProfile;

    public Text textOptions;

    public GameObject chatAlert;

    private void DelayScreenFalse()
    {
        this.gameObject.SetActive(false);
    }

    // Use this for initialization
    void Awake()
    {
        // Checked once when the object wakes, so it does not change later while the header stays
        // alive.
        profile.transform.FindChild("IconAlert").gameObject.SetActive(God.logros.anyUnpaidLogro());
    }
    
    public void fbFeed()
    {
        Debug.Log("Feeeding on facebook");
    }
    
    public void OnbuttonDaily()
    {
        // The flag is set before OpenUI so the rewards screen sees it when it opens.
        God.ui.dailyRewards.heCameBack = true;
        God.ui.OpenUI(God.ui.dailyRewards, false);
    }

	public void UpdateData() {
        // Any positive count of new messages shows the alert, and zero hides it.
        if (God.chats.numNewMessages > 0)
        {
            this.chatAlert.SetActive(true);
        }
        else
        {
            this.chatAlert.SetActive(false);
        }
    }
}
