/*
 * Timeline event for an arrow striking a zombie, carrying how the strike ended; it serializes as
 * the base eventType and time entries plus a lowercase "result" string.
 */
using System.Collections;

namespace Cynora.ProjectZ
{
	public class ArrowHitSessionEvent : QuestSessionTimelineEvent
	{
		public ArrowHitSessionEvent (float time, ArrowHitSessionEventResult result) : base(time)
		{
			Result = result;
		}
		
		public override QuestSessionEventType EventType {
			get { return QuestSessionEventType.ArrowHit; }
		}
		
		public ArrowHitSessionEventResult Result { 
			get; 
			protected set; 
		}
		
		public override void WriteToHashtable (Hashtable hashtable)
		{
			base.WriteToHashtable (hashtable);

			hashtable.Add ("result", GetResultString (Result));
		}

		/// <summary>
		/// Maps the result enum to its wire string; any value other than Hit, Kill and Headshot is
		/// sent as "unknown" rather than throwing.
		/// </summary>
		private static string GetResultString (ArrowHitSessionEventResult result)
		{
			switch (result) {
				case ArrowHitSessionEventResult.Hit:
					return "hit";
				case ArrowHitSessionEventResult.Kill:
					return "kill";
				case ArrowHitSessionEventResult.Headshot:
					return "headshot";
				default:
					return "unknown";
			}
		}
	}
}
