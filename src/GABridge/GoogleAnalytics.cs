/*
 * Static facade that routes Google Analytics setup and session tracking to a single shared Android
 * bridge instance.
 */
using Cynora.GABridge.Impl;

namespace Cynora.GABridge
{
    public class GoogleAnalytics
    {
        private static GABridgeAndroidImpl impl = new GABridgeAndroidImpl();

        public static void Init(string trackingId)
        {
            impl.Init(trackingId);
        }

        public static void TrackSessionStartedEvent()
        {
            impl.TrackSessionStartedEvent();
        }
    }
}
