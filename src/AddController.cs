/*
 * Keeps the first AddController alive across scene loads and clears the static reference when it
 * is destroyed, so a copy awakened afterwards can become the instance.
 */
using UnityEngine;
public class AddController : MonoBehaviour
{
    private static AddController _instance;
    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    private void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

}
