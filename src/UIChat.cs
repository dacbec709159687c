/*
 * Lists chat conversations, one row per opponent id. UpdateData toggles between the list and an
 * empty-state panel. It creates a UIBoxChatList row for each conversation not yet in chatList and
 * refreshes existing rows in place. ScreenIn runs it each time the screen is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIChat : UIBase
{
    public GameObject activePanel;
    public GameObject emptyPanel;

    public Transform container;
    public GameObject chatRowPrefab;

    /// <summary>
    /// Keyed by opponent id and built on first use. Rows are only added here, never removed.
    /// </summary>
    public Dictionary<int, UIBoxChatList> chatList;

	public UIChat()
	{

	}

    public void UpdateData()
    {
        if (chatList == null) {
            chatList = new Dictionary<int, UIBoxChatList>();
        }

        if (God.chats.conversaciones.Count > 0)
        {
            activePanel.SetActive(true);
            emptyPanel.SetActive(false);
        }
        else
        {
            activePanel.SetActive(false);
            emptyPanel.SetActive(true);
        }

        int i = 0;

        foreach (int oponentid in God.chats.conversaciones.Keys)
        {
            Chat chat = God.chats.conversaciones[oponentid];
            if (!chatList.ContainsKey(oponentid))
            {
                GameObject goChatRow = (GameObject)GameObject.Instantiate(chatRowPrefab, Vector3.zero, Quaternion.identity);
                goChatRow.transform.SetParent(container.transform, false);

                // The background colour comes from the enumeration index when the row is created.
                // Later order changes do not recolour existing rows.
                goChatRow.GetComponent<Image>().color = i % 2 == 0 ? new Color32(255, 255, 255, 255) : new Color32(233, 233, 233, 255);
                goChatRow.transform.FindChild("Marco").GetComponent<Image>().color = i % 2 == 0 ? new Color32(255, 255, 255, 255) : new Color32(233, 233, 233, 255);

                UIBoxChatList uibox = goChatRow.GetComponent<UIBoxChatList>();
                uibox.Init(chat);

                chatList.Add(oponentid, uibox);

            }
            else
            {
                // Existing rows are refreshed in place rather than rebuilt.
                chatList[oponentid].UpdateData();
            }


            i++;
        }
    }

    void DelayScreenFalse()
    {
        this.gameObject.SetActive(false);
    }

    public override void ScreenIn()
    {
        this.gameObject.SetActive(true);
        this.GetComponent<Animator>().Play("In");
        this.UpdateData();

    }

    public override void ScreenOut(Delegate_OnOutFinished _callback)
    {
        base.ScreenOut(_callback);

        if (this.animator != null)
        {
            this.animator.Play("Out");
        }

    }
}
