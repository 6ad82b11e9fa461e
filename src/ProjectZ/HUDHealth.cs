using UnityEngine;

namespace Cynora.ProjectZ
{
	/// <summary>
	/// A floating health bar over a zombie that was hit: its bar shows the health left as a share
	/// of the full health, for a while.
	/// </summary>
	public class HUDHealth : MonoBehaviour
	{
		public UISprite sprtHealthBar;

		/// <summary>
		/// Shows current out of max, e.g. 1 of 4 as a quarter bar, for duration seconds.
		/// </summary>
		public void Add(float max, float current, float duration)
		{
			sprtHealthBar.fillAmount = max > 0f ? Mathf.Clamp01(current / max) : 0f;
			sprtHealthBar.gameObject.SetActive(true);
			Invoke("Hide", duration);
		}

		private void Hide()
		{
			sprtHealthBar.gameObject.SetActive(false);
		}
	}
}
