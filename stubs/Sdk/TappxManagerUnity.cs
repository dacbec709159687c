// Stand-in for the Tappx Unity plugin's manager (TappxManagerUnity.instance, loadInterstitial,
// interstitialShow). A plain class whose static instance always exists, since no scene object creates it.
// No network: the interstitial is ready once loaded; showing it prints.
using System;

public class TappxManagerUnity
{
    public static TappxManagerUnity instance = new TappxManagerUnity();

    bool interstitialLoaded;

    public void loadInterstitial()
    {
        interstitialLoaded = true;
        Console.WriteLine("[Tappx] interstitial loaded");
    }

    public void interstitialShow()
    {
        Console.WriteLine("[Tappx] interstitial " + (interstitialLoaded ? "shown" : "not loaded"));
    }
}
