/*
 * Closing timeline event of a recorded quest, holding whether it succeeded and the failure reason;
 * it writes "success" as a raw bool and "reason" as a string after the base eventType and time
 * entries.
 */
using System.Collections;

namespace Cynora.ProjectZ
{
	public class QuestEndEvent : QuestSessionTimelineEvent
	{
		public QuestEndEvent (float time, bool success, FailureReason failureReason) : base(time)
		{
			Success = success;
			FailureReason = failureReason;
		}
		
		public override QuestSessionEventType EventType {
			get { return QuestSessionEventType.QuestEnded; }
		}
		
		public bool Success { 
			get; 
			protected set; 
		}
		
		public FailureReason FailureReason { 
			get; 
			protected set; 
		}

		public override void WriteToHashtable (Hashtable hashtable)
		{
			base.WriteToHashtable (hashtable);

			hashtable.Add ("success", Success);
			hashtable.Add ("reason", GetFailureReasonString (FailureReason));
		}

		/// <summary>
		/// GoalNotReached is reported as "quit" and None as "none", so a successful quest still
		/// carries a reason entry.
		/// </summary>
		private static string GetFailureReasonString (FailureReason reason)
		{
			switch (reason) {
				case FailureReason.None:
					return "none";
				case FailureReason.OutOfArrows:
					return "out-of-arrows";
				case FailureReason.TargetKilledByArrow:
					return "target-killed-by-arrow";
				case FailureReason.TargetKilledByZombie:
					return "target-killed-by-zombie";
				case FailureReason.GoalNotReached:
					return "quit";
				default:
					return "unknown";
			}
		}
	}
}
