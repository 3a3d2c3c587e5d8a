/*
 * Connects the game to its UI. It forwards game events to overlay widgets and maps game states to
 * three state controllers indexed by their GameState value. Controllers are created in Awake and
 * initialized in Start, with startActive true only for the one matching Game.CurrentGameState.
 * Each state change deactivates the old controller and then activates the new one. Start and
 * continue requests run the game and hide the menu elements.
 */
using UnityEngine;

public class UIManager : MonoBehaviour
{
	public Game Game;

	public GameOverlayPanel GameOverlayPanel;
	public ScoreChangePanel ScoreChangePanel;
	public SettingsPanel SettingsPanel;

	private IStateController[] stateControllers;

	private void Awake()
	{
		// The size of 3 and the int casts require MainMenu, InGame and LevelEnd to be 0 to 2. Any
		// further state would index past the array.
		stateControllers = new IStateController[3];
		stateControllers[(int) GameState.MainMenu] = new MainMenuStateController();
		stateControllers[(int) GameState.InGame] = new InGameStateController();
		stateControllers[(int) GameState.LevelEnd] = new LevelEndStateController();

        Game.OnGameStateChanged += OnGameStateChanged;
		Game.OnProgressChanged += OnProgressChanged;
		Game.OnScoreChanged += OnScoreChanged;
		Game.OnGameOver += OnGameOver;

		GameOverlayPanel.OnStartGameRequested += OnStartGameRequested;
		GameOverlayPanel.OnSettingsPanelRequested += OnSettingsPanelRequested;
		GameOverlayPanel.FailButtonsPanel.OnStartGameRequested += OnStartGameRequested;
		GameOverlayPanel.FailButtonsPanel.OnContinueGameRequested += OnContinueGameRequested;

		GameSave.OnUserGameSaveChanged += OnUserGameSaveChanged;
		// Called once directly so the level and best score texts show the save before any change
		// event.
		OnUserGameSaveChanged(GameSave.UserData);
	}

	private void OnDestroy()
	{
		// GameSave's event is static, so without this the destroyed manager would stay subscribed.
		GameSave.OnUserGameSaveChanged -= OnUserGameSaveChanged;
	}

	private void Start()
	{
		for (int i = 0; i < stateControllers.Length; i++)
		{
			stateControllers[i].Init(this, (int) Game.CurrentGameState == i);
		}
	}

	private void OnUserGameSaveChanged(UserGameSave gameSave)
	{
		GameOverlayPanel.LevelText.text = "Level " + gameSave.CurrentLevel;
		GameOverlayPanel.HighscoreText.text = "Best : " + gameSave.BestScore;
	}

	private void OnGameStateChanged(GameState oldState, GameState newState)
	{
		stateControllers[(int) oldState].OnDeactivate();
		stateControllers[(int) newState].OnActivate();
	}

	private void OnProgressChanged(int current, int max)
	{
		GameOverlayPanel.LevelProgressWidget.SetProgress(current, max);
	}

	private void OnScoreChanged(int totalScore, int change, int importanceLevel)
	{
		GameOverlayPanel.ScoreWidget.SetScore(totalScore);

		// The total is always updated, but a floating change appears only for positive changes.
		if (change > 0)
		{
			ScoreChangePanel.ShowScoreChange(change, importanceLevel);
		}
	}

	private void OnGameOver(bool passed)
	{
		// The continue flag is stored now; FailButtonsPanel applies it on its next Show.
		GameOverlayPanel.FailButtonsPanel.SetContinueEnabled(Game.RetryAvailable);
		GameOverlayPanel.LevelFinishWidget.SetResult(passed);

		// The start button reappears only after a passed level.
		GameOverlayPanel.StartGameButton.gameObject.SetActive(passed);
	}

	private void OnStartGameRequested()
	{
		// Restarting always uses the saved current level.
		Game.StartGame(GameSave.UserData.CurrentLevel);
		GameOverlayPanel.LevelFinishWidget.Close();

		GameOverlayPanel.StartGameButton.gameObject.SetActive(false);
		GameOverlayPanel.InstructionText.gameObject.SetActive(false);
		GameOverlayPanel.BottomButtonsWidget.Close();
	}

	private void OnContinueGameRequested()
	{
		Game.ContinueGame();
		GameOverlayPanel.LevelFinishWidget.Close();

		GameOverlayPanel.StartGameButton.gameObject.SetActive(false);
		GameOverlayPanel.InstructionText.gameObject.SetActive(false);
		GameOverlayPanel.BottomButtonsWidget.Close();
	}

	private void OnSettingsPanelRequested()
	{
		SettingsPanel.Show();
	}
}
