/*
 * Decides a refugee escort quest. It succeeds once every refugee listed in the mission's
 * refugeesInfo has reached safety, and fails as soon as any refugee is killed. Setup subscribes
 * and reads the count; Cleanup unsubscribes.
 */
using System.Collections;
using System.Linq;

using UnityEngine;

namespace Cynora.ProjectZ
{
	public class ChasingRefugeesQuestOutcomeAnalyser : AbstractQuestOutcomeAnalyser
	{
		private int refugeesLeft;

		public ChasingRefugeesQuestOutcomeAnalyser (Mission quest) : base (quest)
		{

		}

		public override void Setup () {
			base.Setup();
			Messenger.AddListener ("RefugeeReachedSafety", OnRefugeeReachedSafety);
			Messenger.AddListener<TargetDeathEventArgs>("RefugeeKilled", OnRefugeeKilled);
            this.ExtractQuestDetails();
		}

		public override void Cleanup () {
			base.Cleanup();
			Messenger.RemoveListener ("RefugeeReachedSafety", OnRefugeeReachedSafety);
			Messenger.RemoveListener<TargetDeathEventArgs>("RefugeeKilled", OnRefugeeKilled);
		}

		/// <summary>
		/// The count falls from the list size, and success fires only at exactly zero, so arrivals
		/// past zero do not fire it again.
		/// </summary>
		private void OnRefugeeReachedSafety() {
            refugeesLeft--;
            if (refugeesLeft == 0) {
                OnQuestSucess();
            }
		}

		private void OnRefugeeKilled(TargetDeathEventArgs deathEventArgs) {
			OnQuestFailure (deathEventArgs);
		}

        private void ExtractQuestDetails() {
            // If the value is not an ArrayList, the cast yields null and Count throws.
            var refugeeInfoList = this.quest.MissionSpecifics["refugeesInfo"] as System.Collections.ArrayList;
            this.refugeesLeft = System.Convert.ToInt32(refugeeInfoList.Count);
        }
	}
}
