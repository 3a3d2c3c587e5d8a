/*
 * Shows one modal message popup with one or two buttons and reports the chosen result to a
 * callback. The static Show forwards to the instance registered in Awake. ShowPanel turns on an
 * input blocker and the panel and rewires the buttons. ClosePanel hides both and calls the
 * callback once. The Cancel input closes the popup as a cancel, except within 0.2 seconds of it
 * appearing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PopupPanel : MonoBehaviour
{
	public enum PopupMode
	{
		Ok,
		OkCancel
	}

	public enum PopupResult
	{
		Ok,
		Cancel
	}

	/// <summary>
	/// A Cancel press within this many seconds of opening is ignored, so a press right after
	/// opening does not dismiss the popup.
	/// </summary>
	private const float QuickCancelDisableTime = 0.2f;

	public static PopupPanel Instance;

	public RectTransform inputBlocker;
	public RectTransform backgroundPanel;
	public Text titleText;
	public Text contentText;

	public Button button0;
	public Text button0Text;

	public Button button1;
	public Text button1Text;
	
	public Button button2;
	public Text button2Text;

	private Action<PopupResult> popupResultCallback;

	private float showTime;

	/// <summary>
	/// This reads the panel's own active flag through Instance, so it is valid only after Awake has
	/// run.
	/// </summary>
	public static bool IsOpen
	{
		get 
		{
			return Instance.backgroundPanel.gameObject.activeSelf;
		}
	}

	private void Awake()
	{
		backgroundPanel.gameObject.SetActive(false);
		inputBlocker.gameObject.SetActive(false);

		Instance = this;
	}

	private void Update()
	{
		// This runs every frame even while the panel is hidden. ClosePanel's active check then
		// turns a late Cancel into a no-op.
		if (Input.GetButtonDown("Cancel"))
		{
			if ((Time.time - showTime) > QuickCancelDisableTime)
			{
				CancelClicked();
			}
		}
	}

	public static void Show(string title, string content, PopupMode popupMode, Action<PopupResult> popupResultCallback)
	{
		Instance.ShowPanel(title, content, popupMode, popupResultCallback);
	}

	private void ShowPanel(string title, string content, PopupMode popupMode, Action<PopupResult> popupResultCallback)
	{
		// Show the input blocker
		inputBlocker.gameObject.SetActive(true);

		// Show the panel
		backgroundPanel.gameObject.SetActive(true);
		titleText.text = title;
		contentText.text = content;
		this.popupResultCallback = popupResultCallback;

		showTime = Time.time;

		// button2 is hidden in both modes, and its listeners are never set here.
		switch (popupMode)
		{
			case PopupMode.Ok:
				button0.gameObject.SetActive(true);
				button1.gameObject.SetActive(false);
				button2.gameObject.SetActive(false);

				// The same buttons serve every popup, so old listeners are cleared; otherwise each
				// show would add one more listener.
				button0.onClick.RemoveAllListeners();
				button0.onClick.AddListener(OkClicked);
				break;

			case PopupMode.OkCancel:
				button0.gameObject.SetActive(true);
				button1.gameObject.SetActive(true);
				button2.gameObject.SetActive(false);

				button0.onClick.RemoveAllListeners();
				button0.onClick.AddListener(OkClicked);

				button1.onClick.RemoveAllListeners();
				button1.onClick.AddListener(CancelClicked);
				break;
		}
	}

	private void OkClicked()
	{
		ClosePanel(PopupResult.Ok);
	}

	private void CancelClicked()
	{
		ClosePanel(PopupResult.Cancel);
	}

	/// <summary>
	/// Both results pass through here, so one callback per opening is the rule whether the close
	/// comes from a click or from Cancel.
	/// </summary>
	private void ClosePanel(PopupResult result)
	{
		if (!backgroundPanel.gameObject.activeInHierarchy)
		{
			// Protect against multiple result callbacks
			return;
		}

		// Hidden before the callback, so a callback may open a new popup.
		inputBlocker.gameObject.SetActive(false);
		backgroundPanel.gameObject.SetActive(false);

		// Invoke the callback if still needed
		if (popupResultCallback != null)
		{
			popupResultCallback(result);
		}
	}
}
