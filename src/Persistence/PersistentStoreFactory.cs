/*
 * Hands out one shared PlayerPrefs-backed store, created once in the static constructor with
 * auto-save on, so every caller uses the same instance.
 */
namespace Cynora.Persistence
{
    public class PersistentStoreFactory
    {
        private static readonly IPersistentStore playerPerfsPersistentStore;

        #region default initialization

        static PersistentStoreFactory()
        {
            playerPerfsPersistentStore = new PlayerPrefsPersistentStore(true);
        }

        #endregion

        public static IPersistentStore GetPersistentStore()
        {
            return playerPerfsPersistentStore;
        }
    }
}
