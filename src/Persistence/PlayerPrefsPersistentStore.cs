/*
 * Implements the persistent store on Unity's PlayerPrefs. Ints, floats and strings map directly,
 * booleans are kept as ints, and dates as round-trip text. With autoSave on, every setter saves
 * immediately. Deletions do not save on their own; they reach disk at the next Save or the next
 * auto-saving setter.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace Cynora.Persistence
{
	public class PlayerPrefsPersistentStore : IPersistentStore
    {
        private bool autoSave;

        #region Constructors

        public PlayerPrefsPersistentStore(bool autoSave = true)
        {
            this.autoSave = autoSave;
        }

        #endregion

        /// <summary>
        /// Serializes the date time.
        /// </summary>
        /// <returns>The date time.</returns>
        /// <param name="date">Date.</param>
        private static string SerializeDateTime(System.DateTime date)
        {
            // The "O" round-trip format keeps full precision and the DateTime Kind, which
            // DeserializeDateTime restores through RoundtripKind.
            return date.ToString("O");
        }

        /// <summary>
        /// Deserializes the date time.
        /// </summary>
        /// <returns>The date time.</returns>
        /// <param name="dateString">Date string.</param>
        private static System.DateTime DeserializeDateTime(string dateString)
        {
            return DateTime.Parse(dateString, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }

        #region IPersistentStore implementation

        public bool GetBool(string key, bool defaultValue)
        {
            // The default is converted to 1 or 0. Any stored nonzero int reads as true, so a key
            // set to 5 through SetInt reads as true.
            return PlayerPrefs.GetInt(key, Convert.ToInt32(defaultValue)) == 0 ? false : true;
        }

        public int GetInt(string key, int defaultValue)
        {
            return PlayerPrefs.GetInt(key, defaultValue);
        }

        public float GetFloat(string key, float defaultValue)
        {
            return PlayerPrefs.GetFloat(key, defaultValue);
        }

        public string GetString(string key, string defaultValue)
        {
            return PlayerPrefs.GetString(key, defaultValue);
        }

        public DateTime GetDate(string key, DateTime defaultValue)
        {
            // Without this check, a missing key would reach DateTime.Parse instead of returning
            // the default.
            if (!HasKey(key))
                return defaultValue;

            return DeserializeDateTime(PlayerPrefs.GetString(key));
        }

        public void SetBool(string key, bool value)
        {
            PlayerPrefs.SetInt(key, Convert.ToInt32(value));

            if (autoSave)
                Save();
        }

        public void SetInt(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);

            if (autoSave)
                Save();
        }

        public void SetFloat(string key, float value)
        {
            PlayerPrefs.SetFloat(key, value);

            if (autoSave)
                Save();
        }

        public void SetString(string key, string value)
        {
            PlayerPrefs.SetString(key, value);

            if (autoSave)
                Save();
        }

        public void SetDate(string key, DateTime value)
        {
            PlayerPrefs.SetString(key, SerializeDateTime(value));

            if (autoSave)
                Save();
        }

        public void DeleteAll()
        {
            // Neither delete method saves, even with autoSave on; the change is written at the
            // next Save.
            PlayerPrefs.DeleteAll();
        }

        public void DeleteKey(string key)
        {
            PlayerPrefs.DeleteKey(key);
        }

        public bool HasKey(string key)
        {
            return PlayerPrefs.HasKey(key);
        }

        public void Save()
        {
            PlayerPrefs.Save();
        }

        #endregion
    }
}
