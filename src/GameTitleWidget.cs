/*
 * Grows or collapses a RectTransform's height between zero and the height it had at Awake. Each
 * frame it eases toward the target and snaps once within AnimationEpsilon units. Show and Close
 * set the target, and passing instant applies it at once and stops the animation. Awake collapses
 * the height to zero, so the title starts hidden.
 */
using UnityEngine;

public class GameTitleWidget : MonoBehaviour
{
    private const float AnimationEpsilon = 2.5f;

    public float AnimationSpeed = 6f;

    private RectTransform rectTransform;
    private float originalHeight;

    private bool isAnimationActive;
    private float targetHeight;

    private void Awake()
    {
        this.rectTransform = this.transform as RectTransform;

        this.originalHeight = this.rectTransform.sizeDelta.y;
        this.rectTransform.sizeDelta = new Vector2(this.rectTransform.sizeDelta.x, 0f);
    }

    private void Update()
    {
        if (!this.isAnimationActive)
        {
            return;
        }

        float currentHeight = this.rectTransform.sizeDelta.y;
        // Lerping from the current value with factor AnimationSpeed*deltaTime gives an ease-out:
        // at speed 6 and 60 fps each frame covers 10% of the remaining gap, and a factor above 1
        // is clamped, reaching the target in one frame.
        float height = Mathf.Lerp(currentHeight, this.targetHeight, this.AnimationSpeed * Time.deltaTime);

        if (Mathf.Abs(this.targetHeight - height) < AnimationEpsilon)
        {
            height = this.targetHeight;
            this.isAnimationActive = false;
        }

        this.rectTransform.sizeDelta = new Vector2(this.rectTransform.sizeDelta.x, height);
    }

    private void SetTargetHeight(float height)
    {
        this.targetHeight = height;
        this.isAnimationActive = true;
    }

    public void Show(bool instant = false)
    {
        this.SetTargetHeight(this.originalHeight);

        if (instant)
        {
            this.isAnimationActive = false;
            this.rectTransform.sizeDelta = new Vector2(this.rectTransform.sizeDelta.x, this.originalHeight);
        }
    }

    public void Close(bool instant = false)
    {
        this.SetTargetHeight(0f);

        if (instant)
        {
            this.isAnimationActive = false;
            this.rectTransform.sizeDelta = new Vector2(this.rectTransform.sizeDelta.x, 0f);
        }
    }
}
