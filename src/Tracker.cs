/*
 * Static hooks for interstitial and rewarded video events. Every method body is empty, so calls
 * have no effect.
 */
using UnityEngine;
using UnityEngine.Events;

class Tracker {

    internal static void TrackInterstitialsShown()
    {
    }

    internal static void TrackInterstitialsClicked()
    {
    }

    internal static void TrackRewardedVideoClicked()
    {
    }

    internal static void TrackRewardedVideoShown()
    {
    }
   

}
