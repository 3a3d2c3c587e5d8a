/*
 * A sound and music settings value whose CreateDefault turns both on, with a ToString that writes
 * each public instance field as a name = value line.
 */
using System;
using System.Reflection;
using UnityEngine;

public struct UserConfig {
    public bool IsSoundOn;
    public bool IsMusicOn;


    public static UserConfig CreateDefault() {
        return new UserConfig {
            IsSoundOn = true,
            IsMusicOn = true,
        };
    }

    /// <summary>
    /// Uses reflection, so new public fields appear without changes here. The default value prints
    /// IsSoundOn = True and IsMusicOn = True, each line ending in a newline.
    /// </summary>
    public override string ToString() {
        string s = string.Empty;

        Type type = typeof(UserConfig);
        FieldInfo[] fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public);
        foreach (FieldInfo info in fields)
            s += info.Name + " = " + info.GetValue(this) + "\n";
        return s;
    }
}
