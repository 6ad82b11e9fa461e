using UnityEngine;
using Cynora.ProjectZ;

namespace Cynora.Assets.Behaviours
{
	/// <summary>
	/// Sits on a scene's archer marker and holds how far the archer placed there may turn.
	/// </summary>
	public class ArcherConfig : MonoBehaviour
	{
		public ArcherOrientationConfig orientationConfig;
	}
}
