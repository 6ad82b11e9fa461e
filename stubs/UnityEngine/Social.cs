// Stand-in for Unity's UnityEngine.Social: hands each call to the active social platform, which a
// plugin sets (the Google Play Games stand-in does so when activated). No platform is active
// before that.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        public static ISocialPlatform Active { get; set; }

        public static ILocalUser localUser { get { return Active.localUser; } }

        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }

        public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }

        public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
    }
}
