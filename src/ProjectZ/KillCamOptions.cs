namespace Cynora.ProjectZ
{
    /// <summary>
    /// Sent with "KillCamStart", "KillCamArrowHit" and "KillCamEnd": how much the kill cam slows
    /// the game down (listeners multiply their speed by it on start and divide on end), and the
    /// simulated shot it follows (the arrow, the zombie it kills and the hit).
    /// </summary>
    public class KillCamOptions
    {
        public float slowDownFactor;
        public ArrowHitSimResult simResult;
    }
}
