/*
 * Counts repeated failures of the same mission and, on every third one, picks a powerup to suggest
 * from how the run was lost. The MissionEnded message drives OnMissionEnd, which first updates the
 * persisted trackers and then, when the count is a multiple of three, chooses a powerup and marks
 * it as a tip when it is owned or a purchase when it is not. The failure count and last failed
 * mission id are read from the persistent store once and cached, while the last suggested powerup
 * is read from the store on every access. Every write is saved at once, but IsSuggestionAvailable
 * lives only in memory.
 */
using Cynora.Behaviours;
using Cynora.Persistence;

namespace Cynora.ProjectZ
{
  public class PowerupSuggestionsManager : UnityPersistentSingleton<PowerupSuggestionsManager>
  {
    /// <summary>
    /// Keys in the persistent store; changing any of them loses the values saved under the old key.
    /// </summary>
    private const string COUNTER_KEY = "PoweupSuggestionsManager.MissionFailureCounter";
    private const string LAST_FAILED_MISSION_ID_KEY = "PowerupSuggestionsManager.LastFailedMissionId";
    private const string LAST_SUGGESTED_POWERUP_KEY = "PowerupSuggestionsManager.LastSuggestedPowerup";

    /// <summary>
    /// -1 means not yet loaded from the store; stored counts are zero or positive, so -1 never
    /// clashes with a real count.
    /// </summary>
    private int missionFailureCounter = -1;
    /// <summary>
    /// Null means not yet loaded from the store.
    /// </summary>
    private string lastFailedMissionId;

    protected override void Awake()
    {
      base.Awake();
      // Starts as None on each launch, even though the last suggested powerup survives in the
      // store.
      IsSuggestionAvailable = SuggestionType.None;

      Messenger.AddListener<MissionEndEventArgs>("MissionEnded", OnMissionEnd);
    }

    /**********************************************
     * Properties
     *********************************************/
    public SuggestionType IsSuggestionAvailable { get; private set; }

    /// <summary>
    /// Loaded once and written through on every set, so MissionFailureCounter++ reads the cached
    /// value and then saves the new one.
    /// </summary>
    private int MissionFailureCounter
    {
      get
      {
        if (missionFailureCounter == -1)
        {
          IPersistentStore persistentStore = PersistentStoreFactory.GetPersistentStore();
          missionFailureCounter = persistentStore.GetInt(COUNTER_KEY, 0);
        }

        return missionFailureCounter;
      }

      set
      {
        missionFailureCounter = value;

        IPersistentStore persistentStore = PersistentStoreFactory.GetPersistentStore();
        persistentStore.SetInt(COUNTER_KEY, missionFailureCounter);
        persistentStore.Save();
      }
    }

    private string LastFailedMissionId
    {
      get
      {
        if (lastFailedMissionId == null)
        {
          IPersistentStore persistentStore = PersistentStoreFactory.GetPersistentStore();
          lastFailedMissionId = persistentStore.GetString(LAST_FAILED_MISSION_ID_KEY, string.Empty);
        }

        return lastFailedMissionId;
      }

      set
      {
        lastFailedMissionId = value;

        IPersistentStore persistentStore = PersistentStoreFactory.GetPersistentStore();
        persistentStore.SetString(LAST_FAILED_MISSION_ID_KEY, lastFailedMissionId);
        persistentStore.Save();
      }
    }

    /// <summary>
    /// Stores -1 for no suggestion and casts other values back to the enum, so a null set here
    /// reads back as null.
    /// </summary>
    private PowerupType? LastSuggestedPowerup
    {
      get
      {
        IPersistentStore persistentStore = PersistentStoreFactory.GetPersistentStore();
        int powerupValue = persistentStore.GetInt(LAST_SUGGESTED_POWERUP_KEY, -1);
        return powerupValue == -1 ? (PowerupType?)null : (PowerupType)powerupValue;
      }

      set
      {
        IPersistentStore persistentStore = PersistentStoreFactory.GetPersistentStore();
        int powerupValue = value.HasValue ? (int)value.Value : -1;
        persistentStore.SetInt(LAST_SUGGESTED_POWERUP_KEY, powerupValue);
        persistentStore.Save();
      }
    }

    /**********************************************
     * Public Methods
     *********************************************/
    public PowerupType? GetSuggestedPowerup()
    {
      // Returns null until a suggestion is made in this session or after ClearSuggestion, even
      // when a powerup is still stored.
      if (IsSuggestionAvailable == SuggestionType.None)
      {
        return null;
      }

      return LastSuggestedPowerup;
    }

    public void ClearSuggestion()
    {
      // Only hides the suggestion; the stored powerup stays and is still used by the repeat check
      // in SuggestPowerup.
      IsSuggestionAvailable = SuggestionType.None;
    }

