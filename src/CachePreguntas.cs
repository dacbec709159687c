/*
 * Caches quiz questions in memory keyed by id, mirrors them as a JSON array in encrypted player
 * prefs and keeps a PNG per question in the persistent data folder. Loading from prefs or from a
 * server reply merges questions into the dictionary, recounts them per genre and starts a
 * one-at-a-time download of missing images. A lookup that finds nothing can request more questions
 * once and then retries without requesting again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine.UI;
public class CachePreguntas  {

	public delegate void preguntaDelegate(CPregunta P);

	private Dictionary<int, CPregunta> lista_preguntas;// inicializada en el constructor

	/// <summary>
	/// Questions per genre id, rebuilt by updateCountTipos with keys 1 to 6 preset to 0, plus any
	/// other genre found.
	/// </summary>
	private Dictionary<int, int> count_tipos;

	/// <summary>
	/// True when the cache is empty or any genre count is not exactly 3. It gates server requests
	/// in pedirPreguntas.
	/// </summary>
	private bool faltanPreguntas = false;
	/// <summary>
	/// Set while a server request is in flight, so overlapping calls do not send a second one.
	/// </summary>
	private bool waitingData = false;
	public delegate void voidDelegate();
	public delegate void pregunta5Delegate(CPregunta[] Pregs, float precio);
	/// <summary>
	/// True while the image download chain runs, so updateFotos does not start a second chain.
	/// </summary>
	public bool updateandoFotos = false;

	//a function to handle one by one the photo downloads 
	public Queue<int> updateador;

	public CachePreguntas()
	{
		lista_preguntas = new Dictionary<int, CPregunta>();
		count_tipos = new Dictionary<int, int>() ;
	}

	public CPregunta getPreguntaPorID(int id){
		if(lista_preguntas.ContainsKey(id))
		{
			return lista_preguntas[id];
		}
		else
		{
			return null;
		}
	}

	public void borrarPreguntaPorID(int id)
	{
		if(lista_preguntas.ContainsKey(id))
		{
			lista_preguntas.Remove(id);
			// The saved JSON is rewritten at once, so a reload from prefs does not bring the
			// removed question back.
			PlayerPrefsEncrypted.SetString("preguntas", this.getJsonPreguntas());
			if(File.Exists(Application.persistentDataPath + "/" + id + ".png"))
			{
				File.Delete(Application.persistentDataPath + "/" + id + ".png");
			}
		}
	}

	/// <summary>
	/// Adds fields for up to five questions under numbered keys, e.g. id_pregunta1, id_pregunta1_p1
	/// through id_pregunta1_res. Dictionary.Add throws if pars already holds one of these keys.
	/// </summary>
	public void setDueloArgs(Dictionary<string,string> pars)
	{
		int contador = 1;
		foreach(KeyValuePair<int, CPregunta> entry in lista_preguntas)
		{
			pars.Add("id_pregunta"+contador , "" + entry.Value.id);
			pars.Add("id_pregunta"+contador +"_p1","" +  entry.Value.p1);
			pars.Add("id_pregunta"+contador +"_p2","" +  entry.Value.p2);
			pars.Add("id_pregunta"+contador +"_p3","" +  entry.Value.p3);
			pars.Add("id_pregunta"+contador +"_p4","" +  entry.Value.p4);
			pars.Add("id_pregunta"+contador +"_res","" +  entry.Value.res);
			contador ++;
			if(contador > 5)
			{
				break;
			}
		}
	}

	/// <summary>
	/// Hands the callback the first cached question with the same genre and another id. When none
	/// exists and bajarla is true, it asks the server and retries once with bajarla false. A second
	/// miss opens the confirmation popup instead.
	/// </summary>
	public void getPreguntaDistinta(int id_pregunta, int id_genero, bool bajarla, preguntaDelegate callback)
	{
		CPregunta p = null;

		foreach(KeyValuePair<int, CPregunta> entry in lista_preguntas)
		{
			if(entry.Value.id != id_pregunta && entry.Value.id_genero == id_genero)
			{
				p = entry.Value;
				break;
			}
		}
		if(p != null)
		{
			callback(p);
		}
		else
		{
			if(bajarla)
			{
				pedirPreguntas(()=>{
					getPreguntaDistinta(id_pregunta,id_genero,false, callback);
				});
			}
			else
			{
				God.popups.OpenPopup(God.popups.confirmation);
			}
		}
	}

	public void print_ids()
	{
		foreach(KeyValuePair<int, CPregunta> entry in lista_preguntas)
		{
			Debug.Log("Id: " + entry.Value.id+"\tPrecio:" + entry.Value.precio()+ "\tgenero: "+entry.Value.id_genero + "\tTienda: " +entry.Value.store);   
			if(entry.Value.precio() <.1)
			{
				Debug.Log(entry.Value.toJSON());
			}
		}
	}

	public void getPreguntaPorGenero(int id_genero,bool bajarla, preguntaDelegate callback)
	{
		CPregunta p = null;
		foreach(KeyValuePair<int, CPregunta> entry in lista_preguntas)
		{
			if(entry.Value.id_genero == id_genero ||id_genero==0)
			{
				p = entry.Value;
				break;
			}
		}
		if(p != null)
		{
			callback(p);
		}
		else
		{
			if(bajarla)
			{
				pedirPreguntas(()=>{
					getPreguntaPorGenero(id_genero,false, callback);
				});
			}
			else
			{
				God.popups.OpenPopup(God.popups.confirmation);
			}
		}
	}

	public void clearCache()
	{
		Debug.Log("clearCache()");
		lista_preguntas = new Dictionary<int, CPregunta>();
		PlayerPrefsEncrypted.SetString("preguntas", God.app.cachePreguntas.getJsonPreguntas());
		string[] files = Directory.GetFiles(Application.persistentDataPath);
		foreach(string file in files)
		{
			FileInfo fi = new FileInfo(file);
			// Any path in the folder containing .png is deleted, not only question images.
			if(file.Contains(".png"))
			{
				fi.Delete();
			}
		}
	}
	
	public void pedirPreguntas(voidDelegate callback)
	{
		Debug.Log("Pedir Preguntas....");
		updateCountTipos();
		if(faltanPreguntas)
		{
			if(waitingData)
			{
				Debug.Log("waitingData....");
				// The callback of this overlapping call is never invoked. Only the pending
				// request's callback runs.
				return;
			}

			waitingData = true;
			Dictionary<string,string> pars = new Dictionary<string, string>();
			pars = this.getUrlTiposFaltan();
			pars.Add("store", God.Perfil.Store);
			if(God.Perfil.Id == 0)
			{
				pars.Add("single","1");
			}
			else{
				pars.Add("id_partida",God.app.partidaActual.id + "");
			}
			// The reply is merged and saved before the callback runs, so a retrying lookup sees
			// the new questions.
			God.connection.getUrl(Connection.precioUrl+"get.php",pars,(string text, bool success)=>{
				waitingData = false;
				Debug.Log(text);
				JSONObject jj = new JSONObject(text);
				this.loadPreguntasFromJSON(jj);
				PlayerPrefsEncrypted.SetString("preguntas", God.app.cachePreguntas.getJsonPreguntas());
				callback();
			},3);
		}
		else
		{
			callback();
		}
	}

	//get all the photos of the cached questions
	//this has to be done one by one and wait for complete end of the previous photo fetch 
	public void updateFotos()
	{
		if(updateador == null)
		{
			updateador = new Queue<int>();
		}

		foreach(KeyValuePair<int, CPregunta> entry in lista_preguntas)
		{
			updateador.Enqueue(entry.Value.id);
		}

		if(!updateandoFotos)
		{
			updateador_stack ();
		}
	}

	/// <summary>
	/// Downloads one queued image at a time. Each completion handler calls this method again, so
	/// the next fetch starts only after the previous one ends. Ids whose file already exists are
	/// skipped, and the flag is cleared once the queue empties.
	/// </summary>
	private void updateador_stack()
	{
		if(updateador.Count > 0)
		{
			updateandoFotos = true;
			int id = updateador.Dequeue();
			if(! File.Exists(Application.persistentDataPath + "/" + id + ".png"))
			{	
				God.connection.fetchImageGeneric(CPregunta.dameUrlImagen(id), false, (Texture2D textu, bool suscess)=>{
					if(textu != null)
					{
						// A null texture writes nothing, so that id is fetched again on a later
						// updateFotos.
						File.WriteAllBytes(Application.persistentDataPath + "/" + id + ".png",textu.EncodeToPNG());
					}
					updateador_stack();
				});
			}
			else{
				updateador_stack();
			}
		}
		else
		{
			updateandoFotos = false;
		}
	}

	public void loadImage(int id, Image imagenComplete)
	{
		if(File.Exists(Application.persistentDataPath + "/" + id + ".png"))
		{
			byte[] bytes = File.ReadAllBytes(Application.persistentDataPath + "/" + id + ".png");
			// The 2 by 2 size is only a starting size, because LoadImage resizes the texture to
			// the PNG's dimensions.
			Texture2D texture = new Texture2D(2, 2);
			texture.LoadImage(bytes);
			imagenComplete.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width , texture.height), new Vector2(0, 0),128);
		}
		else
		{
			God.connection.loadImage(CPregunta.dameUrlImagen(id), imagenComplete);
		}
	}

	/// <summary>
	/// Needs four cached questions. With fewer, it may fetch once and retry, and otherwise does
	/// nothing. Random.Range(0,3) on ints returns 0, 1 or 2, so the price comes from one of the
	/// first three questions.
	/// </summary>
	public void get5Preguntas(bool bajarla, pregunta5Delegate callback)
	{
		CPregunta[] Preguntas = new CPregunta[4];
		int count = 0;
		foreach(KeyValuePair<int, CPregunta> entry in lista_preguntas)
		{
			Preguntas[count] = entry.Value;
			count++;
			if(count > 3)
			{
				break;
			}
		}
		if(count == 4)
		{
			int index = UnityEngine.Random.Range(0,3);
			callback(Preguntas, Preguntas[index].precio());
		}
		else if(bajarla)
		{
			pedirPreguntas(()=>{
				get5Preguntas(false, callback);
			});
		}
	}

	public Dictionary<string,string> getUrlTiposFaltan() //
	{
		Dictionary<string,string> pars = new Dictionary<string, string>();
		foreach(KeyValuePair<int, int> entry in count_tipos)
		{
			pars.Add("tipo_"+entry.Key,"" + entry.Value);
		}
		return pars;
	}

	public void updateCountTipos()
	{
		count_tipos = new Dictionary<int, int>();
		for(int i=1; i<=6; i++)
		{
			count_tipos[i]=0;
		}
		if(lista_preguntas.Count == 0)
		{
			faltanPreguntas = true;
			return;
		}
		foreach(KeyValuePair<int, CPregunta> entry in lista_preguntas)
		{
			if(count_tipos.ContainsKey(entry.Value.id_genero))
			{
				count_tipos[entry.Value.id_genero]++;
			}
			else{
				count_tipos[entry.Value.id_genero] = 1;
			}
		}
		faltanPreguntas = false;
		foreach(KeyValuePair<int, int> entry in count_tipos)
		{
			// Example: counts {1:3, 2:3, 3:2, 4:3, 5:3, 6:3} set the flag true because genre 3
			// holds 2. All six at 3 leave it false.
			faltanPreguntas = faltanPreguntas || !(entry.Value == 3);
		}
	}

	public void loadPreguntasFromDisk()
	{
		lista_preguntas = new Dictionary<int, CPregunta>();
		
		string j = PlayerPrefsEncrypted.GetString("preguntas", "[]");
		JSONObject jj = new JSONObject(j);
			
		
		this.loadPreguntasFromJSON(jj);
		
		//borrando los archivos antiguos
		string[] files = Directory.GetFiles(Application.persistentDataPath);
		foreach(string file in files)
		{
			FileInfo fi = new FileInfo(file);
			if(file.Contains(".png"))
			{
				// Image files not accessed in the last three days are deleted on every load.
				if(fi.LastAccessTime < System.DateTime.Now.AddDays(-3))
				{
					fi.Delete();
				}
			}
		}
	}

	public string getJsonPreguntas()
	{
		string j = "[";
		string comma = "";
		foreach(KeyValuePair<int, CPregunta> entry in lista_preguntas)
		{
			j += comma + entry.Value.toJSON();
			comma = ",";
		}
		j += "]";
		return j;
	}

	public void loadPreguntasFromJSON(JSONObject jj)
	{
		// Questions are merged into the existing dictionary, and assigning by id makes a repeated
		// id replace the cached one instead of throwing. updateFotos runs afterwards even when jj
		// is null.
		if(jj != null)
		{
			foreach(JSONObject j in jj.list)
			{
				CPregunta cp = new CPregunta(j);
				lista_preguntas[cp.id] = cp;
			}
			updateCountTipos();
		}
		else{
			Debug.Log("empty question json");
		}

		//we are going to start the updateFoto process
		updateFotos();
	}

}
