using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Screen effects played over the question and rewards: right/wrong answer, the "+points" text and
/// the coin confetti. Each effect is a child with its own Animator.
/// </summary>
public class Animations : MonoBehaviour
{
    public GameObject correcto;

    public GameObject incorrecto;

    public GameObject textPoints;

    public Text textPointsText;

    public GameObject confetiMonedas;

    public void AnimCorrecto()
    {
        this.correcto.SetActive(true);
        this.correcto.GetComponent<Animator>().Play("Correcto");
    }

    public void AnimIncorrecto()
    {
        this.incorrecto.SetActive(true);
        this.incorrecto.GetComponent<Animator>().Play("Incorrecto");
    }

    public void AnimStop()
    {
        this.correcto.SetActive(false);
        this.incorrecto.SetActive(false);
    }

    public void AnimTextPointsShow(int points)
    {
        this.textPointsText.text = "+" + points;
        this.textPoints.SetActive(true);
        this.textPoints.GetComponent<Animator>().Play("Show");
    }

    /// <summary>
    /// Moves the points onto the wheel's score; the text is switched off when the clip ends.
    /// </summary>
    public void AnimTextPointsMove()
    {
        this.textPoints.GetComponent<Animator>().Play("Move");
        Invoke("DelayTextPointsFalse", 1f);
    }

    public void AnimConfetiMonedas()
    {
        this.confetiMonedas.SetActive(true);
        this.confetiMonedas.GetComponent<Animator>().Play("ConfetiMonedas");
        Invoke("DelayConfetiFalse", 1f);
    }

    void DelayTextPointsFalse()
    {
        this.textPoints.SetActive(false);
    }

    void DelayConfetiFalse()
    {
        this.confetiMonedas.SetActive(false);
    }
}
