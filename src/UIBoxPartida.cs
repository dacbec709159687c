using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One match row of Home's lists: opponent, both token counts and whose turn it is. Tapping the row
/// enters the match.
/// </summary>
public class UIBoxPartida : MonoBehaviour
{
    public Text nombre;

    public Text nivel;

    public Image avatar;

    public Text quesitosYo;

    public Text quesitosOtro;

    public GameObject tuTurno;

    public GameObject suTurno;

    public GameObject finalizada;

    private CPartida partida;

    /// <summary>
    /// Home reuses rows, so the listener is replaced on every call.
    /// </summary>
    public void Init(CPartida p, Coponente oponente)
    {
        this.partida = p;

        this.nombre.text = oponente.nombre;
        this.nivel.text = oponente.nivel.ToString();
        God.connection.loadImage(oponente.imageUrl, this.avatar);

        this.quesitosYo.text = p.qfavor.ToString();
        this.quesitosOtro.text = p.qcontra.ToString();

        // estado 2 is a finished match.
        this.finalizada.SetActive(p.estado == 2);
        this.tuTurno.SetActive(p.estado != 2 && p.me_toca);
        this.suTurno.SetActive(p.estado != 2 && !p.me_toca);

        Button button = this.GetComponent<Button>();
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(this.OnClickPartida);
    }

    void OnClickPartida()
    {
        God.ui.home.entraPartida(this.partida.id);
    }
}
