using UnityEngine;
/// <summary>
/// Simple script to destroy a gameobject after some time.
/// 
/// If you wish to apply this script to a prefab, don't just drag it
/// on the prefab create a copy of it, apply this script and replace the content
/// of the prefab.
/// </summary>
public class DestroyTimer : MonoBehaviour
{
   /// <summary>
   /// Lifetime in seconds, counted from Start, not from when the object was created.
   /// </summary>
   [SerializeField]
   public float Timer = 5f;

   void Start()
   {
      Destroy(gameObject, Timer);
   }
}
