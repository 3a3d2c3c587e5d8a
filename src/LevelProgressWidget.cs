/*
 * Slides a progress bar vertically between its Awake position and a hidden position above it,
 * easing each frame until it is within 0.01 units of the target. SetProgress updates the fill and
 * the text independently of the slide. Unlike the height-based widgets, Awake leaves the bar in
 * place, so it starts visible.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelProgressWidget : MonoBehaviour
{
    private const float AnimationEpsilon = 0.01f;

    public Image ProgressImage;
    public Text ProgressText;

    public float AnimationSpeed = 6f;

    private RectTransform rectTransform;
    private float originalPositionY;
    private bool isAnimationActive;
    private float targetPositionY;

    private void Awake()
    {
        this.rectTransform = this.transform as RectTransform;

        this.originalPositionY = this.rectTransform.anchoredPosition.y;
    }

    private void Update()
    {
        if (!this.isAnimationActive)
        {
            return;
        }

        float currentPositionY = this.rectTransform.anchoredPosition.y;
        float positionY = Mathf.Lerp(currentPositionY, this.targetPositionY, this.AnimationSpeed * Time.deltaTime);

        if (Mathf.Abs(this.targetPositionY - positionY) < AnimationEpsilon)
        {
            positionY = this.targetPositionY;
            this.isAnimationActive = false;
        }

        this.rectTransform.anchoredPosition = new Vector2(this.rectTransform.anchoredPosition.x, positionY);
    }

    private void SetTargetPositionY(float positionY)
    {
        this.targetPositionY = positionY;
        this.isAnimationActive = true;
    }

    public void SetProgress(int current, int max)
    {
        // Casting before dividing keeps the fraction, so 3 of 10 gives 0.3 rather than integer 0;
        // a max of 0 makes the float division give infinity, or NaN for 0/0.
        this.ProgressImage.fillAmount = (float)current / max;
        this.ProgressText.text = current + "/" + max;
    }

    public void Show(bool instant = false)
    {
        this.SetTargetPositionY(this.originalPositionY);

        if (instant)
        {
            this.isAnimationActive = false;
            this.rectTransform.anchoredPosition = new Vector2(this.rectTransform.anchoredPosition.x, this.originalPositionY);
        }
    }

    public void Close(bool instant = false)
    {
        // The hidden position is one full bar height above the start, so a bar at y -40 with
        // height 80 ends at y 40.
        float endPositionY = this.originalPositionY + this.rectTransform.sizeDelta.y;

        this.SetTargetPositionY(endPositionY);

        if (instant)
        {
            this.isAnimationActive = false;
            this.rectTransform.anchoredPosition = new Vector2(this.rectTransform.anchoredPosition.x, endPositionY);
        }
    }
}
