/*
 * Reports the outcome of an opponent search through two events. One event carries the session
 * table and the other a failure reason. Each Raise method fires its event and does nothing when no
 * handler is subscribed.
 */
using System;
using System.Collections;

namespace Cynora.ProjectZ.TimedEvents.OnlineArena
{
	public class OnlineArenaMatchMaker
	{
		public OnlineArenaMatchMaker ()
		{
		}

		public event Action<Hashtable> MatchFound;
		public event Action<SearchFailureReason> NoMatchFound;

		public void SearchOpponent(int cityNum, int tierNum)
		{
			
		}

		public void RaiseMatchFound(Hashtable session)
		{
			if (MatchFound != null) {
				MatchFound(session);
			}
		}

		public void RaiseNoMatchFound(SearchFailureReason reason)
		{
			if (NoMatchFound != null) {
				NoMatchFound(reason);
			}
		}
	}
}
