namespace Cynora.Promocode
{
    /// <summary>
    /// The kinds of promocode the service hands out. The value is sent to the server and compared
    /// with the type in its answers; the name is part of the keys the codes are saved under.
    /// </summary>
    public enum PromocodeType
    {
        ReferralUsers = 0
    }
}
