using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the profile's wish list: the product with its price, a link to its store page and a
/// remove button.
/// </summary>
public class UIboxDeseado : MonoBehaviour
{
    public Text titulo;

    public Text precio;

    public Image imagen;

    public Button buttonStore;

    public Button buttonRemove;

    private DesiredProduct producto;

    public void Init(DesiredProduct p)
    {
        this.producto = p;

        this.titulo.text = p.titulo;
        this.precio.text = p.price;
        God.connection.loadImage(p.imageUrl, this.imagen);

        this.buttonStore.onClick.RemoveAllListeners();
        this.buttonStore.onClick.AddListener(this.OnClickStore);
        this.buttonRemove.onClick.RemoveAllListeners();
        this.buttonRemove.onClick.AddListener(this.OnClickRemove);
    }

    void OnClickStore()
    {
        // Same product page as Question.AmazonClick.
        Application.OpenURL(Connection.precioUrl + "store_redirect.php?id=" + this.producto.id);
    }

    void OnClickRemove()
    {
        God.RemoveProductoADeseados(this.producto);
        God.ui.profile.ShowDeseados();
    }
}
