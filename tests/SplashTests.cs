/*
 * Runs full start-ups through Session.Start and checks what the splash leaves in place: remote
 * values copied into Parameters, Facebook started with its deep link logged, ads loaded with one
 * surviving AdManager, and the interstitial cooldown rules. Each test sets its inputs before
 * Session.Start, using environment variables, static event handlers or reflection. It removes them
 * in finally blocks because the game's statics are shared by tests that run one after another.
 * Handlers on the static MoPubManager events must be removed, or their counters keep growing
 * during later tests.
 */
using System;
using System.IO;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using Xunit;

/// <summary>Start-up through the splash scene: remote config, Facebook, ads.</summary>
public class SplashTests
{
    [Fact]
    public void RemoteConfigReachesParametersBeforeTheGameSceneOpens()
    {
        string file = Path.Combine(TestSetup.Folder, "remote.txt");
        // The asserted 30 shows that the unparsable cooldown line does not become the value, while
        // the three valid lines are applied.
        File.WriteAllLines(file, new[] { "max_retry_count=1", "settings_button_available=false", "level_to_change_theme=2", "interstitial_cooldown_in_seconds=abc" });
        // Start-up reads the file's path from this variable, so it has to be set before
        // Session.Start.
        Environment.SetEnvironmentVariable("REMOTE_CONFIG_FILE", file);
        try
        {
            string menu = Session.Start().Type("show");

            // The game scene opened after the splash's second, with the values already in place.
            Assert.InRange(Time.time, 1f, 1.1f);
            Assert.Equal((1, false, 2, 30), (Parameters.MaxRetryCount, Parameters.SettingsButtonAvailable, Parameters.LevelToChangeTheme, Parameters.InterstitialCooldownInSeconds));
            Assert.Contains("[StartGameButton]", menu);
            // Because settings_button_available=false, the menu lacks the settings button while
            // the start button stays.
            Assert.DoesNotContain("[SettingsButton]", menu);
        }
        finally
        {
            // Cleared in finally so that a failed assertion cannot leave the remote file active
            // for later starts.
            Environment.SetEnvironmentVariable("REMOTE_CONFIG_FILE", null);
        }

        // A second start without the file must bring the defaults back (3 retries, theme change at
        // level 1, settings button shown), so values do not carry over from the previous start.
        string defaults = Session.Start().Type("show");
        Assert.Contains("[SettingsButton]", defaults);
        Assert.Equal((3, 1), (Parameters.MaxRetryCount, Parameters.LevelToChangeTheme));
    }

    /// <summary>
    /// Sends Console output to a StringWriter while action runs and returns the captured text. The
    /// old writer is put back in finally, even if action throws.
    /// </summary>
    private static string Log(Action action)
    {
        TextWriter console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return log.ToString();
    }

    [Fact]
    public void FacebookStartsActivatesAndLogsTheDeepLink()
    {
        // A new process: the SDK has not been started yet.
        typeof(FB).GetProperty("IsInitialized").SetValue(null, false);
        // Start-up logs the deep link from this variable, so it is set before the start and
        // cleared in finally.
        Environment.SetEnvironmentVariable("FACEBOOK_DEEP_LINK", "https://example.org/open?level=7");
        string log;
        try
        {
            // The whole start runs inside Log so that messages printed during the splash are
            // captured.
            log = Log(() => Session.Start());
        }
        finally
        {
            Environment.SetEnvironmentVariable("FACEBOOK_DEEP_LINK", null);
        }

        Assert.True(FB.IsInitialized);
        Assert.Contains("FACEBOOK SDK INITILIAZED", log);
        Assert.Contains("Facebook: app activated", log);
        Assert.Contains("DEEP LINK : https://example.org/open?level=7", log);

        // The init flag is reset again so the SDK starts once more; without the variable, only the
        // deep-link line is missing.
        typeof(FB).GetProperty("IsInitialized").SetValue(null, false);
        Assert.DoesNotContain("DEEP LINK", Log(() => Session.Start()));
    }

    [Fact]
    public void AdsStartWithTheSdkAndSurviveTheSceneLoad()
    {
        // Each load event raises its counter once, so the counts show how many loads start-up
        // requested.
        int banners = 0, interstitials = 0, rewarded = 0;
        Action<string, float> banner = (unit, height) => banners++;
        Action<string> interstitial = unit => interstitials++, video = unit => rewarded++;
        MoPubManager.OnAdLoadedEvent += banner;
        MoPubManager.OnInterstitialLoadedEvent += interstitial;
        MoPubManager.OnRewardedVideoLoadedEvent += video;
        // A new process: nothing is loaded yet.
        foreach (string loaded in new[] { "_interstitialAvailable", "_rewardedAvailable" })
            typeof(AdManager).GetField(loaded, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, false);
        Session session;
        try
        {
            session = Session.Start();
        }
        finally
        {
            // Removed whether or not the start succeeds, so these closures do not count later
            // tests' loads.
            MoPubManager.OnAdLoadedEvent -= banner;
            MoPubManager.OnInterstitialLoadedEvent -= interstitial;
            MoPubManager.OnRewardedVideoLoadedEvent -= video;
        }

        // Start-up loads exactly one banner, one interstitial and one rewarded video.
        Assert.Equal((1, 1, 1), (banners, interstitials, rewarded));
        Assert.Equal(MoPubBase.Consent.Status.Consented, MoPubAndroid.CurrentConsentStatus);
        Assert.True(MoPubAndroid.CanCollectPersonalInfo);
        Assert.Equal("YOUR_PRESAGE_API_KEY", PresageLib.Presage.ApiKey);
        Assert.NotNull(Game.Instance);
        // Single throws if start-up left more than one AdManager.
        AdManager ads = UnityEngine.Object.FindObjectsOfType<AdManager>().Single();
        Assert.Same(ads, AdManager.instance);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<AddController>());
        // _rewardedAvailable was forced false before the start, so this true must come from the
        // load made during start-up.
        Assert.True(ads.isRewardedReady());

