using System.Collections;

namespace Cynora.ProjectZ
{
    /// <summary>
    /// One of a region's mission scenes: the scene name loaded from the region's asset bundle and
    /// the series icons (UI asset bundle textures) shown for missions played in it.
    /// </summary>
    public class SceneData
    {
        public SceneData(Hashtable data)
        {
            Id = data["id"] as string;
            Name = data["name"] as string;
            HuntingSeriesIconPath = data["huntingSeriesIconPath"] as string;
            ContractKillingSeriesIconPath = data["contractKillingSeriesIconPath"] as string;
            TrophySeriesIconPath = data["trophySeriesIconPath"] as string;
        }

        public string Id { get; private set; }

        public string Name { get; private set; }

        public string HuntingSeriesIconPath { get; private set; }

        public string ContractKillingSeriesIconPath { get; private set; }

        public string TrophySeriesIconPath { get; private set; }
    }
}
