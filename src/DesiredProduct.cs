/// <summary>
/// A product on the player's wish list (God.desiredProducts), saved with God.gameStates. Two
/// entries are the same product when their ids match.
/// </summary>
public class DesiredProduct {
	public int id;
	public int id_genero;
	public string asin;
	public string titulo;
	public string descripcion;
	public string imageUrl;
	public string price;

	public DesiredProduct(int id, int id_genero, string asin, string titulo, string descripcion, string imageUrl, string price) {
		this.id = id;
		this.id_genero = id_genero;
		this.asin = asin;
		this.titulo = titulo;
		this.descripcion = descripcion;
		this.imageUrl = imageUrl;
		this.price = price;
	}
}
