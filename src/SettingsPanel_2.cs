/*
 * Alternate settings UI opened and closed by a toggle button, with a confirmation page that
 * replaces the settings page for resetting progress. Unlike SettingsPanel, each toggle change is
 * written to Config at once. isSettingsActive decides what the settings button does. isPopupActive
 * routes Cancel to the confirmation page and blocks the settings button while that page is open.
 * The icon is mirrored horizontally with an x scale of -1 when closed and 1 when open.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsPanel_2 : MonoBehaviour
{
	public RectTransform Background;
	public RectTransform Panels;
	public RectTransform SettingsPage;
	public RectTransform PopupPage;

	public Button SettingsButton;
	public Image SettingsIcon;

	public Toggle MusicToggle;
	public Toggle SoundToggle;

	public Button ResetGameButton;

	public Button PopupYesButton;
	public Button PopupNoButton;

	private bool isSettingsActive;

	private bool isPopupActive;

	private void Awake()
	{
		SettingsButton.onClick.AddListener(SettingsButtonClicked);
		MusicToggle.onValueChanged.AddListener(MusicToggleValueChanged);
		SoundToggle.onValueChanged.AddListener(SoundToggleValueChanged);
		ResetGameButton.onClick.AddListener(ResetGameButtonClicked);
		PopupYesButton.onClick.AddListener(PopupYesButtonClicked);
		PopupNoButton.onClick.AddListener(PopupNoButtonClicked);

		// All four parts are hidden, so the UI starts closed.
		Background.gameObject.SetActive(false);
		Panels.gameObject.SetActive(false);
		SettingsPage.gameObject.SetActive(false);
		PopupPage.gameObject.SetActive(false);
	}

	private void Update()
	{
		// Cancel is handled even while settings are closed; CloseSettings then reapplies the
		// closed state.
		if (Input.GetButtonDown("Cancel"))
		{
			if (!isPopupActive)
			{
				CloseSettings();
			}
			else
			{
				// Cancel on the confirmation page acts like No and returns to the settings page.
				ClosePopup();
			}
		}
	}

	private void OpenSettings()
	{
		// Setting isOn fires onValueChanged when the value differs, so loading the toggles writes
		// the same values back to Config.
		UserConfig userConfig = Config.UserData;
		MusicToggle.isOn = userConfig.IsMusicOn;
		SoundToggle.isOn = userConfig.IsSoundOn;

		Background.gameObject.SetActive(true);
		Panels.gameObject.SetActive(true);
		SettingsPage.gameObject.SetActive(true);
		SettingsIcon.rectTransform.localScale = new Vector3(1f, 1f, 1f);

		isSettingsActive = true;
	}

	private void CloseSettings()
	{
		Background.gameObject.SetActive(false);
		Panels.gameObject.SetActive(false);
		SettingsPage.gameObject.SetActive(false);
		SettingsIcon.rectTransform.localScale = new Vector3(-1f, 1f, 1f);

		isSettingsActive = false;
	}

	private void OpenPopup()
	{
		// Only the pages swap; Background and Panels stay visible behind the confirmation.
		SettingsPage.gameObject.SetActive(false);
		PopupPage.gameObject.SetActive(true);

		isPopupActive = true;
	}

	private void ClosePopup()
	{
		SettingsPage.gameObject.SetActive(true);
		PopupPage.gameObject.SetActive(false);

		isPopupActive = false;
	}

	private void SettingsButtonClicked()
	{
		// Ignored while the confirmation page is open, so the settings cannot close underneath it.
		if (isPopupActive)
		{
			return;
		}

		if (isSettingsActive)
		{
			CloseSettings();
		}
		else
		{
			OpenSettings();
		}
	}

	private void MusicToggleValueChanged(bool value)
	{
		UserConfig userConfig = Config.UserData;
		userConfig.IsMusicOn = value;
		Config.UserData = userConfig;
	}

	private void SoundToggleValueChanged(bool value)
	{
		UserConfig userConfig = Config.UserData;
		userConfig.IsSoundOn = value;
		Config.UserData = userConfig;
	}

	private void ResetGameButtonClicked()
	{
		OpenPopup();
	}

	private void PopupYesButtonClicked()
	{
		// Replaces the save with defaults.
		GameSave.UserData = UserGameSave.CreateDefault();

		// Whether or not a reset happens, closing returns to the settings page, not out of
		// settings.
		ClosePopup();
	}

	private void PopupNoButtonClicked()
	{
		ClosePopup();
	}
}
