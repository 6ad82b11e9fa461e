// Stand-in for the Mixpanel analytics bridge (Cynora.MixpanelBridge): an outside analytics
// service, not rebuilt. Each call is recorded in Calls and printed; nothing is sent.
using System;
using System.Collections.Generic;

namespace Cynora.MixpanelBridge
{
    public static class Mixpanel
    {
        public static readonly List<string> Calls = new List<string>();
        private static readonly string distinctId = Guid.NewGuid().ToString("N");

        public static string Token { get; set; }
        public static string DistinctId { get { return distinctId; } }

        internal static void Record(string call, object detail = null)
        {
            string line = "Mixpanel." + call + (detail == null ? "" : " " + Describe(detail));
            Calls.Add(line);
            Console.Out.WriteLine("[Mixpanel stand-in] " + line);
        }

        private static string Describe(object detail)
        {
            var properties = detail as Dictionary<string, object>;
            return properties == null ? detail.ToString() : MiniJSON.jsonEncode(properties);
        }

        public static void Identify(string id) { Record("Identify", id); }
        public static void Track(string eventName) { Record("Track", eventName); }
        public static void Track(string eventName, Dictionary<string, object> properties) { Record("Track " + eventName, properties); }
        public static void RegisterSuperProperties(Dictionary<string, object> properties) { Record("RegisterSuperProperties", properties); }

        public static class People
        {
            public static void Identify(string id) { Record("People.Identify", id); }
            public static void Set(Dictionary<string, object> properties) { Record("People.Set", properties); }
            public static void SetOnce(Dictionary<string, object> properties) { Record("People.SetOnce", properties); }
            public static void Increment(string property, int by) { Record("People.Increment " + property, by); }
            public static void Increment(string property, float by) { Record("People.Increment " + property, by); }
            public static void TrackCharge(float amount) { Record("People.TrackCharge", amount); }
            public static void InitPushHandling(string googleProjectNumber) { Record("People.InitPushHandling", googleProjectNumber); }
        }
    }
}
