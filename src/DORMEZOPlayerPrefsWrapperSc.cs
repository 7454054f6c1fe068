/*
 * Persists int, float and string settings through Unity's PlayerPrefs, with the overload picked at
 * compile time from the default's static type; a key written as a float must be read with a float
 * default, since an int default calls GetInt instead.
 */
using UnityEngine;

/// <summary>
/// Typed access to PlayerPrefs: the default's type picks int, float or string.
/// </summary>
public static class DORMEZOPlayerPrefsWrapperSc
{
    public static int GetValue(string key, int defaultValue)
    {
        return PlayerPrefs.GetInt(key, defaultValue);
    }

    public static float GetValue(string key, float defaultValue)
    {
        return PlayerPrefs.GetFloat(key, defaultValue);
    }

    public static string GetValue(string key, string defaultValue)
    {
        return PlayerPrefs.GetString(key, defaultValue);
    }

    public static void SetValue(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }

    public static void SetValue(string key, float value)
    {
        PlayerPrefs.SetFloat(key, value);
    }

    public static void SetValue(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
    }

    /// <summary>
    /// Clears every key in PlayerPrefs, including keys written without this wrapper.
    /// </summary>
    public static void DeleteAll()
    {
        PlayerPrefs.DeleteAll();
    }
}
