/*
 * Gets a device id by calling the static getDeviceId of a Java class through Unity's Android
 * bridge. This needs an Android player where that class exists.
 */
using UnityEngine;

namespace Cynora.Utils
{
    public class DeviceUtils
    {
        public DeviceUtils()
        { }

        public static string DeviceId
        {
            get
            {
                return GetAndroidDeviceId();
            }
        }

        private static string GetAndroidDeviceId()
        {
            using (AndroidJavaClass cls = new AndroidJavaClass(
                "com.cynora.utils.DeviceUtils"))
            {
                return cls.CallStatic<string>("getDeviceId");
            }
        }
    }
}
