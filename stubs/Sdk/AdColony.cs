// Stand-in for the AdColony 2.x Unity plugin (global AdColony): no network. Zones given to Configure are
// ready at once; a shown video plays to the end at once (started, finished, and for V4VC zones a successful
// reward). No zone reward is configured here, so the V4VC amount is 0 with an empty currency name.
using System;
using System.Collections.Generic;

public class AdColony
{
    public delegate void VideoStartedDelegate();
    public delegate void VideoFinishedDelegate(bool ad_shown);
    public delegate void V4VCResultDelegate(bool success, string name, int amount);

    public static VideoStartedDelegate OnVideoStarted;
    public static VideoFinishedDelegate OnVideoFinished;
    public static V4VCResultDelegate OnV4VCResult;

    static readonly List<string> zones = new List<string>();

    public static void Configure(string app_version, string app_id, params string[] zone_ids)
    {
        zones.Clear();
        zones.AddRange(zone_ids ?? new string[0]);
        Console.WriteLine("[AdColony] Configure app " + app_id + " version " + app_version + " zones " + string.Join(",", zones));
    }

    public static bool IsVideoAvailable(string zone_id = null)
    {
        return zone_id == null ? zones.Count > 0 : zones.Contains(zone_id);
    }

    public static bool IsV4VCAvailable(string zone_id)
    {
        return zones.Contains(zone_id);
    }

    public static int GetV4VCAmount(string zone_id)
    {
        return 0;
    }

    public static bool ShowVideoAd(string zone_id = null)
    {
        if (!IsVideoAvailable(zone_id)) return false;
        Console.WriteLine("[AdColony] video " + zone_id);
        Play();
        return true;
    }

    public static bool ShowV4VC(bool popup_result, string zone_id)
    {
        if (!IsV4VCAvailable(zone_id)) return false;
        Console.WriteLine("[AdColony] rewarded video " + zone_id);
        Play();
        if (OnV4VCResult != null) OnV4VCResult(true, string.Empty, GetV4VCAmount(zone_id));
        return true;
    }

    static void Play()
    {
        if (OnVideoStarted != null) OnVideoStarted();
        if (OnVideoFinished != null) OnVideoFinished(true);
    }
}