        // A second AdManager is added after start-up; one 0.1 s step later it must be destroyed
        // and the first must still be the instance.
        GameObject second = new GameObject("AdManager", typeof(AdManager));
        session.Type("wait 0.1");
        // Unity's overloaded == reports a destroyed object as null even though the C# reference
        // remains.
        Assert.True(second == null);
        Assert.Same(ads, AdManager.instance);
    }

    [Fact]
    public void InterstitialsShowOnContinueAndOnCycleLevelsOutsideTheCooldown()
    {
        int shown = 0;
        Action<string> count = unit => shown++;
        MoPubManager.OnInterstitialShownEvent += count;
        try
        {
            // Level 3 is a cycle level, but not on the session's first start.
            Session session = Session.Start(3);
            // Stack drops blocks where they spawn until the tower fails the level.
            session.StartLevel();
            session.Stack(() => session.Game.GameArea.IsOver);
            session.Type("wait 1.5", "click ContinueButton");
            // This failure comes within the cooldown that began at start-up, so Continue shows
            // nothing.
            Assert.Equal(0, shown);

            // Stacking goes on until realtime passes one cooldown, so this Continue shows one
            // interstitial.
            session.Stack(() => session.Game.GameArea.IsOver && Time.realtimeSinceStartup > Parameters.InterstitialCooldownInSeconds);
            session.Type("wait 1.5", "click ContinueButton");
            Assert.Equal(1, shown);

            // Restarting level 3 is a cycle-level start, but the dismissal restarted the cooldown.
            session.Stack(() => session.Game.GameArea.IsOver);
            // Its dismissal restarted the cooldown, so this restart shows nothing yet.
            session.Type("wait 1.5", "click RestartButton");
            Assert.Equal(1, shown);
            session.WaitUntil(() => session.Game.GameArea != null);
            // For a 30 s cooldown, stacking goes on until 65 s of realtime, well past the cooldown
            // restarted at the dismissal.
            session.Stack(() => session.Game.GameArea.IsOver && Time.realtimeSinceStartup > 2 * Parameters.InterstitialCooldownInSeconds + 5);
            session.Type("wait 1.5", "click RestartButton");
            Assert.Equal(2, shown);

            // Level 4 is no cycle level.
            session.Type("wait 1", "key F", "wait " + (Parameters.InterstitialCooldownInSeconds + 1), "click StartGameButton");
            // Even with the cooldown over, starting level 4 shows nothing, so only the cycle-level
            // starts trigger one.
            Assert.Equal(2, shown);
        }
        finally
        {
            MoPubManager.OnInterstitialShownEvent -= count;
        }
    }

    [Fact]
    public void CooldownRunsFromStartUpDismissalAndRewardAndTheRewardPaysOnce()
    {
        Session session = Session.Start();
        AdManager ads = AdManager.instance;
        int shown = 0;
        Action<string> count = unit => shown++;
        MoPubManager.OnInterstitialShownEvent += count;
        try
        {
            // The cooldown starts at start-up, so right after it showInterstitial does nothing.
            Assert.False(ads.canShowInterstitialAd());
            ads.showInterstitial();
            Assert.Equal(0, shown);

            session.Type("wait " + Parameters.InterstitialCooldownInSeconds);
            Assert.True(ads.canShowInterstitialAd());
            ads.showInterstitial();
            Assert.Equal(1, shown);
            // Showing restarts the cooldown, so a second call at once is refused.
            Assert.False(ads.canShowInterstitialAd());
            ads.showInterstitial();
            Assert.Equal(1, shown);

            session.Type("wait " + Parameters.InterstitialCooldownInSeconds);
            Assert.True(ads.canShowInterstitialAd());
            int paid = 0, paidWhenShown = -1;
            Action<string> onShown = unit => paidWhenShown = paid;
            MoPubManager.OnRewardedVideoShownEvent += onShown;
            // The handler records the payout count at the moment the video is shown.
            ads.showRewarded(() => paid++);
            MoPubManager.OnRewardedVideoShownEvent -= onShown;

            // The payout comes after the shown event and happens once: 0 when shown, 1 after.
            Assert.Equal((0, 1), (paidWhenShown, paid));
            // A rewarded video also restarts the interstitial cooldown.
            Assert.False(ads.canShowInterstitialAd());

            // A loaded video that fails to play is dropped and a new one requested.
            int requested = 0;
            Action<string> load = unit => requested++;
            MoPubManager.OnRewardedVideoLoadedEvent += load;
            // The failure event is raised directly; the handler's new request shows up here as one
            // loaded event.
            MoPubManager.OnRewardedVideoFailedToPlayEvent("YOUR_REWARDED_VIDEO_AD_UNIT_ID", "broken");
            MoPubManager.OnRewardedVideoLoadedEvent -= load;
            Assert.Equal(1, requested);
        }
        finally
        {
            MoPubManager.OnInterstitialShownEvent -= count;
        }
    }
}
