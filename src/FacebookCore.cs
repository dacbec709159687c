using UnityEngine;

using Facebook;

public delegate void OnFacebookLoggedIn(bool success);

/// <summary>
/// Facebook sign-in for the game (FacebookPJusto builds on it). Login signs in, loads the player
/// with their friends into me, then OnLoggedIn raises eventOnFacebookLoggedIn and answers the
/// caller. A failed sign-in or profile load raises the event and answers with false.
/// </summary>
public class FacebookCore : MonoBehaviour
{
	private const string ME_QUERY = "/me?fields=id,name,picture,friends{id,name,picture}";

	private static FacebookCore instance;

	public static event OnFacebookLoggedIn eventOnFacebookLoggedIn;

	public FBprofile me = new FBprofile();

	protected bool facebookProfileNeedsRefresh;
	protected bool facebookLoginResult;
	protected bool loginWithUserAction;

	public static FacebookCore GetInstance()
	{
		return instance;
	}

	/// <summary>
	/// One FacebookCore per scene: listeners of an earlier one are dropped before the subclass
	/// adds its own. An SDK that resumes a saved session loads the player without a tap.
	/// </summary>
	protected virtual void Awake()
	{
		instance = this;
		eventOnFacebookLoggedIn = null;
		FB.Init(() => {
			if (FB.IsLoggedIn) {
				loadMe(null);
			}
		});
	}

	public bool isLoggedIn()
	{
		return FB.IsLoggedIn;
	}

	public void Login(string scope, OnFacebookLoggedIn callback)
	{
		loginWithUserAction = true;
		FB.Login(scope, (FBResult result) => {
			if (FB.IsLoggedIn) {
				loadMe(callback);
			}
			else {
				Debug.Log("Facebook login failed: " + result.Error);
				answer(false, callback);
			}
		});
	}

	private void loadMe(OnFacebookLoggedIn callback)
	{
		FB.API(ME_QUERY, HttpMethod.GET, (FBResult result) => {
			JSONObject j = new JSONObject(result.Text);
			if (!string.IsNullOrEmpty(result.Error) || j.getS("id") == null) {
				Debug.Log("Facebook profile failed: " + result.Error);
				answer(false, callback);
				return;
			}
			FBprofile profile = read(j);
			JSONObject friends = j.GetField("friends") != null ? j.GetField("friends").GetField("data") : null;
			if (friends != null && friends.list != null) {
				foreach (JSONObject f in friends.list) {
					profile.friends.Add(read(f));
				}
			}
			me = profile;
			OnLoggedIn(callback);
		});
	}

	// { "id", "name", "picture" : { "data" : { "url" } } }
	private static FBprofile read(JSONObject j)
	{
		FBprofile profile = FBprofile.FBfriend(j.getS("id"), j.getS("name"));
		JSONObject picture = j.GetField("picture");
		if (picture != null && picture.GetField("data") != null) {
			profile.picture = picture.GetField("data").getS("url");
		}
		return profile;
	}

	protected virtual void OnLoggedIn(OnFacebookLoggedIn callback)
	{
		answer(true, callback);
	}

	private void answer(bool success, OnFacebookLoggedIn callback)
	{
		if (eventOnFacebookLoggedIn != null) {
			eventOnFacebookLoggedIn(success);
		}
		if (callback != null) {
			callback(success);
		}
	}
}
