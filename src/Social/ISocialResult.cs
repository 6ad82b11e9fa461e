namespace Cynora.Social
{
    /// <summary>
    /// Outcome of a social network call; Error can be null on failure.
    /// </summary>
    public interface ISocialResult
    {
        bool Success { get; }
        string Error { get; }
    }
}
