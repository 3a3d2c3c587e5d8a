/*
 * After a level ends, this waits 0.1 seconds and then shows the level finish widget and the bottom
 * buttons. The wait runs as a coroutine on the UIManager given to Init.
 */
using System.Collections;
using UnityEngine;

public class LevelEndStateController : IStateController
{
	private UIManager uiManager;

	public void Init(UIManager uiManager, bool startActive)
	{
		this.uiManager = uiManager;
	}

	public void OnActivate()
	{
		uiManager.StartCoroutine(ActivateRoutine());
	}

	private IEnumerator ActivateRoutine()
	{
		yield return new WaitForSeconds(0.1f);

		uiManager.GameOverlayPanel.LevelFinishWidget.Show();
		uiManager.GameOverlayPanel.BottomButtonsWidget.Show();
	}

	public void OnDeactivate()
	{
	}
}
