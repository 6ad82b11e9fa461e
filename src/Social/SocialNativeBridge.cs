using UnityEngine;
using Cynora.Social.Impl;

namespace Cynora.Social
{
	public class SocialNativeBridge
	{
		/// <summary>
		/// Every static call below is forwarded to this single Android implementation instance.
		/// </summary>
		private static SocialNativeBridgeAndroidImpl impl = new SocialNativeBridgeAndroidImpl();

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
