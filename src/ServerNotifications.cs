/*
 * Connects the app to the OneSignal push service and to the game server for notifications. Start
 * initialises OneSignal; configurePushNotifications then asks for the player and push ids,
 * registers them with the game server and fetches the device record, while also reading the
 * player's tags. The ids, tags and device record live in static fields shared by all instances.
 * Outgoing calls to OneSignal's REST endpoints are built as JSON strings by hand and sent through
 * sendServerCommunication; sendNotificationToUser targets another player by push id.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

public class ServerNotifications : MonoBehaviour
{
    /// <summary>
    /// Static, so values last for the whole run and every instance sees the same ids.
    /// </summary>
    static string userID = string.Empty;
    static string pushToken = string.Empty;
    static string APP_ID = "YOUR_ONESIGNAL_APP_ID";
    static string GOOGLE_CLOUD_PROJECT = "YOUR_GOOGLE_PROJECT_NUMBER";
    /// <summary>
    /// Null until getDeviceInfo gets a successful reply; trackOnSessionStarted does nothing before
    /// that.
    /// </summary>
    static PushDevice deviceInfo;

    static Dictionary<string, string> userTags;

    // Use this for app initialization
    void Start()
    {
        // Incoming notifications are routed to HandleNotification.
        OneSignal.Init(APP_ID, GOOGLE_CLOUD_PROJECT, HandleNotification);
    }

    public void configurePushNotifications()
    {
        // Both requests are asynchronous; the ids and tags arrive later in OnGetIds and
        // OnGetUserTags.
        OneSignal.GetIdsAvailable(OnGetIds);
        OneSignal.GetTags(OnGetUserTags);
    }

    void OnGetIds(string us_id, string push_to)
    {
        ServerNotifications.userID = us_id;
        ServerNotifications.pushToken = push_to;

        // The game server is told about the ids only when OneSignal returned a player id; its
        // reply is ignored.
        if (!string.IsNullOrEmpty(userID)) {
            Dictionary<string, string> postData = new Dictionary<string, string>();
            postData.Add("t", "init");
            postData.Add("notId", ServerNotifications.userID);
            postData.Add("pushToken", ServerNotifications.pushToken);

            God.connection.postUrl(Connection.precioUrl + "notifications.php", postData, (string text, bool success) => {

            });
        }

        // Called even with an empty id; getDeviceInfo returns early in that case.
        this.getDeviceInfo();
    }

    void OnGetUserTags(Dictionary<string, object> tags)
    {
        // Replaces any earlier tags; values are stored as their ToString text.
        ServerNotifications.userTags = new Dictionary<string, string>();
        foreach (var pair in tags) {
            ServerNotifications.userTags.Add(pair.Key, pair.Value.ToString());
        }
    }
    // Called when your app is in focus and a notification is recieved.
    // The name of the method can be anything as long as the signature matches.
    // Method must be static or this object should be marked as DontDestroyOnLoad
    void HandleNotification(string message, Dictionary<string, object> additionalData, bool isActive)
    {
        Debug.Log("NEW NOTIFICATION!!!!");
        foreach (string key in additionalData.Keys) {
            Debug.Log(key + " -> " + additionalData[key].ToString());
        }
        // Reloads the home screen and chat messages so the new content appears without user
        // action.
        God.ui.home.carga();
        God.chats.RefreshMessages();
        
    }
    
    public void sendNotificationToUser(string receiverID, string title, string text, Dictionary<string, string> extra)
    {
        if (string.IsNullOrEmpty(receiverID)) {
            return;
        }

        string endpoint = "https://gamethrive.com/api/v1/notifications";

        // Title and text are locale keys resolved here; the message is sent to all listed platform
        // types and addressed to one player id. The object is left open so the optional data block
        // can be added.
        string json = "{\"app_id\": \"" + APP_ID + "\",\"isAndroid\": true,\"isIos\": true,\"isWP\": true,\"isAdm\": true,\"headings\": { \"en\": \"" + LocaleManager.getLiteral(title) + "\" },\"contents\": { \"en\": \"" + LocaleManager.getLiteral(text) + "\" },\"include_player_ids\": [\"" + receiverID + "\"]";

        if (extra != null && extra.Count > 0) {
            json += ",\"data\": {";
            // Counter that puts a comma before every pair but the first; for extra {a:1, b:2} this
            // adds ,"data": {"a":"1","b":"2"}.
            int i = 0;
            foreach (var pair in extra) {
                if (i > 0) {
                    json += ",";
                }

                json += "\"" + pair.Key + "\":\"" + pair.Value + "\"";
                i++;
            }
            json += "}";
        }

        // Closes the top-level object on both paths.
        json += "}";

        this.sendServerCommunication(endpoint, json, "POST", (string txt, bool success) => { });
    }

    public void trackOnPurchase(double price)
    {
        if (string.IsNullOrEmpty(ServerNotifications.userID)) {
            return;
        }

        string endpoint = "https://onesignal.com/api/v1/players/" + ServerNotifications.userID + "/on_purchase";
        // The price is written as a bare JSON number.
        string json = "{ \"price\": " + price + " }";

        this.sendServerCommunication(endpoint, json, "POST", null);

    }

    public void sendTag(string key, string value)
    {
        OneSignal.SendTag(key, value);
    }

    void trackOnSessionStarted()
    {
        if (string.IsNullOrEmpty(ServerNotifications.userID)) {
            return;
        }

        // Both the player id and the fetched device record are needed to build the session body.
        if (ServerNotifications.deviceInfo == null) {
            return;
        }

        string endpoint = "https://onesignal.com/api/v1/players/" + ServerNotifications.userID + "/on_session";
        string json = "{\"identifier\": \"" + ServerNotifications.deviceInfo.identifier + "\",\"language\": \"" + ServerNotifications.deviceInfo.language + "\",\"timezone\": " + ServerNotifications.deviceInfo.timezone + ",\"ad_id\": \"" + ServerNotifications.deviceInfo.ad_id + "\",\"game_version\": \"" + ServerNotifications.deviceInfo.game_version + "\",\"device_model\": \"" + ServerNotifications.deviceInfo.device_model + "\"}";

        this.sendServerCommunication(endpoint, json, "POST", null);
    }

    void getDeviceInfo()
    {
        if (string.IsNullOrEmpty(ServerNotifications.userID)) {
            return;
        }

        string endpoint = "https://onesignal.com/api/v1/players/" + ServerNotifications.userID;

        // An empty body is sent with the GET.
        this.sendServerCommunication(endpoint, string.Empty, "GET", (response, success) => {
            if (success) {
                ServerNotifications.deviceInfo = God.gameStates.LoadStateFromJson<PushDevice>(response);
            }
            else {
                Debug.Log("getDeviceInfo fail");
            }
        });
    }

    void sendServerCommunication(string endpoint, string jsonText, string httpAction, Connection.GeneralCallback callback)
    {
        // Wraps the raw JSON request so callers may pass a null callback.
        God.connection.rawJsonUrl(endpoint, jsonText, httpAction, (text, success) =>{
            if (callback != null) {
                callback(text, success);
            }
        });
    }

}

/// <summary>
/// Mirrors the player record returned by OneSignal and parsed in getDeviceInfo; only some fields
/// are used for the session report.
/// </summary>
public class PushDevice
{
    public string identifier = string.Empty;
    public int session_count;
    public string language = string.Empty;
    public int timezone;

    public int device_type;
    public string game_version = string.Empty;
    public string device_os = string.Empty;
    public string device_model = string.Empty;
    public string ad_id = string.Empty;

    public string amount_spent = string.Empty;
    public int created_at;
    public int last_active;
    public int badge_count;

    public string invalid_identifier = string.Empty;

    public Dictionary<string, string> tags;

    public PushDevice()
    {

    }
}
