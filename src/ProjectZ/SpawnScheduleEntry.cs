/*
 * Timed spawn record: a count of one zombie type at a named location.
 */
namespace Cynora.ProjectZ
{
    class SpawnScheduleEntry
    {
        public float spawnTime;
        public string spawnLocationId;
        public ZombieType zombieType;
        public uint zombieCount;

        public SpawnScheduleEntry()
        {
        }
    }
}
