using System.Collections;
using UnityEngine;

namespace Cynora.ProjectZ
{
	/// <summary>
	/// The archer placed at a mission's archer marker: how far it may turn there, the arrows it has
	/// left (a full quiver of the equipped bow to start with), and whether its bow is ready to draw.
	/// </summary>
	public class ArcherController : MonoBehaviour
	{
		private const float READY_BOW_DELAY = 1.0f;

		public int arrowsLeft;

		private ArcherOrientationConfig orientationConfig;

		public bool BowReady { get; private set; }

		/// <summary>
		/// The archer starts with a full quiver of the equipped bow.
		/// </summary>
		void Awake()
		{
			arrowsLeft = Loadout.Instance.CurrentBow.Quiver.Capacity.Current;
		}

		public void SetConfig(ArcherOrientationConfig config)
		{
			orientationConfig = config;
		}

		/// <summary>
		/// The bow gets ready once the mission has been shown for a moment.
		/// </summary>
		public void DelayedReadyBow()
		{
			BowReady = false;
			StartCoroutine(ReadyBow());
		}

		/// <summary>
		/// After arrows were added, the bow is ready again if there is one to shoot.
		/// </summary>
		public void ResetArcher()
		{
			BowReady = arrowsLeft > 0;
		}

		private IEnumerator ReadyBow()
		{
			yield return new WaitForSeconds(READY_BOW_DELAY);
			BowReady = arrowsLeft > 0;
		}
	}
}
