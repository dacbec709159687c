using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// One-time tutorial panel. Each key is shown the first time it is asked for and remembered in
/// God.gameStates; the key is also the literal with the panel's text. Question and Duel stop their
/// clocks while tutorial_panel is active.
/// </summary>
public class TutorialManager : MonoBehaviour
{
    public const string KEY_GameList = "tut_GameList";
    public const string KEY_PreWheel = "tut_PreWheel";
    public const string KEY_QuestionLast10Seconds = "tut_QuestionLast10Seconds";
    public const string KEY_QuestionStartWorstCategory = "tut_QuestionStartWorstCategory";
    public const string KEY_QuestionWin = "tut_QuestionWin";
    public const string KEY_MultiplayerFailedQuestion = "tut_MultiplayerFailedQuestion";
    public const string KEY_SinglePlayerFailedQuestion = "tut_SinglePlayerFailedQuestion";
    public const string KEY_MultiplayerWheelPostPriceWin = "tut_MultiplayerWheelPostPriceWin";
    public const string KEY_NoDueloMultiplayer = "tut_NoDueloMultiplayer";
    public const string KEY_SelloDueloMultiplayer = "tut_SelloDueloMultiplayer";
    public const string KEY_SelloStart = "tut_SelloStart";
    public const string KEY_DueloStart = "tut_DueloStart";
    public const string KEY_DueloQuestionStart = "tut_DueloQuestionStart";
    public const string KEY_DueloQuestionLast10Seconds = "tut_DueloQuestionLast10Seconds";
    public const string KEY_DueloFirstProduct = "tut_DueloFirstProduct";

    public GameObject tutorial_panel;

    public Text tutorial_text;

    /// <summary>
    /// Texts asked for while the panel is already open (Question asks for two in a row); each close
    /// shows the next one.
    /// </summary>
    private Queue<string> pendientes = new Queue<string>();

    void Awake()
    {
        this.tutorial_panel.SetActive(false);
    }

    public void showTutorial(string key, string extra = "")
    {
        if (God.gameStates.LoadState<bool>(key))
        {
            return;
        }
        God.gameStates.SaveState(key, true);

        string texto = LocaleManager.getLiteral(key) + extra;

        if (this.tutorial_panel.activeSelf)
        {
            this.pendientes.Enqueue(texto);
            return;
        }

        this.tutorial_text.text = texto;
        this.tutorial_panel.SetActive(true);
    }

    public void closeTutorial()
    {
        if (this.pendientes.Count > 0)
        {
            this.tutorial_text.text = this.pendientes.Dequeue();
            return;
        }
        this.tutorial_panel.SetActive(false);
    }
}
