using System;
using System.Collections;
using System.Collections.Generic;
using Cynora.Helpers;

namespace Cynora.ProjectZ
{
    /// <summary>
    /// One region (city) from the regions file: its scenes, default finish messages and series.
    /// The series' mission files are under Data/Regions/&lt;region id&gt;/&lt;series id&gt;/.
    /// </summary>
    public class RegionData
    {
        private Dictionary<string, SceneData> scenes = new Dictionary<string, SceneData>();
        private Dictionary<MissionType, MissionFinishMessage> finishMessages = new Dictionary<MissionType, MissionFinishMessage>();

        /// <summary>
        /// Scenes and finish messages are read before the series, because each mission looks up
        /// its scene while it is built. The contract-killing series comes last: it reads the
        /// hunting series' next mission.
        /// </summary>
        public RegionData(Hashtable data)
        {
            Id = data["id"] as string;
            Number = Convert.ToInt32(data["number"]);
            Name = data["name"] as string;
            IntroText = data["introText"] as string;
            BackgroundImagePath = data["backgroundImagePath"] as string;
            IsReady = Convert.ToBoolean(data["ready"]);
            IsLocked = Convert.ToBoolean(data["locked"]);

            foreach (Hashtable scene in data["scenes"] as ArrayList)
            {
                SceneData sceneData = new SceneData(scene);
                scenes.Add(sceneData.Id, sceneData);
            }
            Hashtable messages = data["finishMessages"] as Hashtable;
            if (messages != null)
            {
                foreach (DictionaryEntry entry in messages)
                {
                    finishMessages.Add(MissionType.GetMissionType(entry.Key as string), MissionFinishMessage.BuildFinishMessage(entry.Value as Hashtable));
                }
            }

            if (data.Contains("tutorialSeries"))
            {
                TutorialSeries = new NormalSeries(data["tutorialSeries"] as Hashtable, this, GetSeriesPath(data["tutorialSeries"] as Hashtable));
            }
            HuntingSeries = new NormalSeries(data["huntingSeries"] as Hashtable, this, GetSeriesPath(data["huntingSeries"] as Hashtable));
            TrophySeries = new NormalSeries(data["trophySeries"] as Hashtable, this, GetSeriesPath(data["trophySeries"] as Hashtable));
            ContractKillingSeries = new ContractKillingSeries(data["contractKillingSeries"] as Hashtable, this, GetSeriesPath(data["contractKillingSeries"] as Hashtable));
        }

        public string Id { get; private set; }

        public int Number { get; private set; }

        /// <summary>
        /// Localization key of the region's name, as are IntroText.
        /// </summary>
        public string Name { get; private set; }

        public string IntroText { get; private set; }

        /// <summary>
        /// Texture in the UI assets bundle.
        /// </summary>
        public string BackgroundImagePath { get; private set; }

        /// <summary>
        /// False while the region's content is not shipped yet ("coming soon").
        /// </summary>
        public bool IsReady { get; private set; }

        /// <summary>
        /// Starts as the data's "locked"; RegionManager clears it for regions the player unlocked.
        /// </summary>
        public bool IsLocked { get; internal set; }

        /// <summary>
        /// Null for a region whose data has no tutorial series.
        /// </summary>
        public NormalSeries TutorialSeries { get; private set; }

        public NormalSeries HuntingSeries { get; private set; }

        public NormalSeries TrophySeries { get; private set; }

        public ContractKillingSeries ContractKillingSeries { get; private set; }

        /// <summary>
        /// An unknown scene id throws KeyNotFoundException.
        /// </summary>
        public SceneData GetScene(string sceneId)
        {
            return scenes[sceneId];
        }

        /// <summary>
        /// The region's messages for this mission type, or the defaults when it has none.
        /// </summary>
        public MissionFinishMessage GetFinishMessage(MissionType missionType)
        {
            MissionFinishMessage message;
            return finishMessages.TryGetValue(missionType, out message) ? message : MissionFinishMessage.DefaultFinishMessage;
        }

        /// <summary>
        /// Number of the last hunting mission won (0 before any): with the next mission being
        /// number 4 it is 3; a completed series gives its highest number.
        /// </summary>
        public uint GetRegionProgression()
        {
            return HuntingSeries.IsCompleted ? HuntingSeries.MaxMissionNumber : HuntingSeries.GetNextMission().Number - 1;
        }

        private string GetSeriesPath(Hashtable seriesData)
        {
            return FileSystemHelper.Combine("Data", "Regions", Id, seriesData["id"] as string) + "/";
        }
    }
}
