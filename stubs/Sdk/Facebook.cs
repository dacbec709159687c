// Stand-in for the Facebook SDK 6.x (global FB and FBResult, namespace Facebook): no network and no dialogs.
// Sign-in always succeeds as the test user the settings name: GAME_FB_ID, GAME_FB_NAME and GAME_FB_FRIENDS
// (comma list of "id:name"). Graph calls answer JSON built from those settings; pictures point at the game
// server stand-in's img/<id>.jpg (GAME_SERVER_URL). Feeds and requests print what they post.
// Like the SDK's cached token, the session is kept in the device folder (facebook_session.txt under
// Application.persistentDataPath): Init resumes it, Logout forgets it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using Facebook;
using UnityEngine;

namespace Facebook
{
    public enum HttpMethod { GET, POST, DELETE }
    public delegate void FacebookDelegate(FBResult result);
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
}

public class FBResult
{
    public FBResult(string text, string error = null) { Text = text; Error = error; }
    public string Text { get; private set; }
    public string Error { get; private set; }
}

public sealed class FB
{
    static string userName;
    static string[] scope = new string[0];
    static int serial;
    static readonly JsonSerializerOptions json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    public static bool IsInitialized { get; private set; }
    public static bool IsLoggedIn { get; private set; }
    public static string UserId { get; private set; } = string.Empty;
    public static string AccessToken { get; private set; } = string.Empty;
    public static string AppId { get; private set; } = string.Empty;

    static string Setting(string name, string def)
    {
        string v = Environment.GetEnvironmentVariable(name);
        return string.IsNullOrEmpty(v) ? def : v;
    }

    public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
    {
        Init(onInitComplete, string.Empty, onHideUnity, authResponse);
    }

