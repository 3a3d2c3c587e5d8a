/*
 * Asset describing one visual theme: an ID, background gradient colors and particles, and tower
 * and block prefabs in 8- and 10-part variants. ThemeManager matches the ID and sets IsEnabled at
 * runtime.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "New ThemeSet", menuName = "InHouse/ThemeSet", order = 1)]
public class ThemeSet : ScriptableObject
{
	public string ID;

	/// <summary>
	/// Not stored in the asset. It starts true and ThemeManager sets it from Parameters.
	/// </summary>
	[NonSerialized]
	public bool IsEnabled = true;
	
	[Header("Background")]
	public BackgroundColorSet[] BackgroundColors;
	public ParticleSystem BackgroundParticle;

	[Header("Tower")]
	public Transform Tower_8;
	public Transform Tower_10;

	[Header("Blocks")]
	public Transform BlockPrefab_8;
	public Transform BlockPrefab_10;
	public Material[] BlockMaterials;
}

[Serializable]
public class BackgroundColorSet
{
	public Color TopColor;
	public Color BottomColor;
}
