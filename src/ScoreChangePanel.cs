/*
 * Spawns floating score-change widgets, reusing pooled ones whose IsActive is false and creating
 * new ones otherwise; the pool only grows. ShowScoreChange clamps the importance level to the
 * color array. It picks the standard spawn point for level 0 and the important one for any higher
 * level, then starts the widget's animation with that level's color.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScoreChangePanel : MonoBehaviour
{
	public ScoreChangeWidget scoreChangeWidgetPrefab;
	public Color[] ImportanceLevelColors;

	public RectTransform StandardSpawnPoint;
	public RectTransform ImportantSpawnPoint;

	private List<ScoreChangeWidget> widgetPool;

	private void Awake()
	{
		widgetPool = new List<ScoreChangeWidget>();
	}

	private ScoreChangeWidget GetWidgetFromPool()
	{
		// If there is any widget available to reuse
		for (int i = 0; i < widgetPool.Count; i++)
		{
			ScoreChangeWidget widget = widgetPool[i];
			if (!widget.IsActive)
			{
				return widget;
			}
		}

		// Otherwise, create a new one and add it to the list
		GameObject widgetObject = GameObject.Instantiate(scoreChangeWidgetPrefab.gameObject);
		// SetParent keeps the world transform by default, which can change local scale, so the
		// scale is reset to one afterwards.
		widgetObject.transform.SetParent(transform);
		widgetObject.transform.localScale = Vector3.one;

		ScoreChangeWidget scoreChangeWidget = widgetObject.GetComponent<ScoreChangeWidget>();
		widgetPool.Add(scoreChangeWidget);

		return scoreChangeWidget;
	}

	public void ShowScoreChange(int score, int importanceLevel)
	{
		// With three colors, level 5 becomes 2 and level -1 becomes 0.
		importanceLevel = Mathf.Clamp(importanceLevel, 0, ImportanceLevelColors.Length - 1);

		Vector2 spawPosition = importanceLevel == 0 ? StandardSpawnPoint.anchoredPosition : ImportantSpawnPoint.anchoredPosition;
		ScoreChangeWidget scoreChangeWidget = GetWidgetFromPool();
		scoreChangeWidget.StartAnimation(spawPosition, score, ImportanceLevelColors[importanceLevel]);
	}
}
