/*
 * Lazily created singleton. On first access it loads each region's character-prefab mapping JSON
 * from Resources into a dictionary keyed by region id. Each Get...Factory call builds a new
 * factory object, and every one of them receives that same loaded dictionary, so mapping data is
 * read once and shared.
 */
using System.Collections;
using System.Collections.Generic;
using Cynora.Helpers;
using Cynora.Utils;
using UnityEngine;

namespace Cynora.ProjectZ
{
    /// <summary>
    /// Factory for instantiable GameObject prefabs.
    /// </summary>
    /// <remarks>
    /// This class is responsible for instantiating the prefab that is most
    /// appropriate given the circumstances (i.e. level, quest, character, etc.).
    /// </remarks>
    public class CharacterFactories
    {
        /// <summary>
        /// The outer key is the region id. The inner dictionary is that region's decoded JSON
        /// object; BaitFactory indexes it by character type id.
        /// </summary>
        IDictionary<string, IDictionary<string, object>> characterPrefabsData
            = new Dictionary<string, IDictionary<string, object>>();

        CharacterFactories()
        {
            PopulatePrefabsData();
        }

        static CharacterFactories instance = null;
        public static CharacterFactories Instance
        {
            get
            {
                // The first access triggers PopulatePrefabsData, which reads every region's file
                // at that moment.
                if (instance == null)
                {
                    instance = new CharacterFactories();
                }
                return instance;
            }
        }

        void PopulatePrefabsData()
        {
            foreach (RegionData region in RegionManager.Instance.GetAllRegions())
            {
                string filePath = GetMappingsFilePath(region);
                // Every region needs a mapping TextAsset under Resources. A missing one makes Load
                // return null, and the .text access then throws.
                string jsonData = Resources.Load<TextAsset>(filePath).text;
                IDictionary<string, object> data = DictionaryUtils.HashtableToObjectDictionary(MiniJSON.jsonDecode(jsonData) as Hashtable);
                // Assigning by index means a repeated region id keeps only the last file read.
                characterPrefabsData[region.Id] = data;
            }
        }

        public SupplyCollectorFactory GetSupplyCollectorFactory()
        {
            return new SupplyCollectorFactory(characterPrefabsData);
        }

        public ScientistFactory GetScientistFactory()
        {
            return new ScientistFactory(characterPrefabsData);
        }

        public BaitFactory GetBaitFactory()
        {
            return new BaitFactory(characterPrefabsData);
        }

        public SurvivorFactory GetSurvivorFactory()
        {
            return new SurvivorFactory(characterPrefabsData);
        }

        public RefugeeFactory GetRefugeeFactory()
        {
            return new RefugeeFactory(characterPrefabsData);
        }

        static string GetMappingsFilePath(RegionData region)
        {
            // Example: region number 3 gives "city-3-character-prefab-mappings", with no
            // extension, as Resources.Load expects.
            string fileName = string.Format("city-{0}-character-prefab-mappings", region.Number);
            string filePath = string.Format(FileSystemHelper.Combine("Data", "PrefabMappings", "Characters", fileName));
            return filePath;
        }
    }
}
