/*
 * Slides the bottom button strip up and down between its resting height and a position one full
 * height lower. Show and Close set a target through SetTargetPositionY, which turns on the
 * per-frame easing in Update. With the instant flag, they turn the easing off again and write the
 * position directly. The settings button is clickable only while the strip is shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class BottomButtonsWidget : MonoBehaviour
{
	private const float AnimationEpsilon = 0.01f;

	public Button SettingsButton;

	public float AnimationSpeed = 6;

	private RectTransform rectTransform;
	private float originalPositionY;
	private float targetPositionY;

	/// <summary>
	/// True while Update should keep moving the strip toward targetPositionY.
	/// </summary>
	private bool isAnimationActive;

	private void Awake()
	{
		rectTransform = transform as RectTransform;
		// The resting height is captured once here, so Show always returns the strip to its
		// position at Awake.
		originalPositionY = rectTransform.anchoredPosition.y;

		// Settings
		SettingsButton.gameObject.SetActive(Parameters.SettingsButtonAvailable);
	}

	private void Update()
	{
		if (!isAnimationActive)
		{
			return;
		}

		// Lerping from the current position toward the target each frame gives an ease-out. With
		// speed 6 at 60 fps, each frame covers about a tenth of the remaining distance.
		float currentY = Mathf.Lerp(rectTransform.anchoredPosition.y,
			targetPositionY, AnimationSpeed*Time.deltaTime);

		// Lerp only approaches the target and never reaches it, so within 0.01 the position is
		// snapped and the easing stops.
		if (Mathf.Abs(targetPositionY - currentY) < AnimationEpsilon)
		{
			currentY = targetPositionY;
			isAnimationActive = false;
		}

		rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, currentY);
	}

	private void SetTargetPositionY(float positionY)
	{
		targetPositionY = positionY;
		isAnimationActive = true;
	}

	public void Show(bool instant = false)
	{
		SetTargetPositionY(originalPositionY);
		SettingsButton.interactable = true;

		if (instant)
		{
			isAnimationActive = false;
			rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, originalPositionY);
		}
	}

	public void Close(bool instant = false)
	{
		// The strip moves down by its own height, for example rest 0 and height 120 give -120.
		float closedPositionY = originalPositionY - rectTransform.sizeDelta.y;
		SetTargetPositionY(closedPositionY);
		SettingsButton.interactable = false;

		if (instant)
		{
			isAnimationActive = false;
			rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, closedPositionY);
		}
	}
}
