using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the chat list: the opponent, the last message and the unread count. Tapping it opens
/// the chat.
/// </summary>
public class UIBoxChatList : MonoBehaviour
{
    public Text nombre;

    public Image avatar;

    public Text ultimoMensaje;

    public GameObject alertNuevos;

    public Text numNuevos;

    private Chat chat;

    public void Init(Chat c)
    {
        this.chat = c;

        if (God.chats.oponentes.ContainsKey(c.idOponente))
        {
            God.connection.loadImage(God.chats.oponentes[c.idOponente].Image, this.avatar);
        }

        Button button = this.GetComponent<Button>();
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(this.OnClickChat);

        this.UpdateData();
    }

    public void UpdateData()
    {
        if (God.chats.oponentes.ContainsKey(this.chat.idOponente))
        {
            this.nombre.text = God.chats.oponentes[this.chat.idOponente].Name;
        }

        if (this.chat.mensajes.Count > 0)
        {
            this.ultimoMensaje.text = this.chat.mensajes[this.chat.mensajes.Count - 1].texto;
        }
        else
        {
            this.ultimoMensaje.text = string.Empty;
        }

        this.alertNuevos.SetActive(this.chat.numNuevos > 0);
        this.numNuevos.text = this.chat.numNuevos.ToString();
    }

    void OnClickChat()
    {
        God.chats.CreateNewChat(God.chats.oponentes[this.chat.idOponente]);
        // Opening the chat reads its messages, so the unread count goes.
        this.UpdateData();
    }
}
