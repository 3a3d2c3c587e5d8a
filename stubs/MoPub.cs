// Stand-in for the MoPub ads SDK (MoPubManager, MoPubBase, MoPubAndroid) and Presage (PresageLib):
// no ad network is reached. Each request loads at once, each show is logged and runs through its
// events, and consent is recorded when granted.
using System;
using UnityEngine;

public class MoPubBase
{
    public enum RewardedNetwork { AdColony, Facebook, Unity, AdMob, AppLovin, Chartboost, IronSource, Tapjoy, Vungle }

    public enum AdvancedBidder { Facebook }

    public enum AdPosition { TopLeft, TopCenter, TopRight, Centered, BottomLeft, BottomCenter, BottomRight }

    public static class Consent
    {
        public enum Status { Unknown, Denied, DoNotTrack, PotentialWhitelist, Consented }
    }

    public class SdkConfiguration
    {
        public string AdUnitId;
        public RewardedNetwork[] NetworksToInit;
        public AdvancedBidder[] AdvancedBidders;
    }
}

public class MoPubAndroid : MoPubBase
{
    public static bool CanCollectPersonalInfo { get; private set; }
    public static Consent.Status CurrentConsentStatus { get; private set; } = Consent.Status.Unknown;
    public static bool ShouldShowConsentDialog { get; private set; } = true;
    public static bool? IsGdprApplicable { get; private set; } = false;

    public static class PartnerApi
    {
        public static void GrantConsent()
        {
            Consent.Status old = CurrentConsentStatus;
            CurrentConsentStatus = Consent.Status.Consented;
            CanCollectPersonalInfo = true;
            ShouldShowConsentDialog = false;
            if (old != CurrentConsentStatus)
                MoPubManager.OnConsentStatusChangedEvent?.Invoke(old, CurrentConsentStatus, true);
        }
    }

    public static void InitializeSdk(SdkConfiguration sdkConfiguration)
    {
        Debug.Log("MoPub: SDK initialized with " + sdkConfiguration.NetworksToInit.Length + " networks");
        // The initialized event fires inside this call; the real SDK reports it later, once setup
        // finishes.
        MoPubManager.OnSdkInitalizedEvent?.Invoke(sdkConfiguration.AdUnitId);
    }

    // The network adapters need no loading here.
    public static void LoadBannerPluginsForAdUnits(string[] adUnitIds) { }
    public static void LoadInterstitialPluginsForAdUnits(string[] adUnitIds) { }
    public static void LoadRewardedVideoPluginsForAdUnits(string[] adUnitIds) { }

    public static void CreateBanner(string adUnitId, AdPosition position)
    {
        Debug.Log("MoPub: banner at " + position);
        // Every banner loads at once, with the height fixed at 50.
        MoPubManager.OnAdLoadedEvent?.Invoke(adUnitId, 50f);
    }

    public static void RequestInterstitialAd(string adUnitId)
    {
        MoPubManager.OnInterstitialLoadedEvent?.Invoke(adUnitId);
    }

    public static void ShowInterstitialAd(string adUnitId)
    {
        Debug.Log("MoPub: an interstitial shows");
        MoPubManager.OnInterstitialShownEvent?.Invoke(adUnitId);
        // Shown and dismissed fire back to back within the call, while a real interstitial stays
        // up until the user closes it.
        MoPubManager.OnInterstitialDismissedEvent?.Invoke(adUnitId);
    }

    public static void RequestRewardedVideo(string adUnitId)
    {
        MoPubManager.OnRewardedVideoLoadedEvent?.Invoke(adUnitId);
    }

    public static void ShowRewardedVideo(string adUnitId)
    {
        Debug.Log("MoPub: a rewarded video shows");
        MoPubManager.OnRewardedVideoShownEvent?.Invoke(adUnitId);
        // Each video reports a reward named "reward" worth 1 and closes at once, with no time
        // spent watching.
        MoPubManager.OnRewardedVideoReceivedRewardEvent?.Invoke(adUnitId, "reward", 1f);
        MoPubManager.OnRewardedVideoClosedEvent?.Invoke(adUnitId);
    }
}

/// <summary>The SDK's events; the game subscribes with += and -=.</summary>
public static class MoPubManager
{
    public static Action<string> OnSdkInitalizedEvent;
    public static Action<MoPubBase.Consent.Status, MoPubBase.Consent.Status, bool> OnConsentStatusChangedEvent;
    public static Action OnConsentDialogLoadedEvent;
    public static Action<string> OnConsentDialogFailedEvent;
    public static Action OnConsentDialogShownEvent;

    public static Action<string, float> OnAdLoadedEvent;
    public static Action<string, string> OnAdFailedEvent;
    public static Action<string> OnAdClickedEvent;
    public static Action<string> OnAdExpandedEvent;
    public static Action<string> OnAdCollapsedEvent;

    public static Action<string> OnInterstitialLoadedEvent;
    public static Action<string, string> OnInterstitialFailedEvent;
    public static Action<string> OnInterstitialShownEvent;
    public static Action<string> OnInterstitialClickedEvent;
    public static Action<string> OnInterstitialDismissedEvent;
    public static Action<string> OnInterstitialExpiredEvent;

    public static Action<string> OnRewardedVideoLoadedEvent;
    public static Action<string, string> OnRewardedVideoFailedEvent;
    public static Action<string> OnRewardedVideoExpiredEvent;
    public static Action<string> OnRewardedVideoShownEvent;
    public static Action<string> OnRewardedVideoClickedEvent;
    public static Action<string, string> OnRewardedVideoFailedToPlayEvent;
    public static Action<string, string, float> OnRewardedVideoReceivedRewardEvent;
    public static Action<string> OnRewardedVideoClosedEvent;
    public static Action<string> OnRewardedVideoLeavingApplicationEvent;
}

namespace PresageLib
{
    public static class Presage
    {
        public static string ApiKey { get; private set; }

        public static void Initialize(string apiKey)
        {
            ApiKey = apiKey;
        }
    }
}
