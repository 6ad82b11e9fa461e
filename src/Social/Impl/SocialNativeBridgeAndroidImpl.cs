/*
 * Android side of the social bridge: each method is a static call into the Java class named below,
 * whose AndroidJavaClass handle is created on first use and then cached in a static field.
 */
using UnityEngine;

namespace Cynora.Social.Impl
{
	public class SocialNativeBridgeAndroidImpl
	{
		static private AndroidJavaClass socialNativeBridgeClass;	
		static private AndroidJavaClass SocialNativeBridgeClass {
			get {
				if (socialNativeBridgeClass == null) {
					socialNativeBridgeClass = new AndroidJavaClass ("com.cynora.social.SocialNativeBridge");
				}
				return socialNativeBridgeClass;
			}
		}

		public void SharePost (string message)
		{
			SocialNativeBridgeClass.CallStatic ("sharePost", message);
		}
		
		public void InviteFriend (string subject, string message)
		{
			SocialNativeBridgeClass.CallStatic ("inviteFriend", subject, message);
		}
		
		public string GetDeviceEmailId ()
		{
			return SocialNativeBridgeClass.CallStatic<string> ("getDeviceEmailId");
		}		
	}
}
