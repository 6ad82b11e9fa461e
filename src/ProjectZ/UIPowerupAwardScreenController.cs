/*
 * Awards three of each powerup type every time the screen is enabled. It also spawns the explosion
 * effect at a fixed position and plays a sound after 0.6 seconds. The claim button hides the
 * screen and continues the quest screen's chat flow.
 */
using System.Collections;
using UnityEngine;

namespace Cynora.ProjectZ
{
	public class UIPowerupAwardScreenController : MonoBehaviour 
	{
		public GameObject holyExplosionEffect;
		public AudioClip sfxClip;
		private GameObject explosionEffect; 

		#region GameObject
		private void OnEnable() 
		{
			PowerupsInventory.Instance.AddBulletTime(3);
			PowerupsInventory.Instance.AddFatal(3);
			PowerupsInventory.Instance.AddRadar(3);
			// A new effect is created on every enable, and the field keeps only the latest one.
			explosionEffect = (GameObject)Instantiate(holyExplosionEffect);
			explosionEffect.transform .position = new Vector3(0.03722119f, -0.11f, 1.78356f);
			StartCoroutine(PlayAudioClip());
		}
		#endregion

		private IEnumerator PlayAudioClip()
		{
			yield return new WaitForSeconds(0.6f);
			AudioSource.PlayClipAtPoint(sfxClip, Vector3.zero);
		}

		#region Button handling logic

		private void OnClaimRewardScreenController()
		{
			this.gameObject.SetActive(false);
			UIRootController.Instance.panLevelSelectionScreen.GetComponent<UIQuestScreenController>().OnBtnChatScreenNextPress();
		}
		#endregion
	}
}
