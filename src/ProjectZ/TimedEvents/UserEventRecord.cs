/*
 * Common base for per-user event records, holding an id, name and rank that are fixed once
 * constructed.
 */
namespace Cynora.ProjectZ.TimedEvents
{
	public abstract class UserEventRecord
	{
		public UserEventRecord (string userId, string name, int rank)
		{
			UserId = userId;
			Name = name;
			Rank = rank;
		}

		public string UserId { get; private set; }
		public string Name { get; private set; }
		public int Rank { get; private set; }
	}
}