    /**********************************************
     * Private Methods
     *********************************************/
    private void OnMissionEnd(MissionEndEventArgs e)
    {
      // The trackers must be updated before ShouldShowSuggestion reads the counter.
      UpdateMissionSuccessTrackers(e);

      if (ShouldShowSuggestion(e))
      {
        // highest chance that the player died to fast zombie -> bullettime
        // not dead, zombies damaged -> arrow
        // not dead, not zombied damaged, player missed -> radar 
        PowerupType powerupToSuggest = SuggestPowerup(e);

        // Tip when the player already owns the powerup, Purchase otherwise.
        IsSuggestionAvailable = PowerupsInventory.Instance.Has(powerupToSuggest) ? SuggestionType.Tip : SuggestionType.Purchase;
        LastSuggestedPowerup = powerupToSuggest;
      }
    }

    /// <summary>
    /// Example: failing mission A stores A with count 1, two more failures of A give 2 and 3 (a
    /// suggestion), then failing B stores B, resets the count to 1 and clears the last suggestion.
    /// A success clears all three values. An unsuccessful end with FailureReason.None leaves them
    /// all unchanged.
    /// </summary>
    private void UpdateMissionSuccessTrackers(MissionEndEventArgs e)
    {
      string previousFailedMission = LastFailedMissionId;
      string currentFailedMission = e.Mission.Id;

      // if mission ended with success, reset the counter tracker
      if (e.MissionSuccess)
      {
        LastFailedMissionId = string.Empty;
        MissionFailureCounter = 0;
        LastSuggestedPowerup = null;
      }

      // if mission ended with a failure
      else if (e.FailureReason != FailureReason.None)
      {
        // that is same as last failure, increment counter
        if (currentFailedMission.Equals(previousFailedMission))
        {
          MissionFailureCounter++;
        }

        // that is different from last failure, reset counter
        else
        {
          LastFailedMissionId = currentFailedMission;
          MissionFailureCounter = 1;
          LastSuggestedPowerup = null;
        }
      }
    }

    private bool ShouldShowSuggestion(MissionEndEventArgs e)
    {
      // suggest after every third unnsucessful attempt
      return MissionFailureCounter > 0 && MissionFailureCounter % 3 == 0;
    }

    private PowerupType SuggestPowerup(MissionEndEventArgs e)
    {
      // The first choice depends on how the run ended: death to a fast zombie, damaged survivors,
      // or neither.
      QuestEndStats endStats = e.QuestEndStats;
      PowerupType powerupToSuggest;

      // if player was killed by fast zombie, suggest bullet time since player can see the zombie coming towards them
      if (KilledByFastZombie(endStats))
      {
        powerupToSuggest = PowerupType.BulletTime;
      }

      // if zombies are left that are damaged, suggest fatal arrow
      // if zombies left but not damaged, suggest radar
      else
      {
        powerupToSuggest = DamagedZombiesLeft(endStats) ? PowerupType.FatalArrow : PowerupType.Radar;
      }

      // if the suggestion was already given previously
      if (LastSuggestedPowerup.HasValue && LastSuggestedPowerup == powerupToSuggest && UsedPowerup(endStats, powerupToSuggest))
      {
        // if suggesting bullet time again, give radar instead
        if (powerupToSuggest == PowerupType.BulletTime)
        {
          powerupToSuggest = PowerupType.Radar;
        }
        // if suggesting previously fatal arrow suggested again
        else if (powerupToSuggest == PowerupType.FatalArrow)
        {
          powerupToSuggest = KilledByFastZombie(endStats) ? PowerupType.BulletTime : PowerupType.Radar;
        }
        // if suggesting radar again
        else if (powerupToSuggest == PowerupType.Radar)
        {
          if (KilledByFastZombie(endStats))
          {
            powerupToSuggest = PowerupType.BulletTime;
          }
          else if (DamagedZombiesLeft(endStats))
          {
            powerupToSuggest = PowerupType.FatalArrow;
          }
        }
      }

      return powerupToSuggest;
    }

    /// <summary>
    /// KillingZombie is null when no zombie killed the player; only the two listed zombie types
    /// count as fast.
    /// </summary>
    private static bool KilledByFastZombie(QuestEndStats endStats)
    {
      QuestEndZombieStats killingZombieStats = endStats.KillingZombie;
      return killingZombieStats != null && (killingZombieStats.ZombieType.Equals(ZombieType.SprinterMaleZombie) || killingZombieStats.ZombieType.Equals(ZombieType.FatFemaleZombie));
    }

    private static bool UsedPowerup(QuestEndStats endStats, PowerupType powerup)
    {
      return endStats.PowerupsUsed.Contains(powerup);
    }

    /// <summary>
    /// Find returns null when no surviving zombie is damaged, including on an empty list, which
    /// gives false.
    /// </summary>
    private static bool DamagedZombiesLeft(QuestEndStats endStats)
    {
      return endStats.SurvivingZombies.Find((zs) => zs.Damaged) != null;
    }
  }
}
