// Stand-in for Unity's UnityEngine.SocialPlatforms.ISocialPlatform: what a social platform plugin
// (here the Google Play Games stand-in) offers behind UnityEngine.Social.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ShowLeaderboardUI();
        void ShowAchievementsUI();
    }
}
