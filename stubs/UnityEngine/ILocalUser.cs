// Stand-in for Unity's UnityEngine.SocialPlatforms.ILocalUser: the signed-in player of a social
// platform.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}
