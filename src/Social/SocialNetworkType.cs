/*
 * Names which social network an ISocialNetwork implementation logs in to.
 */
namespace Cynora.Social
{
    public enum SocialNetworkType
    {
        Facebook,
        GPlus
    }
}
