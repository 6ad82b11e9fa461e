/*
 * Replays a recorded opponent session in step with the local session timer. The constructor turns
 * the session's questData timeline into a list of zombie kills (time, headshot flag), a list of
 * powerup activations and the first quest-ended event, then listens for mission start and end
 * messages. Mission start registers the instance with the ticker, so Update runs each tick and
 * raises an event for every entry whose time has been reached. Mission end unregisters it and
 * removes both listeners, so one instance serves a single mission.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cynora.Behaviours;
using Cynora.Utils;

namespace Cynora.ProjectZ
{
	public class OpponentSessionSimulator : ITickable
	{
		public event Action<bool> ZombieKilled;
		public event Action<PowerupType> PowerupActivated;
		public event Action<float, bool, FailureReason> QuestEnded;

		IList<Tuple<float, bool>> zombieDeathsTimeline;
		IList<Tuple<float, PowerupType>> powerActivationsTimeline;
		float questEndTime;
		Hashtable questEndEvent;

        public OpponentSessionSimulator(Hashtable sessionData)
        {
            BuildTimeline(sessionData);
            Messenger.AddListener<MissionStartEventArgs>("MissionStarted", OnQuestStart);
            Messenger.AddListener<MissionEndEventArgs>("MissionEnded", OnQuestEnd);
        }
        #region ITickable implementation

        public void Update(TickerTime time)
		{
			// The loop walks backwards so RemoveAt(i) does not shift entries still to be visited.
			// Removing an entry once it fires means each kill is raised once; several kills due in
			// the same tick are raised in reverse timeline order.
			for (int i = zombieDeathsTimeline.Count - 1; i >= 0; --i)
			{
				var zombieDeathEvent = zombieDeathsTimeline[i];
				if (zombieDeathEvent.Item1 <= GameManager.Instance.sessionTimer.ElapsedTime)
				{
					DelegateUtils.SafeInvokeHandlers(ZombieKilled, zombieDeathEvent.Item2);
					zombieDeathsTimeline.RemoveAt(i);
				}
			}

			for (int i = powerActivationsTimeline.Count - 1; i >= 0; --i)
			{
				var powerActivationEvent = powerActivationsTimeline[i];
				if (powerActivationEvent.Item1 <= GameManager.Instance.sessionTimer.ElapsedTime)
				{
					DelegateUtils.SafeInvokeHandlers(PowerupActivated, powerActivationEvent.Item2);
					powerActivationsTimeline.RemoveAt(i);
				}
			}

			// Clearing questEndEvent after firing makes QuestEnded a one-shot. If the timeline had
			// no quest-ended event, questEndTime is 0 but the event is null, so QuestEnded never
			// fires.
			if (questEndTime <= GameManager.Instance.sessionTimer.ElapsedTime && questEndEvent != null)
			{
				var success = Convert.ToBoolean(questEndEvent["success"]);
                var failureReason = GetFailureReason(questEndEvent["reason"] as string);
                DelegateUtils.SafeInvokeHandlers(QuestEnded, questEndTime, success, failureReason);
				questEndEvent = null;
			}
		}

		#endregion
		void BuildTimeline(Hashtable sessionData)
		{
			zombieDeathsTimeline = BuildZombieDeathsTimeline(sessionData);
			powerActivationsTimeline = BuildPowerupActivations(sessionData);
			questEndEvent = ExtractQuestEndEvent(sessionData);
			// Falls back to 0 only when there is no end event; the null event then keeps Update
			// from using it.
			questEndTime = questEndEvent != null ? Convert.ToSingle(questEndEvent["time"]) : 0f;
		}
        void OnQuestStart(MissionStartEventArgs e)
        {
            Ticker.Instance.Register(this);
        }

        void OnQuestEnd(MissionEndEventArgs e)
        {
            Ticker.Instance.Unregister(this);
            Messenger.RemoveListener<MissionStartEventArgs>("MissionStarted", OnQuestStart);
            Messenger.RemoveListener<MissionEndEventArgs>("MissionEnded", OnQuestEnd);
        }
		/// <summary>
		/// Only arrow-hit events whose result is kill or headshot count as deaths, and the flag is
		/// true only for headshot. For example, an arrow-hit at time 12.5 with result headshot
		/// becomes (12.5, true), and one with result kill becomes (12.5, false).
		/// </summary>
		static IList<Tuple<float, bool>> BuildZombieDeathsTimeline(Hashtable sessionData)
		{
			var questData = sessionData["questData"] as Hashtable;

			List<Tuple<float, bool>> zombieDeathsTimeline = new List<Tuple<float, bool>>();

			foreach (Hashtable eachEvent in questData["timeline"] as ArrayList)
			{
				var eventType = eachEvent["eventType"] as string;
				var result = eachEvent["result"] as string;
				var time = Convert.ToSingle(eachEvent["time"]);
				if (eventType.Equals("arrow-hit"))
				{
					if (result.Equals("kill") || result.Equals("headshot"))
					{
						zombieDeathsTimeline.Add(Tuple.Create<float, bool>(time, result.Equals("headshot")));
					}
				}
			}

			return zombieDeathsTimeline;
		}

		static IList<Tuple<float, PowerupType>> BuildPowerupActivations(Hashtable sessionData)
		{
			var activations = new List<Tuple<float, PowerupType>>();

			var questData = sessionData["questData"] as Hashtable;
			foreach (Hashtable eachEvent in questData["timeline"] as ArrayList)
			{
				var eventType = eachEvent["eventType"] as string;
				// The powerup type is mapped for every event before the event type is checked. A
				// missing or unknown string maps to Radar, but only powerup-activated entries are
				// kept.
				var powerupType = GetPowerupTypeFromString(eachEvent["powerupType"] as string);
				var time = Convert.ToSingle(eachEvent["time"]);
				if (eventType.Equals("powerup-activated"))
				{
					activations.Add(Tuple.Create<float, PowerupType>(time, powerupType));
				}
			}

			return activations;
		}

		/// <summary>
		/// Returns the first quest-ended event in timeline order, or null if there is none.
		/// </summary>
		static Hashtable ExtractQuestEndEvent(Hashtable sessionData)
		{
			var questData = sessionData["questData"] as Hashtable;
			foreach (Hashtable eachEvent in questData["timeline"] as ArrayList)
			{
				var eventType = eachEvent["eventType"] as string;
				if (eventType.Equals("quest-ended"))
				{
					return eachEvent;
				}
			}
			return null;
		}

		/// <summary>
		/// A quit maps to GoalNotReached, and any unlisted or null reason maps to None.
		/// </summary>
		static FailureReason GetFailureReason(string reasonStr)
		{
			switch (reasonStr)
			{
			case "none":
				return FailureReason.None;
			case "out-of-arrows":
				return FailureReason.OutOfArrows;
			case "target-killed-by-arrow":
				return FailureReason.TargetKilledByArrow;
			case "target-killed-by-zombie":
				return FailureReason.TargetKilledByZombie;
            case "quit":
                return FailureReason.GoalNotReached;
			default:
				return FailureReason.None;
			}
		}

		static PowerupType GetPowerupTypeFromString(string powerupTypeString)
		{
			switch (powerupTypeString)
			{
			case "radar":
				return PowerupType.Radar;
			case "kill-shot":
				return PowerupType.FatalArrow;
			case "slow-time":
				return PowerupType.BulletTime;
			default:
				return PowerupType.Radar;
			}
		}
	}
}
