/*
 * Sends key/value pairs and ranking requests for the current player to server_data.php and
 * ranking.php through God.connection.postUrl, tagging each with the profile Id as "u". Each method
 * returns without a request or a callback when there is no profile or its Id is 0.
 */
using UnityEngine;
using System.Collections.Generic;

public class ServerData {
	public const string RANK_FRIENDS = "friends";
	public const string RANK_COUNTRY = "country";
	public const string RANK_WORLD = "world";

	public delegate void GetKey_Delegate( object value );
	private static Connection.GeneralCallback generalCallback;

	public static void setKeyValue(string key, object value) {
		if (God.Perfil == null || God.Perfil.Id == 0) {
			return;
		}
		// The value is sent as JSON text and the reply is ignored.
		string serialized = Utils.GetJsonFromClass(value);
		Dictionary<string, string> paramsDic = new Dictionary<string, string>();
		paramsDic.Add("u",God.Perfil.Id.ToString());
		paramsDic.Add("k",key);
		paramsDic.Add("v",serialized);
		God.connection.postUrl(Connection.precioUrl +"server_data.php", paramsDic, delegate(string data, bool success) { }, 3);
	}

	public static void getKeyValue(string key, GetKey_Delegate callback) {
		if (God.Perfil == null || God.Perfil.Id == 0) {
			return;
		}
		Dictionary<string, string> paramsDic = new Dictionary<string, string>();
		paramsDic.Add("u",God.Perfil.Id.ToString());
		paramsDic.Add("k",key);
		// The callback gets the reply decoded by LoadStateFromJson<object> even when success is
		// false.
		God.connection.postUrl(Connection.precioUrl + "server_data.php", paramsDic, delegate(string data, bool success) {
			callback(God.gameStates.LoadStateFromJson<object>(data));
		}, 3);
	}

	public static void getRanking(int n_results, string ranking_type, int pag, Connection.GeneralCallback callback) {
		if (God.Perfil == null || God.Perfil.Id == 0) {
			return;
		}
		Dictionary<string, string> paramsDic = new Dictionary<string, string>();
		paramsDic.Add("u",God.Perfil.Id.ToString());
		paramsDic.Add("n",n_results.ToString());
		paramsDic.Add("t",ranking_type);
		paramsDic.Add("p",pag+"");
		God.connection.postUrl(Connection.precioUrl + "ranking.php", paramsDic, callback, 3);
	}
}
