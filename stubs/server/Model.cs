// Game-server stand-in (stands in for the game's PHP server and the cloud-score server, which
// cannot be had): the in-memory records and the data files read at start (product catalogue,
// promo codes, the blank placeholder PNG).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

class Player
{
	public int Id;
	public string Cookie, Mid, Fid, Gid, Email, Password, Name, Store, Pais, NotId = "";
	public int Notificate = 1, Level = 1, Longlife, Xp, SinglePoints, Tiradas;
	public HashSet<int> Friends = new HashSet<int>();
	public Dictionary<string, string> Data = new Dictionary<string, string>();
	// next catalogue position per "store/category", so each top-up brings questions the player lacks
	public Dictionary<string, int> Cursor = new Dictionary<string, int>();
}

class Match
{
	public int Id, U1, U2, Turno, Estado, Ronda = 1;
	public long Creada, Actualizada;
	public string Store;
	public List<int> Q1 = new List<int>(), Q2 = new List<int>();
	public Duel Duel;
	public HashSet<int> BorradaPor = new HashSet<int>();

	public int Seat(int player) { return player == U1 ? 1 : 2; }
	public List<int> Tokens(int seat) { return seat == 1 ? Q1 : Q2; }
	public int Other(int seat) { return seat == 1 ? 2 : 1; }
}

class Duel
{
	public int Id, Retador, ApuestaRetador, ApuestaOtro;	// Retador = challenger's seat; stakes are category ids
	public List<Product> Preguntas;
	public int[][] Resp = new int[2][];						// per seat (index seat-1), null until that side played
	public int PrimerSeat;									// the seat that played first
	public bool Cerrado, Visto;								// settled; first side has seen the result
}

class ChatRow
{
	public int Id, From, To;
	public long Fecha;
	public string Texto;
	public bool Leido;
}

class Product
{
	public int Id, Cat, Res;
	public string Store, Asin, Title;
	public double[] P;
}

class CloudSave
{
	public int Version;
	public string Data;
	public bool Conflict;
}

static class DataFiles
{
	public static List<Product> LoadCatalogue(string dir)
	{
		List<Product> list = new List<Product>();
		foreach (string line in File.ReadAllLines(Path.Combine(dir, "catalogue.tsv")))
		{
			if (line.StartsWith("#") || line.Trim().Length == 0) continue;
			string[] c = line.Split('\t');
			list.Add(new Product {
				Id = int.Parse(c[0]), Store = c[1], Cat = int.Parse(c[2]), Asin = c[3], Res = int.Parse(c[4]),
				P = c.Skip(5).Take(4).Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray(),
				Title = c[9] });
		}
		return list;
	}

	public static Dictionary<string, string> LoadPromoCodes(string dir)
	{
		Dictionary<string, string> codes = new Dictionary<string, string>();
		foreach (string line in File.ReadAllLines(Path.Combine(dir, "promocodes.tsv")))
		{
			if (line.StartsWith("#") || line.Trim().Length == 0) continue;
			string[] c = line.Split('\t');
			codes[c[0].Trim().ToUpperInvariant()] = c[1].Trim();
		}
		return codes;
	}
}
