/*
 * Drives the camera's background: a fading background color, gradient planes that share one
 * material, and a theme particle effect under ParticleContainer. ThemeManager calls
 * ApplyThemeChange, which records the colors now shown and starts a fade. Update then plays that
 * fade over ThemeChangeDuration seconds. Shake starts a coroutine that jitters the camera around
 * its starting local position with a shrinking amplitude, and ignores calls while one runs.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class GameCamera : MonoBehaviour, IThemeListener
{
    public MeshRenderer[] GradientPlanes;
    public Transform ParticleContainer;
    public float ShakeDuration;
    public float ThemeChangeDuration = 2F;
    public bool SmoothShake = true;
    public float SmoothAmount = 5F;

    private Camera camera;
    private bool isShaking;
    private float shakePercentage;
    private float startAmount;
    private float startDuration;

    private Vector3 originalPosition;

    private bool isThemeChangeActive;
    private float themeChangeStartTime;

    private Color preCameraColor;
    private Color preGradientColor;

    void Awake()
    {
        camera = GetComponent<Camera>();
        originalPosition = transform.localPosition;

        // Every plane gets one copy of the first plane's material, so a single color change
        // reaches them all without editing the material asset.
        Material sharedMaterial = new Material(GradientPlanes[0].sharedMaterial);
        for (int i = 0; i < GradientPlanes.Length; i++)
        {
            GradientPlanes[i].sharedMaterial = sharedMaterial;
        }
    }

    void Start()
    {
        ThemeManager.Instance.RegisterThemeListener(this);
        BackgroundColorSet backgroundColorSet = ThemeManager.Instance.GetBackgroundColorSet();

        // The first colors also become the start colors of any later fade.
        camera.backgroundColor = preCameraColor = backgroundColorSet.TopColor;

        for (int i = 0; i < GradientPlanes.Length; i++)
        {
            GradientPlanes[i].sharedMaterial.color = preGradientColor = backgroundColorSet.BottomColor;
        }

        CreateBackgroundParticle(ThemeManager.Instance.CurrentTheme.BackgroundParticle);
    }

    void OnDestroy()
    {
        ThemeManager.Instance.UnregisterThemeListener(this);
    }


    void Update()
    {
        if (!isThemeChangeActive)
        {
            return;
        }

        // Fraction of the fade done, clamped at 1: one second into a two-second fade gives 0.5, a
        // color halfway between.
        float through = (Time.time - themeChangeStartTime) / ThemeChangeDuration;
        through = Mathf.Min(through, 1f);

        // Target colors are read from ThemeManager again on each frame.
        BackgroundColorSet backgroundColorSet = ThemeManager.Instance.GetBackgroundColorSet();
        Color cameraColor = backgroundColorSet.TopColor;
        Color gradientColor = backgroundColorSet.BottomColor;

        camera.backgroundColor = Color.Lerp(preCameraColor, cameraColor, through);
        for (int i = 0; i < GradientPlanes.Length; i++)
        {
            GradientPlanes[i].sharedMaterial.color = Color.Lerp(preGradientColor, gradientColor, through);
        }

        // The end colors become the start colors of the next fade.
        if (through == 1f)
        {
            isThemeChangeActive = false;

            preCameraColor = cameraColor;
            preGradientColor = gradientColor;
        }
    }

    public void Shake(float amount = 2)
    {
        // A call during a running shake is ignored, not queued or strengthened.
        if (!isShaking)
        {
            StartCoroutine(ShakeRoutine(amount));
        }
    }

    private IEnumerator ShakeRoutine(float amount)
    {
        isShaking = true;

        // initial values
        var shakeDuration = startDuration = ShakeDuration;
        var shakeAmount = startAmount = amount;

        // The amplitude scales with the time still left: with ShakeDuration 0.5 and amount 2, it
        // falls to about 1 after 0.25 seconds. The loop ends once 0.01 seconds or less remain.
        while (shakeDuration > 0.01f)
        {
            Vector3 shakePosition = originalPosition + Random.insideUnitSphere * shakeAmount;

            shakePercentage = shakeDuration / startDuration;
            shakeAmount = startAmount * shakePercentage;

            shakeDuration -= Time.deltaTime;

            // With SmoothShake, the camera only eases toward each random point by deltaTime times
            // SmoothAmount per frame, softening the jitter.
            if (SmoothShake)
                transform.localPosition = Vector3.Lerp(transform.localPosition, shakePosition, Time.deltaTime * SmoothAmount);
            else
                transform.localPosition = shakePosition;

            yield return null;
        }

        // Returning to the exact start position keeps repeated shakes from drifting.
        transform.localPosition = originalPosition;
        isShaking = false;
    }

    private void CreateBackgroundParticle(ParticleSystem particlePrefab)
    {
        // Destroy takes effect at the end of the frame, so the child indexes stay valid while the
        // loop runs.
        for (int i = 0; i < ParticleContainer.childCount; i++)
        {
            Destroy(ParticleContainer.GetChild(i).gameObject);
        }

        // A null prefab leaves the container empty.
        if (particlePrefab != null)
        {
            GameObject particleObject = Instantiate(particlePrefab.gameObject);
            Transform particleTransform = particleObject.transform;
            particleTransform.SetParent(ParticleContainer);
            particleTransform.localScale = Vector3.one;
            particleTransform.localRotation = Quaternion.identity;
            particleTransform.localPosition = Vector3.zero;
        }
    }

    public void ApplyThemeChange(ThemeSet themeSet, bool onlyBackground)
    {
        // A change during a fade starts from the colors shown now.
        preCameraColor = camera.backgroundColor;
        preGradientColor = GradientPlanes[0].sharedMaterial.color;
        isThemeChangeActive = true;
        themeChangeStartTime = Time.time;

        // The target colors are applied at once, but Update replays the fade from the stored start
        // colors on the following frames.
        BackgroundColorSet backgroundColorSet = ThemeManager.Instance.GetBackgroundColorSet();
        camera.backgroundColor = backgroundColorSet.TopColor;

        for (int i = 0; i < GradientPlanes.Length; i++)
        {
            GradientPlanes[i].sharedMaterial.color = backgroundColorSet.BottomColor;
        }

        // A background-only change keeps the current particle effect.
        if (!onlyBackground)
        {
            CreateBackgroundParticle(themeSet.BackgroundParticle);
        }
    }

    /// <summary>
    /// True while a fade is still playing.
    /// </summary>
    public bool IsThemeChangeActive()
    {
        return isThemeChangeActive;
    }
}
