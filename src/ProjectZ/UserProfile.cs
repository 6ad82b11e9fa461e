using System.Globalization;
using UnityEngine.SocialPlatforms;
using Cynora.Behaviours;
using Cynora.Persistence;
using Cynora.Social;

namespace Cynora.ProjectZ
{
    /// <summary>
    /// The player's own profile, kept across scenes. The name the player enters is saved at once
    /// and read back on the next launch. The ids and names of the player's Facebook and Google+
    /// profiles and of the gaming network account are saved as they are signed in (a network's go
    /// when it is signed out of); the first id saved is the player's user id from then on.
    /// </summary>
    public class UserProfile : UnityPersistentSingleton<UserProfile>
    {
        private const string NAME_KEY = "userProfile.name";
        private const string USER_ID_KEY = "userProfile.userId";
        private const string FB = "fb";
        private const string GP = "gp";
        private const string GC = "gc";

        public string Name
        {
            get { return PersistentStoreFactory.GetPersistentStore().GetString(NAME_KEY, string.Empty); }
            set { PersistentStoreFactory.GetPersistentStore().SetString(NAME_KEY, value); }
        }

        public bool IsNameAvailable
        {
            get { return !string.IsNullOrEmpty(Name); }
        }

        public string UserId { get { return Get(USER_ID_KEY); } }
        public bool UserIdAvailable { get { return !string.IsNullOrEmpty(UserId); } }

        /// <summary>
        /// The device's region, e.g. "US".
        /// </summary>
        public string CountryCode { get { return RegionInfo.CurrentRegion.TwoLetterISORegionName; } }

        public string FBId { get { return Get(IdKey(FB)); } }
        public string FBName { get { return Get(NameKey(FB)); } }
        public bool FBIdAvailable { get { return !string.IsNullOrEmpty(FBId); } }
        public string GPId { get { return Get(IdKey(GP)); } }
        public string GPName { get { return Get(NameKey(GP)); } }
        public bool GPIdAvailable { get { return !string.IsNullOrEmpty(GPId); } }
        public string GCId { get { return Get(IdKey(GC)); } }
        public string GCName { get { return Get(NameKey(GC)); } }
        public bool GCIdAvailable { get { return !string.IsNullOrEmpty(GCId); } }

        protected override void Awake()
        {
            base.Awake();
            Messenger.AddListener<UserProfileFetchEventArgs>("SocialNetworkUserProfileFetchSucceeded", OnSocialProfileFetched);
            Messenger.AddListener<ISocialPlatform>("SocialGamingNetworkLogInSucceeded", OnGamingNetworkLogIn);
            Messenger.AddListener<SocialNetworkLoginEventArgs>("SocialNetworkLogOutSucceeded", OnSocialLogOut);
        }

        private void OnDestroy()
        {
            Messenger.RemoveListener<UserProfileFetchEventArgs>("SocialNetworkUserProfileFetchSucceeded", OnSocialProfileFetched);
            Messenger.RemoveListener<ISocialPlatform>("SocialGamingNetworkLogInSucceeded", OnGamingNetworkLogIn);
            Messenger.RemoveListener<SocialNetworkLoginEventArgs>("SocialNetworkLogOutSucceeded", OnSocialLogOut);
        }

        private void OnSocialProfileFetched(UserProfileFetchEventArgs e)
        {
            SaveAccount(e.Network.NetworkType == SocialNetworkType.Facebook ? FB : GP, e.Profile.UserId, e.Profile.Name);
        }

        private void OnGamingNetworkLogIn(ISocialPlatform platform)
        {
            SaveAccount(GC, platform.localUser.id, platform.localUser.userName);
        }

        // A network signed out of is no longer the player's: its id and name go (the user id stays).
        private void OnSocialLogOut(SocialNetworkLoginEventArgs e)
        {
            SaveAccount(e.Network.NetworkType == SocialNetworkType.Facebook ? FB : GP, string.Empty, string.Empty);
        }

        private void SaveAccount(string network, string id, string name)
        {
            IPersistentStore store = PersistentStoreFactory.GetPersistentStore();
            store.SetString(IdKey(network), id);
            store.SetString(NameKey(network), name);
            if (!UserIdAvailable)
            {
                store.SetString(USER_ID_KEY, id);
                // The arena fetches the player's event record once there is a user id.
                if (UserIdAvailable) Messenger.Broadcast<string>("UserIdSet", id);
            }
            store.Save();
        }

        private static string Get(string key)
        {
            return PersistentStoreFactory.GetPersistentStore().GetString(key, string.Empty);
        }

        private static string IdKey(string network)
        {
            return "userProfile." + network + "Id";
        }

        private static string NameKey(string network)
        {
            return "userProfile." + network + "Name";
        }
    }
}
