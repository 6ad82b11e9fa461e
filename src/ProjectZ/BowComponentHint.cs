using UnityEngine;

namespace Cynora.ProjectZ
{
	/// <summary>
	/// Marks an upgrade screen button with the id of the bow component it stands for.
	/// </summary>
	public class BowComponentHint : MonoBehaviour
	{
		public string bowComponentId;
	}
}
