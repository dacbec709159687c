using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the friends search. Server results can be played against or chatted with; Facebook
/// friends not on the server can be invited to a match.
/// </summary>
public class UIBoxUser : MonoBehaviour
{
    public Text nombre;

    public Text nivel;

    public Image avatar;

    public Button buttonPlay;

    public Button buttonChat;

    public Button buttonInvite;

    private Camigo amigo;

    public void Init(Camigo a, bool isServerUser)
    {
        this.amigo = a;

        this.nombre.text = a.nombre;
        this.nivel.text = a.nivel.ToString();
        God.connection.loadImage(a.url, this.avatar);

        this.buttonPlay.gameObject.SetActive(isServerUser);
        this.buttonChat.gameObject.SetActive(isServerUser);
        this.buttonInvite.gameObject.SetActive(!isServerUser);

        this.buttonPlay.onClick.RemoveAllListeners();
        this.buttonChat.onClick.RemoveAllListeners();
        this.buttonInvite.onClick.RemoveAllListeners();

        if (isServerUser)
        {
            this.buttonPlay.onClick.AddListener(this.OnClickPlay);
            this.buttonChat.onClick.AddListener(this.OnClickChat);
        }
        else
        {
            this.buttonInvite.onClick.AddListener(this.OnClickInvite);
        }
    }

    void OnClickPlay()
    {
        God.app.crearPartida(this.amigo.id);
    }

    void OnClickChat()
    {
        God.chats.CreateNewChat(this.amigo);
    }

    void OnClickInvite()
    {
        God.facebookPJusto.sendFriendNewMatch(this.amigo.id_request_fb);
    }
}
