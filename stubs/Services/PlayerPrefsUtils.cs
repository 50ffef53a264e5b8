// Stands in for the community PlayerPrefs utilities PlayerPrefsX (bools) and PlayerPrefsSerializer (objects as base64 BinaryFormatter bytes).
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public static class PlayerPrefsX
{
    public static bool GetBool(string key) { return PlayerPrefs.GetInt(key) == 1; }
    public static void SetBool(string key, bool value) { PlayerPrefs.SetInt(key, value ? 1 : 0); }
}

public static class PlayerPrefsSerializer
{
    public static void Save(string key, object value)
    {
        using (var ms = new MemoryStream())
        {
            new BinaryFormatter().Serialize(ms, value);
            PlayerPrefs.SetString(key, Convert.ToBase64String(ms.ToArray()));
        }
    }

    public static T Load<T>(string key)
    {
        string s = PlayerPrefs.GetString(key);
        if (string.IsNullOrEmpty(s)) return default(T);
        using (var ms = new MemoryStream(Convert.FromBase64String(s)))
            return (T)new BinaryFormatter().Deserialize(ms);
    }
}
