namespace Cynora.ProjectZ
{
    /// <summary>
    /// Saved as an int by StarterPackManager, so the member order must stay as it is.
    /// </summary>
    public enum StarterPackState
    {
        NotPurchased,
        Active,
        InActive,
        Expired,
        Disabled
    }
}
