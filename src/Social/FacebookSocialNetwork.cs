/*
 * Adapts the Facebook Unity SDK to ISocialNetwork. Most state (initialized, logged in, user id) is
 * read straight from the static FB class. Each operation reports back through a callback that is
 * invoked by DelegateUtils.SafeInvokeHandlers with a SocialResult. Initialize must complete before
 * LogIn does anything. FetchUserProfile retries a failing Graph query and, on success, replaces
 * UserProfile with a profile built from the returned JSON.
 */
using Cynora.Utils;
using System;

namespace Cynora.Social
{
    public class FacebookSocialNetwork : ISocialNetwork
    {
        private const string PERMISSIONS_EMAIL = "email";
        private const string PERMISSIONS_PROFILE = "public_profile";
        private const string PERMISSIONS_BIRTHDAY = "user_birthday";
        /// <summary>
        /// Graph API path whose JSON response is parsed by BuildUserProfile; the listed fields are
        /// what the profile can be built from.
        /// </summary>
        private const string USER_PROFILE_QUERY = "me?fields=id,name,birthday,gender,email,age_range";

        public FacebookSocialNetwork()
        {
        }

        #region ISocialNetwork implementation

        public bool Initialized { get { return FB.IsInitialized; } }
        public SocialNetworkType NetworkType { get { return SocialNetworkType.Facebook; } }
        public bool LoggedIn { get { return FB.IsLoggedIn; } }
        public string UserId { get { return FB.UserId; } }
        /// <summary>
        /// Stays null until a FetchUserProfile call succeeds; a failed fetch leaves the previous
        /// value in place.
        /// </summary>
        public IUserProfile UserProfile { get; protected set; }

        public void Initialize(Action callback)
        {
            // The callback runs only after the SDK reports init complete and ActivateApp has been
            // called.
            FB.Init(delegate()
            {
                OnFBInitComplete(callback);
            });
        }

        public void LogIn(string permissions, Action<ISocialResult> callback = null)
        {
            if (!Initialized)
            {
                UnityEngine.Debug.LogWarning("FBError: Attempt to login without initializing");
                // Returns without invoking the callback, so a caller waiting on it gets no result.
                return;
            }
            var extraPermissions =  new System.Collections.Generic.List<string>();
            extraPermissions.Add(PERMISSIONS_EMAIL);
            extraPermissions.Add(PERMISSIONS_PROFILE);

            // Merges the required permissions into the caller's list, e.g. "user_birthday" becomes
            // "user_birthday,email,public_profile" and an empty string becomes
            // "email,public_profile"; permissions must not be null, since Split is called on it.
            permissions = AddPermissions(permissions, extraPermissions);

            FB.Login(permissions, delegate(FBResult result)
            {
                OnFBAuth(result, callback);
            });
        }

        public void LogOut(Action<ISocialResult> callback = null)
        {
            FB.Logout();
            // Reports success immediately after requesting logout, without waiting on the SDK.
            DelegateUtils.SafeInvokeHandlers(callback, new SocialResult(true, string.Empty, null));
        }

        public void FetchUserProfile(Action<ISocialResult> callback)
        {
            FB.API(USER_PROFILE_QUERY, Facebook.HttpMethod.GET, delegate(FBResult result)
            {
                // Starts the attempt count at 1; OnFBUserProfileQueryComplete allows three
                // requests in all.
                OnFBUserProfileQueryComplete(result, callback, 1);
            });
        }

        #endregion

        #region Private Members

        private void OnFBInitComplete(Action callback)
        {
            FB.ActivateApp();
            DelegateUtils.SafeInvokeHandlers(callback);
        }

        private void OnFBAuth(FBResult result, Action<ISocialResult> callback)
        {
            if (result.Error != null)
            {
                UnityEngine.Debug.LogWarning("FBError: Attempt to login failed with error: " + result.Error);
                DelegateUtils.SafeInvokeHandlers(callback, new SocialResult(false, null, result.Error));
                return;
            }
            // Reached when the SDK returned no error but is still not logged in; the failure
            // result then carries a null error.
            if (!FB.IsLoggedIn)
            {
                UnityEngine.Debug.LogWarning("FBError: Login failed");
                DelegateUtils.SafeInvokeHandlers(callback, new SocialResult(false, null, result.Error));
                return;
            }

            // On success the raw login response text travels in the result's Message.
            DelegateUtils.SafeInvokeHandlers(callback, new SocialResult(true, result.Text, null));
        }

        private void OnFBUserProfileQueryComplete(FBResult result, Action<ISocialResult> callback, int attempt)
        {
            if (result.Error != null)
            {
                UnityEngine.Debug.LogWarning("FBError: Attempt to get user profile failed");

                // Attempts 1 and 2 re-issue the query with the count raised by one; a third
                // failure falls through and reports failure with that request's error.
                if (attempt < 3) // Retry
                {
                    UnityEngine.Debug.Log("Trying again to query user profile");

                    FB.API(USER_PROFILE_QUERY, Facebook.HttpMethod.GET, delegate(FBResult result2)
                    {
                        OnFBUserProfileQueryComplete(result2, callback, attempt + 1);
                    });
                    return;
                }
                
                // Fetch failed
                DelegateUtils.SafeInvokeHandlers(callback, new SocialResult(false, null, result.Error));
                return;
            }

            // The profile is replaced only here, on a response without error.
            UserProfile = BuildUserProfile(result.Text);
            DelegateUtils.SafeInvokeHandlers(callback, new SocialResult(true, string.Empty, null));
        }

        private static string AddPermissions(string currentPermissions, System.Collections.Generic.IList<string> extraPermissions)
        {
            // RemoveEmptyEntries drops empty segments such as the middle of "a,,b", but entries
            // are not trimmed, so " email" would not match "email" and both would end up in the
            // list.
            var permissionsList = new System.Collections.Generic.List<string>(currentPermissions.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries));

            foreach (var item in extraPermissions)
            {
                if (!permissionsList.Contains(item))
                {
                    permissionsList.Add(item);
                }
            }

            return string.Join(",", permissionsList.ToArray());
        }

        private static FBUserProfile BuildUserProfile(string jsonText)
        {
            // The as-cast yields null when the text is not a JSON object, and that null is passed
            // on to FBUserProfile.Build.
            var jsonProfileData = Facebook.MiniJSON.Json.Deserialize(jsonText) as System.Collections.Generic.Dictionary<string, object>;
            return FBUserProfile.Build(jsonProfileData);
        }
        #endregion
    }
}