    public static void Init(InitDelegate onInitComplete, string appId, HideUnityDelegate onHideUnity = null, string authResponse = null)
    {
        AppId = appId ?? string.Empty;
        IsInitialized = true;
        string[] saved = File.Exists(SessionFile()) ? File.ReadAllLines(SessionFile()) : new string[0];
        IsLoggedIn = saved.Length == 4;
        UserId = IsLoggedIn ? saved[0] : string.Empty;
        userName = IsLoggedIn ? saved[1] : string.Empty;
        FB.scope = IsLoggedIn ? saved[2].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries) : new string[0];
        AccessToken = IsLoggedIn ? saved[3] : string.Empty;
        Console.WriteLine("[FB] Init " + AppId + (IsLoggedIn ? " resuming " + UserId : string.Empty));
        if (onInitComplete != null) EngineHost.Create<InitAnswer>("FacebookInit").onInitComplete = onInitComplete;
    }

    /// <summary>The SDK's own object in the scene: init completes on a later frame, not inside FB.Init.</summary>
    class InitAnswer : MonoBehaviour
    {
        internal InitDelegate onInitComplete;

        void Update()
        {
            Destroy(gameObject);
            onInitComplete();
        }
    }

    public static void Login(string scope = "", FacebookDelegate callback = null)
    {
        UserId = Setting("GAME_FB_ID", "100001");
        userName = Setting("GAME_FB_NAME", "Facebook Tester");
        FB.scope = (scope ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToArray();
        // The token is only a local counter string, not one that Facebook's servers would accept.
        AccessToken = "token-" + UserId + "-" + (++serial);
        IsLoggedIn = true;
        Directory.CreateDirectory(Path.GetDirectoryName(SessionFile()));
        File.WriteAllLines(SessionFile(), new[] { UserId, userName, string.Join(",", FB.scope), AccessToken });
        Console.WriteLine("[FB] Login as " + UserId + " (" + userName + ") scope " + string.Join(",", FB.scope));
        Answer(callback, new Dictionary<string, object> { { "is_logged_in", true }, { "user_id", UserId }, { "access_token", AccessToken } });
    }

    public static void Logout()
    {
        Console.WriteLine("[FB] Logout " + UserId);
        IsLoggedIn = false;
        UserId = AccessToken = string.Empty;
        File.Delete(SessionFile());
    }

    static string SessionFile()
    {
        return Path.Combine(Path.GetFullPath(Application.persistentDataPath), "facebook_session.txt");
    }

    public static void API(string query, HttpMethod method, FacebookDelegate callback = null, Dictionary<string, string> formData = null)
    {
        if (!IsLoggedIn) {
            Fail(callback, "An active access token must be used to query information about the current user.", 2500);
            return;
        }
        string q = (query ?? string.Empty).TrimStart('/');
        string[] parts = q.Split('?');
        string[] path = parts[0].Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
        Dictionary<string, string> args = new Dictionary<string, string>();
        if (parts.Length > 1) {
            foreach (string kv in parts[1].Split('&')) {
                int eq = kv.IndexOf('=');
                if (eq > 0) args[kv.Substring(0, eq)] = Uri.UnescapeDataString(kv.Substring(eq + 1));
            }
        }
        args.TryGetValue("fields", out string fields);

        string id = path.Length == 0 ? null : path[0] == "me" ? UserId : path[0];
        // Only GET reads of the test user and the listed friends are answered. POST and DELETE,
        // which the Graph API carries out, get an error with code 100 here.
        if (id == null || !Users().ContainsKey(id) || method != HttpMethod.GET) {
            Fail(callback, "Unsupported " + method + " request: /" + parts[0], 100);
            return;
        }
        if (path.Length == 1) {
            Answer(callback, Node(id, fields ?? "id,name"));
            return;
        }
        switch (path.Length == 2 ? path[1] : string.Empty) {
            case "friends":
            case "taggable_friends":
            case "invitable_friends":
                Answer(callback, Edge(id == UserId ? fields ?? (path[1] == "friends" ? "id,name" : "id,name,picture") : null));
                return;
            case "picture":
                Answer(callback, Picture(id));
                return;
            case "permissions":
                if (id == UserId) {
                    // Every permission asked for at login is listed as granted, while the SDK
                    // reports a declined status for the ones the user turned down.
                    Answer(callback, new Dictionary<string, object> { { "data", scope.Select(p => new Dictionary<string, object> { { "permission", p }, { "status", "granted" } }).ToList() } });
                    return;
                }
                break;
        }
        Fail(callback, "Unknown path components: /" + string.Join("/", path.Skip(1)), 2500);
    }

    public static void Feed(string toId = "", string link = "", string linkName = "", string linkCaption = "", string linkDescription = "", string picture = "",
        string mediaSource = "", string actionName = "", string actionLink = "", string reference = "", Dictionary<string, string[]> properties = null, FacebookDelegate callback = null)
    {
        if (!IsLoggedIn) {
            Fail(callback, "Not logged in", 2500);
            return;
        }
        string postId = (string.IsNullOrEmpty(toId) ? UserId : toId) + "_" + (++serial);
        Console.WriteLine("[FB] Feed " + postId + " to " + (string.IsNullOrEmpty(toId) ? "own wall" : toId) + ": \"" + linkName + "\" \"" + linkCaption + "\" " + link
            + (string.IsNullOrEmpty(linkDescription) ? string.Empty : " \"" + linkDescription + "\"") + (string.IsNullOrEmpty(picture) ? string.Empty : " picture " + picture));
        Answer(callback, new Dictionary<string, object> { { "post_id", postId } });
    }

    public static void AppRequest(string message, string[] to = null, List<object> filters = null, string[] excludeIds = null, int? maxRecipients = null,
        string data = "", string title = "", FacebookDelegate callback = null)
    {
        if (!IsLoggedIn) {
            Fail(callback, "Not logged in", 2500);
            return;
        }
        // Without ids the friend selector would open: every friend not excluded is picked, up to maxRecipients.
        IEnumerable<string> chosen = to ?? Users().Keys.Where(k => k != UserId && (excludeIds == null || !excludeIds.Contains(k)));
        if (maxRecipients.HasValue) chosen = chosen.Take(maxRecipients.Value);
        List<string> receivers = chosen.ToList();
        string request = UserId + (++serial).ToString("D4");
        Console.WriteLine("[FB] AppRequest " + request + " \"" + title + "\" \"" + message + "\" data " + data + " to " + string.Join(",", receivers));
        Answer(callback, new Dictionary<string, object> { { "request", request }, { "to", receivers } });
    }

    // The test user first, then the friends, each id -> name.
    static Dictionary<string, string> Users()
    {
        Dictionary<string, string> users = new Dictionary<string, string> { { UserId, userName } };
        foreach (string f in Setting("GAME_FB_FRIENDS", string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)) {
            int c = f.IndexOf(':');
            string fid = (c < 0 ? f : f.Substring(0, c)).Trim();
            if (fid.Length > 0 && !users.ContainsKey(fid)) users[fid] = c < 0 ? fid : f.Substring(c + 1).Trim();
        }
        return users;
    }

    static Dictionary<string, object> Node(string id, string fields)
    {
        string name = Users()[id];
        Dictionary<string, object> node = new Dictionary<string, object>();
        foreach (string field in SplitFields(fields)) {
            int cut = field.IndexOfAny(new[] { '.', '{', '(' });
            string f = cut < 0 ? field : field.Substring(0, cut);
            // Fields other than these six are dropped without an error, including ones the Graph
            // API would return for a real user.
            switch (f) {
                case "id": node["id"] = id; break;
                case "name": node["name"] = name; break;
                case "first_name": node["first_name"] = name.Split(' ')[0]; break;
                case "last_name": node["last_name"] = name.Contains(' ') ? name.Substring(name.IndexOf(' ') + 1) : string.Empty; break;
                case "picture": node["picture"] = Picture(id); break;
                case "friends": if (id == UserId) node["friends"] = Edge(SubFields(field) ?? "id,name"); break;
            }
        }
        return node;
    }

    static Dictionary<string, object> Edge(string fields)
    {
        List<Dictionary<string, object>> list = fields == null ? new List<Dictionary<string, object>>()
            : Users().Keys.Where(k => k != UserId).Select(k => Node(k, fields)).ToList();
        return new Dictionary<string, object> { { "data", list }, { "summary", new Dictionary<string, object> { { "total_count", list.Count } } } };
    }

    static Dictionary<string, object> Picture(string id)
    {
        string url = Setting("GAME_SERVER_URL", "http://127.0.0.1:8085/") + "img/" + id + ".jpg";
        return new Dictionary<string, object> { { "data", new Dictionary<string, object> { { "is_silhouette", false }, { "url", url } } } };
    }

    // "id,name,friends.limit(5){id,name}" -> id | name | friends.limit(5){id,name}
    static List<string> SplitFields(string fields)
    {
        List<string> list = new List<string>();
        int depth = 0, start = 0;
        for (int i = 0; i <= fields.Length; i++) {
            if (i == fields.Length || (fields[i] == ',' && depth == 0)) {
                if (i > start) list.Add(fields.Substring(start, i - start).Trim());
                start = i + 1;
            }
            else if (fields[i] == '{' || fields[i] == '(') depth++;
            else if (fields[i] == '}' || fields[i] == ')') depth--;
        }
        return list;
    }

    // friends{id,name} or friends.fields(id,name) -> "id,name"
    static string SubFields(string field)
    {
        int b = field.IndexOf('{');
        if (b >= 0) return field.Substring(b + 1, field.Length - b - (field.EndsWith("}") ? 2 : 1));
        int f = field.IndexOf(".fields(");
        return f >= 0 ? field.Substring(f + 8, field.IndexOf(')', f) - f - 8) : null;
    }

    /// <summary>
    /// Every callback here runs synchronously, before Login, API, Feed or AppRequest return,
    /// whereas the SDK delivers its results later, after its dialog closes or its network request
    /// ends.
    /// </summary>
    static void Answer(FacebookDelegate callback, object result)
    {
        if (callback != null) callback(new FBResult(JsonSerializer.Serialize(result, json)));
    }

    static void Fail(FacebookDelegate callback, string message, int code)
    {
        string text = JsonSerializer.Serialize(new Dictionary<string, object> { { "error", new Dictionary<string, object> { { "message", message }, { "type", "OAuthException" }, { "code", code } } } }, json);
        Console.WriteLine("[FB] error: " + message);
        if (callback != null) callback(new FBResult(text, message));
    }
}
