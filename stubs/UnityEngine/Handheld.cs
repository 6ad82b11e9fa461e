// Stand-in for Unity's Handheld: the device's activity indicator (the spinner over the screen).
// Nothing is drawn: each call is recorded in EngineHost.AndroidCalls and printed.
using System;

namespace UnityEngine
{
    public enum AndroidActivityIndicatorStyle
    {
        Large
    }

    public static class Handheld
    {
        public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { Record("SetActivityIndicatorStyle(" + style + ")"); }

        public static void StartActivityIndicator() { Record("StartActivityIndicator()"); }

        public static void StopActivityIndicator() { Record("StopActivityIndicator()"); }

        private static void Record(string call)
        {
            EngineHost.AndroidCalls.Add("Handheld." + call);
            Console.Out.WriteLine("[device] Handheld." + call);
        }
    }
}
