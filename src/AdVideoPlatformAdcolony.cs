/*
 * Adapts the AdColony plugin to AdVideoPlatform. Init configures the plugin with one zone, hooks
 * its static video events and stores the reward handler. The other methods map availability and
 * show requests onto that same zone.
 */
using UnityEngine;

public class AdVideoPlatformAdcolony : AdVideoPlatform {
    public const string ADCOLONY_APP_ID = "YOUR_ADCOLONY_APP_ID";
    public const string ADCOLONY_V4VC_ZONE_ID = "YOUR_ADCOLONY_V4VC_ZONE_ID";

    /// <summary>
    /// Reward amount read from the zone at Init, falling back to 50 when the plugin reports 0.
    /// </summary>
    private static int coins_reward;

    public AdVideoPlatformAdcolony()
    {
    }

    public override void Init(onRewarderVideoViewed _callb)
    {
        callback = _callb;
        // Configure AdColony
        AdColony.Configure(
            "1.0",  // App version
            ADCOLONY_APP_ID,  // AdColony app ID
            ADCOLONY_V4VC_ZONE_ID); // video zone ID

            // Set callbacks
            AdColony.OnVideoStarted = OnVideoStarted;
            AdColony.OnVideoFinished = OnVideoFinished;
            AdColony.OnV4VCResult = OnV4VCResult;

        // Optional - get the number of coins to give the user after the ad
        coins_reward = AdColony.GetV4VCAmount(ADCOLONY_V4VC_ZONE_ID);

        if (coins_reward == 0)
        {
            coins_reward = 50;
        }
    }

    public override bool isRewardedVideoAvailable()
    {
        return AdColony.IsV4VCAvailable(ADCOLONY_V4VC_ZONE_ID);   
    }

    public override bool isAdVideoAvailable()
    {
        return AdColony.IsVideoAvailable();
    }

    public override void showRewardedVideo()
    {
        AdColony.ShowV4VC(false, ADCOLONY_V4VC_ZONE_ID);
    }

    public override void showAdVideo()
    {
        AdColony.ShowVideoAd(ADCOLONY_V4VC_ZONE_ID);
    }

    public override void onApplicationPause(bool pause)
    {
    }



    /// <summary>
    /// Start and finish events are only logged. Rewards reach the handler solely through
    /// OnV4VCResult.
    /// </summary>
    void OnVideoStarted()
    {
        Debug.Log("Ad playing.");
    }

    void OnVideoFinished(bool ad_shown)
    {
        Debug.Log("Ad finished.");
    }

    /// <summary>
    /// Only successful rewarded views reach the shared handler, which receives the plugin's reward
    /// name and amount.
    /// </summary>
    void OnV4VCResult(bool success, string name, int amount)
    {
        if (success)
        {
            Debug.Log("Awarded " + amount + " " + name);
            if (callback != null)
            {
                callback(name, amount);
            }
        }
    }
}
