/*
 * App version type that passes its string straight to the generic AbstractVersionCode base;
 * AppInitializer compares instances through CompareTo.
 */
using Cynora.GUI.AlertView;
using Cynora.Behaviours;
using Cynora.Utils;

namespace Cynora.ProjectZ {
	public class AppVersionCode : AbstractVersionCode<AppVersionCode> {
		public AppVersionCode (string versionCode) : base(versionCode) {
		}
	}
}
