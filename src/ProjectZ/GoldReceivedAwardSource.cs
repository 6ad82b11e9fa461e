namespace Cynora.ProjectZ
{
    /// <summary>
    /// Where free gold came from, as reported to analytics.
    /// </summary>
    public enum GoldReceivedAwardSource
    {
        PromocodeAward,
        PromocodeRedeem
    }
}
