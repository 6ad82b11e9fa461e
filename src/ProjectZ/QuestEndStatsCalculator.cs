/*
 * Collects end-of-quest statistics. From Begin until Stop it listens to messenger events and to
 * the outcome analyser's QuestFailed event, counting kills, headshots and arrow refills and noting
 * which powerups were used. If the quest fails through a zombie attack, it also snapshots the
 * attacking zombie. Stop records every zombie still alive, packs everything into a QuestEndStats
 * object and unregisters all handlers. Counters are reset only in the constructor, so each quest
 * needs a new calculator; QuestEndStats stays null until Stop runs.
 */
using System.Collections.Generic;
using Cynora.ProjectZ;
using UnityEngine;

namespace Cynora.ProjectZ
{
    /// <summary>
    /// Snapshot of one zombie's type, health and damaged flag, used for both survivors and the
    /// killer.
    /// </summary>
    public class QuestEndZombieStats
    {
        public ZombieType ZombieType { get; set; }
        public float Health { get; set; }
        public bool Damaged { get; set; }
    }

    public class QuestEndStats
    {
        public QuestEndStats(uint zombiesKilledCount, 
                             uint zombieHeadshotCount, 
                             uint arrowsRefills, 
                             HashSet<PowerupType> powerupsUsed, 
                             List<QuestEndZombieStats> survivingZombies, 
                             QuestEndZombieStats killingZombie){
            SurvivingZombies = new List<QuestEndZombieStats>();
            PowerupsUsed = new HashSet<PowerupType>();
            // The result keeps the calculator's own list and set, not copies of them.
            SurvivingZombies = survivingZombies;
            PowerupsUsed = powerupsUsed;
            KillingZombie = killingZombie;
            ZombiesKilledCount = zombiesKilledCount;
            ZombieHeadshotCount = zombieHeadshotCount;
            ArrowRefills = arrowsRefills;
        }
        
        public List<QuestEndZombieStats> SurvivingZombies { get; private set; }
        public QuestEndZombieStats KillingZombie { get; private set; }
        public HashSet<PowerupType> PowerupsUsed { get; private set; }
        public uint ZombiesKilledCount { get; private set; }
        public uint ZombieHeadshotCount { get; private set; }
        public uint ArrowRefills { get; private set; }
    }

    public class QuestEndStatsCalculator
    {
        private uint zombiesKilledCount;
        private uint zombieHeadshotCount;
        private uint arrowsRefills;
        private HashSet<PowerupType> powerupsUsed;
        private List<QuestEndZombieStats> survivingZombies;
        private QuestEndZombieStats killingZombie;
        private AbstractQuestOutcomeAnalyser questAnalyser;        
        
        public QuestEndStatsCalculator(AbstractQuestOutcomeAnalyser questAnalyser){
            // Counters and collections are initialised here only; Begin and Stop never clear them.
            Init();
            this.questAnalyser = questAnalyser;
        }
        
        public QuestEndStats QuestEndStats { get; private set; }

        public void Begin ()
        {
            // Begin must be paired with Stop, which is the only place the handlers are removed.
            RegisterForCallbacks();
        }

        public void Stop ()
        {
            // Alive zombies must be gathered before the result is built, so the survivor list is
            // already filled when it is handed over.
            StoreAliveZombies();
            QuestEndStats = new QuestEndStats(zombiesKilledCount, 
                                         zombieHeadshotCount, 
                                         arrowsRefills, 
                                         powerupsUsed, 
                                         survivingZombies, 
                                         killingZombie);
            // Handlers are removed after the snapshot, so events raised later do not change the
            // counts.
            DeregisterForCallbacks();
        }

        private void Init (){
            zombiesKilledCount = 0;
            zombieHeadshotCount = 0;
            arrowsRefills = 0;
            survivingZombies = new List<QuestEndZombieStats>();
            powerupsUsed = new HashSet<PowerupType>();
        }

        private void RegisterForCallbacks ()
        {
            Messenger.AddListener<GameObject, ZombieType, ZombiePart>("ZombieDead", OnZombieKilled);
            Messenger.AddListener("RadarActivated", OnRadarActivated);
            Messenger.AddListener("FatalArrowActivated", OnFatalActivated);
            Messenger.AddListener<BulletTimeConfig>("BulletTimeActivated", OnBulletTimeActivated);
            Messenger.AddListener("ArrowsRefilled", OnArrowsRefilled);
            
            questAnalyser.QuestFailed += HandleQuestOutcomeFailure;
        }
        
        private void DeregisterForCallbacks ()
        {
            Messenger.RemoveListener<GameObject, ZombieType, ZombiePart>("ZombieDead", OnZombieKilled);
            Messenger.RemoveListener("RadarActivated", OnRadarActivated);
            Messenger.RemoveListener("FatalArrowActivated", OnFatalActivated);
            Messenger.RemoveListener<BulletTimeConfig>("BulletTimeActivated", OnBulletTimeActivated);
            Messenger.RemoveListener("ArrowsRefilled", OnArrowsRefilled);
            
            questAnalyser.QuestFailed -= HandleQuestOutcomeFailure;
        }

        private void OnZombieKilled (GameObject zombie, ZombieType zombieType, ZombiePart zombiePart)
        {
            // Every death is counted, headshots included. Example: three kills, one of them to the
            // head, give 3 kills and 1 headshot.
            zombiesKilledCount++;
           
            // If the zombie was killed from a headshot...
            if (zombiePart == ZombiePart.Head)
                zombieHeadshotCount++;
        }

        private void OnRadarActivated ()
        {
            // Powerups go into a set, so using the same powerup several times records it once.
            powerupsUsed.Add(PowerupType.Radar);
        }
        
        private void OnFatalActivated ()
        {
            powerupsUsed.Add(PowerupType.FatalArrow);
        }
        
        private void OnBulletTimeActivated (BulletTimeConfig bulletTimeConfig)
        {
            powerupsUsed.Add(PowerupType.BulletTime);
        }

        private void OnArrowsRefilled ()
        {
            arrowsRefills++;
        }

        private void StoreAliveZombies ()
        {
            // Uses the pool's alive zombies at the moment Stop is called.
            foreach (GameObject zombieObj in ZombiePoolManager.Instance.AliveZombies)
            {
                QuestEndZombieStats surivingZombie = ExtractSurvivingZombieInfo(zombieObj);
                survivingZombies.Add(surivingZombie);
            }
        }

        private void HandleQuestOutcomeFailure (TargetDeathEventArgs e)
        {
            // Only a death by a zombie records the attacker. Other reasons leave killingZombie null.
            if (e.DeathReason == TargetDeathReason.KilledByZombie)
                killingZombie = ExtractSurvivingZombieInfo(e.Attacker);
        }

        /// <summary>
        /// The object must carry a ZombieLegacyController; its type, health and damaged flag are
        /// copied into a new snapshot.
        /// </summary>
        private QuestEndZombieStats ExtractSurvivingZombieInfo (GameObject zombieObj)
        {
            QuestEndZombieStats stats = new QuestEndZombieStats();
            ZombieLegacyController zombieLegacyController = zombieObj.GetComponent<ZombieLegacyController>();
            stats.ZombieType = zombieLegacyController.ZombieType;
            stats.Health = zombieLegacyController.Health;
            stats.Damaged = zombieLegacyController.Damaged;
            return stats;
        }
    }
}
