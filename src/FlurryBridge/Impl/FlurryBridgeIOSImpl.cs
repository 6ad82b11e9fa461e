/*
 * Sends the same two session calls to native functions linked into the iOS player binary, which is
 * what the "__Internal" library name selects.
 */
using UnityEngine;
using System.Runtime.InteropServices;

namespace Cynora.FlurryBridge.Impl
{
	public class FlurryBridgeIOSImpl
	{
		#region External Methods

		[DllImport("__Internal")]
		private static extern void start_session(string key);

		[DllImport("__Internal")]
		private static extern void track_session_started_event();
		
		#endregion
		
		
		public void StartSession(string key)
		{
			start_session(key);
		}
		
		public void TrackSessionStartedEvent()
		{
			track_session_started_event();
		}
	}
}
