using UnityEngine;

namespace Cynora.ProjectZ
{
	/// <summary>
	/// The main screen of an online mode: the city it is played in and its quest panel.
	/// </summary>
	public class UIOnlineModeMainMenuBaseController : MonoBehaviour
	{
		public RegionData city;
		public UIWidget wdtQuestSpecifications;
	}
}
