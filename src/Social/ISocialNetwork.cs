using System;

namespace Cynora.Social
{
    /// <summary>
    /// A social network the player can log in to (Facebook, GPlus). Each call reports its outcome
    /// through its callback.
    /// </summary>
    public interface ISocialNetwork
    {
        SocialNetworkType NetworkType { get; }
        bool Initialized { get; }
        bool LoggedIn { get; }
        IUserProfile UserProfile { get; }

        void Initialize(Action callback);
        void LogIn(string permissions, Action<ISocialResult> callback);
        void LogOut(Action<ISocialResult> callback);
        void FetchUserProfile(Action<ISocialResult> callback);
    }
}
