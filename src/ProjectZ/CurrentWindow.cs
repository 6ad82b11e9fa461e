namespace Cynora.ProjectZ
{
	/// <summary>
	/// The screen a bow entry belongs to: the weapon shop or the weapon swap screen.
	/// </summary>
	public enum CurrentWindow
	{
		WeaponShopWindow,
		WeaponSwapWindow
	}
}
