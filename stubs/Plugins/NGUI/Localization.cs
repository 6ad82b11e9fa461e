// Stand-in for NGUI's Localization: no localization file is loaded, so Get returns the key itself;
// the chosen language is kept in the preferences ("Language"), English until one is chosen.
using UnityEngine;

public static class Localization
{
    public static string language
    {
        get { return PlayerPrefs.GetString("Language", "English"); }
        set { PlayerPrefs.SetString("Language", value); }
    }

    public static string Get(string key) { return key; }
}
