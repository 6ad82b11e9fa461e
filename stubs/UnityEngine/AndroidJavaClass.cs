// Stand-in for Unity's AndroidJavaClass: there is no Java VM and the game's own Java classes are
// not here. Each call is recorded in EngineHost.AndroidCalls and printed. Static fields set with
// SetStatic read back with GetStatic. A call that returns a value answers from the device
// settings (EngineHost.AppVersion for getAppVersion, false for isDebugBuild, EngineHost.DeviceId
// for getDeviceId), else the type's default. The notification helper's lastClickedNotificationId
// is -1 (no click) until the device reports a click (EngineHost.ClickNotification).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaClass : IDisposable
    {
        private static readonly Dictionary<string, object> statics = new Dictionary<string, object>();
        private readonly string className;

        public AndroidJavaClass(string className) { this.className = className; }

        public void CallStatic(string methodName, params object[] args) { Record(methodName, args); }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            Record(methodName, args);
            object answer = null;
            if (methodName == "getAppVersion") answer = EngineHost.AppVersion;
            else if (methodName == "isDebugBuild") answer = false;
            else if (methodName == "getDeviceId") answer = EngineHost.DeviceId;
            return answer is ReturnType value ? value : default(ReturnType);
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            return statics.TryGetValue(className + "." + fieldName, out object value) && value is FieldType typed ? typed : default(FieldType);
        }

        public void SetStatic<FieldType>(string fieldName, FieldType value)
        {
            Record("set " + fieldName, new object[] { value });
            statics[className + "." + fieldName] = value;
        }

        public void Dispose() { }

        private void Record(string methodName, object[] args)
        {
            string call = className + "." + methodName + "(" + string.Join(", ", (args ?? new object[0]).Select(a => a == null ? "null" : a.ToString())) + ")";
            EngineHost.AndroidCalls.Add(call);
            Console.Out.WriteLine("[android] " + call);
        }

        internal const string NotificationHelper = "com.cynora.notifications.AndroidLocalNotificationHelper";

        internal static void Reset()
        {
            statics.Clear();
            statics[NotificationHelper + ".lastClickedNotificationId"] = -1;
        }

        // A value the device's Java side sets by itself (e.g. the notification the player tapped).
        internal static void SetFromDevice(string className, string fieldName, object value)
        {
            Console.Out.WriteLine("[android] device sets " + className + "." + fieldName + " = " + value);
            statics[className + "." + fieldName] = value;
        }
    }
}
