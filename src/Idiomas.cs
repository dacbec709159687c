/*
 * Lists the game's stores from God.storesJuego as rows built from a prefab and filled by
 * UIBoxIdiomas. The rows are pooled in boxesIdiomas. Awake creates the pool before the first
 * OnEnable, and every activation, including the one in PopupIn, rebuilds the rows from the current
 * dictionary.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Idiomas : PopupBase {

    public GameObject boxIdiomaPrefab;
    public GameObject content;

    private List<GameObject> boxesIdiomas;

    void Awake() {
        boxesIdiomas = new List<GameObject>();
    }

    private void OnEnable()
    {
        // count indexes both the pool and the row being filled. When there are more stores than
        // pooled rows, the extra rows are instantiated and kept for reuse on later enables.
        // Surplus pooled rows are left untouched when there are fewer stores.
        int count = 0;
        foreach (string key in God.storesJuego.Keys)
        {
            StoresJuego i_store = God.storesJuego[key];

            GameObject go;
            if (count >= boxesIdiomas.Count)
            {
                go = Instantiate(boxIdiomaPrefab) as GameObject;
                boxesIdiomas.Add(go);
            }
            else
            {
                go = boxesIdiomas[count];
            }

            go.transform.SetParent(content.transform, false);
            // Rows alternate by index: even rows are white and odd rows are light grey.
            go.GetComponent<Image>().color = (count % 2 == 0) ? new Color32(255, 255, 255, 255) : new Color32(233, 233, 233, 255);
            
            UIBoxIdiomas divBox = go.GetComponent<UIBoxIdiomas>();
            divBox.Init(i_store);

            count++;
        }
    }

    public void onAccept()
    {
        God.popups.idiomas.PopupOut();
    }

    /// <summary>
    /// Asks every pooled row, not only the rows filled on the last enable, to re-evaluate its tick
    /// mark.
    /// </summary>
    public void reprintTick()
    {
        foreach (GameObject go in boxesIdiomas)
        {
            go.GetComponent<UIBoxIdiomas>().checkTick();
        }
    }

    void DelayScreenFalse()
    {
        God.popups.gameObject.SetActive(false);
        gameObject.SetActive(false);
        God.popups.popupActual = null;
    }

    public override void PopupIn()
    {
        base.PopupIn();
        God.popups.gameObject.SetActive(true);
        gameObject.SetActive(true);
        GetComponent<Animator>().Play("In");
    }

    public override void PopupOut()
    {
        GetComponent<Animator>().Play("Out");
        DelayScreenFalse();
    }
}
