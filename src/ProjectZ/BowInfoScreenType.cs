namespace Cynora.ProjectZ
{
	/// <summary>
	/// What the bow screen lists: the shop's bows, the owned ones, or one bow shown alone.
	/// </summary>
	public enum BowInfoScreenType
	{
		Shop,
		Inventory,
		ShowCase
	}
}
