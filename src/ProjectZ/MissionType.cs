/*
 * Fixed set of mission types, each identified by a string id. The static constructor creates the
 * six instances, and each instance's constructor registers it into an id lookup and an ordered
 * list, both created on first registration. GetMissionType resolves the ids read from mission
 * JSON.
 */
using System.Collections.Generic;

namespace Cynora.ProjectZ
{
    public class MissionType
    {
        public static MissionType Bait;
        public static MissionType Safehouse;
        public static MissionType Scientist;
        public static MissionType Survivor;
        public static MissionType SupplyCollector;
        public static MissionType ChasingRefugees;

        static MissionType()
        {
            Bait = new MissionType("bait");
            Safehouse = new MissionType("safehouse");
            Scientist = new MissionType("scientist");
            Survivor = new MissionType("survivor");
            SupplyCollector = new MissionType("supply-collector");
            ChasingRefugees = new MissionType("chasing-refugees");
        }

        private MissionType(string id)
        {
            Id = id;
            Register(this);
        }

        private static Dictionary<string, MissionType> missionTypes;

        private static List<MissionType> missionTypesListCache;

        public string Id { get; private set; }

        public static MissionType GetMissionType(string id)
        {
            // Throws KeyNotFoundException for an unregistered id.
            return missionTypes[id];
        }

        public static List<MissionType> GetAllMissionTypes()
        {
            // Returns the shared list itself, in creation order.
            return missionTypesListCache;
        }

        private static void Register(MissionType missionType)
        {
            if (missionTypes == null)
            {
                missionTypes = new Dictionary<string, MissionType>();
            }
            // Add throws on a duplicate id, so two types cannot share one.
            missionTypes.Add(missionType.Id, missionType);
            if (missionTypesListCache == null)
            {
                missionTypesListCache = new List<MissionType>();
            }
            missionTypesListCache.Add(missionType);
        }
    }
}
