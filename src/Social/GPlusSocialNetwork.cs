/*
 * Adapts the Google Play Games platform to ISocialNetwork. Initialize activates the platform and
 * stores it. The other members read or call through that stored instance, so Initialize must run
 * first. The user profile is built locally from the signed-in user's id and name rather than
 * fetched, and results go back through callbacks as SocialResult values.
 */
using Cynora.Utils;
using System;
using GooglePlayGames;

namespace Cynora.Social
{
    public class GPlusSocialNetwork : ISocialNetwork
    {
        /// <summary>
        /// Null until Initialize succeeds; Initialized tests exactly this.
        /// </summary>
        GooglePlayGames.PlayGamesPlatform playGamesPlatform;

        public GPlusSocialNetwork()
        {
        }

        #region ISocialNetwork implementation

        public bool Initialized { get { return playGamesPlatform != null; } }
        public SocialNetworkType NetworkType { get { return SocialNetworkType.GPlus; } }
        /// <summary>
        /// Both dereference the platform, so reading them before Initialize throws
        /// NullReferenceException.
        /// </summary>
        public bool LoggedIn { get { return playGamesPlatform.localUser.authenticated; } }
        public string UserId { get { return playGamesPlatform.localUser.id; } }
        public IUserProfile UserProfile { get; protected set; }

        public void Initialize(Action callback)
        {
            playGamesPlatform = GooglePlayGames.PlayGamesPlatform.Activate();
            // When Activate returns null the callback is never invoked.
            if (playGamesPlatform != null)
            {
                OnGPlusInitComplete(callback);
            }
        }

        public void LogIn(string permissions, Action<ISocialResult> callback = null)
        {
            if (!Initialized)
            {
                UnityEngine.Debug.LogWarning("GPlusError: Attempt to login without initializing");
                return;
            }

            playGamesPlatform.Authenticate(delegate(bool success)
            {
                OnGPlusAuth(success, callback);
            });
        }

        public void LogOut(Action<ISocialResult> callback = null)
        {
            // Dereferences the platform, so this also requires a prior Initialize; success is
            // reported without waiting.
            playGamesPlatform.SignOut();
            DelegateUtils.SafeInvokeHandlers(callback, new SocialResult(true, string.Empty, null));
        }

        public void FetchUserProfile(Action<ISocialResult> callback)
        {
            var jsonProfileData = new System.Collections.Generic.Dictionary<string, object>();
            // Explicit cast throws InvalidCastException if localUser is not a PlayGamesLocalUser.
            var localUser = (PlayGamesLocalUser)playGamesPlatform.localUser;
            jsonProfileData.Add("id", localUser.id);
            jsonProfileData.Add("name", localUser.userName);
            // Built synchronously from local user data, so the callback below fires before this
            // method returns.
            UserProfile = GPlusUserProfile.Build(jsonProfileData);

            DelegateUtils.SafeInvokeHandlers(callback, new SocialResult(true, string.Empty, null));
        }

        #endregion

        private void OnGPlusInitComplete(Action callback)
        {
            DelegateUtils.SafeInvokeHandlers(callback);
        }

        private void OnGPlusAuth(bool success, Action<ISocialResult> callback)
        {
            if (!success)
            {
                UnityEngine.Debug.LogWarning("GPlusError: Attempt to login failed");
            }
            // Success mirrors the platform's flag; the error is null even on failure, so callers
            // must test Success.
            DelegateUtils.SafeInvokeHandlers(callback, new SocialResult(success, string.Empty, null));
        }
    }
}
