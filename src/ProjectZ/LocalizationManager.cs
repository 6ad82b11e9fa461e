/*
 * Sets the localization language once, in Awake, from the device language. Supported languages are
 * used as they are, and anything else falls back to English. Chinese is chosen only when a stored
 * language id contains the simplified Chinese id.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Cynora.ProjectZ
{
    public class LocalizationManager : MonoBehaviour
    {
        private const string DEFAULT_LANGUAGE = "English";
        private static string SimplifiedChineseLanguageId = "zh_CN";

        /// <summary>
        /// Entries are compared by exact match against the name of the device language enum value,
        /// so only a value named exactly Chinese reaches the Chinese branch.
        /// </summary>
        private readonly List<string> supportedLanguage = new List<string>()
                                                                 {
                                                                     "English",
                                                                     "German",
                                                                     "Spanish",
                                                                     "French",
                                                                     "Italian",
                                                                     "Japanese",
                                                                     "Portuguese",
                                                                     "Russian",
                                                                     "Chinese"
                                                                 };

        void Awake()
        {
            var systemLanguage = Application.systemLanguage.ToString();
            
            if (supportedLanguage.Contains(systemLanguage))
            {
                if (systemLanguage.Contains("Chinese"))
                {
                    // When the key is absent, GetString returns its default, which holds no zh_CN,
                    // so a Chinese device without a stored id gets English.
                    string nativeCurrentLanguage = PlayerPrefs.GetString("Localization.currentLanguage");
                    
                    Debug.Log("nativeCurrentLanguage = " + nativeCurrentLanguage);
                    
                    if (!nativeCurrentLanguage.Contains(SimplifiedChineseLanguageId))
                    {
                        Localization.language = DEFAULT_LANGUAGE;
                        return;
                    }
                }

                // Reached for every supported non-Chinese language, and for Chinese when the
                // stored id contains zh_CN.
                Localization.language = systemLanguage;
            }
            else
            {
                Localization.language = DEFAULT_LANGUAGE;
            }
        }
    }
}
