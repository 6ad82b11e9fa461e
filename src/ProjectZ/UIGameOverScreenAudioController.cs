/*
 * Plays the mission success or failure clip through the shared AudioManager when a MissionEnded
 * message arrives, and resets the AudioManager's AudioSource to full volume each time this object
 * is enabled. The listener is added once, in Awake.
 */
using UnityEngine;

namespace Cynora.ProjectZ
{
	public class UIGameOverScreenAudioController : MonoBehaviour
	{
		public AudioClip audioMainUI;
		public AudioClip audioMissionSuccess;
		public AudioClip audioMissionFailure;
		
		void Awake ()
		{
			Messenger.AddListener <MissionEndEventArgs> ("MissionEnded", OnMissionEnd);
		}
			
		void OnEnable ()
		{
			AudioManager.Instance.GetComponent<AudioSource>().volume =1.0f;
		}
	
		void OnMissionEnd (MissionEndEventArgs e)
		{
			// Play "mission complete" or "mission fail" sound when gameover screen displays
			if (e.MissionSuccess) 
			{
				AudioManager.Instance.PlayClip(audioMissionSuccess);
			}
			else
			{
				AudioManager.Instance.PlayClip(audioMissionFailure);
			}
		}
	}
}
