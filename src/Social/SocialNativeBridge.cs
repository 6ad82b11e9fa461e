using UnityEngine;
using Cynora.Social.Impl;

namespace Cynora.Social
{
	public class SocialNativeBridge
	{
		/// <summary>
		/// Every static call below is forwarded to this single implementation instance: the iOS
		/// one on an iOS device, the Android one elsewhere.
		/// </summary>
		#if UNITY_IOS && !UNITY_EDITOR
		private static SocialNativeBridgeIOSImpl impl = new SocialNativeBridgeIOSImpl();
		#else
		private static SocialNativeBridgeAndroidImpl impl = new SocialNativeBridgeAndroidImpl();
		#endif

		public static void SharePost (string message)
		{		
			impl.SharePost (message);
		}
		
		public static void InviteFriend (string subject, string message)
		{
			impl.InviteFriend (subject, message);
		}
		
		public static string GetDeviceEmailId ()
		{
			return impl.GetDeviceEmailId ();
		}		
	}
}
