/*
 * Walks one tier's quest list through a single enumerator, advancing on demand and rewinding when
 * asked. The constructor moves to the first quest; for an empty list CurrentQuest stays -1.
 */
using System;
using System.Collections;

namespace Cynora.ProjectZ.TimedEvents.OnlineArena
{
	public class TierQuestState
	{
		private IEnumerator tierQuestEnumerator;
		private int currentQuest = -1;

		public TierQuestState (ArrayList quests)
		{
			tierQuestEnumerator = quests.GetEnumerator();
			MoveToNextQuest();
		}
		
		public int CurrentQuest {
			get { return currentQuest; }
		}

		public int MoveToNextQuest()
		{
			if(tierQuestEnumerator.MoveNext()) {
				currentQuest = Convert.ToInt32(tierQuestEnumerator.Current);
				return currentQuest;
			}

			// At the end of the list, -1 is returned while currentQuest keeps the last quest.
			return -1;
		}

		public void ResetQuestState()
		{
			tierQuestEnumerator.Reset();
			MoveToNextQuest();
		}
	}
}
