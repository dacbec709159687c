/*
 * Holds one price question: four candidate prices p1 to p4 and res, the index of the right one.
 * Both constructors HTML-decode the title and fall back to the current store's id when no store is
 * given. toJSON writes the question out as a single JSON line.
 */
using System;
using System.Globalization;

[Serializable]
public class CPregunta
{
	public int id_genero;
	public string genero;
	public string titulo;
	public int id;
	public string asin;
    public float p1;
    public float p2,p3,p4;
	public int res;
	public string store;

	public bool esPregQuesito;

	public CPregunta()
	{
	}

	public CPregunta(JSONObject j)
	{
		id_genero = j.getI("id_genero");
		genero = j.getS("genero");
		titulo = Utils.DecodeHtmlChars(j.getS("titulo"));
		id = j.getI("id");
		
		p1 = j.getF("p1");
		p2 = j.getF("p2");
		p3 = j.getF("p3");
		p4 = j.getF("p4");
		
		res = j.getI("res");
		asin = j.getS("asin");
		
		store = j.getS("store");
		if (string.IsNullOrEmpty(store))
		{
			store = God.storeActual.id;
		}
    }
	
	
    public CPregunta(int Fid_genero, string Fgenero, string Ftitulo, int Fid, float Fp1, float Fp2, float Fp3, float Fp4, int Fres, string Fasin, string Fstore)
    {
		id_genero = Fid_genero;
		genero = Fgenero;
		titulo = Utils.DecodeHtmlChars(Ftitulo);
		id = Fid;
		
		p1 = Fp1;
		p2 = Fp2;
		p3 = Fp3;
		p4 = Fp4;
		
		res = Fres;
		asin = Fasin;
		
		
		store = Fstore;
		if (string.IsNullOrEmpty(store))
		{
			store = God.storeActual.id;
		}
    }
	
	/// <summary>
	/// res 0 to 3 picks p1 to p4, so res 2 returns p3. Any other value returns 0.
	/// </summary>
	public float precio()
	{
		float n = 0;
		switch (res)
		{
		case 0:			n = p1;			break;
		case 1:			n = p2;			break;
		case 2:			n = p3;			break;
		case 3:			n = p4;			break;
		}
		
		return n;
	}
	
	public static string dameUrlImagen(int id)
	{
        return Connection.precioUrl + "dameFoto.php?id=" + id;
	}
	
	/// <summary>
	/// Numbers are written as quoted strings. Prices use the invariant culture, so 12.5 stays 12.5
	/// instead of becoming 12,5 under a comma-decimal locale. The line ends with a newline.
	/// </summary>
	public string toJSON()
	{
		return 
			"{\"genero\" : "+JsonParser.JsonEncode(genero)+
			",\"titulo\" : "+JsonParser.JsonEncode(titulo)+
			",\"urlImagen\" : \""+dameUrlImagen(id)+
			"\",\"id\" : \""+id+
			"\",\"id_genero\" : \""+id_genero+
			"\",\"asin\" : \""+asin+
			"\",\"p1\" : \""+p1.ToString(CultureInfo.InvariantCulture)+
			"\",\"p2\" : \""+p2.ToString(CultureInfo.InvariantCulture)+
			"\",\"p3\" : \""+p3.ToString(CultureInfo.InvariantCulture)+
			"\",\"p4\" : \""+p4.ToString(CultureInfo.InvariantCulture)+
			"\",\"store\" : \""+store+
			"\",\"res\" : \""+res+"\"}\n"
			;
	}
}
