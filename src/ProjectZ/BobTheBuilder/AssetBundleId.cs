/*
 * Fixed set of asset bundle identifiers. Each static field builds an instance from its string ID,
 * and the constructor registers that instance in a static dictionary and a list, so IDs can be
 * looked up by string or listed in declaration order.
 */
using System.Collections.Generic;

namespace Cynora.ProjectZ.BobTheBuilder {
	public class AssetBundleId {
		// Config values must match server side entries

		// General Assets

		#region General Assets
		public static  readonly AssetBundleId Weapons = new AssetBundleId("abl_weapons");
		public static  readonly AssetBundleId Zombies = new AssetBundleId("abl_zombies");
		public static readonly AssetBundleId Characters = new AssetBundleId("abl_characters");
		public static readonly AssetBundleId Props = new AssetBundleId("abl_props");
		public static readonly AssetBundleId UIScenes = new AssetBundleId("abl_ui_scenes");
		public static readonly AssetBundleId UIAssets = new AssetBundleId("abl_ui_assets");	
		#endregion

		// City 1

		#region City 1

		public static readonly AssetBundleId City1Bait = new AssetBundleId("abl_city1_bait_scene");
		public static readonly AssetBundleId City1Survivor = new AssetBundleId("abl_city1_survivor_scene");
		public static readonly AssetBundleId City1SupplyCollector = new AssetBundleId("abl_city1_supply_collector_scene");
		public static readonly AssetBundleId City1SampleCollector = new AssetBundleId("abl_city1_sample_collector_scene");
		public static readonly AssetBundleId City1Safehouse = new AssetBundleId("abl_city1_safehouse_scene");
		
		#endregion

		// City 2

		#region City 2
		
		public static  readonly AssetBundleId City2Burger = new AssetBundleId("abl_city2_burger_scene");
		public static readonly AssetBundleId City2ComputerShop = new AssetBundleId("abl_city2_computer_shop_scene");
		public static readonly AssetBundleId City2Container = new AssetBundleId("abl_city2_container_scene");
		public static readonly AssetBundleId City2CrossRoads = new AssetBundleId("abl_city2_cross_roads_scene");
		public static readonly AssetBundleId City2Hotel = new AssetBundleId("abl_city2_hotel_scene");
		
		#endregion

		// City 3

		#region City 3
		
		public static readonly AssetBundleId City3BuildingTrio = new AssetBundleId("abl_city3_building_trio_scene");
		public static readonly AssetBundleId City3CargoPort = new AssetBundleId("abl_city3_cargo_port_scene");
		public static readonly AssetBundleId City3Slum = new AssetBundleId("abl_city3_slum_scene");
		public static readonly AssetBundleId City3SlumDock = new AssetBundleId("abl_city3_slum_dock_scene");
		public static readonly AssetBundleId City3Warehouse = new AssetBundleId("abl_city3_warehouse_scene");	
		
		#endregion

		// City 4

		#region City 4
		
		public static readonly AssetBundleId City4Env1 = new AssetBundleId("abl_city4_env1_scene");	
		
		#endregion

		// Assets

		#region Assets
		
        static Dictionary<string, AssetBundleId> assetBundleIdsMapCache;
		/// <summary>
		/// These caches must keep no initializer. Static initializers run in textual order, so an
		/// initializer here would run after the fields above and wipe out everything they
		/// registered. Register creates the caches lazily instead.
		/// </summary>
		static List<AssetBundleId> assetBundleIdsListCache;
				
		public readonly string Id;
		
		/// <summary>
		/// The constructor is protected, so new IDs come only from this class or a subclass, and
		/// every instance registers itself.
		/// </summary>
		protected AssetBundleId (string id) {
			Id = id;
			Register(this);
		}
		
		public static AssetBundleId GetAssetBundleId(string id) {
            // An unknown string throws KeyNotFoundException rather than returning null.
            return assetBundleIdsMapCache[id];
        }
		
		public static IEnumerable<AssetBundleId> GetAllAssetBundleIds() {
			// Callers get a read-only view, so they cannot change the registry.
			return assetBundleIdsListCache.AsReadOnly();
		}
		
		private static void Register(AssetBundleId zombieType) {
			if (assetBundleIdsMapCache == null) {
                assetBundleIdsMapCache = new Dictionary<string, AssetBundleId>();
            }
			
			if (assetBundleIdsListCache == null) {
				assetBundleIdsListCache = new List<AssetBundleId>();
			}

            // A duplicate ID string makes Dictionary.Add throw, which fails the type's static
            // initialization.
            assetBundleIdsMapCache.Add(zombieType.Id, zombieType);
			assetBundleIdsListCache.Add(zombieType);
		}

		#endregion
	}
}
