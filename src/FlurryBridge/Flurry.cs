/*
 * Static facade that sends Flurry session calls to one shared Android bridge instance, so callers
 * never create or pick an implementation.
 */
using Cynora.FlurryBridge.Impl;

namespace Cynora.FlurryBridge
{
    public class Flurry
    {
        private static FlurryBridgeAndroidImpl impl = new FlurryBridgeAndroidImpl();

        public static void StartSession(string key)
        {
            impl.StartSession(key);
        }

        public static void TrackSessionStartedEvent()
        {
            impl.TrackSessionStartedEvent();
        }
    }
}
