/*
 * Holds a Google Play Games user profile, created only through Build from a dictionary. Only "id"
 * and "name" are read; the remaining fields get fixed defaults. The image URL is looked up from
 * the platform on each read.
 */
using System.Collections.Generic;

namespace Cynora.Social
{
    public class GPlusUserProfile : IUserProfile
    {
        /// <summary>
        /// Protected so outside code creates instances through Build.
        /// </summary>
        protected GPlusUserProfile()
        {
        }

        #region IUserProfile implementation

        public string UserId { get; protected set; }
        public string Name { get; protected set; }
        public int Age { get; protected set; }
        public string AgeRange { get; protected set; }
        public string Email { get; protected set; }
        public string Gender { get; protected set; }
        /// <summary>
        /// Not stored; every read asks PlayGamesPlatform.Instance again.
        /// </summary>
        public string DisplayImageUrl { get { return GooglePlayGames.PlayGamesPlatform.Instance.GetUserImageUrl(); } }

        #endregion

        public static GPlusUserProfile Build(Dictionary<string, object> profileData)
        {
            object id = string.Empty;
            // TryGetValue sets the out value to null on a miss, so a missing "id" yields a null
            // UserId, not the empty string it was initialised with.
            profileData.TryGetValue("id", out id);

            object name = string.Empty;
            profileData.TryGetValue("name", out name);

            var userProfile = new GPlusUserProfile();
            // Casts throw InvalidCastException if the stored value is not a string.
            userProfile.UserId = (string)id;
            userProfile.Name = (string)name;
            // Fields the input does not provide get -1 or empty values.
            userProfile.Age = -1;
            userProfile.AgeRange = string.Empty;
            userProfile.Email = string.Empty;
            userProfile.Gender = string.Empty;

            return userProfile;
        }
    }
}
