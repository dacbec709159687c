/*
 * Shows a friend search screen that queries the server with the search box text and lists the
 * results as rows. Typing only stamps a time, and Update runs carga once a full second has passed
 * since the last keystroke. carga chooses between the social-login panel and the friends panel,
 * posts the search, and rebuilds busquedas from the reply. dibuja then brings uiboxes into line
 * with busquedas and adds matching Facebook taggable friends after the server results.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Friends : UIBase
{
    public GameObject panelFriends;

    public GameObject panelSocial;

    public GameObject boxFriends;

    public GameObject container;

    public Text cajaBusqueda;
    
    public Image marcoAvatar;

    /// <summary>
    /// Rows now on screen, keyed by user id; dibuja compares these keys with busquedas to decide
    /// which rows to destroy and which to create.
    /// </summary>
    private Dictionary<int, UIBoxUser> uiboxes = new Dictionary<int, UIBoxUser>();

    /// <summary>
    /// Latest server results, keyed by user id, never holding the player's own id.
    /// </summary>
    private Dictionary<int, Camigo> busquedas = new Dictionary<int, Camigo>();

    /// <summary>
    /// Time of the last keystroke, or -1 when no search is waiting to run.
    /// </summary>
    private float lastKeyTime = -1;

    public override void Start()
    {
        base.Start();
    }

    public override void Update()
    {
        base.Update();

        // Debounce: with lastKeyTime at 10.0, Update at 10.8 waits and Update at 11.2 fires.
        // Resetting to -1 before carga makes it fire once per burst of typing.
        if (this.lastKeyTime > 0 && this.lastKeyTime + 1 < Time.realtimeSinceStartup) {
            Debug.Log("busco amigos: " + this.cajaBusqueda.text);
            this.lastKeyTime = -1;

            this.carga();

           
        }
    }
   
    public void carga()
    {
        // Only the panels depend on the social connection; the search request below is sent either
        // way.
        if (!God.Perfil.isSocialConnected())
        {
            this.panelSocial.SetActive(true);
            this.panelFriends.SetActive(false);
        }
		else

        {
            this.panelSocial.SetActive(false);
            
            this.panelFriends.SetActive(true);
        }
        
        
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("t", "1");
        param.Add("txt", this.cajaBusqueda.text);
        param.Add("acc", "bus");


        // The callback ignores success and parses text directly, so only an "error" field of -1
        // leads to a redraw.
        God.connection.postUrl(
            Connection.precioUrl + "amigos.php",
            param,
            (string text, bool success) => {
                JSONObject json = new JSONObject (text);
                if (json.getI ("error") == -1) {
                    // Eliminar la lista de busquedas anterior
                    if (this.busquedas == null) {
                        this.busquedas = new Dictionary<int, Camigo> ();
                    }
					// Results are replaced, not merged. A repeated id in one reply would make
					// Dictionary.Add throw.
					this.busquedas.Clear ();

                    // Cargar nueva lista
                    foreach (JSONObject jsonC in json.GetField ("amigos").list) {
                        Camigo c = new Camigo (
                            jsonC.getI ("id"),
                            jsonC.getS ("nombre"),
                            jsonC.getS ("url"),
                            jsonC.getI ("nivel"),
							jsonC.getI("isFr") == 1
                        );

						if (c.id != God.Perfil.Id) {
							this.busquedas.Add(c.id, c);
						}
                    }

                    // Dibujar la lista
                    this.dibuja();
                }
            },
            3
        );
    }

    void dibuja() {
        // Counts only rows created in this call, so the stripe colours alternate among new rows
        // and existing rows keep theirs.
        int count = 0;

		// Borrar elementos fuera de lista
		int[] shownIds = new int[this.uiboxes.Count];
		// Keys are copied to an array first because entries are removed from uiboxes inside the
		// loop.
		this.uiboxes.Keys.CopyTo(shownIds, 0);
		foreach (int shownId in shownIds) {
			// Facebook rows are never in busquedas, so every redraw destroys them here and
			// recreates them below.
			if (!this.busquedas.ContainsKey(shownId)) {
				Destroy (this.uiboxes[shownId].gameObject);
				this.uiboxes.Remove(shownId);
			}
		}

        // Crear nuevos elementos
        foreach (int idcamigo in this.busquedas.Keys) {
            if (!this.uiboxes.ContainsKey(idcamigo)) {
                Camigo camigo = this.busquedas[idcamigo];

                GameObject GO = (GameObject)GameObject.Instantiate(this.boxFriends, Vector3.zero, Quaternion.identity);
                GO.transform.SetParent(this.container.transform, false);
                GO.GetComponent<Image>().color = count % 2 == 0 ? new Color32(255, 255, 255, 255) : new Color32(233, 233, 233, 255);
                GO.transform.FindChild("Marco").GetComponent<Image>().color = count % 2 == 0 ? new Color32(255, 255, 255, 255) : new Color32(233, 233, 233, 255);
				UIBoxUser boxUser = GO.GetComponent<UIBoxUser>();
				boxUser.Init(camigo, true);
                this.uiboxes.Add(camigo.id, boxUser);
                count++;
            }
        }
        

		// Elementos de búsqueda de Facebook
		if(God.facebookPJusto.taggableFriends != null && God.facebookPJusto.taggableFriends.Count > 0) {
			foreach(FacebookTaggableFriend tagFriend in God.facebookPJusto.taggableFriends) {
				Camigo camigoTag = tagFriend.convertToCAmigo();
				if(!this.uiboxes.ContainsKey(camigoTag.id)) {
					if(string.IsNullOrEmpty(this.cajaBusqueda.text) || camigoTag.nombre.ToLower().Contains(this.cajaBusqueda.text.ToLower())) {
						GameObject GO = (GameObject)GameObject.Instantiate(this.boxFriends, Vector3.zero, Quaternion.identity);
		                GO.transform.SetParent(this.container.transform, false);
		                GO.GetComponent<Image>().color = count % 2 == 0 ? new Color32(255, 255, 255, 255) : new Color32(233, 233, 233, 255);
		                GO.transform.FindChild("Marco").GetComponent<Image>().color = count % 2 == 0 ? new Color32(255, 255, 255, 255) : new Color32(233, 233, 233, 255);
						UIBoxUser boxUser = GO.GetComponent<UIBoxUser>();
						boxUser.Init(camigoTag, false);
						this.uiboxes.Add(camigoTag.id, boxUser);
						count++;
					}
				}
			}
		}

    }

    public void cajaBusquedaChange()
    {
        Debug.Log("change:" + this.cajaBusqueda.text);
        this.lastKeyTime = Time.realtimeSinceStartup;   
 
    }
    private void DelayScreenFalse()
    {
        this.gameObject.SetActive(false);
    }
    public override void ScreenIn()
    {
        // The search runs before the screen is activated, using whatever text is left in the box.
        this.carga();
        this.gameObject.SetActive(true);
		if (this.animator != null) {
			this.animator.Play("In", 0, 0);
		}
    }

    public override void ScreenOut(Delegate_OnOutFinished _callback)
    {
        base.ScreenOut(_callback);
		if (this.animator != null) {
			this.animator.Play("Out", 0, 0);
		}
    }

    public void ButtonFacebook(){
		God.ui.login.OnButtonFB();

        
    }
    public void ButtonGoogle()
    {
		God.ui.login.ButtongooglePlus();
         
    }
}
