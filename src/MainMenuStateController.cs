/// <summary>
/// Sets the main menu layout instantly, only when the game starts in the main menu: title and
/// bottom buttons shown, progress, finish and score widgets closed, start button and instructions
/// visible. Activation does nothing afterwards.
/// </summary>
public class MainMenuStateController : IStateController
{
	private UIManager uiManager;

	public void Init(UIManager uiManager, bool startActive)
	{
		this.uiManager = uiManager;

		if (startActive)
		{
			uiManager.GameOverlayPanel.GameTitleWidget.Show(true);
			uiManager.GameOverlayPanel.LevelProgressWidget.Close(true);
			uiManager.GameOverlayPanel.LevelFinishWidget.Close(true);
			uiManager.GameOverlayPanel.ScoreWidget.Close(true);
			uiManager.GameOverlayPanel.BottomButtonsWidget.Show(true);

			uiManager.GameOverlayPanel.StartGameButton.gameObject.SetActive(true);
			uiManager.GameOverlayPanel.InstructionText.gameObject.SetActive(true);
		}
	}

	public void OnActivate()
	{
	}

	public void OnDeactivate()
	{
	}
}
