/// <summary>
/// Holds a friend entry built by CDatosApp.cargaAmigos; the name is HTML-decoded and id_request_fb
/// starts empty.
/// </summary>
public class Camigo
{
	public int id;
	public string nombre;
	public string url;
	public int nivel;
	public bool isFriend;
	public string id_request_fb;

    public Camigo()
    {
    }
    
    public Camigo(int Fid, string Fnombre, string Furl, int Fnivel, bool isFr)
    {
		id = Fid;
		nombre = Utils.DecodeHtmlChars(Fnombre);
		url = Furl;
		nivel = Fnivel;
		isFriend = isFr;
		id_request_fb = "";
    }
}
