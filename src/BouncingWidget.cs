/*
 * Pulses the object's local scale between its initial size and bounceScale times that size on a
 * sine wave of unscaled time, so a timeScale of zero does not stop it.
 */
using UnityEngine;

public class BouncingWidget : MonoBehaviour
{
    public float bounceScale = 1.5f;
    public float bounceSpeed = 1f;

    private Vector3 startScale;
    private Vector3 endScale;
    private float startTime;

    private void Awake()
    {
        startScale = this.transform.localScale;
        endScale = this.transform.localScale * this.bounceScale;
        startTime = Time.unscaledTime;
    }

    private void Update()
    {
        float bounceT = Mathf.Sin((Time.unscaledTime - startTime) * this.bounceSpeed);
        // Maps the sine's -1..1 range onto 0..1 for Lerp.
        bounceT = bounceT * 0.5f + 0.5f;

        this.transform.localScale = Vector3.Lerp(startScale, endScale, bounceT);
    }
}
