using UnityEngine;

namespace Cynora.ProjectZ
{
	/// <summary>
	/// Scrolls a texture (such as rain streaks) at scrollSpeed per second while not paused.
	/// </summary>
	public class UVAnimation : MonoBehaviour
	{
		public float scrollSpeed;

		private float offset;
		private bool paused;

		public void Pause()
		{
			paused = true;
		}

		public void Resume()
		{
			paused = false;
		}

		void Update()
		{
			if (!paused)
			{
				offset = (offset + scrollSpeed * Time.deltaTime) % 1.0f;
			}
		}
	}
}
