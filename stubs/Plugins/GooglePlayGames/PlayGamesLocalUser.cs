// Stand-in for Google Play Games' PlayGamesLocalUser: the player of the PlayGamesPlatform
// stand-in; its id and name are the platform's settings once signed in, empty before; it has no
// image.
using System;
using UnityEngine;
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
        public Texture2D image { get { return null; } }

        public void Authenticate(Action<bool> callback) { platform.Authenticate(callback); }
    }
}
