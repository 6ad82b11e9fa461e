/*
 * Reads the app's version string and debug flag from an Android Java class once, when this
 * persistent singleton wakes, and exposes them as properties. The version string is also turned
 * into an AppVersionCode so other code can compare versions. PlatformString is a fixed value.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using Cynora.Persistence;
using Cynora.Behaviours;

namespace Cynora.ProjectZ {
	public class AppInfo : UnityPersistentSingleton<AppInfo> {
		// APP INFO FUNCTIONS

		#region APP INFO FUNCTIONS

		[DllImport("__Internal")]
		private static extern string get_app_version ();

		[DllImport("__Internal")]
		private static extern bool is_debug_build ();

		#endregion

		// PROPERTIES

		#region PROPERTIES

		public string AppVersion { get; private set; }

		public AppVersionCode AppVersionCode { get; private set; }

		public string PlatformString{ get { return "Android"; } }

        public bool IsDebug { get; private set; }

		#endregion

		// LIFECYCLE

		#region LIFECYCLE
		protected override void Awake () {
			base.Awake();

			AppVersion = getAppVersionAndroid();
			// AppInitializer compares this value against the server's minimum and live versions
			// through CompareTo.
			this.AppVersionCode = new AppVersionCode(AppVersion);
			
			IsDebug = IsDebugBuildAndroid();
		}

		#endregion

		// OPERATIONS

		#region OPERATIONS

		private static string getAppVersionAndroid () {
            AndroidJavaClass appInfo = new AndroidJavaClass ("com.cynora.projectz.AppInfo");
			return appInfo.CallStatic<string>("getAppVersion");
        }

		private static bool IsDebugBuildAndroid(){
            // The using block disposes the Java class handle once the static call has returned.
            using (AndroidJavaClass jc = new AndroidJavaClass ("com.cynora.projectz.AppInfo")) {
                return jc.CallStatic<bool> ("isDebugBuild");
            }
		}

		#endregion
	}
}
