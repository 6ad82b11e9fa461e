using UnityEngine;

namespace Cynora.ProjectZ
{
	/// <summary>
	/// The on-screen controls for coarse aiming; the controls introduction shows and hides their
	/// joystick.
	/// </summary>
	public class CoarseControls : MonoBehaviour
	{
		public GameObject joystick;

		public bool ShowJoystick
		{
			get { return joystick.activeSelf; }
			set { joystick.SetActive(value); }
		}
	}
}
