/*
 * Wraps the Facebook SDK for login, feed posts, app requests for lives and matches, and loading
 * the player's taggable friends. Login completion arrives through onStartSessionLogin, which only
 * raises flags and fires the one-shot caller callback; Update then copies the logged-in user's id
 * and picture into God.Perfil on a later frame. Each sharing or request method first checks
 * FB.IsLoggedIn and, if the user is not logged in, starts a login instead of sending, so the
 * caller must try again after login. Request results are reported through
 * Connection.GeneralCallback as the raw response text plus a success flag. The small classes at
 * the end mirror the JSON returned for taggable friends.
 */
using UnityEngine;
using System.Collections.Generic;


using Facebook;

public class FacebookPJusto : FacebookCore
{
    /// <summary>
    /// Replaced as a whole by getTaggableFriends; null until the first response arrives, and set to
    /// an empty list when the response cannot be parsed.
    /// </summary>
    public List<FacebookTaggableFriend> taggableFriends;

    /// <summary>
    /// Request type names for app requests; the new-match one is what sendFriendNewMatch passes to
    /// sendFriendRequest.
    /// </summary>
    public static string RequestTypeFriendMatchCall = "friend_match_call";
    public static string RequestTypeNewFriendMatch = "new_friend_match";
    public static string RequestTypeAskForLives = "ask_for_lives";
    public static string RequestTypeGiveLives = "give_lives";

    public delegate void _callbackLogin(bool result);

    public bool useTestFacebook = false;

    public string fakeFacebookId = string.Empty;
    public GameObject winPhoneFace = null;
    public MonoBehaviour winPhoneGui = null;

    /// <summary>
    /// Holds the callback from the last LoginFB call; onStartSessionLogin calls it once and clears
    /// it, so a later login result does not call it again.
    /// </summary>
    _callbackLogin callback = null;

    protected override void Awake()
    {
        base.Awake();
        // Subscribes to the static login event so the profile refresh also runs for logins not
        // started through LoginFB.
        FacebookCore.eventOnFacebookLoggedIn += this.onStartSessionLogin;
    }

    public void Start()
    {
        
    }

    #region My Login / Load
    public void LoginFB(_callbackLogin callback)
    {
        this.callback = callback;
        // Asks for the public profile and friend list permissions and routes the result to
        // onStartSessionLogin.
        this.Login("public_profile,user_friends", this.onStartSessionLogin);
    }

    private void forceFakeFacebook()
    {
    }
    #endregion

    #region feed
    public void feed(string title, string text, Connection.GeneralCallback callback)
    {
        // When not logged in, only a login is started; nothing is posted and the callback is not
        // called.
        if (!FB.IsLoggedIn) {
            this.LoginFB(null);
        }
        else {
            // Success is reported as an empty Error on the result, and the raw response text is
            // passed through.
            FB.Feed(string.Empty, Connection.precioUrl + "web/index.php", title, text, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, null, delegate(FBResult result) {
                if (callback != null) {
                    callback(result.Text, string.IsNullOrEmpty(result.Error));
                }
            });
        }
    }


    #endregion

    #region update
    public void Update()
    {
        if (this.facebookProfileNeedsRefresh) {
            // The flag is cleared before the work so the refresh runs once per login result, even
            // if the code below throws.
            this.facebookProfileNeedsRefresh = false;
            if (this.facebookLoginResult && !string.IsNullOrEmpty(this.me.id)) {
                try {
                    God.Perfil.FacebookID = this.me.id;
                    // Setting Image on the profile starts its own fetch of the picture into the
                    // profile's texture.
                    God.Perfil.Image = this.me.picture;

                    if (this.loginWithUserAction) {
                        this.loginWithUserAction = false;
                    }

                    // A separate fetch stores the same picture as a texture on the Facebook user
                    // object.
                    God.connection.fetchImage(this.me.picture, (theTexture, success) => {
                        this.me.photo = theTexture;
                    });
                }
                catch (UnityException ex)
                {
                    Debug.Log("Exception facebook.onStartSessionLogin");
                    Debug.Log(ex.Message);
                    Debug.Log(ex.StackTrace);
                }
            }

        }
    }
    #endregion

    #region afterLogin
    private void onStartSessionLogin(bool res)
    {
        // Only flags are set here; the profile copy happens later in Update.
        this.facebookProfileNeedsRefresh = true;
        this.facebookLoginResult = res;

        if (this.callback != null) {
            this.callback(res);
            this.callback = null;
        }
        // Friends are requested after every login result, including a failed one.
        this.getTaggableFriends();
    }

    protected override void OnLoggedIn(OnFacebookLoggedIn callback)
    {
        base.OnLoggedIn(callback);

        string sentId = PlayerPrefs.GetString("INVITATION_SENT", string.Empty);

        if (sentId == string.Empty) {
            return;
        }
    }
    #endregion afterLogin

    #region requets

    public void sendFriendNewMatch(string friend)
    {
        string title = LocaleManager.getLiteral("_fb_request_friend_match_title");
        string text = LocaleManager.getLiteral("_fb_request_friend_match_text");

        this.sendFriendRequest(new string[]{ friend }, title, text, FacebookPJusto.RequestTypeNewFriendMatch, null);
    }

