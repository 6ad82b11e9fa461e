using UnityEngine;
using System.Collections;
using System;

namespace Cynora.ProjectZ
{
	/// <summary>
	/// Shows the mission and headshot rewards at once, then counts up the total and deposits it
	/// into the wallet.
	/// </summary>
	public class UIGameOverScreenRewardController : MonoBehaviour
	{
		public UITexture txrRewardBox;
		public UILabel lbMissionReward;
		public UILabel lbHeadshotReward;
		public UILabel lbTotalReward;
		public TweenPosition tweenPositionHeadshotReward;
		public TweenPosition tweenPositionMissionReward;
		public TweenPosition tweenPositionRewardBox;
		GameManager GameManager;
		MissionReward pendingReward;

		void Awake ()
		{
			GameManager = Behaviours.UnityPersistentSingleton<GameManager>.Instance;
			AddListeners ();
		}

		void Init ()
		{
			ResetLabelPositions ();
			PlayAnimations ();
		}

		void AddListeners ()
		{
			Messenger.AddListener <MissionEndEventArgs> ("MissionEnded", OnMissionEnd);
		}

		void SetMissionRewardText (int amount)
		{
			// Groups thousands: 12345 shows as "12,345" and 0 as "0".
			lbMissionReward.text = String.Format ("{0:#,###0}", amount);
		}

		void SetHeadshotRewardText (int amount)
		{
			lbHeadshotReward.text = String.Format ("{0:#,###0}", amount);
		}

		void SetTotalRewardText (int amount)
		{
			lbTotalReward.text = String.Format ("{0:#,###0}", amount);
		}

		void ResetLabelPositions ()
		{
			tweenPositionMissionReward.ResetToBeginning ();
			tweenPositionHeadshotReward.ResetToBeginning ();
			tweenPositionRewardBox.ResetToBeginning ();
		}

		void PlayAnimations ()
		{
			tweenPositionRewardBox.PlayForward ();
			tweenPositionMissionReward.PlayForward ();
			tweenPositionHeadshotReward.PlayForward ();
			pendingReward = GameManager.lastMissionReward;
			StartCoroutine (ShowTotalRewardAnimatinos (0, (int)GameManager.lastMissionReward.TotalReward));
		}

		/// <summary>
		/// The total label is hidden for 3 s, then counts from 0 to the total over 1 s, one step
		/// per frame. The total is read again after the wait, and that value is the one shown.
		/// </summary>
		IEnumerator ShowTotalRewardAnimatinos (int fromValue, int toValue)
		{
			lbTotalReward.gameObject.SetActive (false);
			yield return new WaitForSeconds (3.0f);

			toValue =(int)GameManager.lastMissionReward.TotalReward;
			lbTotalReward.gameObject.SetActive (true);
			SetTotalRewardText (0);
			float startTime = Time.time;				// time when the animation starts
			float endTime = startTime + 1.0f;			// time when the animation is supposed to end

			// Keep looping until the current time is greater than endTime
			while (Time.time < endTime) {
				// The "position" in time between start and end times that we are currently at
				// Equals 0 when Time.time = startTime; 1 when Time.time = endTime.
				float interpolationFactor = Mathf.InverseLerp (startTime, endTime, Time.time);

				// Interpolate to the new value.
				int interpolatedValue = (int)Mathf.Lerp (fromValue, toValue, interpolationFactor);

				// Set the new position for our label
				SetTotalRewardText (interpolatedValue);

				// Wait until the next frame
				yield return null;
			}

			// Make sure the value always ends up the exact target position
			SetTotalRewardText (toValue);
			// Cash is deposited only after the count-up finishes. If the object is disabled before
			// then, the coroutine stops and OnDisable deposits it instead.
			DepositTotalReward ();
		}

		void DepositTotalReward ()
		{
			if (pendingReward == null)
				return;
			uint totalReward = pendingReward.TotalReward;
			pendingReward = null;
			Wallet.Instance.DepositCash (totalReward, false);
		}

		void OnDisable ()
		{
			DepositTotalReward ();
		}

		void OnMissionEnd (MissionEndEventArgs e)
		{
			if (e.MissionSuccess) {
				SetMissionRewardText (e.Mission.RewardMissionComplete);
			} else {
				SetMissionRewardText (e.Mission.RewardMissionFail);
			}

			SetHeadshotRewardText ((int)GameManager.lastMissionReward.HeadshotReward);
			Init ();
		}
	}
}
