using Cynora.Behaviours;
using Cynora.Persistence;

namespace Cynora.ProjectZ
{
    /// <summary>
    /// The player's own profile, kept across scenes. The name the player enters is saved at once
    /// and read back on the next launch.
    /// </summary>
    public class UserProfile : UnityPersistentSingleton<UserProfile>
    {
        private const string NAME_KEY = "userProfile.name";

        public string Name
        {
            get { return PersistentStoreFactory.GetPersistentStore().GetString(NAME_KEY, string.Empty); }
            set { PersistentStoreFactory.GetPersistentStore().SetString(NAME_KEY, value); }
        }

        public bool IsNameAvailable
        {
            get { return !string.IsNullOrEmpty(Name); }
        }
    }
}
