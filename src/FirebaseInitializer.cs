using Firebase;
using Firebase.Analytics;
using Firebase.RemoteConfig;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Splash-scene loader: waits for the Firebase dependency check and the remote config fetch, then
/// loads the game scene.
/// </summary>
public class FirebaseInitializer : MonoBehaviour
{
   // The backround task of Firebase for checking dependency and the availability of Firebase. 
   // The task fetches the remote config.
   Task _task;

   // Define a timer for waiting the task and tests.
   float _timer;

   // Check if the scene is loaded to prevent multiple loads.
   bool _sceneLoaded;

   // The dependency check's own work; the scene waits until it has run and stored the fetch task.
   Task _dependencyCheck;

   // Store Firebase instance for re-usability.
   FirebaseApp _app;

   private void Awake()
   {
      // Restart the timer.
      _timer = 0f;

      // Check that all of the necessary dependencies for firebase are present on the system.
      _dependencyCheck = FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task => 
      {
         // ContinueWith runs off the main thread, so this block only stores the fetch task and
         // Update picks it up on the main thread.
         var dependencyStatus = task.Result;
         if (dependencyStatus == DependencyStatus.Available)
         {
            // Firebase is available, here we go.
            Debug.Log("Firebase available");
            _app = FirebaseApp.DefaultInstance;

            // Log a dummy login event
            FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventLogin);

            // We fetch the remote configurations.
            _task = FirebaseRemoteConfig.FetchAsync(TimeSpan.FromSeconds(3));
         }
         else
         {
            // On failure _task stays null, so Update still loads the scene after one second and
            // Parameters is never initialized here.
            Debug.LogError(string.Format(
                            "Could not resolve all Firebase dependencies: {0}",
                            dependencyStatus));
         }
      });
   }
   private void Update()
   {
      // We need to wait this task, then we can initialize the scene.
      if (_task != null && _task.IsCompleted)
      {
         // Show the duration of task. This log is for testing purposes only.
         Debug.Log($"Remote config received in {_timer.ToString("0.00")} seconds");
         Debug.Log("---------------------- fetch is over");

         // The task is completed, we can get the values from the remote config file.
         // To get the values in the remote config file, we first need to activate the fetch.
         FirebaseRemoteConfig.ActivateFetched();

         // We get the keys in the remote config file.
         string[] keys = FirebaseRemoteConfig.GetKeysByPrefix(string.Empty).ToArray();

         // We sotre the keys and values.
         var keyAndValues = new Dictionary<string, string>();

         // We go on the keys to get and store the values.
         for(int i=0; i< keys.Length; i++)
         {
            string key = keys[i];
            string value = FirebaseRemoteConfig.GetValue(key).StringValue;
            keyAndValues.Add(key, value);

            // Shows the values in the console. This log is for testing purposes only.
            Debug.Log("-----------------------" + key + " " + value);
         }
         // Creates and fills a new instance of the parameter data for game.
         var defaultParameters = new ParameterData();
         // Defaults are filled first so keys absent from remote config keep local values;
         // UpdateFrom then overrides only what was fetched.
         defaultParameters.FillWithDefaults();
         defaultParameters.UpdateFrom(keyAndValues);
         Parameters.Initialize(defaultParameters);

         // Set task to null to prevent this task to be recognized more than once (Update method always check the task null or not.).
         _task = null;
      }

      // The scene to be loaded. After 1 sec, we load the scene if it is not loaded yet.
      // We use a timer because we want the splash logo not to disappear just after 0.1 seconds.
      if (!_sceneLoaded)
      {
         _timer += Time.deltaTime;

         // Once the dependency check has run, a null task means either the fetch has been handled
         // or Firebase was never available; either way the scene loads once at least one second
         // has passed.
         if (_timer >= 1
            && _dependencyCheck.IsCompleted
            && _task == null)
         {
            // Set before LoadScene so later Update calls in this frame cannot load the scene
            // twice.
            _sceneLoaded = true;
            SceneManager.LoadScene("SampleScene");
         }
      }
   }
}
