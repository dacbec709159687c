using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An online store the products come from, one per language offered; its id is that language's
/// code (the key in God.storesJuego, the "lang" sent at login, God.Perfil.Store and a question's
/// store). The list ships in Resources/stores.txt, one store a line:
/// id|nombre|coin|coinAfter(0/1)|texture.
/// </summary>
public class StoresJuego {
	public string id;
	public string nombre;
	public string coin;			// currency sign
	public bool coinAfter;		// the sign goes after the number
	public Texture2D texture;

	/// <summary>
	/// God.storesJuego, keyed by id in file order.
	/// </summary>
	public static Dictionary<string, StoresJuego> LoadAll() {
		Dictionary<string, StoresJuego> stores = new Dictionary<string, StoresJuego>();
		foreach (string line in GameStates.GetTextFile("stores").Split('\n')) {
			string[] cols = line.Trim().Split('|');
			if (cols.Length != 5 || line.StartsWith("#")) {
				continue;
			}
			StoresJuego s = new StoresJuego();
			s.id = cols[0];
			s.nombre = cols[1];
			s.coin = cols[2];
			s.coinAfter = cols[3] == "1";
			s.texture = (Texture2D) Resources.Load(cols[4]);
			stores.Add(s.id, s);
		}
		return stores;
	}
}
