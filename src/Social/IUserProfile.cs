namespace Cynora.Social
{
    /// <summary>
    /// The player's profile on a social network.
    /// </summary>
    public interface IUserProfile
    {
        string UserId { get; }
        string Name { get; }
        string Email { get; }
        string AgeRange { get; }
        string Gender { get; }
    }
}
