/*
 * Version code type for asset bundles; its string goes unchanged to the generic
 * AbstractVersionCode base.
 */
using Cynora.Utils;

namespace Cynora.ProjectZ.BobTheBuilder {
	public class AssetBundleVersionCode : AbstractVersionCode<AssetBundleVersionCode> {
		public AssetBundleVersionCode(string versionCode) : base(versionCode) {
		}
	}
}
