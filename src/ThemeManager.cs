/*
 * Picks the visual theme and background color for each level and coordinates switching them.
 * Themes cycle through the enabled ThemeSets every ThemeChangeLevelCount levels, and background
 * colors step every BackgroundChangeLevelCount levels. TryChangeTheme recomputes both, pushes the
 * change to every registered IThemeListener, and LateUpdate raises OnThemeChangeFinished once no
 * listener reports an active change. When nothing changes, the event fires at once. Awake applies
 * Parameters and the saved level, so CurrentTheme is set from then on.
 */
using System.Collections.Generic;
using UnityEngine;

public class ThemeManager : MonoBehaviour
{
	public delegate void ThemeChangeFinishedHandler();
	public event ThemeChangeFinishedHandler OnThemeChangeFinished;

	public static ThemeManager Instance;

	public ThemeSet[] ThemeSets;

	public ThemeSet CurrentTheme { get; private set; }

	private List<IThemeListener> themeListeners;

	private int currentThemeIndex;
	private int currentBackgroundIndex;
	
	/// <summary>
	/// Set only when listeners were told to change. It makes LateUpdate poll them until all finish.
	/// </summary>
	private bool isThemeChangeActive;

	private bool isEightBlocked;
	private bool isBackgroundColorChangable = true;

	public int ThemeChangeLevelCount = 5;
	public int BackgroundChangeLevelCount = 1;

	private int enabledThemeCount;

	private void Awake()
	{
		// A second instance removes only this component, not its GameObject, and the first stays
		// the singleton.
		if (Instance != null)
		{
			DestroyImmediate(this);
			return;
		}

		enabledThemeCount = ThemeSets.Length;

		themeListeners = new List<IThemeListener>();

		// A floor of 8 block parts selects the _8 tower and block prefabs; any other count selects
		// the _10 ones.
		bool eightBlocked = Parameters.BlockPartCountInFloor == 8;
		SetThemeSettings(eightBlocked, Parameters.AllowBackgroundChangeOnSameTheme, Parameters.LevelToChangeTheme,
			Parameters.LevelToChangeThemeColor, Parameters.ThemeStandardEnabled, Parameters.ThemeIceEnabled, Parameters.ThemeLegoEnabled, Parameters.ThemeCityEnabled, Parameters.ThemeDesertEnabled);

		Instance = this;
	}

	public void SetThemeSettings (bool isEightBlocked, bool isBackgroundColorChangable,
							 int themeChangeLevelCount, int backgroundChangeLevelCount,
	                         bool isStandardThemeEnabled, bool isIceThemeEnabled, bool isLegoThemeEnabled, bool isCityThemeEnabled, bool isDesertThemeEnabled)
	{
		this.isEightBlocked = isEightBlocked;
		this.isBackgroundColorChangable = isBackgroundColorChangable;
		this.ThemeChangeLevelCount = themeChangeLevelCount;
		this.BackgroundChangeLevelCount = backgroundChangeLevelCount;

		// Theme settings
		for (int i = 0; i < ThemeSets.Length; i++)
		{
			ThemeSet themeSet = ThemeSets[i];
			// IDs must match exactly. A ThemeSet with any other ID keeps its current IsEnabled,
			// which starts true.
			if (themeSet.ID == "Standard")
			{
				themeSet.IsEnabled = isStandardThemeEnabled;
			}
			else if (themeSet.ID == "Ice")
			{
				themeSet.IsEnabled = isIceThemeEnabled;
			}
			else if (themeSet.ID == "City")
			{
				themeSet.IsEnabled = isCityThemeEnabled;
			}
			else if (themeSet.ID == "Desert")
			{
				themeSet.IsEnabled = isDesertThemeEnabled;
			}
			else if (themeSet.ID == "Lego")
			{
				themeSet.IsEnabled = isLegoThemeEnabled;
			}
		}

		// The count is recomputed after the flags change, because both index calculations take a
		// modulo by it. At least one theme must be enabled.
		enabledThemeCount = 0;
		for (int i = 0; i < ThemeSets.Length; i++)
		{
			if (ThemeSets[i].IsEnabled)
			{
				enabledThemeCount++;
			}
		}

		// Initial theme selection
		currentThemeIndex = CalculateThemeIndex(GameSave.UserData.CurrentLevel);
		currentBackgroundIndex = CalculateBackgroundIndex(GameSave.UserData.CurrentLevel, currentThemeIndex);
		CurrentTheme = ThemeSets[currentThemeIndex];
	}

