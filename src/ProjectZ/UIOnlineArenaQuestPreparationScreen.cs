/*
 * Runs the short countdown before an online-arena quest. On enable it picks, with even odds,
 * either to show a waiting message first or to start the countdown at once. The countdown shows 3,
 * 2 and 1 at one-second steps. It then shows the arena HUD, starts the prepared mission and
 * disables itself.
 */
using System;
using System.Collections;
using Cynora.GUI.nGUI;
using UnityEngine;
using Random = System.Random;

namespace Cynora.ProjectZ
{
	public class UIOnlineArenaQuestPreparationScreen : MonoBehaviour
	{
		#region Public Members

		public UILabel lbWaitingForOpponent;
		public UILabel lbMatchStarts;
		public UILabel lbCounter;
		public UISprite sprtBg;

		#endregion

		#region GameObject

		private void OnEnable()
		{
			Random random = new Random();
			sprtBg.gameObject.SetActive(false);
			// Next(100) returns 0 to 99, so values below 50 give the waiting branch half the time.
			int randomNumber = random.Next(100);
			if(randomNumber < 50)
			{
				lbWaitingForOpponent.gameObject.SetActive(true);
				lbMatchStarts.gameObject.SetActive(false);
				lbCounter.gameObject.SetActive(false);
				StartCoroutine(StartTimerAfterDelay());
			}
			else
			{
				lbWaitingForOpponent.gameObject.SetActive(false);
				lbMatchStarts.gameObject.SetActive(true);
				lbCounter.gameObject.SetActive(true);
				StartCoroutine(ShowTimer());
			}
		}
		#endregion

		#region Timer

		private IEnumerator StartTimerAfterDelay()
		{
			// The integer overload excludes its maximum, so the wait is 2 or 3 seconds.
			yield return new WaitForSeconds(UnityEngine.Random.Range(2, 4));
			lbWaitingForOpponent.gameObject.SetActive(false);
			lbMatchStarts.gameObject.SetActive(true);
			lbCounter.gameObject.SetActive(true);
			StartCoroutine(ShowTimer());
		}

		private IEnumerator ShowTimer()
		{
			for (int i = 3; i > 0; i--)
			{
				lbCounter.text = i.ToString();
				yield return new WaitForSeconds(1);
			}
			UIRootController.Instance.panHUDOnlineArenaScreen.gameObject.SetActive (true);
			GameManager.Instance.StartPreparedMission ();
			this.gameObject.SetActive(false);
		}
		#endregion

		#region GameObject

		private void OnDisable()
		{
			// Stops a pending wait or countdown, so a hidden screen cannot start the mission.
			StopAllCoroutines();
		}
		#endregion
	}
}
