/*
 * Wraps one or more ad video networks behind static calls. Start builds the platform list from a
 * comma-separated network string, hooks each platform's reward event to awardedVideoViewed and
 * keeps the object across scene loads. The availability checks first apply a per-zone cap of
 * MAX_VIDEOS_PER_HOUR views per MINUTES_UNTIL_NEW_VIDEOAVAILABLE minutes, stored in encrypted
 * player prefs, and then ask the platforms in list order. The show methods use the first platform
 * that is ready and record the view. Until Start runs the list is null, so availability checks
 * return false and show calls play nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class AdVideoManager : MonoBehaviour {

    public delegate void OnVideoViewed(string name, int n);

    public const int MAX_VIDEOS_PER_HOUR = 3;
    public const int MINUTES_UNTIL_NEW_VIDEOAVAILABLE = 60;

    /// <summary>
    /// Single slot for the pending reward handler. Each ShowAwardedVideo call replaces it, and
    /// passing null means the next reward is neither tracked nor forwarded.
    /// </summary>
    private static OnVideoViewed callback;

    private static string gameZoneVideo;

    /// <summary>
    /// Networks in priority order. Availability and show calls always take the first ready entry.
    /// </summary>
    private static List<AdVideoPlatform> plataformas;


    // Use this for initialization
    void Start()
    {
        DontDestroyOnLoad(this.gameObject);
        plataformas = new List<AdVideoPlatform>();

        string networkIds = "unityads";
        if (!string.IsNullOrEmpty(networkIds))
        {
            // Unknown ids fall through the switch and are ignored. Repeating an id adds that
            // network twice.
            string[] ids = networkIds.Split(",".ToCharArray());
            foreach (string id in ids)
            {
                switch (id)
                {
                    case "adcolony":
                        plataformas.Add(new AdVideoPlatformAdcolony());
                        break;
                    case "unityads":
                        plataformas.Add(new AdVideoPlatformUnityAds());
                        break;
                }
            }
        }

        foreach (AdVideoPlatform ap in plataformas)
        {
            // Every platform reports rewards through the same static handler, so whichever network
            // played the video reaches the current callback.
            ap.Init(awardedVideoViewed);
        }
    }

    void OnApplicationPause(bool pause)
    {
        if (plataformas == null)
        {
            return;
        }
        foreach (AdVideoPlatform ap in plataformas)
        {
            ap.onApplicationPause(pause);
        }
    }
    
    public static bool isAwardedVideoAvailable(string gameZone)
    {
        // revisa que el usuario no haya visto muchos AVs
        if (!userCanSeeVideo(gameZone))
        {
            return false;
        }

        if (plataformas == null)
        {
            return false;
        }
        foreach (AdVideoPlatform ap in plataformas)
        {
            if (ap.isRewardedVideoAvailable())
            {
                return true;
            }
        }
        return false;
    }

    public static bool isInterstitialVideoAvailable(string gameZone)
    {
        // revisa que el usuario no haya visto muchos AVs
        if (!userCanSeeVideo(gameZone))
        {
            return false;
        }
        if (plataformas == null)
        {
            return false;
        }
        foreach (AdVideoPlatform ap in plataformas)
        {
            if (ap.isAdVideoAvailable())
            {
                return true;
            }
        }
        return false;
    }

    public static void ShowAwardedVideo(string gameZone, OnVideoViewed _callb = null)
    {
        // The handler is stored before the null check, so it is replaced even when no platform
        // exists yet and nothing plays.
        callback = _callb;
        if (plataformas == null)
        {
            return;
        }
        foreach (AdVideoPlatform ap in plataformas)
        {
            if (ap.isRewardedVideoAvailable())
            {
                Tracker.trackVideos("viewed", gameZone);
                // The view is counted before the ad plays, so an ad that is closed early still
                // uses one of the zone's slots.
                registerVideoShown(gameZone);
                ap.showRewardedVideo();
                return;
            }
        }
    }

    public static void ShowInterstitialVideo(string gameZone)
    {
        if (plataformas == null)
        {
            return;
        }
        foreach (AdVideoPlatform ap in plataformas)
        {
            if (ap.isAdVideoAvailable())
            {
                Tracker.trackVideos("interstitial", gameZone);
                registerVideoShown(gameZone);
                ap.showAdVideo();
                return;
            }
        }
    }

    /// <summary>
    /// Called by the platforms when a rewarded video completes. Nothing is tracked unless
    /// ShowAwardedVideo left a handler.
    /// </summary>
    public static void awardedVideoViewed(string name, int num)
    {
        if (callback != null)
        {
            Tracker.trackVideos("awarded", name);
            callback(name, num);
        }
    }

    /// <summary>
    /// Keeps two prefs per zone: a view count and the start of the current window. Example: the
    /// first view sets the count to 1 and stores now. A view 20 minutes later makes it 2. A view 70
    /// minutes after the window start restarts at 1 with a new start.
    /// </summary>
    public static void registerVideoShown(string idGameLocation)
    {
        int numVideosShown = PlayerPrefsEncrypted.GetInt("Num-userCanSeeVideo-" + idGameLocation, 0);
        numVideosShown++;
        // If no followed a play up to an hour ago
        string youngVideoViewed = PlayerPrefsEncrypted.GetString("Start-userCanSeeVideo-" + idGameLocation, string.Empty);
        if (!string.IsNullOrEmpty(youngVideoViewed))
        {
            System.DateTime youngVidDT = System.DateTime.Parse(youngVideoViewed, System.Globalization.CultureInfo.InvariantCulture);
            // Abs makes a stored start later than the device clock count as that many minutes
            // elapsed rather than a negative value.
            int mins = System.Math.Abs(((int)System.DateTime.Now.Subtract(youngVidDT).TotalMinutes));
            if (mins > MINUTES_UNTIL_NEW_VIDEOAVAILABLE)
            { // no video viewed in the last MINUTES_UNTIL_NEW_VIDEOAVAILABLE minutes.
                PlayerPrefsEncrypted.SetInt("Num-userCanSeeVideo-" + idGameLocation, 1);
                PlayerPrefsEncrypted.SetString("Start-userCanSeeVideo-" + idGameLocation, System.DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            else
            {
                PlayerPrefsEncrypted.SetInt("Num-userCanSeeVideo-" + idGameLocation, numVideosShown);
            }
        }
        else
        {
            PlayerPrefsEncrypted.SetInt("Num-userCanSeeVideo-" + idGameLocation, 1);
            PlayerPrefsEncrypted.SetString("Start-userCanSeeVideo-" + idGameLocation, System.DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
    }

    /// <summary>
    /// Counts below the cap always pass. At the cap, the zone opens again once the window start is
    /// 60 or more minutes old. Example: count 3 with a start 40 minutes ago returns false, and 60
    /// minutes ago returns true.
    /// </summary>
    public static bool userCanSeeVideo(string idGameLocation)
    {
        // no mas de 3 AV por hora
        int numVideosShown = PlayerPrefsEncrypted.GetInt("Num-userCanSeeVideo-" + idGameLocation, 0);
        if (numVideosShown < MAX_VIDEOS_PER_HOUR)
        {
            return true;
        }

        // If no followed a play up to an hour ago
        string youngVideoViewed = PlayerPrefsEncrypted.GetString("Start-userCanSeeVideo-" + idGameLocation, string.Empty);
        if (!string.IsNullOrEmpty(youngVideoViewed))
        {
            System.DateTime youngVidDT = System.DateTime.Parse(youngVideoViewed, System.Globalization.CultureInfo.InvariantCulture);
            int mins = System.Math.Abs(((int)System.DateTime.Now.Subtract(youngVidDT).TotalMinutes));
            if (mins >= MINUTES_UNTIL_NEW_VIDEOAVAILABLE)
            { // no video viewed in the last 1 hour
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return true;
        }
    }
}
