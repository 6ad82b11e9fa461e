/*
 * Describes a scheduled event whose values are fixed at construction. Its natural order uses start
 * time alone, so sorting puts the earliest start first and ignores end time, type and enabled
 * state.
 */
using System;

namespace Cynora.ProjectZ.TimedEvents
{
	public class TimedEvent : IComparable<TimedEvent>
	{
		public TimedEvent (string eventId, DateTime startTime, DateTime endTime, TimedEventType eventType, bool isEnabled)
		{
			EventId = eventId;
			StartTime = startTime;
			EndTime = endTime;
			EventType = eventType;
			Enabled = isEnabled;
		}

		public string EventId { get; private set; }
		public DateTime StartTime { get; private set; }
		public DateTime EndTime { get; private set; }
		public TimedEventType EventType { get; private set; }
		public bool Enabled { get; private set; }
		
		public int CompareTo(TimedEvent other)
		{
			// Equal start times compare as 0, and a null other throws.
			return StartTime.CompareTo(other.StartTime);
		}
	}
}
