/*
 * Common contract each ad network adapter implements: initialize with a reward handler, report and
 * show rewarded or plain videos, and receive pause events.
 */
using UnityEngine;

public abstract class AdVideoPlatform {

    public delegate void onRewarderVideoViewed(string name, int amount);

    public onRewarderVideoViewed callback;

    public abstract void Init(onRewarderVideoViewed _callb);

    public abstract bool isRewardedVideoAvailable();
    public abstract bool isAdVideoAvailable();

    public abstract void showRewardedVideo();
    public abstract void showAdVideo();

    public abstract void onApplicationPause(bool pause);

}
