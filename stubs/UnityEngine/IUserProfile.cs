// Stand-in for Unity's UnityEngine.SocialPlatforms.IUserProfile: a player known to a social
// platform.
namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string id { get; }
        string userName { get; }
        Texture2D image { get; }
    }
}
