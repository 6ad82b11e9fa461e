/*
 * Starts Google Analytics tracking outside debug builds, keeps the object across scene loads, and
 * records a new session start each time AppResuming is broadcast.
 */
using UnityEngine;
using Cynora.Behaviours;
using Cynora.GABridge;

namespace Cynora.ProjectZ
{
	public class GoogleAnalyticsManager : MonoBehaviour
	{
		public string trackingIdAndroid;

		// Use this for initialization
		void Start ()
		{
			DontDestroyOnLoad (this.gameObject);

			if (!UnityPersistentSingleton<AppInfo>.Instance.IsDebug)
			{
				GoogleAnalytics.Init (trackingIdAndroid);
				GoogleAnalytics.TrackSessionStartedEvent ();
				Messenger.AddListener("AppResuming", OnAppEnterForeground);
			}
		}

		private void OnAppEnterForeground()
		{
			GoogleAnalytics.TrackSessionStartedEvent ();
		}
	}
}
