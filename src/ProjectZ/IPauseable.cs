namespace Cynora.ProjectZ
{
	/// <summary>
	/// Something that can be halted and carried on later, such as the ticker or a character.
	/// </summary>
	public interface IPauseable
	{
		void Pause();

		void Resume();
	}
}
