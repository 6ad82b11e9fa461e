using UnityEngine;

namespace Cynora.Behaviours
{
	/// <summary>
	/// The common base of the game's character behaviours.
	/// </summary>
	public abstract class EnhancedMonoBehaviour : MonoBehaviour
	{
	}
}
