using UnityEngine;

namespace Cynora.ProjectZ
{
	/// <summary>
	/// UI city hint.
	/// Purpose of this script is to set cityId.
	/// </summary>
	public class UICityHint : MonoBehaviour {

		/// <summary>
		/// Holds a city identifier set per object; this class has no behaviour of its own.
		/// </summary>
		public string cityId;


	}
}
