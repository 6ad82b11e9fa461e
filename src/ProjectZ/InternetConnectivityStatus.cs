namespace Cynora.ProjectZ
{
    /// <summary>
    /// Grades internet connectivity; Low is listed last, after Lost, at value three.
    /// </summary>
    public enum InternetConnectivityStatus
    {
        Good,
        Bad,
        Lost,
        Low
    }
}
