/*
 * Holds one opponent's profile, stored by id in CDatosApp.oponentes. The name is HTML-decoded on
 * construction; the other fields are kept as given.
 */
using System;

[Serializable]
public class Coponente
{
	public int id;
	public string nombre;
	public string pais;
	public int nivel;
	public string imageUrl;
	public string notId;
	
	public Coponente()
	{
		
	}
    
    public Coponente(int Fid, string Fnombre, string Fpais, int Fnivel, string FimageUrl, string FnotId)
    {
        id = Fid;
        nombre = Utils.DecodeHtmlChars(Fnombre);
        pais = Fpais;
        nivel = Fnivel;
        imageUrl = FimageUrl;
        notId = FnotId;
    }
}
