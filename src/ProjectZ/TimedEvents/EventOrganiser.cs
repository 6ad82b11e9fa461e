/*
 * Fetches the timed-event schedule from a configured URL and keeps, for each event type, the event
 * running now and the next one to start. RefreshEvents starts the download on the coroutine
 * scheduler singleton unless one is already running; a successful response is parsed with MiniJSON
 * into a new dictionary, swapped in as Events, and announced through EventsUpdated. A failed
 * request leaves the previous Events in place and raises nothing.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Cynora.Behaviours;
using Cynora.Utils;

namespace Cynora.ProjectZ.TimedEvents
{
	public class EventOrganiser
	{
		public event Action <IDictionary<TimedEventType, EventSet>> EventsUpdated;

		/// <summary>
		/// False until the first successful fetch; afterwards Events is only ever replaced by a new
		/// dictionary.
		/// </summary>
		public bool EventsAvailable { get { return Events != null; } }

		public IDictionary <TimedEventType, EventSet> Events { get; private set; }

		private bool fetchingEvents;

		public void RefreshEvents ()
		{
			// Calls made during a fetch are ignored, not queued; the flag is set in time because
			// StartCoroutine runs the iterator up to its first yield before returning.
			if (fetchingEvents) return;
			UnityPersistentSingleton<CoroutineScheduler>.Instance.StartCoroutine (_FetchEvents ());
		}

		private IEnumerator _FetchEvents ()
		{
			fetchingEvents = true;

			// The random "p" query value makes each request URL differ, e.g. "...?p=12345", so a
			// cache keyed on the URL does not return an earlier response.
			string url = string.Format ("{0}?p={1}", UnityPersistentSingleton<GeneralConfig>.Instance.Config ["timedEventsDataURL"] as string, UnityEngine.Random.Range (0, int.MaxValue));

			using (UnityEngine.WWW www = new UnityEngine.WWW (url)) {
				yield return www;
				if (string.IsNullOrEmpty (www.error)) {
					HandleEventsDataFetched (true, www.text);
				} else {
					HandleEventsDataFetched (false, null);
				}
			}

			fetchingEvents = false;
		}

		private void HandleEventsDataFetched (bool success, string responseText)
		{
			if (success) {
				Hashtable response = MiniJSON.jsonDecode (responseText) as Hashtable;
				Dictionary <TimedEventType, EventSet> updatedEvents = new Dictionary <TimedEventType, EventSet> ();
				updatedEvents [TimedEventType.OnlineArena] = BuildEventSet (TimedEventType.OnlineArena, response ["onlineArenaEvents"] as ArrayList);
				updatedEvents [TimedEventType.Massacre] = BuildEventSet (TimedEventType.Massacre, response ["massacreModeEvents"] as ArrayList);
				Events = updatedEvents;
				DelegateUtils.SafeInvokeHandlers (EventsUpdated, Events);
			}
		}

		private static EventOrganiser instance = null;

		public static EventOrganiser Instance {
			get {
				if (instance == null) {
					instance = new EventOrganiser ();
				}
				return instance;
			}
		}

		static EventSet BuildEventSet (TimedEventType type, ArrayList timedEventsData)
		{
			List <TimedEvent> timedEvents = new List <TimedEvent> ();
			foreach (Hashtable timedEventData in timedEventsData) {
				timedEvents.Add (BuildTimedEvent (type, timedEventData));
			}
			// Sorting uses TimedEvent's own comparison; the queries below take the first match in
			// that order.
			timedEvents.Sort ();

			DateTime currentTime = DateTime.UtcNow;
			// An event is current when start <= now < end. Either result is null when no event
			// qualifies, and both are fixed when the set is built, so they only change on the next
			// refresh.
			TimedEvent currentEvent = timedEvents.Where (te => te.StartTime <= currentTime && te.EndTime > currentTime).FirstOrDefault ();
			TimedEvent nextEvent = timedEvents.Where (te => te.StartTime > currentTime).FirstOrDefault ();

			return new EventSet (currentEvent, nextEvent);
		}

		static TimedEvent BuildTimedEvent (TimedEventType eventType, Hashtable timedEventData)
		{
			// isEnabled goes through Convert.ToBoolean, which accepts a JSON bool or a
			// "true"/"false" string and turns a missing key, read as null, into false.
			return new TimedEvent (timedEventData ["eventId"] as string,
				DateTime.Parse (timedEventData ["startTime"] as string),
				DateTime.Parse (timedEventData ["endTime"] as string),
				eventType,
				Convert.ToBoolean (timedEventData ["isEnabled"]));
		}
	}

	public class EventSet
	{
		public TimedEvent CurrentEvent { get; private set; }

		public TimedEvent NextEvent { get; private set; }

		public EventSet (TimedEvent currentEvent, TimedEvent nextEvent)
		{
			CurrentEvent = currentEvent;
			NextEvent = nextEvent;
		}
	}
}
