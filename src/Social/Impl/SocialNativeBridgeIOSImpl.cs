/*
 * iOS side of the social bridge: SharePost calls the native share_post function linked into the
 * app binary, InviteFriend does nothing, and GetDeviceEmailId returns an empty string.
 */
using System.Runtime.InteropServices;
using UnityEngine;

namespace Cynora.Social.Impl
{
	public class SocialNativeBridgeIOSImpl
	{
		[DllImport ("__Internal")]
		private static extern void share_post (string message);

		public void SharePost (string message)
		{
			Debug.Log("SharePost");
			share_post (message);
		}
		
		public void InviteFriend (string subject, string message)
		{
		}
		
		public string GetDeviceEmailId ()
		{
			return string.Empty;
		}		
	}
}
