// Stand-in for Banners, the game's AdMob front (inicializar, setupInterstitial, showInterstitial). No network:
// an interstitial is ready once set up; showing it prints, and the next one is loaded as the shown one
// closes, as the front does.
using System;
using System.Collections.Generic;

public static class Banners
{
    static readonly HashSet<string> loaded = new HashSet<string>();

    public static void inicializar()
    {
        loaded.Clear();
        Console.WriteLine("[AdMob] init");
    }

    public static void setupInterstitial(string adUnitId)
    {
        loaded.Add(adUnitId);
        Console.WriteLine("[AdMob] interstitial " + adUnitId + " loaded");
    }

    public static void showInterstitial(string adUnitId)
    {
        Console.WriteLine("[AdMob] interstitial " + adUnitId + (loaded.Contains(adUnitId) ? " shown" : " not loaded"));
    }
}
