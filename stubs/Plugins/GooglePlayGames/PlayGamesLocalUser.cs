// Stand-in for Google Play Games' PlayGamesLocalUser: the player of the PlayGamesPlatform
// stand-in; its id and name are the platform's settings once signed in, empty before.
using System;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesLocalUser : ILocalUser
    {
        private readonly PlayGamesPlatform platform;

        internal PlayGamesLocalUser(PlayGamesPlatform platform) { this.platform = platform; }

        public bool authenticated { get; internal set; }
        public string id { get { return authenticated ? PlayGamesPlatform.UserId : string.Empty; } }
        public string userName { get { return authenticated ? PlayGamesPlatform.UserName : string.Empty; } }

        public void Authenticate(Action<bool> callback) { platform.Authenticate(callback); }
    }
}
