using Facebook.Unity;
using UnityEngine;

/// <summary>
/// Starts the Facebook SDK once, or only reports activation when it is already running, such as
/// when a scene is loaded again.
/// </summary>
public class FacebookSDK : MonoBehaviour
{
   private void Awake()
   {
      if (!FB.IsInitialized)
      {
         // Initialize the Facebook SDK.
         FB.Init(InitCallback, OnHideUnity);
      } else
      {
         // Activate Facebook app.
         FB.ActivateApp();
      }
   }

   /// <summary>
   /// Activation and the deferred deep-link fetch need a running SDK, so they happen only after
   /// initialization succeeds.
   /// </summary>
   private void InitCallback()
   {
      // Callback for initialization of Facebook SDK.
      if (FB.IsInitialized) 
      {
         Debug.Log("#########   FACEBOOK SDK INITILIAZED");

         // Activate the app.
         FB.ActivateApp();

         // Get a deep link if open app by one.
         FB.Mobile.FetchDeferredAppLinkData(DeepLinkCallback);
      } else
      {
         Debug.Log("#########   FAILED TO INITIALIZE THE FACEBOOK SDK");
      }
   }

   private void DeepLinkCallback(IAppLinkResult result)
   {
      // Callback for deep link.
      if (!string.IsNullOrEmpty(result.Url)) {
         Debug.Log("#########   DEEP LINK : " + result.Url);
      }
   }

   /// <summary>
   /// Called when the SDK shows or hides its own UI; timeScale 0 stops time-scaled gameplay until
   /// focus comes back.
   /// </summary>
   private void OnHideUnity(bool isGameShown)
   {
      // OnHideUnity event.
      if (!isGameShown)
      {
         // Pause the game - we will need to hide
         Time.timeScale = 0;
      }
      else
      {
         // Resume the game - we're getting focus again
         Time.timeScale = 1;
      }
   }
}
