namespace Cynora.ProjectZ.IAP
{
	/// <summary>
	/// The game's keys for Google Play.
	/// </summary>
	public static class AndroidKeys
	{
		/// <summary>
		/// The app's licence key for in-app billing.
		/// </summary>
		public const string LicenseKey = "YOUR_GOOGLE_PLAY_LICENSE_KEY";
	}
}
