/*
 * Adapts Unity Ads to AdVideoPlatform, using the "rewardedVideoZone" placement for rewarded videos
 * and the default placement for plain ones.
 */
using UnityEngine;

using UnityEngine.Advertisements;

public class AdVideoPlatformUnityAds : AdVideoPlatform {


    public AdVideoPlatformUnityAds()
    {
        
    }

    public override void Init(onRewarderVideoViewed _callb)
    {
        callback = _callb;
        Advertisement.debugLevel = Advertisement.DebugLevel.None;
        Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID", false);
    }

    public override bool isRewardedVideoAvailable()
    {
        return Advertisement.isReady("rewardedVideoZone");  
    }

    public override bool isAdVideoAvailable()
    {
        // No placement argument is given, so this asks about the default placement.
        return Advertisement.isReady();
    }

    public override void showRewardedVideo()
    {
        Advertisement.Show("rewardedVideoZone", new ShowOptions
        {
            resultCallback = result => {
                if (result == ShowResult.Finished)
                {
                    if (callback != null)
                    {
                        callback(string.Empty, 0);
                    }
                }
            }
        });
    }

    public override void showAdVideo()
    {
        Advertisement.Show();
    }

    public override void onApplicationPause(bool pause)
    {
    }
}
