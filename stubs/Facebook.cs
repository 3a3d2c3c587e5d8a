// Stand-in for the Facebook SDK (Facebook.Unity): Init succeeds and calls back, ActivateApp is
// logged, and the deferred app link is the one in FACEBOOK_DEEP_LINK (empty when unset).
using System;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result);

    public interface IAppLinkResult
    {
        string Url { get; }
    }

    public static class FB
    {
        private sealed class AppLinkResult : IAppLinkResult
        {
            public string Url { get; set; }
        }

        public static bool IsInitialized { get; private set; }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void ActivateApp()
        {
            Debug.Log("Facebook: app activated");
        }

        public static class Mobile
        {
            public static void FetchDeferredAppLinkData(FacebookDelegate<IAppLinkResult> callback)
            {
                callback(new AppLinkResult { Url = Environment.GetEnvironmentVariable("FACEBOOK_DEEP_LINK") ?? string.Empty });
            }
        }
    }
}
