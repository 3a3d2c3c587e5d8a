/*
 * When play begins, this hides the title, bottom buttons, start button and instruction text at
 * once. After 0.9 seconds it shows the level progress and score widgets.
 */
using System.Collections;
using UnityEngine;

public class InGameStateController : IStateController
{
	private UIManager uiManager;

	public void Init(UIManager uiManager, bool startActive)
	{
		this.uiManager = uiManager;
	}

	public void OnActivate()
	{
		// This class is not a MonoBehaviour, so the delay runs as a coroutine on the UIManager
		// stored by Init.
		uiManager.StartCoroutine(ActivateRoutine());
	}

	private IEnumerator ActivateRoutine()
	{
		uiManager.GameOverlayPanel.GameTitleWidget.Close();
		uiManager.GameOverlayPanel.BottomButtonsWidget.Close();

		uiManager.GameOverlayPanel.StartGameButton.gameObject.SetActive(false);
		uiManager.GameOverlayPanel.InstructionText.gameObject.SetActive(false);

		yield return new WaitForSeconds(0.9f);
		
		uiManager.GameOverlayPanel.LevelProgressWidget.Show();
		uiManager.GameOverlayPanel.ScoreWidget.Show();
	}

	public void OnDeactivate()
	{
	}
}
