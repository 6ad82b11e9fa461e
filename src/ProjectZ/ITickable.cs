namespace Cynora.ProjectZ
{
	/// <summary>
	/// Registered with the Ticker, which calls Update each frame with the time since registration.
	/// </summary>
	public interface ITickable
	{
		void Update(TickerTime time);
	}
}
