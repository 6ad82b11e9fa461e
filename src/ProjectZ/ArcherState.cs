namespace Cynora.ProjectZ
{
	/// <summary>
	/// What the archer does with the bow, sent with "ArcherStateChanged": drawing while the shoot
	/// button is held, releasing when it is let go, relaxing when a draw is given up.
	/// </summary>
	public enum ArcherState
	{
		DRAWING,
		RELAXING,
		RELEASING
	}
}
