namespace Cynora.Promocode
{
    /// <summary>
    /// Which promocode service a build talks to: a release build the production one, a debug build
    /// the development one.
    /// </summary>
    public enum BuildType
    {
        Prod = 0,
        Dev = 1
    }
}
