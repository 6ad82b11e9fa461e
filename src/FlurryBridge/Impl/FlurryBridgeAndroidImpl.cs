/*
 * Forwards session calls to static methods of a Java class through Unity's Android JNI bridge,
 * creating the class handle once and reusing it.
 */
using UnityEngine;

namespace Cynora.FlurryBridge.Impl
{
	public class FlurryBridgeAndroidImpl
	{
		private static AndroidJavaClass flurryBridgeClass;
		
		private static AndroidJavaClass FlurryBridgeClass 
		{
			get 
			{
				if (flurryBridgeClass == null)
				{
					flurryBridgeClass = new AndroidJavaClass("com.cynora.flurry.FlurryBridge");
				}
				
				return flurryBridgeClass;
			}
		}
		
		public void StartSession(string key)
		{
			FlurryBridgeClass.CallStatic("startSession", key);
		}
		
		public void TrackSessionStartedEvent()
		{
			FlurryBridgeClass.CallStatic("trackSessionStartedEvent");
		}
	}
}
