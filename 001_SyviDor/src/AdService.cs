/*
 * Initialises AppLovin and Unity Ads and shows ads, trying Unity Ads first and falling back to a
 * preloaded AppLovin interstitial. The callback field holds the caller's RewardCallback between
 * showing a rewarded ad and receiving its result. That result comes either from Unity's result
 * callback or from an AppLovin event string. When neither network is ready, the passed callback is
 * not invoked.
 */
using UnityEngine;
using UnityEngine.Advertisements;
internal class AdService : IHostedService {
    private RewardCallback callback;

    public AdService() {}

    public void Initialise(GameObject gameObject)
    {
        AppLovin.SetSdkKey("YOUR_APPLOVIN_SDK_KEY");

        AppLovin.InitializeSdk();

        AppLovin.PreloadInterstitial();

        AppLovin.LoadRewardedInterstitial();

        AppLovin.SetUnityAdListener(gameObject.name);

        Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID", true);
    }

    public void PlayNormalAd(RewardCallback cb) {
        if (Advertisement.IsReady()) {
            // The caller gets true immediately after Show, without waiting for the ad to finish.
            Advertisement.Show();
            ServiceManager.GetService<GooglePlayService>().IncrementEvent("EVENT_ID_AD_WATCHED", 1);
            cb.Invoke(true);
            return;        
        }

        if (AppLovin.HasPreloadedInterstitial()) {
            AppLovin.ShowInterstitial();
            cb.Invoke(true);
        }
    }

    public void PlayRewardAd(RewardCallback cb) {
        if (Advertisement.IsReady("rewardedVideo")) {
            string zoneId = "rewardedVideo";
            ShowOptions options = new ShowOptions();
            options.resultCallback = RewardCallbackUnity;
            callback = cb;

            Advertisement.Show(zoneId, options);
            ServiceManager.GetService<GooglePlayService>().IncrementEvent("EVENT_ID_AD_WATCHED", 1);
            return;
        }

        if (AppLovin.HasPreloadedInterstitial()) {
            callback = cb;
            // This path resolves later, when onAppLovinEventReceived sees a display or
            // load-failure event.
            AppLovin.getDefaultPlugin().showInterstitial();
        }
    }

    /// <summary>
    /// Skipped or failed videos give the caller false.
    /// </summary>
    public void RewardCallbackUnity(ShowResult result) {
        callback.Invoke(result == ShowResult.Finished);
        // Clearing stops a later AppLovin event from invoking the same callback again.
        callback = null;
    }

    public void Update(float elapsedTime) {}

    public void onAppLovinEventReceived(string ev)
    {
        // Events are matched by substring, and a displayed interstitial counts as rewarded.
        if (ev.Contains("DISPLAYEDINTER")) {
            callback?.Invoke(true);
            callback = null;
        }
        else if (ev.Contains("LOADREWARDEDFAILED")) {
            callback?.Invoke(false);
            callback = null;
        }
        else if (ev.Contains("HIDDENREWARDED")) {
            // Starts loading the next rewarded interstitial after one is hidden.
            AppLovin.LoadRewardedInterstitial();
        }
    }
}
