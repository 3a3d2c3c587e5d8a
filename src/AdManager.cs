/*
 * Drives Android ads through the MoPub SDK as one persistent component. Start initializes the SDK
 * and loads plugins; once the SDK reports initialization, a short coroutine grants consent, reads
 * consent state and requests rewarded, interstitial and banner ads. Static availability flags are
 * raised by loaded events and lowered by show, fail, expire or dismiss events, and most of those
 * handlers request a replacement. Callers check isRewardedReady or canShowInterstitialAd, then
 * call showRewarded or showInterstitial. Interstitials are gated by a cooldown counted from the
 * last dismissal or reward, and a rewarded callback runs once on payout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;



public class AdManager : MonoBehaviour {

    /// <summary>
    /// Set by the first Awake; any later copy's GameObject is destroyed, so this points at the one
    /// persistent manager.
    /// </summary>
    public static AdManager instance;
    public static bool rewardedCompleted;
    /// <summary>
    /// Set true when showRewarded hands an ad to the SDK. Cleared when the video closes, fails to
    /// play, or showRewarded finds nothing loaded.
    /// </summary>
    public static bool rewardedOpened;
    public static float defaultAdInterval = 30f;
    /// <summary>
    /// Raised by the rewarded loaded event and lowered when that ad is shown, paid out, fails or
    /// expires. RequestRewarded skips loading while it is true, so a handler that consumes an ad
    /// must clear it or no new ad is fetched.
    /// </summary>
    private static bool _rewardedAvailable;
    /// <summary>
    /// Same rule for interstitials: true from a loaded event until the next failure, dismissal or
    /// expiry.
    /// </summary>
    private static bool _interstitialAvailable;
    /// <summary>
    /// Real-time stamp, in seconds since startup, from which the interstitial cooldown is counted.
    /// It is set in Init, on each dismissal and on each rewarded payout.
    /// </summary>
    private static float _lastInterstitialTime;
    private MoPubBase.Consent.Status _currentConsentStatus;
    private bool _canCollectPersonalInfo;
    private bool _shouldShowConsentDialog;
    public static int remoteInitialNoAd = 1;

    /// <summary>
    /// Holds the callback passed to showRewarded. It is invoked once on reward and then set to
    /// null, so a later reward cannot repeat it.
    /// </summary>
    public event Action OnRewardedVideoWatched = delegate { };
    private bool? _isGdprApplicable = false;

    /// <summary>
    /// The whole array goes to the plugin loader in Start, but every request and show uses only the
    /// first entry.
    /// </summary>
    private readonly string[] _bannerAdUnits = new string[] {
        "YOUR_BANNER_AD_UNIT_ID",
    };
    private readonly string[] _interstitialAdUnits = new string[] {
        "YOUR_INTERSTITIAL_AD_UNIT_ID",
    };
    private readonly string[] _rewardedVideoAdUnits = new string[] {
        "YOUR_REWARDED_VIDEO_AD_UNIT_ID",
    };

    #region MonoBehaviour implementation

    /// <summary>
    /// Interstitial gap in seconds, read from Parameters on every check rather than cached here, so
    /// a changed value applies on the next call.
    /// </summary>
    public static float interstitialCooldown {
        get {
            return Parameters.InterstitialCooldownInSeconds;
        }
    }

    /// <summary>
    /// Singleton guard: the first instance survives scene changes and starts the interstitial
    /// clock. A later duplicate destroys its whole GameObject, including any other components on
    /// it.
    /// </summary>
    private void Awake() {
        if (instance == null){
            instance = this;
            DontDestroyOnLoad(gameObject);
            Init();
        }
        else
        {
            Destroy(this.gameObject);
        }
        

    }

    private void Init() {
        // Starting the clock here makes the first interstitial wait a full cooldown. If Awake ran
        // at 2 s and the cooldown is 60 s, a call at 45 s is refused (43 < 60), while one at 63 s
        // may show.
        _lastInterstitialTime = Time.realtimeSinceStartup; //added so no ad requested when user plays the first iteam
    }

    /// <summary>
    /// Each handler added here must be removed in OnDisable. The SDK events are static, so a missed
    /// removal keeps a disabled or destroyed manager receiving callbacks.
    /// </summary>
    private void OnEnable() {
        // Listen to all impression and click events.
        MoPubManager.OnSdkInitalizedEvent += OnSdkInitializedEvent;
        MoPubManager.OnConsentStatusChangedEvent += OnConsentStatusChangedEvent;
        MoPubManager.OnConsentDialogLoadedEvent += OnConsentDialogLoadedEvent;
        MoPubManager.OnConsentDialogFailedEvent += OnConsentDialogFailedEvent;
        MoPubManager.OnConsentDialogShownEvent += OnConsentDialogShownEvent;

        MoPubManager.OnAdLoadedEvent += OnAdLoadedEvent;
        MoPubManager.OnAdFailedEvent += OnAdFailedEvent;
        MoPubManager.OnAdClickedEvent += OnAdClickedEvent;
        MoPubManager.OnAdExpandedEvent += OnAdExpandedEvent;
        MoPubManager.OnAdCollapsedEvent += OnAdCollapsedEvent;

        MoPubManager.OnInterstitialLoadedEvent += OnInterstitialLoadedEvent;
        MoPubManager.OnInterstitialFailedEvent += OnInterstitialFailedEvent;
        MoPubManager.OnInterstitialShownEvent += OnInterstitialShownEvent;
        MoPubManager.OnInterstitialClickedEvent += OnInterstitialClickedEvent;
        MoPubManager.OnInterstitialDismissedEvent += OnInterstitialDismissedEvent;
        MoPubManager.OnInterstitialExpiredEvent += OnInterstitialExpiredEvent;

        MoPubManager.OnRewardedVideoLoadedEvent += OnRewardedVideoLoadedEvent;
        MoPubManager.OnRewardedVideoFailedEvent += OnRewardedVideoFailedEvent;
        MoPubManager.OnRewardedVideoExpiredEvent += OnRewardedVideoExpiredEvent;
        MoPubManager.OnRewardedVideoShownEvent += OnRewardedVideoShownEvent;
        MoPubManager.OnRewardedVideoClickedEvent += OnRewardedVideoClickedEvent;
        MoPubManager.OnRewardedVideoFailedToPlayEvent += OnRewardedVideoFailedToPlayEvent;
        MoPubManager.OnRewardedVideoReceivedRewardEvent += OnRewardedVideoReceivedRewardEvent;
        MoPubManager.OnRewardedVideoClosedEvent += OnRewardedVideoClosedEvent;
        MoPubManager.OnRewardedVideoLeavingApplicationEvent += OnRewardedVideoLeavingApplicationEvent;
    }

    /// <summary>
    /// Mirrors OnEnable one for one. A duplicate destroyed in Awake still passes through OnEnable
    /// before the deferred Destroy, and this removal stops it from handling events.
    /// </summary>
    private void OnDisable() {
        MoPubManager.OnSdkInitalizedEvent -= OnSdkInitializedEvent;
        MoPubManager.OnConsentStatusChangedEvent -= OnConsentStatusChangedEvent;
        MoPubManager.OnConsentDialogLoadedEvent -= OnConsentDialogLoadedEvent;
        MoPubManager.OnConsentDialogFailedEvent -= OnConsentDialogFailedEvent;
        MoPubManager.OnConsentDialogShownEvent -= OnConsentDialogShownEvent;

        MoPubManager.OnAdLoadedEvent -= OnAdLoadedEvent;
        MoPubManager.OnAdFailedEvent -= OnAdFailedEvent;
        MoPubManager.OnAdClickedEvent -= OnAdClickedEvent;
        MoPubManager.OnAdExpandedEvent -= OnAdExpandedEvent;
        MoPubManager.OnAdCollapsedEvent -= OnAdCollapsedEvent;

        MoPubManager.OnInterstitialLoadedEvent -= OnInterstitialLoadedEvent;
        MoPubManager.OnInterstitialFailedEvent -= OnInterstitialFailedEvent;
        MoPubManager.OnInterstitialShownEvent -= OnInterstitialShownEvent;
        MoPubManager.OnInterstitialClickedEvent -= OnInterstitialClickedEvent;
        MoPubManager.OnInterstitialDismissedEvent -= OnInterstitialDismissedEvent;
        MoPubManager.OnInterstitialExpiredEvent -= OnInterstitialExpiredEvent;

        MoPubManager.OnRewardedVideoLoadedEvent -= OnRewardedVideoLoadedEvent;
        MoPubManager.OnRewardedVideoFailedEvent -= OnRewardedVideoFailedEvent;
        MoPubManager.OnRewardedVideoExpiredEvent -= OnRewardedVideoExpiredEvent;
        MoPubManager.OnRewardedVideoShownEvent -= OnRewardedVideoShownEvent;
        MoPubManager.OnRewardedVideoClickedEvent -= OnRewardedVideoClickedEvent;
        MoPubManager.OnRewardedVideoFailedToPlayEvent -= OnRewardedVideoFailedToPlayEvent;
        MoPubManager.OnRewardedVideoReceivedRewardEvent -= OnRewardedVideoReceivedRewardEvent;
        MoPubManager.OnRewardedVideoClosedEvent -= OnRewardedVideoClosedEvent;
        MoPubManager.OnRewardedVideoLeavingApplicationEvent -= OnRewardedVideoLeavingApplicationEvent;
    }

    /// <summary>
    /// Presage is set up first, then the SDK is initialized with the first interstitial unit and
    /// the listed networks. The plugin loads that follow register every unit in each array. No ads
    /// are requested here; requests wait for the initialized event.
    /// </summary>
    private void Start() {
        PresageLib.Presage.Initialize("YOUR_PRESAGE_API_KEY");

        // Create a SdkConfiguration object that will be used to initialize the MoPub SDK.
        var sdkConfiguration = new MoPubBase.SdkConfiguration {
            AdUnitId = _interstitialAdUnits[0],
            NetworksToInit = new MoPubBase.RewardedNetwork[] {
                    MoPubBase.RewardedNetwork.AdColony,
                    MoPubBase.RewardedNetwork.Facebook,
                    MoPubBase.RewardedNetwork.Unity,
                    MoPubBase.RewardedNetwork.AdMob,
                    MoPubBase.RewardedNetwork.AppLovin,
                    MoPubBase.RewardedNetwork.Chartboost,
                    MoPubBase.RewardedNetwork.IronSource,
                    MoPubBase.RewardedNetwork.Tapjoy,
                    MoPubBase.RewardedNetwork.Vungle,

            },
            AdvancedBidders = new MoPubBase.AdvancedBidder[]
            {
                    MoPubBase.AdvancedBidder.Facebook,
            },

        };

        MoPubAndroid.InitializeSdk(sdkConfiguration);

        MoPubAndroid.LoadBannerPluginsForAdUnits(_bannerAdUnits);
        MoPubAndroid.LoadInterstitialPluginsForAdUnits(_interstitialAdUnits);
        MoPubAndroid.LoadRewardedVideoPluginsForAdUnits(_rewardedVideoAdUnits);
    }
    #endregion

    #region Ad display calls

    /// <summary>
    /// Runs only through the delayed coroutine after the SDK reports initialization. Consent is
    /// granted before the values are read and before any ad request.
    /// </summary>
    private void SdkInitialized() {
        MoPubAndroid.PartnerApi.GrantConsent();
        UpdateConsentValues();
        RequestRewarded();
        RequestInterstitial();
        RequestBanner();
    }
    #endregion

    #region MoPub SDK and ad events

    private void OnSdkInitializedEvent(string adUnitId) {
        Debug.Log("OnSdkInitializedEvent: " + adUnitId);
        StartCoroutine(SDKInitializeDelayed());
    }

    /// <summary>
    /// WaitForSeconds uses scaled time, so with Time.timeScale at 0 this never resumes and no ads
    /// are requested.
    /// </summary>
    IEnumerator SDKInitializeDelayed() {
        yield return new WaitForSeconds(.1f);
        SdkInitialized();
    }

    private void OnConsentStatusChangedEvent(MoPubBase.Consent.Status oldStatus, MoPubBase.Consent.Status newStatus, bool canCollectPersonalInfo) {
        Debug.Log("OnConsetStatusChangedEvent: old=" + oldStatus + " new=" + newStatus + " personalInfoOk=" + canCollectPersonalInfo);
        ConsentStatusChanged(newStatus, canCollectPersonalInfo);
    }

    private void OnConsentDialogLoadedEvent() {
        Debug.Log("OnConsentDialogLoadedEvent: dialog loaded");
    }

    private void OnConsentDialogFailedEvent(string err) {
        Debug.Log("OnConsentDialogFailedEvent: " + err);
    }

    private void OnConsentDialogShownEvent() {
        Debug.Log("OnConsentDialogShownEvent: dialog shown");
    }

    // Banners

    private void OnAdLoadedEvent(string adUnitId, float height) {
        Debug.Log("OnAdLoadedEvent: " + adUnitId + " height: " + height);
    }

    private void OnAdFailedEvent(string adUnitId, string error) {
        Debug.Log("OnAdFailedEvent: " + adUnitId + " " + error);
    }

    private void OnAdClickedEvent(string adUnitId) {
        Debug.Log("OnAdClickedEvent: " + adUnitId);
    }

    private void OnAdExpandedEvent(string adUnitId) {
        Debug.Log("OnAdExpandedEvent: " + adUnitId);
    }

    private void OnAdCollapsedEvent(string adUnitId) {
        Debug.Log("OnAdCollapsedEvent: " + adUnitId);
    }

    // Interstitials

    private void OnInterstitialLoadedEvent(string adUnitId) {
        _interstitialAvailable = true;
        Debug.Log("OnInterstitialLoadedEvent: " + adUnitId);
    }

    /// <summary>
    /// Clears the flag and asks again straight away; the only delay is RequestInterstitial's
    /// 10-second wait when offline.
    /// </summary>
    private void OnInterstitialFailedEvent(string adUnitId, string error) {
        _interstitialAvailable = false;
        RequestInterstitial();
    }

    private void OnInterstitialShownEvent(string adUnitId) {
        Debug.Log("************INTERSTITIAL SUCCESS************");
        Tracker.TrackInterstitialsShown();
    }

    private void OnInterstitialClickedEvent(string adUnitId) {
        Debug.Log("************ INTERSTITIAL CLICKED**********");
        Tracker.TrackInterstitialsClicked();
    }

    /// <summary>
    /// Dismissal restarts the cooldown, so the next interstitial can show only interstitialCooldown
    /// seconds after this one closes. The flag is cleared before the request because
    /// RequestInterstitial skips loading while it is true.
    /// </summary>
    private void OnInterstitialDismissedEvent(string adUnitId) {
        Debug.Log("************INTERSTITIAL CLOSED************");
        _lastInterstitialTime = Time.realtimeSinceStartup;
        _interstitialAvailable = false;
        RequestInterstitial();
    }

    private void OnInterstitialExpiredEvent(string adUnitId) {
        Debug.Log("OnInterstitialExpiredEvent: " + adUnitId);
        _interstitialAvailable = false;
        RequestInterstitial();
    }

    // Rewarded Video

    private void OnRewardedVideoLoadedEvent(string adUnitId) {
        _rewardedAvailable = true;
        Debug.Log("*************REWARDED VIDEO READY********** :");
    }

    private void OnRewardedVideoFailedEvent(string adUnitId, string error) {
        Debug.Log("************ FAILED TO LOAD REWARDED ; REASON " + error + " ***********");
        _rewardedAvailable = false;
        RequestRewarded();
    }

   
    private void OnRewardedVideoExpiredEvent(string adUnitId) {
        _rewardedAvailable = false;
        RequestRewarded();
        Debug.Log("OnRewardedVideoExpiredEvent: " + adUnitId);
    }

    private static Action ae;
    /// <summary>
    /// Outside the editor this only marks the ad as used; the payout comes from the reward event.
    /// In the editor, this event alone fires and clears the callback, then requests the next ad.
    /// </summary>
    private void OnRewardedVideoShownEvent(string adUnitId) {
        _rewardedAvailable = false;
        Debug.Log("*************REWARDED VIDEO ENDED**********");
        Tracker.TrackRewardedVideoShown();
        if (Application.isEditor) {
            if (OnRewardedVideoWatched != null) {
                OnRewardedVideoWatched();
                OnRewardedVideoWatched = null;
            }
            RequestRewarded();
        }
    }
    

    private void OnRewardedVideoClickedEvent(string adUnitId) {
        Debug.Log("*************REWARDED VIDEO CLICKED**********");
        Tracker.TrackRewardedVideoClicked();
    }

    /// <summary>
    /// Clears rewardedOpened so callers see no ad in progress, and fetches a replacement; the
    /// stored callback is left in place and not run.
    /// </summary>
    private void OnRewardedVideoFailedToPlayEvent(string adUnitId, string error) {
        rewardedOpened = false;
        _rewardedAvailable = false;
        RequestRewarded();
    }

    /// <summary>
    /// On device this is the only payout path: the callback runs once and is cleared. The
    /// interstitial cooldown also restarts here, so a rewarded view postpones the next interstitial
    /// by a full cooldown.
    /// </summary>
    private void OnRewardedVideoReceivedRewardEvent(string adUnitId, string label, float amount) {
        _lastInterstitialTime = Time.realtimeSinceStartup;
        if (OnRewardedVideoWatched != null) {
            OnRewardedVideoWatched();
            OnRewardedVideoWatched = null;
        }
        _rewardedAvailable = false;
        RequestRewarded();
        Debug.Log("*************REWARDED VIDEO REWARDED**********");
    }

    /// <summary>
    /// Closing pays nothing; it only resets state and asks for the next rewarded ad.
    /// </summary>
    private void OnRewardedVideoClosedEvent(string adUnitId) {
        rewardedOpened = false;
        _rewardedAvailable = false;
        RequestRewarded();
        Debug.Log("*************REWARDED VIDEO CLOSED**********");
    }

    private void OnRewardedVideoLeavingApplicationEvent(string adUnitId) {
        Debug.Log("OnRewardedVideoLeavingApplicationEvent: " + adUnitId);
    }

    public bool isRewardedReady() {
        return _rewardedAvailable;
    }

    /// <summary>
    /// rewardAction is stored only when an ad is loaded. Otherwise the previous callback stays, a
    /// load is requested and rewardedOpened reads false, so callers can check that flag right after
    /// calling.
    /// </summary>
    public void showRewarded(Action rewardAction) {
        if (_rewardedAvailable)
        {
            OnRewardedVideoWatched = rewardAction;
            Debug.Log("************ SHOWING REWARDED*************");
            rewardedOpened = true;
            MoPubAndroid.ShowRewardedVideo(_rewardedVideoAdUnits[0]);
        }
        else
        {
            RequestRewarded();
            rewardedOpened = false;
            Debug.Log("************ REWARDED NOT LOADED*************");
        }
        
        
    }

    /// <summary>
    /// Checks the cooldown first, then availability. When nothing is loaded it asks the SDK
    /// directly, bypassing RequestInterstitial's offline check and loaded-ad guard.
    /// </summary>
    public void showInterstitial() {
        Debug.Log("showInterstitial called");

        // Example: with the last dismissal at 100 s and a 60 s cooldown, a call at 130 s gives 30
        // < 60 and returns, while a call at 170 s gives 70 and goes on.
        if (Time.realtimeSinceStartup - _lastInterstitialTime < interstitialCooldown) {
            Debug.Log("... but cooldown is not reached");
            return;
        }

        if (_interstitialAvailable) {
            Debug.Log("Do SHOW ADS");
            MoPubAndroid.ShowInterstitialAd(_interstitialAdUnits[0]);
        }
        else {
            Debug.Log("*******************INTERSTITIAL NOT READY*******************");
            MoPubAndroid.RequestInterstitialAd(_interstitialAdUnits[0]);
        }
    }

    /// <summary>
    /// Applies the same two checks as showInterstitial without showing or requesting anything, so
    /// it can be polled freely.
    /// </summary>
    public bool canShowInterstitialAd() {

        if (Time.realtimeSinceStartup - _lastInterstitialTime < interstitialCooldown) {
            return false;
        }

        if (_interstitialAvailable) {
            return true;
        }

        return false;
    }

    public void showRewardedForColor() {


    }
    /// <summary>
    /// When offline, Invoke reschedules this method by name after 10 seconds and keeps doing so
    /// until the network is reachable, so renaming the method breaks the retry. Each call that
    /// finds no connection adds another pending Invoke.
    /// </summary>
    public void RequestInterstitial() {

        if (Application.internetReachability == NetworkReachability.NotReachable)
            Invoke("RequestInterstitial", 10);
        else
        {
            if (!_interstitialAvailable)
            {
                MoPubAndroid.RequestInterstitialAd(_interstitialAdUnits[0]);
            }
        }
    }

    /// <summary>
    /// Same offline retry and loaded-ad guard as RequestInterstitial, applied to the first rewarded
    /// unit.
    /// </summary>
    public void RequestRewarded()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
            Invoke("RequestRewarded", 10);
        else
        {
            if (!_rewardedAvailable)
            {
                MoPubAndroid.RequestRewardedVideo(_rewardedVideoAdUnits[0]);
            }
        }
        
    }

    /// <summary>
    /// There is no loaded-ad guard here: every call that finds a connection creates the
    /// bottom-centre banner again.
    /// </summary>
    public void RequestBanner()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
            Invoke("RequestBanner", 10);
        else
            MoPubAndroid.CreateBanner(_bannerAdUnits[0], MoPubBase.AdPosition.BottomCenter);
    }


    /// <summary>
    /// Copies the SDK's current consent state into the four fields; called from SdkInitialized
    /// after consent is granted.
    /// </summary>
    void UpdateConsentValues()
    {
        _canCollectPersonalInfo = MoPubAndroid.CanCollectPersonalInfo;
        _currentConsentStatus = MoPubAndroid.CurrentConsentStatus;
        _shouldShowConsentDialog = MoPubAndroid.ShouldShowConsentDialog;
        _isGdprApplicable = MoPubAndroid.IsGdprApplicable;

    }

    /// <summary>
    /// Status and permission come from the event arguments, but ShouldShowConsentDialog is reread
    /// from the SDK. _isGdprApplicable is not refreshed here.
    /// </summary>
    public void ConsentStatusChanged(MoPubBase.Consent.Status newStatus, bool canCollectPersonalInfo)
    {
        _canCollectPersonalInfo = canCollectPersonalInfo;
        _currentConsentStatus = newStatus;
        _shouldShowConsentDialog = MoPubAndroid.ShouldShowConsentDialog;
    }

    private void OnGUI()
    {
        

    }

    #endregion

}
