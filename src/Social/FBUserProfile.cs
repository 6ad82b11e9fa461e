/*
 * Builds a profile object from a decoded Facebook user dictionary. It copies the id, name, email
 * and gender strings, derives an age from the birthday, and formats an age range text from the
 * age_range entry.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Facebook.MiniJSON;

namespace Cynora.Social
{
    public class FBUserProfile : IUserProfile
    {
        /// <summary>
        /// Protected, so instances come only from Build or a subclass.
        /// </summary>
        protected FBUserProfile() {}

        public string UserId { get; protected set; }
        public string Name { get; protected set; }
        public int Age { get; protected set; }
        public string AgeRange { get; protected set; }
        public string Email { get; protected set; }
        public string Gender { get; protected set; }

        public static FBUserProfile Build(System.Collections.Generic.Dictionary<string, object> profileData)
        {
            // we're not gonna check this as we gotta trust everything is correct
            FBUserProfile userProfile = new FBUserProfile();

            object userId = string.Empty;
            // TryGetValue sets the out value to null when the key is absent, replacing the
            // string.Empty initializer. A missing id therefore leaves UserId null, and the same
            // holds for name, email and gender.
            profileData.TryGetValue("id", out userId);
            
            object userName = string.Empty;
            profileData.TryGetValue("name", out userName);


            // Stays -1 when the birthday is absent or not in MM/dd/yyyy form.
            int age = -1;
            object userBirthday = string.Empty;
            if (profileData.TryGetValue("birthday", out userBirthday))
            {
                DateTime birthday = DateTime.Now;
                bool parsed = DateTime.TryParseExact((string) userBirthday, "MM/dd/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out birthday);
                if (parsed)
                {
                    // Whole days divided by 365 with integer division gives an approximate age in
                    // years; for example, 10,000 days gives 27.
                    age = ((DateTime.Now - birthday).Days / 365);
                }
            }

            object userEmail = string.Empty;
            profileData.TryGetValue("email", out userEmail);
            
            object userGender = string.Empty;
            profileData.TryGetValue("gender", out userGender);
            

            object userAgeRangeObj = null;
            string userAgeRange = string.Empty;
            if (profileData.TryGetValue("age_range", out userAgeRangeObj))
            {
                var userAgeRange_d = userAgeRangeObj as Dictionary<string, object>;
                
                object ageRangeMinObj = null;
                object ageRangeMaxObj = null;
                userAgeRange_d.TryGetValue("min", out ageRangeMinObj);
                userAgeRange_d.TryGetValue("max", out ageRangeMaxObj);

                // Convert.ToInt32 accepts whatever numeric type the JSON decoder produced; a
                // missing bound becomes -1.
                int ageRangeMin = ageRangeMinObj != null ? Convert.ToInt32(ageRangeMinObj) : -1;
                int ageRangeMax = ageRangeMaxObj != null ? Convert.ToInt32(ageRangeMaxObj) : -1;

                // Example: min 18 and max 20 give "18-20"; min 21 with no max gives "21+"; with
                // neither bound the text is "-1+".
                if (ageRangeMax != -1)
                {
                    userAgeRange = string.Format("{0}-{1}", ageRangeMin, ageRangeMax);
                }
                else
                {
                    userAgeRange = ageRangeMin + "+";
                }
            }

            userProfile.UserId      = (string) userId;
            userProfile.Name        = (string) userName;
            userProfile.Age         = Convert.ToInt32(age);
          
            userProfile.Email       = (string) userEmail;
            userProfile.Gender      = (string) userGender;
            // An empty string when age_range is absent.
            userProfile.AgeRange    = userAgeRange;

            return userProfile;
        }
    }

}
