/*
 * Shows one chat conversation as a list of message bubbles and sends new messages. Init clears
 * earlier rows and rebuilds the list from chat.mensajes, then resets the unread counters and the
 * chat alert. UpdateSingleChat adds only messages whose id is above LastMessageId. AddNewRow
 * groups consecutive messages from the same sender under one container, so LastMessageId,
 * lastWriteUser and lastRowContainer carry state from one call to the next. Sending clears the
 * input at once, and the sent text comes back through God.chats.RefreshMessages.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SingleChat : MonoBehaviour
{

    /// <summary>
    /// Highest message id shown so far. At -1, every message id above -1 counts as new.
    /// </summary>
    private int LastMessageId = -1;
    private Chat chat;
    /// <summary>
    /// Id of whoever wrote the previous row, either God.Perfil.Id or chat.idOponente. A new message
    /// from a different writer starts a new container.
    /// </summary>
    int lastWriteUser;
    GameObject lastRowContainer = null;
    public GameObject meContainer;
    public GameObject meRow;
    public GameObject otherContainer;
    public GameObject otherRow;
    public InputField inputText;
    public Transform container;
    public MobileIntegration mobileIntegration;
    /// <summary>
    /// Holds only the sender containers. Message rows are their children, so destroying a container
    /// also removes its rows.
    /// </summary>
    List<GameObject> placedRows;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Return and keypad Enter both send. With empty input this only schedules immersive mode.
        if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            ButtonSendNewMessage();
        }


    }



    public void Init(Chat ch)
    {
        chat = ch;
        LastMessageId = -1;
        if (placedRows == null)
        {
            placedRows = new List<GameObject>();
        }
        else
        {
            foreach (GameObject go in placedRows)
            {
                // After DestroyImmediate, lastRowContainer compares equal to null under Unity's
                // overloaded ==, so the first row added below always opens a new container.
                DestroyImmediate(go);
            }
            placedRows.Clear();
        }

        foreach (ChatRow row in chat.mensajes)
        {
            AddNewRow(row);
        }
        God.chats.numNewMessages = 0;
        chat.numNuevos = 0;
        chat.ReadAllMessages();
        God.ui.wheel.chatAlert.SetActive(false);
        God.ui.header.UpdateData();

    }
    public void UpdateSingleChat()
    {
        if (chat != null && chat.mensajes.Count > 0)
        {
            // Only the last message is checked to decide whether anything is new. The loop then
            // compares each row against LastMessageId, which AddNewRow raises as it goes.
            if (chat.mensajes[chat.mensajes.Count - 1].id > LastMessageId)
            {
                foreach (ChatRow row in chat.mensajes)
                {
                    if (row.id > LastMessageId)
                    {
                        AddNewRow(row);
                    }
                }
                // Plays once per batch of new rows, not once per message.
                God.sound.playSound("chat_new_post");
            }
        }

    }

    public void AddNewRow(ChatRow cr)
    {
        // Example: mine, mine, other gives two containers, the first holding two rows. A null
        // container also forces a new one.
        if ((cr.mio && lastWriteUser != God.Perfil.Id) || (!cr.mio && lastWriteUser != chat.idOponente) || lastRowContainer == null)
        {
            if (cr.mio)
            {
                lastRowContainer = (GameObject)GameObject.Instantiate(meContainer, Vector3.zero, Quaternion.identity);
                Image icon = lastRowContainer.transform.FindChild("Mask/Icon/Icon").GetComponent<Image>();
                God.connection.loadImage(God.Perfil.Image, icon);

            }
            else
            {
                lastRowContainer = (GameObject)GameObject.Instantiate(otherContainer, Vector3.zero, Quaternion.identity);
                Image icon = lastRowContainer.transform.FindChild("Mask/Icon/Icon").GetComponent<Image>();
                God.connection.loadImage(God.chats.oponentes[chat.idOponente].Image, icon);

            }
            lastRowContainer.transform.SetParent(container, false);
            placedRows.Add(lastRowContainer);
        }

        GameObject go;
        if (cr.mio)
        {
            go = (GameObject)GameObject.Instantiate(meRow, Vector3.zero, Quaternion.identity); ;
        }
        else
        {
            go = (GameObject)GameObject.Instantiate(otherRow, Vector3.zero, Quaternion.identity);
        }
        go.transform.SetParent(lastRowContainer.transform, false);
        go.transform.GetChild(0).GetComponent<Text>().text = cr.texto;
        int diff_seconds;
        System.DateTime now = Utils.getNow();
        // cr.fecha is in Unix seconds. A message sent 90 seconds ago gives diff_seconds 90, which
        // formatPastTime turns into text.
        diff_seconds = (int)now.Subtract(Utils.UnixEpoch.AddSeconds(cr.fecha)).TotalSeconds;
        go.transform.GetChild(1).GetComponent<Text>().text = Utils.formatPastTime(diff_seconds);

        lastWriteUser = cr.mio ? God.Perfil.Id : chat.idOponente;
        LastMessageId = Mathf.Max(cr.id, LastMessageId);



    }

    public void setImmersiveMode()
    {
        mobileIntegration.setImmersiveMode();
    }

    public void ButtonSendNewMessage()
    {
        // Runs by method name after 0.5 s, even when the input is empty.
        Invoke("setImmersiveMode", .5f);
        if (!string.IsNullOrEmpty(inputText.text))
        {
            chat.SendMessage(inputText.text, delegate (string data, bool success)
            {
                Debug.Log("SendMessage: " + data);
                God.chats.RefreshMessages(null);
            });

            inputText.text = string.Empty;
        }
    }

    public void buttonBack()
    {
        God.sound.playSound("close");
        God.chats.ClosePopup();
    }
}
