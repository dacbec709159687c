/*
 * Plain stats screen that only plays In and Out animations on show and hide, leaving the Out
 * callback to the base class.
 */
using UnityEngine;
using UnityEngine.UI;

public class Stats : UIBase {
    public Stats()
    {
    }
    void DelayScreenFalse()
    {
        this.gameObject.SetActive(false);
    }

    public override void ScreenIn()
    {
        this.gameObject.SetActive(true);
        this.GetComponent<Animator>().Play("In");
    }
    public override void ScreenOut(Delegate_OnOutFinished _callback)
    {
        base.ScreenOut(_callback);
        this.GetComponent<Animator>().Play("Out");
    }
}
