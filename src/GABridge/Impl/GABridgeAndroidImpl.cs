/*
 * Calls static methods on a Java analytics class through Unity's JNI bridge, caching the class
 * handle after its first use.
 */
using UnityEngine;

namespace Cynora.GABridge.Impl
{
    public class GABridgeAndroidImpl : MonoBehaviour
    {
        private static AndroidJavaClass gABridgeClass;

        /// <summary>
        /// Public, unlike the Flurry bridge's handle, so other code can call further static methods
        /// on the same cached Java class.
        /// </summary>
        public static AndroidJavaClass GABridgeClass
        {
            get
            {
                if (gABridgeClass == null)
                {
                    gABridgeClass = new AndroidJavaClass("com.cynora.analytics.google.GoogleAnalyticsBridge");
                }

                return gABridgeClass;
            }
        }

        public void Init(string trackingId)
        {
            GABridgeClass.CallStatic("init", trackingId);
        }

        public void TrackSessionStartedEvent()
        {
            GABridgeClass.CallStatic("trackSessionStartedEvent");
        }
    }
}
