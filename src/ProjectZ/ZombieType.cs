/*
 * Fixed set of zombie types keyed by string id; the static constructor creates all five. Each
 * instance registers itself through the private constructor into a dictionary for id lookup and a
 * list that keeps creation order. Register creates both collections on first use because it runs
 * during static initialization.
 */
using System.Collections.Generic;

namespace Cynora.ProjectZ
{
    public class ZombieType
    {
        public readonly string Id;

        public static readonly ZombieType PlumberZombie;
        public static readonly ZombieType RunningPlumberZombie;
        public static readonly ZombieType FatMaleZombie;
        public static readonly ZombieType FatFemaleZombie;
        public static readonly ZombieType SprinterMaleZombie;

        private static Dictionary<string, ZombieType> zombieTypes;
        private static List<ZombieType> zombieTypesListCache;

        private ZombieType(string id)
        {
            this.Id = id;
            Register(this);
        }

        static ZombieType()
        {
            PlumberZombie = new ZombieType("plumber-zombie");
            RunningPlumberZombie = new ZombieType("running-plumber-zombie");
            FatMaleZombie = new ZombieType("fat-male-zombie");
            FatFemaleZombie = new ZombieType("fat-female-zombie");
            SprinterMaleZombie = new ZombieType("sprinter-male-zombie");
        }

        /// <summary>
        /// Throws KeyNotFoundException for an id outside the five registered, for example a
        /// misspelled id in mission data.
        /// </summary>
        public static ZombieType GetZombieType(string id)
        {
            return zombieTypes[id];
        }

        public static List<ZombieType> GetAllZombieTypes()
        {
            return zombieTypesListCache;
        }

        private static void Register(ZombieType zombieType)
        {
            // Adding a second type with an id already in use would make Dictionary.Add throw
            // during static initialization.
            if (zombieTypes == null)
                zombieTypes = new Dictionary<string,ZombieType>();

            if (zombieTypesListCache == null)
                zombieTypesListCache = new List<ZombieType>();

            zombieTypes.Add(zombieType.Id, zombieType);
            zombieTypesListCache.Add(zombieType);
        }
    }
}
