/*
 * Keeps a HUD label in step with the archer's remaining arrows: on MissionStarted it finds the
 * ArcherController in the scene and shows its arrowsLeft.
 */
using UnityEngine;

namespace Cynora.ProjectZ
{
	public class UIHUDScreenArrowCountController : MonoBehaviour
	{
		public UILabel lbArrowCount;
		
		private ArcherController archerController;
		private int totalArrowCount = 0;
		
		void Start () 
		{
			Messenger.AddListener <MissionStartEventArgs> ("MissionStarted", OnMissionStart);
			Messenger.AddListener ("ArrowReleased", OnArrowRelease);
		}

		void SetArrowCount (string text)
		{
			lbArrowCount.text = text;
		}
		
		void OnMissionStart (MissionStartEventArgs e)
		{
			archerController = FindObjectOfType (typeof (ArcherController)) as ArcherController;
			totalArrowCount = archerController.arrowsLeft;
			SetArrowCount (totalArrowCount.ToString ());
		}

		/// <summary>
		/// Re-reads the live arrowsLeft on each ArrowReleased event instead of counting down
		/// totalArrowCount.
		/// </summary>
		void OnArrowRelease ()
		{
			SetArrowCount (archerController.arrowsLeft.ToString ());
		}
		
		void OnArrowPurchase (uint amount, uint goldSpent)
		{
			SetArrowCount (archerController.arrowsLeft.ToString ());
		}
	}
}
