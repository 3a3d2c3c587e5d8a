/*
 * Plays a floating "+score" popup. StartAnimation places it and sets its text and colour, and
 * Update then moves it up by AnimationDistance while fading its alpha to zero over
 * AnimationDuration seconds of scaled time. IsActive lets callers tell when the animation has
 * ended.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreChangeWidget : MonoBehaviour
{
    public Text scoreText;

    public float AnimationDuration = 1f;
    public float AnimationDistance = 120f;

    private Vector2 animationStartPosition = Vector2.zero;
    private Vector2 animationEndPosition = Vector2.zero;

    private Color animationStartColor = Color.white;
    private Color animationEndColor = Color.white;


    private float animationStartTime;

    public bool IsActive { get; private set; }

    private void Update()
    {
        if (!this.IsActive)
        {
            return;
        }

        float elapsedTime = Time.time - this.animationStartTime;
        // Lerp clamps t to 0..1, so the frame that passes the end lands exactly on the end
        // position and colour; with a 1 s duration, 0.5 s in gives t 0.5, which is 60 units up at
        // half alpha.
        float t = elapsedTime / this.AnimationDuration;

        (this.transform as RectTransform).anchoredPosition = Vector2.Lerp(this.animationStartPosition, this.animationEndPosition, t);
        this.scoreText.color = Color.Lerp(this.animationStartColor, this.animationEndColor, t);

        if (t >= 1f)
        {
            this.IsActive = false;
        }
    }

    public void StartAnimation(Vector2 position, int score, Color color)
    {
        this.scoreText.text = "+" + score;
        this.scoreText.color = color;

        this.animationStartPosition = position;
        this.animationEndPosition = position + new Vector2(0f, this.AnimationDistance);

        this.animationStartColor = color;
        this.animationEndColor = new Color(color.r, color.g, color.b, 0f);

        (this.transform as RectTransform).anchoredPosition = this.animationStartPosition;

        this.animationStartTime = Time.time;

        this.IsActive = true;
    }
}
