/*
 * Holds references to the overlay widgets, and UIManager and the state controllers show and hide
 * them. It forwards clicks on its Start Game and Settings buttons as events. It keeps no state of
 * its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameOverlayPanel : MonoBehaviour
{
	public delegate void StartGameRequestedHandler();
	public delegate void SettingsPanelRequestedHandler();

	public event StartGameRequestedHandler OnStartGameRequested;
	public event SettingsPanelRequestedHandler OnSettingsPanelRequested;

	public GameTitleWidget GameTitleWidget;
	public Text LevelText;
	public Text HighscoreText;
	public LevelProgressWidget LevelProgressWidget;
	public Button StartGameButton;
	public Button SettingsButton;
	public BottomButtonsWidget BottomButtonsWidget;
	public ScoreWidget ScoreWidget;
	public LevelFinishWidget LevelFinishWidget;
	public FailButtonsPanel FailButtonsPanel;
	public Text InstructionText;

	private void Awake()
	{
		// Listeners are added in Awake, so both buttons are live from the first frame. A click
		// with no subscriber does nothing.
		StartGameButton.onClick.AddListener(StartGameButtonClicked);
		SettingsButton.onClick.AddListener(SettingsButtonClicked);
	}

	private void StartGameButtonClicked()
	{
		if (OnStartGameRequested != null)
		{
			OnStartGameRequested();
		}
	}

	private void SettingsButtonClicked()
	{
		if (OnSettingsPanelRequested != null)
		{
			OnSettingsPanelRequested();
		}
	}
}
