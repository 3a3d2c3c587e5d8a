/*
 * Shows the Continue and Restart buttons after a game ends and turns their clicks into events for
 * listeners. Show reads the continue flag only when it runs, so SetContinueEnabled must come
 * before it. Close hides both buttons and runs in Awake, so the panel starts hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class FailButtonsPanel : MonoBehaviour
{
	public delegate void GameRequestedHandler();

	public event GameRequestedHandler OnStartGameRequested;
	public event GameRequestedHandler OnContinueGameRequested;

	public Button ContinueButton;
	public Button RestartButton;

	/// <summary>
	/// Starts true, so Continue appears unless it was disabled before Show.
	/// </summary>
	private bool continueEnabled = true;

	private void Awake()
	{
		ContinueButton.onClick.AddListener(ContinueButtonClicked);
		RestartButton.onClick.AddListener(RestartButtonClicked);

		Close();
	}

	private void ContinueButtonClicked()
	{
		// A click with no subscriber does nothing.
		if (OnContinueGameRequested != null)
		{
			OnContinueGameRequested();
		}
	}

	private void RestartButtonClicked()
	{
		if (OnStartGameRequested != null)
		{
			OnStartGameRequested();
		}
	}

	public void SetContinueEnabled(bool enabled)
	{
		continueEnabled = enabled;
	}

	public void Show()
	{
		ContinueButton.gameObject.SetActive(continueEnabled);
		RestartButton.gameObject.SetActive(true);
	}

	public void Close()
	{
		ContinueButton.gameObject.SetActive(false);
		RestartButton.gameObject.SetActive(false);
	}
}
