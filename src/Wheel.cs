using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Category wheel screen. It shows the current match (both players and their tokens, or the
/// single-player name and score) and spins God.newRulet; the item it stops on picks the question.
/// </summary>
public class Wheel : UIBase
{
    public GameObject singlePanel;

    public GameObject multiPanel;

    public Text nameSingleYo;

    public Text scoreSingle;

    public Text nombreYo;

    public Text nombreOtro;

    public Image fotoYo;

    public Image fotoOtro;

    /// <summary>
    /// One icon per category, index i for category i+1, so both arrays need six entries.
    /// </summary>
    public GameObject[] iconosYo;

    public GameObject[] iconosOtro;

    public GameObject chatAlert;

    public Button buttonSpin;

    /// <summary>
    /// Non-interactable while the wheel turns and until the question is played; Back checks it too.
    /// </summary>
    public Button buttonCancel;

    private void DelayScreenFalse()
    {
        this.gameObject.SetActive(false);
    }

    public override void ScreenIn()
    {
        this.datosPartida();

        this.buttonCancel.interactable = true;
        // Matches entered from the opponent's turn or the finished list are only shown, not spun.
        this.buttonSpin.interactable = God.app.partidaActual.isSinglePlayer || (God.app.partidaActual.me_toca && God.app.partidaActual.estado != 2);

        this.gameObject.SetActive(true);
        God.newRulet.show();
        this.GetComponent<Animator>().Play("In");
    }

    public override void ScreenOut(Delegate_OnOutFinished _callback)
    {
        base.ScreenOut(_callback);
        God.newRulet.hide();
        this.GetComponent<Animator>().Play("Out");
    }

    void datosPartida()
    {
        CPartida partida = God.app.partidaActual;

        if (partida.isSinglePlayer)
        {
            this.singlePanel.SetActive(true);
            this.multiPanel.SetActive(false);

            this.nameSingleYo.text = God.Perfil.Name;
            this.scoreSingle.text = Utils.formatNumber(partida.scoreAccumulatedIndividual);
            this.chatAlert.SetActive(false);
            return;
        }

        this.singlePanel.SetActive(false);
        this.multiPanel.SetActive(true);

        Coponente partner = God.app.buscaOponente(partida.id_oponente);

        this.nombreYo.text = God.Perfil.Name;
        this.nombreOtro.text = partner.nombre;

        God.connection.loadImage(God.Perfil.Image, this.fotoYo);
        God.connection.loadImage(partner.imageUrl, this.fotoOtro);

        // Same seat rule as PrevioDuelo: any profile that is not usuario1 holds seat 2.
        bool soyUsuario1 = God.Perfil.Id == partida.id_usuario1;
        var misQuesitos = soyUsuario1 ? partida.quesitos_usuario_1 : partida.quesitos_usuario_2;
        var susQuesitos = soyUsuario1 ? partida.quesitos_usuario_2 : partida.quesitos_usuario_1;

        for (int i = 0; i < 6; i++)
        {
            this.iconosYo[i].SetActive(misQuesitos.Contains(i + 1));
            this.iconosOtro[i].SetActive(susQuesitos.Contains(i + 1));
        }

        this.chatAlert.SetActive(God.chats.conversaciones.ContainsKey(partida.id_oponente) && God.chats.conversaciones[partida.id_oponente].numNuevos > 0);
    }

    public void ButtonSpin()
    {
        if (!this.buttonSpin.IsInteractable())
        {
            return;
        }

        this.buttonSpin.interactable = false;
        this.buttonCancel.interactable = false;
        God.newRulet.StartRotation();
    }

    public void ButtonCancel()
    {
        if (this.buttonCancel.IsInteractable())
        {
            ScreenHome(true);
        }
    }

    /// <summary>
    /// Gives up the match and takes the player home.
    /// </summary>
    public void ButtonGiveUp()
    {
        God.app.renunciarPartida(God.app.partidaActual.id);
        ScreenHome(true);
    }

    public void ButtonChat()
    {
        God.chats.CreateNewChat(new ProfileData(God.app.buscaOponente(God.app.partidaActual.id_oponente)));
    }

    /// <summary>
    /// Called by NewRulet with the item it stopped on: item i is God.app.categorias[i]. The crown
    /// (0) opens the token/duel popup, a category loads a question of it and shows its theme popup.
    /// The wheel is hidden meanwhile; a paid re-spin shows it again.
    /// </summary>
    public void EndRotation(int item)
    {
        God.newRulet.hide();

        Ccategoria cat = God.app.categorias[item];

        if (cat.id == 0)
        {
            God.popups.OpenPopup(God.popups.previoDuelo);
        }
        else
        {
            God.app.cachePreguntas.getPreguntaPorGenero(cat.id, true, delegate (CPregunta P) {
                God.app.partidaActual.pregunta = P;
                God.popups.OpenPopup(God.popups.questionTheme);
            });
        }
    }
}
