/*
 * Extends the shared user record with a trophy count, which unlike the base fields can change
 * after construction.
 */
namespace Cynora.ProjectZ.TimedEvents.OnlineArena
{
	public class OnlineArenaUserEventRecord : UserEventRecord
	{
		public OnlineArenaUserEventRecord (string userId, string name, int rank, int tropies) 
			: base(userId, name, rank)
		{
			Tropies = tropies;
		}
		
		public int Tropies { get; set; }
	}
}
