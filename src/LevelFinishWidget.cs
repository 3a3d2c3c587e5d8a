/*
 * Shows the level result banner. SetResult sets the text, colour and vertical anchor for a pass or
 * a fail. Show and Close grow or collapse its height between zero and its Awake value, using the
 * same eased lerp and snap as the title widget. When a fail banner finishes opening,
 * FailButtonsPanel is shown, and Close hides that panel. SetResult should come before Show,
 * because the fail flag is read only when the animation settles.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelFinishWidget : MonoBehaviour
{
    private const float AnimationEpsilon = 2.5f;

    public Text InfoText;
    public Color PositiveColor;
    public Color NegativeColor;
    public float PositiveOffsetY;
    public float NegativeOffsetY;

    public float AnimationSpeed = 6f;

    public FailButtonsPanel FailButtonsPanel;

    private RectTransform rectTransform;
    private float originalHeight;
    private bool isAnimationActive;
    private float targetHeight;
    /// <summary>
    /// Cleared by Close, so the collapse animation does not reopen FailButtonsPanel when it
    /// settles.
    /// </summary>
    private bool isNegative;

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
        float height = Mathf.Lerp(currentHeight, this.targetHeight, this.AnimationSpeed * Time.deltaTime);

        if (Mathf.Abs(this.targetHeight - height) < AnimationEpsilon)
        {
            height = this.targetHeight;
            this.isAnimationActive = false;

            if (this.isNegative)
            {
                this.FailButtonsPanel.Show();
            }
        }

        this.rectTransform.sizeDelta = new Vector2(this.rectTransform.sizeDelta.x, height);
    }

    private void SetTargetHeight(float height)
    {
        this.targetHeight = height;
        this.isAnimationActive = true;
    }

    public void SetResult(bool isPositive)
    {
        if (isPositive)
        {
            this.InfoText.text = "LEVEL PASSED";
            this.InfoText.color = this.PositiveColor;
            // Replaces the whole anchored position, so x is reset to 0 and y takes the offset for
            // this result.
            this.rectTransform.anchoredPosition = new Vector2(0f, this.PositiveOffsetY);
            this.isNegative = false;
        }
        else
        {
            this.InfoText.text = "FAILED";
            this.InfoText.color = this.NegativeColor;
            this.rectTransform.anchoredPosition = new Vector2(0f, this.NegativeOffsetY);
            this.isNegative = true;
        }
    }

    public void Show(bool instant = false)
    {
        this.SetTargetHeight(this.originalHeight);

        // An instant show never reaches Update's settling branch, so FailButtonsPanel is not shown
        // for a fail result in this case.
        if (instant)
        {
            this.isAnimationActive = false;
            this.rectTransform.sizeDelta = new Vector2(this.rectTransform.sizeDelta.x, this.originalHeight);
        }
    }

    public void Close(bool instant = false)
    {
        this.SetTargetHeight(0f);
        this.isNegative = false;

        this.FailButtonsPanel.Close();

        if (instant)
        {
            this.isAnimationActive = false;
            this.rectTransform.sizeDelta = new Vector2(this.rectTransform.sizeDelta.x, 0f);
        }
    }
}
