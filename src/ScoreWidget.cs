/*
 * Shows the score text and scales the whole widget uniformly between its Awake x scale and zero,
 * easing each frame and snapping once within 0.01 of the target. Only the x component is read as
 * the current scale, and every write sets all three axes to the same value.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreWidget : MonoBehaviour
{
    private const float AnimationEpsilon = 0.01f;

    public Text ScoreText;

    public float AnimationSpeed = 6f;

    private RectTransform rectTransform;
    private float originalScale;
    private bool isAnimationActive;
    private float targetScale;

    private void Awake()
    {
        this.rectTransform = this.transform as RectTransform;

        this.originalScale = this.rectTransform.localScale.x;
    }

    private void Update()
    {
        if (!this.isAnimationActive)
        {
            return;
        }

        float currentScale = this.rectTransform.localScale.x;
        // At speed 6 and 60 fps each frame closes 10% of the gap, so shrinking from 1 takes about
        // 44 frames to fall under 0.01.
        float scale = Mathf.Lerp(currentScale, this.targetScale, this.AnimationSpeed * Time.deltaTime);

        if (Mathf.Abs(this.targetScale - scale) < AnimationEpsilon)
        {
            scale = this.targetScale;
            this.isAnimationActive = false;
        }

        this.rectTransform.localScale = Vector3.one * scale;
    }

    private void SetTargetScale(float scale)
    {
        this.targetScale = scale;
        this.isAnimationActive = true;
    }

    public void SetScore(int score)
    {
        this.ScoreText.text = score.ToString();
    }

    public void Show(bool instant = false)
    {
        this.SetTargetScale(this.originalScale);

        if (instant)
        {
            this.isAnimationActive = false;
            this.rectTransform.localScale = Vector3.one * this.originalScale;
        }
    }

    public void Close(bool instant = false)
    {
        this.SetTargetScale(0f);

        if (instant)
        {
            this.isAnimationActive = false;
            this.rectTransform.localScale = Vector3.one * 0f;
        }
    }
}
