/*
 * Talks to the timed-event server for the online arena: it fetches the user's event record and
 * reports quest results, each as a coroutine run on the persistent CoroutineScheduler so this
 * plain class can wait on a UnityEngine.WWW request. Both URLs combine the configured
 * timedEventBaseURL, the user id and the event id. Responses are decoded with MiniJSON into record
 * and reward objects, and results reach callers only through the two events, raised with success
 * false and null payloads when the request or parsing fails.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cynora.Behaviours;
using Cynora.ProjectZ.TimedEvents.OnlineArena;
using Cynora.Utils;

namespace Cynora.ProjectZ.TimedEvents
{
	public class UserEventRecordManager
	{
		private static UserEventRecordManager instance = null;

		/// <summary>
		/// True for the whole fetch coroutine, so a FetchOnlineArenaUserRecord call made while one
		/// is running is ignored; quest reports have no such guard.
		/// </summary>
		private bool fetchingOnlineArenaUserRecord = false;

		public event Action<bool, OnlineArenaUserEventRecord> OnlineArenaUserRecordFetched;
		public event Action<bool, OnlineArenaUserEventRecord, Rewards, List<int>> OnlineArenaUserRecordUpdated;

		public UserEventRecordManager ()
		{}

		public void FetchOnlineArenaUserRecord (TimedEvent timedEvent) 
		{
			// StartCoroutine runs the coroutine up to its first yield at once, so the flag is
			// already true when this call returns.
			if (fetchingOnlineArenaUserRecord) return;
			UnityPersistentSingleton<CoroutineScheduler>.Instance.StartCoroutine (_FetchOnlineArenaUserRecord(timedEvent.EventId));
		}

		public void ReportOnlineArenaQuestResult (TimedEvent timedEvent, int cityNumber, int tier, bool win)
		{
			UnityPersistentSingleton<CoroutineScheduler>.Instance.StartCoroutine (_ReportOnlineArenaQuestResult(timedEvent.EventId, cityNumber, tier, win));
		}

		private IEnumerator _FetchOnlineArenaUserRecord (String eventId) 
		{
			UnityEngine.Debug.Log ("_FetchOnlineArenaUserRecord");
			fetchingOnlineArenaUserRecord = true;
			var baseUrl = UnityPersistentSingleton<GeneralConfig>.Instance.Config["timedEventBaseURL"] as string;
			// For base B, user U and event E the request goes to B/U?eventId=E.
			var url = String.Format("{0}/{1}?eventId={2}", baseUrl, UnityPersistentSingleton<UserProfile>.Instance.UserId, eventId);
			UnityEngine.Debug.Log ("url:" + url);
			using (UnityEngine.WWW www = new UnityEngine.WWW(url)) {
				yield return www;
				if (String.IsNullOrEmpty(www.error)) HandleOnlineArenaUserRecordFetched (true, www.text);
				else HandleOnlineArenaUserRecordFetched (false, null);
			}
			// Cleared only after the handler and its listeners have run, so a listener that calls
			// FetchOnlineArenaUserRecord again from inside the event is ignored.
			fetchingOnlineArenaUserRecord = false;
		}

		private IEnumerator _ReportOnlineArenaQuestResult(String eventId, int cityNumber, int tier, bool win)
		{
			var baseUrl = UnityPersistentSingleton<GeneralConfig>.Instance.Config["timedEventBaseURL"] as string;
			var url = String.Format("{0}/{1}?eventId={2}&tierNumber={3}&questResult={4}&cityNumber={5}", baseUrl, 
				UnityPersistentSingleton<UserProfile>.Instance.UserId,
				eventId,
				tier,
				(win ? "Win" : "Loss"),
				cityNumber);
			
			// Passing a form makes WWW send a POST instead of a GET; the report's data travels in
			// the query string, not in this placeholder field.
			var dummyPostParams = new UnityEngine.WWWForm ();
			dummyPostParams.AddField ("dummy-field", "dummy-value");
			using (UnityEngine.WWW www = new UnityEngine.WWW(url, dummyPostParams)) {
				yield return www;
				if (String.IsNullOrEmpty(www.error)) HandleOnlineArenaUserRecordUpdated (true, www.text);
				else HandleOnlineArenaUserRecordUpdated (false, null);
			}
		}

		private void HandleOnlineArenaUserRecordFetched (bool success, string responseText)
		{
			if (success) {
				var json = MiniJSON.jsonDecode (responseText) as Hashtable;
				// The record is built only when decoding succeeded and userRecord is an object;
				// anything else is reported as a failed fetch.
				if (MiniJSON.lastDecodeSuccessful () && json != null && json ["userRecord"] is Hashtable) {
					// Got the user record.
					var userEventRecord = BuildOnlineArenaUserEventRecord(json["userRecord"] as Hashtable);
					RaiseOnlineArenaUserRecordFetched (true, userEventRecord);
				} else {
					// You shouldn't be here (can't parse json).
					RaiseOnlineArenaUserRecordFetched (false, null);
				}
			} else {
				RaiseOnlineArenaUserRecordFetched (false, null);
			}
		}

		private void HandleOnlineArenaUserRecordUpdated (bool success, string responseText)
		{
			if (success) {
				var json = MiniJSON.jsonDecode (responseText) as Hashtable;

				if (MiniJSON.lastDecodeSuccessful () && json != null && json ["userRecord"] is Hashtable && json ["rewards"] is Hashtable) {
					// Got the user record and rewards.
					var userEventRecord = BuildOnlineArenaUserEventRecord (json ["userRecord"] as Hashtable);
					var rewardsJson = json ["rewards"] as Hashtable;
					var gameRewards = new Rewards (rewardsJson ["gameReward"] as Hashtable);
					// Each tierReward entry goes through Convert.ToInt32, so JSON [3, 5] gives the
					// list 3, 5.
					var tierRewards = (rewardsJson ["tierReward"] as ArrayList).Cast<object> ().Select (r => Convert.ToInt32 (r)).ToList ();
					RaiseOnlineArenaUserRecordUpdated (true, userEventRecord, gameRewards, tierRewards);
				} else {
					// You shouldn't be here (can't parse json).
					RaiseOnlineArenaUserRecordUpdated (false, null, null, null);
				}
			} else {
				RaiseOnlineArenaUserRecordUpdated (false, null, null, null);
			}
		}

		private void RaiseOnlineArenaUserRecordFetched (bool success, OnlineArenaUserEventRecord userEventRecord)
		{
			DelegateUtils.SafeInvokeHandlers (OnlineArenaUserRecordFetched, success, userEventRecord);
		}

		private void RaiseOnlineArenaUserRecordUpdated (bool success, OnlineArenaUserEventRecord userEventRecord, Rewards rewards, List<int> tierRewards)
		{
			DelegateUtils.SafeInvokeHandlers (OnlineArenaUserRecordUpdated, success, userEventRecord, rewards, tierRewards);
		}

		// Singleton.
		public static UserEventRecordManager Instance
		{
			// Lazily created on first access; the public constructor still allows separate
			// instances, each with its own flag and events.
			get
			{
				if (instance == null)
				{
					instance = new UserEventRecordManager();
				}
				return instance;
			}
		}

		private static OnlineArenaUserEventRecord BuildOnlineArenaUserEventRecord (Hashtable userRecord)
		{
			// Convert.ToInt32 accepts the numeric types a JSON decoder yields, and a missing rank
			// or trophies value converts to 0.
			var userEventRecord = new OnlineArenaUserEventRecord (userRecord ["userId"] as string, 
				                      userRecord ["userName"] as string,
				                      Convert.ToInt32 (userRecord ["rank"]),
				                      Convert.ToInt32 (userRecord ["trophies"]));
			return userEventRecord;
		}
	}
}
