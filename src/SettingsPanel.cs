/*
 * Settings screen whose music and sound toggles are loaded from Config on Show and written back
 * only on Close. Show and Close switch the direct children rather than this object, so Update
 * keeps running. Reset progress asks for confirmation through PopupPanel and replaces the game
 * save only on OK.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsPanel : MonoBehaviour
{
	public Button CloseButton;

	public Toggle MusicToggle;
	public Toggle SoundToggle;

	public Button ResetGameButton;

	private bool isPopupActive;

	private bool isShown;

	private void Awake()
	{
		CloseButton.onClick.AddListener(CloseButtonClicked);
		ResetGameButton.onClick.AddListener(ResetGameButtonClicked);
	}

	private void Update()
	{
		// Cancel closes and saves only while the panel is shown.
		if (isShown && !isPopupActive)
		{
			if (Input.GetButtonDown("Cancel"))
			{
				Close();
			}
		}
	}

	public void Show()
	{
		UserConfig userConfig = Config.UserData;
		MusicToggle.isOn = userConfig.IsMusicOn;
		SoundToggle.isOn = userConfig.IsSoundOn;
		isShown = true;

		// Only direct children are switched, so this component stays enabled.
		for (int i = 0; i < transform.childCount; i++)
		{
			transform.GetChild(i).gameObject.SetActive(true);
		}
	}

	public void Close()
	{
		UserConfig userConfig = Config.UserData;
		userConfig.IsMusicOn = MusicToggle.isOn;
		userConfig.IsSoundOn = SoundToggle.isOn;
		Config.UserData = userConfig;
		isShown = false;

		for (int i = 0; i < transform.childCount; i++)
		{
			transform.GetChild(i).gameObject.SetActive(false);
		}
	}

	private void CloseButtonClicked()
	{
		Close();
	}

	private void ResetGameButtonClicked()
	{
		PopupPanel.Show("Reset Game Progress", "Are you sure you want to reset your game progress?", PopupPanel.PopupMode.OkCancel, ResetGameCallback);
		// This is set right after opening, so Update stops reacting to Cancel while the popup is
		// up.
		isPopupActive = true;
	}

	private void ResetGameCallback(PopupPanel.PopupResult popupResult)
	{
		// The flag is cleared on both results, so Cancel closes the panel again afterwards.
		isPopupActive = false;

		if (popupResult == PopupPanel.PopupResult.Cancel)
		{
			return;
		}

		// Replaces the save with defaults.
		GameSave.UserData = UserGameSave.CreateDefault();
	}
}
