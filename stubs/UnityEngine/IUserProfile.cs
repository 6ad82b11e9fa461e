// Stand-in for Unity's UnityEngine.SocialPlatforms.IUserProfile: a player known to a social
// platform (its image is left out: no engine texture type is here yet).
namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string id { get; }
        string userName { get; }
    }
}
