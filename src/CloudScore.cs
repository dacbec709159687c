/*
 * Submits player scores and fetches friend leaderboards through HTTP GET requests to
 * GlobalScoresURL, and saves, loads and resolves one cloud-save string through
 * RenmetraCloudSaveURL. A score is first stored encrypted in Keys under a per-game key. That
 * pending copy is deleted only once the server answers "true", so the repeating SendPendingScore
 * can resend it. Requests run as coroutines on the component that Start publishes as the static
 * instance, and they need FacebookCore to report a login. Cloud saves keep a version counter in
 * PlayerPrefs that successful saves increment and conflict-free loads overwrite.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class CloudScore : MonoBehaviour
{
	
	/// <summary>
	/// Each entry is a game identifier. The index parameter of the score methods selects one, while
	/// the cloud-save methods always use entry 0.
	/// </summary>
	public string[] RenmetraGameID;
	public static List<FBprofile> m_GlobalScores = new List<FBprofile>();
	/// <summary>
	/// Friends accumulate here across calls and indices, because nothing in this class clears the
	/// list.
	/// </summary>
	public static List<FBprofile> m_FriendScores = new List<FBprofile>();
	public int globalScoresPage = 0;
	public string GlobalScoresURL = "http://cloudsave.game-scores.example/scores.php";
	public string RenmetraCloudSaveURL = "http://cloudsave.game-scores.example/do.php";
	public int globalScoresResults = 100;
	public string CloudSaveSecret = "CLOUD_SAVE_SECRET_PLACEHOLDER";
	public delegate void OnFriendsScoresLoaded(bool ok);
	public delegate void OnGlobalScoresLoaded(bool ok);
	public delegate void OnScoreSent(bool ok);
	public delegate void OnCloudDataLoaded(string data, bool conflict);
	public static CloudScore instance;
	/// <summary>
	/// Set to 2 in Start and counted down each time the last game ID still has a pending score; at
	/// zero the retry loop is cancelled.
	/// </summary>
	int timeOut;

	public static CloudScore GetInstance()
	{
		return instance;
	}

	void Awake()
	{
		
	}


	// Use this for initialization
	public virtual void Start()
	{
		instance = this;
		timeOut = 2;
		// Retries pending scores every 2 seconds, starting 1 second after Start.
		InvokeRepeating("SendPendingScore", 1f, 2f);
	}
	

	private void SendPendingScore()
	{
		// With one game ID and a score that is never accepted, calls take timeOut from 2 to 1 to
		// 0. The third call cancels future invocations but still runs its own loop once more.
		if (timeOut == 0) {
			CancelInvoke("SendPendingScore");
		}
		 
		if ((FacebookCore.GetInstance() != null) && FacebookCore.GetInstance().isLoggedIn())
		{
			for (int i = 0; i < RenmetraGameID.Length; i++) {
				string score = Keys.GetString("Social_Cloud_Score_to_send_" + RenmetraGameID[i], string.Empty);
				if (score != string.Empty)
				{
					// The stored value is decrypted with the same key SendScore encrypts with, and
					// int.Parse throws if the result is not an integer.
					int iScore = int.Parse(EncDec.Decrypt(score, "SCORE_ENCRYPTION_KEY_PLACEHOLDER"));
					// SendScore rewrites the same pending entry and starts the upload; only a
					// "true" reply removes it.
					SendScore(iScore, i);
					if (i == RenmetraGameID.Length - 1) {
						timeOut --;
					}
				}
			}

		}
			
	}

	/// <summary>
	/// Returns 0 when there is no FacebookCore, no profile, no score stored for index, or a stored
	/// string that does not parse as an int.
	/// </summary>
	public int GetMyCloudScore(int index = 0)
	{
		if ((FacebookCore.GetInstance() != null) && (FacebookCore.GetInstance().me!= null) && FacebookCore.GetInstance().me.scores.ContainsKey(index))
		{
			int iScore;
			bool success = int.TryParse(FacebookCore.GetInstance().me.scores[index], out iScore);
			if (success)
				return iScore;
		}

		return 0;
	}
	
	public void LoadFriendScores(string[] friends, int index = 0, OnFriendsScoresLoaded callback = null)
	{
		if (!FacebookCore.GetInstance().isLoggedIn())
		{
			if (callback != null)
				callback(false);
			return;
		}
		
		StartCoroutine(LoadFriendsScoresAsync(friends, index, callback));
	}
	
	
	private IEnumerator LoadFriendsScoresAsync(string[] friends, int index = 0, OnFriendsScoresLoaded callback = null)
	{
		string sFriends;
		if (friends == null || friends.Length == 0)
		{
			sFriends = string.Empty;
		}
		else
		{
			// For friends {"12","34"} the query gets fr=12,34, and a null or empty array sends an
			// empty fr value.
			sFriends = string.Join(",", friends);
		}
		
		string url = GlobalScoresURL + "?a=lf&";
		url += "g=" + RenmetraGameID[index]  + "&";
		url += "i=" + FacebookCore.GetInstance().me.id + "&";
		url += "fr=" + sFriends + "&";
		url += "p=" + globalScoresPage.ToString() + "&";
		url += "li=" + globalScoresResults.ToString();
		
		
		WWW www = new WWW(url);
		yield return www;
		
		LoadFriendsScoreCallback(www.text, index, callback);
	}
	
	/// <summary>
	/// Expects a JSON object with string fields userScore and userRank, plus an array data whose
	/// entries hold a user object (id, name) and a string score. If parsing fails, the callback
	/// gets false and nothing changes. Otherwise the player's score and rank are updated, each
	/// friend is merged into m_FriendScores and the raw text is cached per game ID.
	/// </summary>
	void LoadFriendsScoreCallback (string text, int index = 0, OnFriendsScoresLoaded callback = null) {
		bool json_success = false;
		Dictionary<string,object> dict = (Dictionary<string,object>) JsonParser.JsonDecode (text, ref json_success);
		if (!json_success) {
			if (callback != null)
				callback(false);
			return;
		}
		FacebookCore.GetInstance().me.scores[index] = (string) dict["userScore"];
		FacebookCore.GetInstance().me.rank = int.Parse((string) dict["userRank"]);
		ArrayList users = (ArrayList) dict["data"];
		
		for(int k=0; k < users.Count; ++k){
			Dictionary<string,object> entry = (Dictionary<string,object>) users[k];
			Dictionary<string,object> user = (Dictionary<string,object>) entry["user"];
			string uid = (string) user["id"];
			string name = (string) user["name"];
			name = SocialUtil.DecodeHtmlChars(name);
			string score = (string) entry["score"];
			int pos;
			// Matching is by trimmed, lower-cased id, so an existing friend only has the score
			// slot for this index replaced instead of being added twice.
			if (UserExists(uid, out pos) && pos != -1)
			{
				m_FriendScores[pos].scores[index] = score;
			}
			else
			{
				FBprofile friend = FBprofile.FBfriend(uid, name);
				friend.scores[index] = score;
				m_FriendScores.Add(friend);
			}
		}
		// The game ID is appended directly to the key name with no separator.
		Keys.SetString("Social_CloudScore_Friends_Cache" + RenmetraGameID[index], text);
		Keys.Save();
		
		if (callback != null)
			callback(true);
	}
	
	/// <summary>
	/// Linear search; pos stays -1 when no friend matches.
	/// </summary>
	private bool UserExists(string id, out int pos)
	{
		pos = -1;
		if (m_FriendScores.Count == 0)
		{
			return false;
		}
		
		for (int k = 0; k < m_FriendScores.Count; k++)
		{
			if (m_FriendScores[k].id.Trim().ToLower() == id.Trim().ToLower())
			{
				pos = k;
				return true;
			}
		}
		return false;
		
	}
	
	public void SendScore(int score, int index = 0, OnScoreSent callback = null)
	{
		// Negative scores become 0, so -5 is stored and sent as 0.
		score = Mathf.Clamp(score, 0, int.MaxValue);
		// Written before the login check, so a score made while logged out survives and
		// SendPendingScore picks it up later.
		Keys.SetString("Social_Cloud_Score_to_send_" + RenmetraGameID[index], EncDec.Encrypt(score.ToString(), "SCORE_ENCRYPTION_KEY_PLACEHOLDER"));
		
		
		if ((FacebookCore.GetInstance() == null) || !FacebookCore.GetInstance().isLoggedIn() || (FacebookCore.GetInstance().me == null))
		{
			
			if (callback != null)
			{
				callback(false);
			}
			return;
		}
		
		
		StartCoroutine(SendScoreAsync(score, index, callback));
	}
	
	private IEnumerator SendScoreAsync(int score, int index = 0, OnScoreSent callback = null)
	{
		string url = GlobalScoresURL + "?a=s&";
		url += "g=" + RenmetraGameID[index] + "&";
		url += "i=" + FacebookCore.GetInstance().me.id + "&";
		url += "n=" + WWW.EscapeURL(FacebookCore.GetInstance().me.name) + "&";
		url += "d="+ score + "&";
		// The hash covers the score and CloudSaveSecret joined by an underscore; a score of 150
		// hashes the text "150_" followed by the secret.
		url += "h="+ SocialUtil.Md5Sum(score + "_" + CloudSaveSecret);
		
		WWW www = new WWW(url);
		yield return www;
		// Any reply other than exactly "true", including a failed request, leaves the pending
		// entry for the next retry.
		if (www.text == "true")
		{
			Keys.DeleteKey("Social_Cloud_Score_to_send_" + RenmetraGameID[index]);
			
			if (callback != null)
			{
				callback(true);
			}
		}
		else if (callback != null)
		{
			callback(false);
		}
	}
	/** Save in cloud */
	public void SaveToCloud(string data)
	{
		if ((FacebookCore.GetInstance() == null) || !FacebookCore.GetInstance().isLoggedIn() || (FacebookCore.GetInstance().me == null))
		{
			return;
		}
		StartCoroutine(SaveToCloudAsync(data));
	}
	
	private IEnumerator SaveToCloudAsync(string data)
	{
		// The next version is the stored one plus one, so the first save sends v=1.
		int version = PlayerPrefs.GetInt("CloudSaveVersionControl", 0);
		version++;
		string url = RenmetraCloudSaveURL + "?a=s&";
		url += "g=" + RenmetraGameID[0] + "&";
		url += "i=" + FB.UserId + "&";
		url += "v=" + version + "&";
		url += "d=" + WWW.EscapeURL(data) + "&";
		url += "h="+ SocialUtil.Md5Sum(data + "_" + CloudSaveSecret);
		
		WWW www = new WWW(url);
		yield return www;
		// The version is stored whenever the transport succeeds, whatever the server's reply body
		// says.
		if (www.error == null)
		{
			PlayerPrefs.SetInt("CloudSaveVersionControl", version);
			PlayerPrefs.Save();
		}
	}
	
	public void LoadFromCloud(OnCloudDataLoaded callback)
	{
		if ((FacebookCore.GetInstance() == null) || !FacebookCore.GetInstance().isLoggedIn() || (FacebookCore.GetInstance().me == null))
		{
			if (callback != null)
			{
				callback(string.Empty, false);
			}
			return;
		}
		StartCoroutine(LoadFromCloudAsync(callback));
	}
	
	private IEnumerator LoadFromCloudAsync(OnCloudDataLoaded callback)
	{
		string url = RenmetraCloudSaveURL + "?a=l&";
		url += "g=" + RenmetraGameID[0] + "&";
		url += "i=" + FB.UserId;
		
		WWW www = new WWW(url);
		yield return www;
		// The callback runs only when the reply parses to an object whose found field is true. An
		// error, a "false" reply or found being false ends without calling it.
		if (www.error == null && www.text != "false")
		{
			object result = JsonParser.JsonDecode(www.text);

			if (result is Dictionary<string, object>)
			{
				Dictionary<string, object> hash = (Dictionary<string, object>)result;
				bool found = bool.Parse(hash["found"].ToString());
				if (found)
				{
					bool conflict = bool.Parse(hash["conflict"].ToString());
					// Only a conflict-free load adopts the server's version; on conflict the local
					// counter is kept and the conflict flag goes to the caller.
					if (!conflict)
					{
						PlayerPrefs.SetInt("CloudSaveVersionControl", int.Parse(hash["version"].ToString()));
						PlayerPrefs.Save(); 
					}
					callback(hash["data1"].ToString(), conflict);
				}
				
			}
		}
	}
	
	/// <summary>
	/// Sends a=r with the data and its hash. Unlike SaveToCloud, it neither sends nor updates the
	/// version, and the reply is ignored.
	/// </summary>
	public void ResolveToCloud(string data)
	{
		if ((FacebookCore.GetInstance() == null) || !FacebookCore.GetInstance().isLoggedIn() || (FacebookCore.GetInstance().me == null))
		{
			return;
		}
		StartCoroutine(ResolveToCloudAsync(data));
	}
	
	private IEnumerator ResolveToCloudAsync(string data)
	{
		string url = RenmetraCloudSaveURL + "?a=r&";
		url += "g=" + RenmetraGameID[0] + "&";
		url += "i=" + FB.UserId + "&";
		url += "d=" + WWW.EscapeURL(data) + "&";
		url += "h="+ SocialUtil.Md5Sum(data + "_" + CloudSaveSecret);
		WWW www = new WWW(url);
		yield return www;
	}
}