    public void sendFriendRequest(string[] friendIds, string title, string text, string type, Connection.GeneralCallback callback)
    {
        if (!FB.IsLoggedIn) {
            this.LoginFB(null);
        }
        else {
            // Limits the dialog to one recipient and passes the request type in the data argument.
            FB.AppRequest(text, friendIds, null, null, 1, type, title, delegate(FBResult result) {
                if (callback != null) {
                    callback(result.Text, string.IsNullOrEmpty(result.Error));
                }
            });
        }
    }

    public void sendLife(string facebook_id, Connection.GeneralCallback callback)
    {
        if (!FB.IsLoggedIn) {
            this.LoginFB(null);
            return;
        }
        else {
            string message = LocaleManager.getLiteral("send_new_life_text", "name", God.Perfil.Name);
            // An empty id leaves the recipient list null, so the request is not tied to a specific
            // friend.
            string[] to = (!string.IsNullOrEmpty(facebook_id)) ? new string[]{ facebook_id } : null;

            FB.AppRequest(message, to, null, null, 1, "life", "New life", delegate(FBResult result) {
                FacebookRequestResponse res = God.gameStates.LoadStateFromJson<FacebookRequestResponse>(result.Text);
                bool success = false;
                // Success needs both no error and a response that was not cancelled, so closing
                // the dialog counts as a failure.
                if (string.IsNullOrEmpty(result.Error) && !res.cancelled) {
                    success = true;
                }

                if (callback != null) {
                    callback(result.Text, success);
                }
            });
        }
    }

    public void askForLife(string facebook_id, Connection.GeneralCallback callback)
    {
        if (!FB.IsLoggedIn) {
            this.LoginFB(null);
            return;
        }
        else {
            string message = LocaleManager.getLiteral("ask_for_new_life", "name", God.Perfil.Name);
            string[] to = (!string.IsNullOrEmpty(facebook_id)) ? new string[]{ facebook_id } : null;

            // Unlike sendLife, no recipient limit is passed.
            FB.AppRequest(message, to, null, null, null, "ask_life", "New life", delegate(FBResult result) {
                FacebookRequestResponse res = God.gameStates.LoadStateFromJson<FacebookRequestResponse>(result.Text);
                bool success = false;
                if (string.IsNullOrEmpty(result.Error) && !res.cancelled) {
                    success = true;

                    string receivers = string.Empty;
                    string link = string.Empty;
                    foreach (string receiver in res.to) {
                        receivers += receiver + ",";
                        link += res.request + "_" + receiver + ",";
                    }
                }

                if (callback != null) {
                    callback(result.Text, success);
                }
            });

        }
    }
    #endregion requets

    //INVITAR
    void CheckFriendInvites()
    {

    }

    public void Invite()
    {
    }

    public void getTaggableFriends()
    {
        // Asks the Graph API for the friends the user can tag; the response is handled later in
        // the delegate.
        FB.API("/me/taggable_friends", HttpMethod.GET, delegate(FBResult res) {
            Debug.Log("res: " + res);
            try {
                FacebookTaggableFriendQueryResult query_result = Utils.GetFromJson<FacebookTaggableFriendQueryResult>(res.Text);
                if (query_result != null) {
                    this.taggableFriends = query_result.data;
                }
                else {
                    this.taggableFriends = new List<FacebookTaggableFriend>();
                }
            }
            catch (UnityException ex)
            {
                // Only Unity exceptions are caught here; the previous list is kept and the raw
                // text is logged.
                Debug.LogError(ex.Message);
                Debug.LogError(ex.StackTrace);
                Debug.Log(res.Text);
            }
        });
    }
}

#region Taggable Friends
/// <summary>
/// Top-level shape of the taggable friends response, holding the friend list under data.
/// </summary>
public class FacebookTaggableFriendQueryResult
{
    public List<FacebookTaggableFriend> data;

    public FacebookTaggableFriendQueryResult() { }
}

public class FacebookTaggableFriend
{
    public string id;
    public string name;
    public FacebookTaggableFriendPicture picture;

    public FacebookTaggableFriend() { }

    /// <summary>
    /// Builds a friend entry with an int id derived from the Facebook string id, level fixed at 1
    /// and the picture URL; picture and picture.data must be present or this throws. The original
    /// string id is kept in id_request_fb for requests.
    /// </summary>
    public Camigo convertToCAmigo()
    {
        return new Camigo() {
            id = id.GenerateIntFromString(),
            nombre = name,
            nivel = 1,
            url = this.picture.data.url,
            id_request_fb = this.id
        };
    }
}

public class FacebookTaggableFriendPicture
{
    public FacebookTaggableFriendPictureData data;
    public FacebookTaggableFriendPicture() { }
}

/// <summary>
/// Picture details nested under picture.data; only url is read by convertToCAmigo.
/// </summary>
public class FacebookTaggableFriendPictureData
{
    public bool is_silhouette;
    public string url;

    public FacebookTaggableFriendPictureData() { }
}


#endregion
