// Stand-in for Google Play Games' PlayGamesPlatform (sign-in for Google+ and the leaderboards): no
// Google service is behind it. Activate makes it UnityEngine.Social's active platform; sign-in
// answers as AcceptSignIn says (default: the user cancels it), with the player UserId/UserName/
// ImageUrl. Every call is recorded in Log and printed. The settings go back to their defaults
// when the engine starts afresh.
using System;
using StandIns;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        public static readonly CallLog Log = new CallLog("PlayGames");

        // The stand-in's settings (not SDK members), set by a test or the host.
        public static bool AcceptSignIn;
        public static string UserId;
        public static string UserName;
        public static string ImageUrl;

        private static PlayGamesPlatform instance;
        private readonly PlayGamesLocalUser user;

        static PlayGamesPlatform()
        {
            EngineHost.Started += Reset;
            Reset();
        }

        private static void Reset()
        {
            AcceptSignIn = false;
            UserId = "g100000000000000000001";
            UserName = "Stand-in Player";
            ImageUrl = null;
            instance = null;
        }

        private PlayGamesPlatform() { user = new PlayGamesLocalUser(this); }

        public static PlayGamesPlatform Instance { get { return instance ?? (instance = new PlayGamesPlatform()); } }

        public static PlayGamesPlatform Activate()
        {
            Log.Record("PlayGamesPlatform.Activate");
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser { get { return user; } }

        public void Authenticate(Action<bool> callback)
        {
            Log.Record("PlayGamesPlatform.Authenticate" + (AcceptSignIn ? ": signed in" : ": cancelled by the user"));
            user.authenticated = AcceptSignIn;
            callback(AcceptSignIn);
        }

        public void SignOut()
        {
            Log.Record("PlayGamesPlatform.SignOut");
            user.authenticated = false;
        }

        public string GetUserImageUrl() { return user.authenticated ? ImageUrl : null; }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            Log.Record("PlayGamesPlatform.ReportScore " + score + " " + board);
            callback(user.authenticated);
        }

        public void ShowLeaderboardUI() { Log.Record("PlayGamesPlatform.ShowLeaderboardUI"); }

        public void ShowAchievementsUI() { Log.Record("PlayGamesPlatform.ShowAchievementsUI"); }
    }
}
