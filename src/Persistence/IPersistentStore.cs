/*
 * Typed reads and writes of saved values by string key for five types (bool, int, float, string
 * and DateTime), with removal of one or all keys, a presence check and Save.
 */
using System;

namespace Cynora.Persistence
{
    /// <summary>
    /// Key-value store for the player's saved state. PersistentStoreFactory hands out the shared one.
    /// </summary>
    public interface IPersistentStore
    {
        /// <summary>
        /// Each getter takes a default of its own result type.
        /// </summary>
        bool GetBool(string key, bool defaultValue);
        int GetInt(string key, int defaultValue);
        float GetFloat(string key, float defaultValue);
        string GetString(string key, string defaultValue);
        DateTime GetDate(string key, DateTime defaultValue);

        void SetBool(string key, bool value);
        void SetInt(string key, int value);
        void SetFloat(string key, float value);
        void SetString(string key, string value);
        void SetDate(string key, DateTime value);

        void DeleteAll();
        void DeleteKey(string key);
        bool HasKey(string key);
        void Save();
    }
}
