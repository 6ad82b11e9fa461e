/*
 * Timeline event recording which powerup the player triggered; on serialization it adds a
 * "powerupType" key after the base entries.
 */
using System.Collections;

namespace Cynora.ProjectZ
{
	public class PowerupActivatedSessionEvent : QuestSessionTimelineEvent
	{
		public PowerupActivatedSessionEvent (float time, PowerupType powerup) : base(time)
		{
			Powerup = powerup;
		}
		
		public override QuestSessionEventType EventType {
			get { return QuestSessionEventType.PowerupActivated; }
		}
		
		public PowerupType Powerup { 
			get; 
			protected set; 
		}

		public override void WriteToHashtable (Hashtable hashtable)
		{
			base.WriteToHashtable (hashtable);

			hashtable.Add ("powerupType", GetPowerupTypeString (Powerup));
		}

		/// <summary>
		/// Translates the enum into the names used in the session payload, which differ from the
		/// enum names: FatalArrow becomes "kill-shot" and BulletTime becomes "slow-time". Unlisted
		/// values map to "unknown".
		/// </summary>
		private static string GetPowerupTypeString (PowerupType powerup)
		{
			string powerupTypeString = string.Empty;
			switch (powerup) {				
				case PowerupType.Radar:
					powerupTypeString = "radar";
					break;
				case PowerupType.FatalArrow:
					powerupTypeString = "kill-shot";
					break;
				case PowerupType.BulletTime:
					powerupTypeString = "slow-time";
					break;
				default:
					powerupTypeString = "unknown";
					break;
			}
			return powerupTypeString;
		}
	}
}
