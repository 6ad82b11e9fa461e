/*
 * Persistent singleton that exposes a receipt-found flag, which only this class can set.
 */
using Cynora.Behaviours;
using Cynora.Persistence;

namespace Cynora.ProjectZ {
	public class AppReceiptLogger : UnityPersistentSingleton<AppReceiptLogger> {
        private const string FIRST_LAUNCH_KEY = "AppReceiptLogger.FirstLaunch";

	    public bool IsRecieptFound { get; private set; }
    }
}
