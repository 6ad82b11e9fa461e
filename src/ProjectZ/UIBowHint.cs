using UnityEngine;

namespace Cynora.ProjectZ
{
	/// <summary>
	/// Marks a bow button in the shop's list with the bow's id and its model picture.
	/// </summary>
	public class UIBowHint : MonoBehaviour
	{
		public string Id;
		public Texture txrModel;
	}
}
