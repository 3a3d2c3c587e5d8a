using UnityEngine;

/// <summary>
/// Warning band: fades in when shown, then pulses faster as the danger factor rises from 0 to 1.
/// </summary>
public class EndIndicator : MonoBehaviour
{
    // Animation duration for object pop-in effect (in seconds)
    public float AnimationDuration = 3f;

    // Pulsing effect amount
    public float PulseAmount = 0.25f;

    // Minimum and maximum pulse speeds based on danger factor
    public float MinPulseSpeed = 5f;

    public float MaxPulseSpeed = 20f;

    // Material used by the object
    private Material objectMaterial;

    // Original alpha value of the object's material
    private float originalAlpha;

    // Flag to indicate whether the object is being animated
    private bool isAnimationActive;

    // Start time of the animation
    private float animationStartTime;

    private float _dangerFactor;

    private float _pulseStartTime;

    private bool _reseted;

    private void Awake()
    {
        // Get the material for the object
        MeshRenderer renderer = GetComponent<MeshRenderer>();
        // Own material copy so alpha changes affect only this indicator.
        objectMaterial = new Material(renderer.sharedMaterial);

        // Store the original alpha value
        originalAlpha = objectMaterial.color.a;

        renderer.sharedMaterial = objectMaterial;

        // Cleared first so the Reset call below actually runs and hides the band.
        _reseted = false;
        Reset();
    }

    public void SetHeight(float height)
    {
        Vector3 position = transform.position;
        position.y = height;
        transform.position = position;
    }

    public void SetDangerFactor(float factor)
    {
        _dangerFactor = factor;
    }

    private void SetAlpha(float alpha)
    {
        Color materialColor = objectMaterial.color;
        materialColor.a = alpha;

        objectMaterial.color = materialColor;
    }

    private void LateUpdate()
    {
        if (isAnimationActive)
        {
            // Check if the animation has ended
            float elapsedTime = (Time.time - animationStartTime) / AnimationDuration;
            if (elapsedTime >= 1f)
            {
                // Animation has ended
                isAnimationActive = false;

                _pulseStartTime = Time.time;

                SetAlpha(originalAlpha);
            }
            else
            {
                // Gradually increase alpha value
                SetAlpha(elapsedTime * originalAlpha);
            }
        }
        else
        {
            // Apply pulsing effect
            if (!_reseted)
            {

                float pulseSpeed = Mathf.Lerp(MinPulseSpeed, MaxPulseSpeed, _dangerFactor);

                // Starts at -π/2 so the sine sits at its low point when pulsing begins, following
                // on smoothly from the fade-in's final alpha.
                float slopeStart = (Time.time - _pulseStartTime) * pulseSpeed - Mathf.PI / 2f;

                // Alpha rises from originalAlpha up to originalAlpha + PulseAmount.
                SetAlpha(originalAlpha + PulseAmount * (Mathf.Sin(slopeStart) + 1f) / 2f);
            }
        }
    }

    /// <summary>
    /// Only restarts the fade-in after a Reset; calling it each frame while showing does nothing.
    /// </summary>
    public void Show()
    {
        if (_reseted)
        {
            isAnimationActive = true;
            animationStartTime = Time.time;
            _reseted = false;
        }
    }

    public void Reset()
    {
        if (!_reseted)
        {
            isAnimationActive = false;
            SetAlpha(0f);
            _reseted = true;
        }
    }
}
