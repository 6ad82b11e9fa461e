using UnityEngine;

namespace Cynora.ProjectZ
{
	/// <summary>
	/// Something zombies go after, such as a human or the safehouse, while it is targetable.
	/// </summary>
	public interface IZombieTargetable
	{
		bool Targetable { get; }

		GameObject TargetObject { get; }
	}
}
