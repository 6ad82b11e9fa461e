/*
 * Plays an alert sound and blinks a UI widget while any living zombie is within alertDistance of
 * the current mission's protected object. On enable it subscribes to mission and kill-cam
 * messages. After a two-second delay it finds that object by a tag chosen from the last mission's
 * type, and only then does Update start checking. Each frame, Update scans the tagged zombies and
 * starts or stops the blink coroutine and the audio. Mission end, kill cam and disable all stop
 * the checking.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

namespace Cynora.ProjectZ
{
	public class ProximityAlertController : MonoBehaviour
	{

		public float alertDistance;
		public AudioClip alertClip;
		public UIWidget wdtProximityAlert;
		public AudioSource audioSource;
		/// <summary>
		/// Only the first three slots are filled and read, for the safehouse case.
		/// </summary>
		private Vector3[] safehousePositions = new Vector3[10];

		private GameObject zombieTarget;
		
		/// <summary>
		/// Set to true only when _SetZombieTarget finishes. Until then Update returns at once.
		/// </summary>
		private bool isMissionRunning;
		/// <summary>
		/// Keeps a second blink coroutine from starting while one is already running.
		/// </summary>
		private bool isCoroutineRunning;
		private Mission quest;

		void OnEnable ()
		{

			Messenger.AddListener<KillCamOptions> ("KillCamStart", OnKillCamStart);
			Messenger.AddListener<MissionStartEventArgs> ("MissionStarted", OnMissionStart);
			Messenger.AddListener<MissionEndEventArgs> ("MissionEnded", OnMissionEnd);
			
			audioSource.clip = alertClip;
			audioSource.transform.position = AudioManager.Instance.transform.position;

			SetZombieTarget (GameManager.Instance.lastMission);
			
			wdtProximityAlert.gameObject.SetActive (false);

			isCoroutineRunning = false;
		}

		void Update ()
		{
			if (!isMissionRunning)
				return;

			GameObject[] zombies = Array.FindAll (GameObject.FindGameObjectsWithTag (Tags.Zombie), z => z.GetComponent<ZombieLegacyController> ().Alive);
	
			bool zombieNearBy = false;
			foreach (GameObject z in zombies) {
				float target;
				// In region 1, a safehouse is measured by the nearest of three offset points
				// instead of its own position. This reads quest, which OnMissionStart sets.
				if (zombieTarget.tag == Tags.Safehouse && quest.Region.Number == 1) {
					target = float.MaxValue;
					for (int i=0;i<3;i++) {
						target = Mathf.Min (Vector3.Distance (z.transform.position, safehousePositions[i]), target);
					}
				} 
				else
					target = Vector3.Distance (z.transform.position, zombieTarget.transform.position);
				// One zombie in range is enough, so the scan stops at the first one found.
				if (target <= alertDistance) {
					zombieNearBy = true;
					break;
				}
			}

			SetAlertClip (zombieNearBy);
			if (zombieNearBy) {
				if (!isCoroutineRunning)
					StartCoroutine ("BlinkProximityAlertIcon");
			} else {
				wdtProximityAlert.gameObject.SetActive (false);
				isCoroutineRunning = false;
				StopCoroutine ("BlinkProximityAlertIcon");
			}
		}

		/// <summary>
		/// Play is called only when the source is silent, so calling this every frame does not
		/// restart the clip.
		/// </summary>
		void SetAlertClip (bool isPlay)
		{
			if (!isPlay)
				audioSource.Stop ();
			else if (!audioSource.isPlaying && isPlay)
				audioSource.Play ();
		}

		IEnumerator BlinkProximityAlertIcon ()
		{
			isCoroutineRunning = true;
			wdtProximityAlert.gameObject.SetActive (true);
			wdtProximityAlert.alpha = 1f;
			
			float clipDuration = alertClip.length;
			
			// Each pass fades alpha from 1 to 0 over the clip's length; for example, 0.25 s into a
			// 0.5 s clip, alpha is 0.5. InverseLerp clamps at 1, so the inner loop ends once the
			// clip time has passed, and alpha then resets to 1.
			while (true) {
				float startTime = Time.time;
				float endTime = startTime + clipDuration;
				while (wdtProximityAlert.alpha > 0) {
					float interpolationFactore = Mathf.InverseLerp (startTime, endTime, Time.time);
					wdtProximityAlert.alpha = 1f - interpolationFactore;
					yield return null;
				}
				wdtProximityAlert.alpha = 1f;
			}
		}

		void SetZombieTarget (Mission mission)
		{
			StopCoroutine ("_SetZombieTarget");
			StartCoroutine (_SetZombieTarget (mission));
		}

		IEnumerator _SetZombieTarget (Mission mission)
		{
			yield return new WaitForSeconds (2f);
			if (mission.Type.Equals (MissionType.Bait))
				zombieTarget = GameObject.FindGameObjectWithTag (Tags.Bait);
			else if (mission.Type.Equals (MissionType.Scientist))
				zombieTarget = GameObject.FindGameObjectWithTag (Tags.Scientist);
			else if (mission.Type.Equals (MissionType.SupplyCollector))
				zombieTarget = GameObject.FindGameObjectWithTag (Tags.SupplyCollector);
			else if (mission.Type.Equals (MissionType.Survivor))
				zombieTarget = GameObject.FindGameObjectWithTag (Tags.Survivor);
			else if (mission.Type.Equals (MissionType.Safehouse)) {
				zombieTarget = GameObject.FindGameObjectWithTag (Tags.Safehouse);
				// All three points share a z offset of alertDistance/2 + 1.5 (6.5 for an
				// alertDistance of 10) and sit 2.5 units apart along x.
				safehousePositions[0] = zombieTarget.transform.position + new Vector3(0, 0, alertDistance/2 + 1.5f);
				safehousePositions[1] = zombieTarget.transform.position + new Vector3(2.5f, 0, alertDistance/2 + 1.5f);
				safehousePositions[2] = zombieTarget.transform.position + new Vector3(-2.5f, 0, alertDistance/2 + 1.5f);
			}
			else if (mission.Type.Equals (MissionType.ChasingRefugees))
				zombieTarget = GameObject.FindGameObjectWithTag (Tags.Refugee);
			// A mission type that matches none of these cases keeps the previous zombieTarget.
			isMissionRunning = true;
		}

		void OnDisable ()
		{
			SetAlertClip (false);
			StopAllCoroutines ();
			isMissionRunning = false;
			audioSource.clip = null;

			Messenger.RemoveListener<KillCamOptions> ("KillCamStart", OnKillCamStart);
			Messenger.RemoveListener<MissionStartEventArgs> ("MissionStarted", OnMissionStart);
			Messenger.RemoveListener<MissionEndEventArgs> ("MissionEnded", OnMissionEnd);
		}

		/// <summary>
		/// Stops the blink and the sound, hides the widget through its alpha, and halts checking
		/// until a new target is set.
		/// </summary>
		void OnKillCamStart (KillCamOptions options)
		{
			StopAllCoroutines ();
			SetAlertClip (false);
			wdtProximityAlert.alpha = 0f;
			isMissionRunning = false;
		}

		void OnMissionStart (MissionStartEventArgs e)
		{
			quest = e.Mission;
			audioSource.transform.position = AudioManager.Instance.transform.position;
		}
		void OnMissionEnd (MissionEndEventArgs e)
		{
			SetAlertClip (false);
			audioSource.clip = null;
			isMissionRunning = false;
			quest = null;
		}
	}
}
