namespace Cynora.Behaviours
{
    /// <summary>
    /// Persistent object that runs coroutines for code that is not a MonoBehaviour itself (Wendy,
    /// DownloadManager, timers). It has no members of its own: callers use MonoBehaviour's
    /// StartCoroutine and StopCoroutine and the WrapCoroutine extensions.
    /// </summary>
    public class CoroutineScheduler : UnityPersistentSingleton<CoroutineScheduler>
    {
    }
}
