using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the language popup: a store with its flag, ticked when it is the player's. Tapping it
/// makes it the player's store and language.
/// </summary>
public class UIBoxIdiomas : MonoBehaviour
{
    public Text nombre;

    public Image bandera;

    public GameObject tick;

    private StoresJuego store;

    public void Init(StoresJuego s)
    {
        this.store = s;

        this.nombre.text = s.nombre;
        if (s.texture != null)
        {
            this.bandera.sprite = Sprite.Create(s.texture, new Rect(0, 0, s.texture.width, s.texture.height), new Vector2(0, 0), 128f);
        }

        this.checkTick();

        Button button = this.GetComponent<Button>();
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(this.OnClickIdioma);
    }

    public void checkTick()
    {
        this.tick.SetActive(God.Perfil.Store == this.store.id);
    }

    void OnClickIdioma()
    {
        // Questions cached for another store are dropped, so the next ones come from this store.
        if (God.Perfil.Store != this.store.id)
        {
            God.app.cachePreguntas.clearCache();
        }
        God.Perfil.Store = this.store.id;
        God.storeActual = this.store;

        // A store's id is its language code.
        LocaleManager.currentLanguage = this.store.id;

        God.SaveLocalPerfil();
        God.popups.idiomas.reprintTick();

        // The server keeps the store too (a login's "lang"), or the next session's profile brings the old one back.
        Dictionary<string, string> form = new Dictionary<string, string>();
        form.Add("mid", SystemInfo.deviceUniqueIdentifier);
        form.Add("lang", this.store.id);
        God.connection.postUrl(Connection.precioUrl + "login.php", form, delegate(string text, bool success) { });
    }
}
