// Stand-in for the OneSignal Unity SDK 1.x (global OneSignal): no push service; the host (play/'s `push`) delivers
// a notification through Deliver. The player id and push token are derived from the device folder
// (Application.persistentDataPath), so they stay the same for a device; tags are kept in memory per player id.
// Everything it is asked to do prints.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class OneSignal
{
    public delegate void NotificationReceived(string message, Dictionary<string, object> additionalData, bool isActive);
    public delegate void IdsAvailable(string playerID, string pushToken);
    public delegate void TagsReceived(Dictionary<string, object> tags);

    static NotificationReceived notificationDelegate;
    static readonly Dictionary<string, Dictionary<string, object>> tagsByPlayer = new Dictionary<string, Dictionary<string, object>>();

    public static void Init(string appId, string googleProjectNumber, NotificationReceived inNotificationDelegate, bool autoRegister = true)
    {
        notificationDelegate = inNotificationDelegate;
        Console.WriteLine("[OneSignal] Init app " + appId + " project " + googleProjectNumber + " player " + PlayerId());
    }

    /// <summary>Host side of the push service: delivers a notification with this text to the running game.</summary>
    public static void Deliver(string message)
    {
        Console.WriteLine("[OneSignal] push: " + message);
        if (notificationDelegate != null) notificationDelegate(message, new Dictionary<string, object>(), true);
    }

    public static void GetIdsAvailable(IdsAvailable inIdsAvailableDelegate)
    {
        string id = PlayerId();
        if (inIdsAvailableDelegate != null) inIdsAvailableDelegate(id, "push-" + Hash("push:" + id).ToString("N"));
    }

    public static void GetTags(TagsReceived inTagsReceivedDelegate)
    {
        if (inTagsReceivedDelegate != null) inTagsReceivedDelegate(new Dictionary<string, object>(Tags()));
    }

    public static void SendTag(string tagName, string tagValue)
    {
        Tags()[tagName] = tagValue;
        Console.WriteLine("[OneSignal] tag " + tagName + " = " + tagValue);
    }

    static Dictionary<string, object> Tags()
    {
        string id = PlayerId();
        Dictionary<string, object> tags;
        if (!tagsByPlayer.TryGetValue(id, out tags)) tagsByPlayer[id] = tags = new Dictionary<string, object>();
        return tags;
    }

    static string PlayerId()
    {
        return Hash(Path.GetFullPath(Application.persistentDataPath)).ToString("D");
    }

    static Guid Hash(string text)
    {
        return new Guid(MD5.HashData(Encoding.UTF8.GetBytes(text)));
    }
}