	private void LateUpdate()
	{
		if (!isThemeChangeActive)
		{
			return;
		}

		// Check to see if any listeners are still changing their themes
		bool isAnyThemeListenersChanging = false;
		// A single busy listener keeps the change pending. LateUpdate runs after every Update of
		// the frame.
		for (int i = 0; i < themeListeners.Count; i++)
		{
			if (themeListeners[i].IsThemeChangeActive())
			{
				isAnyThemeListenersChanging = true;
				break;
			}
		}

		if (!isAnyThemeListenersChanging)
		{
			isThemeChangeActive = false;

			if (OnThemeChangeFinished != null)
			{
				OnThemeChangeFinished();
			}
		}
	}

	public void RegisterThemeListener(IThemeListener themeListener)
	{
		themeListeners.Add(themeListener);
	}

	public void UnregisterThemeListener(IThemeListener themeListener)
	{
		themeListeners.Remove(themeListener);
	}

	public Transform GetTowerPrefab()
	{
		return isEightBlocked ? CurrentTheme.Tower_8 : CurrentTheme.Tower_10;
	}

	public Transform GetBlockPrefab()
	{
		return isEightBlocked ? CurrentTheme.BlockPrefab_8 : CurrentTheme.BlockPrefab_10;
	}

	public BackgroundColorSet GetBackgroundColorSet()
	{
		return CurrentTheme.BackgroundColors[currentBackgroundIndex];
	}

	public void TryChangeTheme(int currentLevel)
	{
		int newThemeIndex = CalculateThemeIndex(currentLevel);
		int newBackgroundIndex = CalculateBackgroundIndex(currentLevel, newThemeIndex);
        
		// Same theme and same color means the event fires synchronously and isThemeChangeActive
		// stays false.
		if (newThemeIndex == currentThemeIndex)
		{
			// Same theme
			if (newBackgroundIndex == currentBackgroundIndex)
			{
				// Same background color, so no operation
				if (OnThemeChangeFinished != null)
				{
					OnThemeChangeFinished();
				}
			}
			else
			{
				// Different background color
				isThemeChangeActive = true;
              
				currentBackgroundIndex = newBackgroundIndex;

				for (int i = 0; i < themeListeners.Count; i++)
				{
					// The flag is true when only the background changes. CurrentTheme is
					// unchanged, and the new color is read through GetBackgroundColorSet.
					themeListeners[i].ApplyThemeChange(CurrentTheme, true);
				}
			}
		}
		else
		{
			// Different theme
			isThemeChangeActive = true;
          
			currentThemeIndex = newThemeIndex;
			currentBackgroundIndex = newBackgroundIndex;
          
			CurrentTheme = ThemeSets[currentThemeIndex];

			for (int i = 0; i < themeListeners.Count; i++)
			{
				themeListeners[i].ApplyThemeChange(CurrentTheme, false);
			}
		}
	}

	private int CalculateThemeIndex(int currentLevel)
	{
		// This gives the ordinal among enabled themes. With ThemeChangeLevelCount 5 and 3 enabled
		// themes, levels 1-5 give 0, 6-10 give 1, 11-15 give 2, and level 16 wraps to 0.
		int themeIndex = ((currentLevel - 1) / ThemeChangeLevelCount) % enabledThemeCount;

		int enabledCount = 0;
		// The ordinal is mapped to a ThemeSets index by skipping disabled sets. With sets 0, 2 and
		// 3 enabled, ordinal 1 returns 2.
		for (int i = 0; i < ThemeSets.Length; i++)
		{
			if (ThemeSets[i].IsEnabled)
			{
				if (themeIndex == enabledCount)
				{
					return i;
				}

				enabledCount++;
			}
		}

		// Reached when no enabled set matches the ordinal. It logs and falls back to index 0.
		Debug.LogError("Theme Critical Error!!!");
		return 0;
	}

	private int CalculateBackgroundIndex(int currentLevel, int themeIndex)
	{
		int colorCount = ThemeSets[themeIndex].BackgroundColors.Length;

		// A single color, or background changes turned off, always gives the first color.
		if (colorCount == 1 || !isBackgroundColorChangable)
		{
			return 0;
		}

		// cycleCount counts full rotations through all enabled themes. Its base is
		// ThemeChangeLevelCount levels per earlier rotation.
		int cycleCount = (currentLevel - 1) / (enabledThemeCount * ThemeChangeLevelCount);
		int normalizedLevel = cycleCount * ThemeChangeLevelCount;

		if (cycleCount > 0)
		{
			// The term after the base is the offset of the level inside its current theme block.
			// It is skipped in the first rotation, so every first-rotation level uses color 0.
			// With 3 themes, block 5, step 1 and 4 colors, level 17 gives cycle 1, offset 1,
			// normalized 6 and color 2.
			normalizedLevel += currentLevel - 1 - (currentLevel - 1) / ThemeChangeLevelCount % enabledThemeCount * ThemeChangeLevelCount - cycleCount * enabledThemeCount * ThemeChangeLevelCount;
		}

		return (normalizedLevel / BackgroundChangeLevelCount) % colorCount;
	}
}
