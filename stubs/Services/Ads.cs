// Stand-in for the Unity Ads and AppLovin ad networks. No ad can be fetched here: every ad is
// ready once its network is set up and is "shown" at once, reporting back as the network does
// (Unity Ads through the result callback, AppLovin through a message to its listener object).
// A test may set Advertisement.SkipNextAd to have the next Unity ad skipped.
using System;
using UnityEngine;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        private static bool initialized;

        /// <summary>Makes the next ad shown end as Skipped; it clears once used.</summary>
        public static bool SkipNextAd;

        public static void Initialize(string gameId, bool testMode) { initialized = true; }

        public static bool IsReady() { return initialized; }

        public static bool IsReady(string placementId) { return initialized; }

        public static void Show() { Show(null, null); }

        public static void Show(string placementId, ShowOptions options)
        {
            ShowResult result = SkipNextAd ? ShowResult.Skipped : ShowResult.Finished;
            SkipNextAd = false;
            options?.resultCallback?.Invoke(result);
        }

        internal static void ResetStandIn()
        {
            initialized = false;
            SkipNextAd = false;
        }
    }
}

/// <summary>AppLovin's events go to the object named in SetUnityAdListener, as its plugin sends them.</summary>
public static class AppLovin
{
    private static string listenerName;
    private static bool interstitialLoaded;

    public static void SetSdkKey(string sdkKey) { }

    public static void InitializeSdk() { }

    public static void PreloadInterstitial() { interstitialLoaded = true; }

    public static void LoadRewardedInterstitial() { }

    public static void SetUnityAdListener(string gameObjectName) { listenerName = gameObjectName; }

    public static bool HasPreloadedInterstitial() { return interstitialLoaded; }

    public static void ShowInterstitial()
    {
        GameObject listener = listenerName == null ? null : GameObject.Find(listenerName);
        if (listener != null) listener.SendMessage("onAppLovinEventReceived", "DISPLAYEDINTER");
    }

    public static Plugin getDefaultPlugin() { return new Plugin(); }

    public class Plugin
    {
        public void showInterstitial() { ShowInterstitial(); }
    }

    internal static void ResetStandIn()
    {
        listenerName = null;
        interstitialLoaded = false;
    }
}
