namespace Cynora.ProjectZ
{
    /// <summary>
    /// The class of device the game runs on, as GameQualityManager judges it.
    /// </summary>
    public enum CoarseDeviceCapabilityModel
    {
        HighEnd
    }
}
