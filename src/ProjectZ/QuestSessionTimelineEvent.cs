/*
 * Base for recorded quest events: each has a session time and a type, and WriteToHashtable fills a
 * caller-supplied table with "eventType" and "time", which subclasses extend with their own keys
 * after calling the base.
 */
using System.Collections;

namespace Cynora.ProjectZ
{
	public abstract class QuestSessionTimelineEvent
	{
		public QuestSessionTimelineEvent (float time)
		{
			Time = time;
		}
		
		public virtual float Time { 
			get; 
			protected set; 
		}
		
		public abstract QuestSessionEventType EventType { get; }
		
		public virtual void WriteToHashtable (Hashtable hashtable)
		{
			hashtable.Add ("eventType", GetEventTypeString (EventType));
			hashtable.Add ("time", Time);
		}

		/// <summary>
		/// Unlisted types are written as "unknown".
		/// </summary>
		private static string GetEventTypeString (QuestSessionEventType eventType)
		{
			switch (eventType) {
				case QuestSessionEventType.ArrowHit:
					return "arrow-hit";
				case QuestSessionEventType.PowerupActivated:
					return "powerup-activated";
				case QuestSessionEventType.QuestEnded:
					return "quest-ended";
				default:
					return "unknown";
			}
		}
	}
}
