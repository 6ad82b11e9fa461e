// The host's table for the missions: what the mission scenes and the characters' prefabs hold, as
// far as the game's code looks them up (by name, tag and component). The scenes are built for the
// mission GameManager is loading; places are in metres: the archer stands raised at the origin
// looking along +z, the human to protect behind it, the zombies' spawn locations 40 m ahead.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Cynora.Assets.Behaviours;
using Cynora.ProjectZ;

namespace ProjectZ.Host
{
    public static partial class Program
    {
        private static readonly Vector3 ArcherPlace = new Vector3(0f, 1.2f, 0f);
        private static readonly Vector3 HumanPlace = new Vector3(0f, 0f, -3f);
        private const float SpawnDistance = 40f, SpawnSpacing = 4f;

        private static void RegisterMissionScenes()
        {
            // GameManager's prefabs: the archer (with the bow it holds), its arrow, the controls and
            // the zombie spawner.
            EngineHost.Prefabs[(typeof(GameManager), "archerPrefab")] = new[] { typeof(ArcherController), typeof(BowController), typeof(Animation), typeof(AudioSource) };
            EngineHost.Prefabs[(typeof(GameManager), "controlsPrefab")] = new Type[0];
            EngineHost.Prefabs[(typeof(GameManager), "zombieSpawnManager")] = new[] { typeof(ZombieSpawnManager) };
            EngineHost.FieldCounts[(typeof(BowController), "bowSightPins")] = 3;
            // The root's own audio source, which the HUD stops when a kill cam ends, and the pause
            // screen the HUD's pause button opens.
            EngineHost.Companions[typeof(UIRootController)] = new[] { typeof(AudioSource) };
            EngineHost.FieldComponents[(typeof(UIRootController), "panGamePauseScreen")] = new[] { typeof(UIPauseScreenController) };
            // The HUD's controls introduction, which the HUD switches on in the tutorial, and the
            // prefabs of its head-shot text and zombie health bar (the arena's HUD has the same).
            EngineHost.FieldComponents[(typeof(UIHUDScreenController), "controlsIntroduction")] = new[] { typeof(UIControlsIntroduction) };
            foreach (Type hud in new[] { typeof(UIHUDScreenController), typeof(UIHUDScreenOnlineArenaController) })
            {
                EngineHost.Prefabs[(hud, "prefabHUDText")] = new[] { typeof(HUDText), typeof(UIFollowTarget) };
                EngineHost.Prefabs[(hud, "prefabHealthHUD")] = new[] { typeof(HUDHealth) };
            }
            EngineHost.Prefabs[(typeof(ArcherController), "arrowPrefab")] = new[] { typeof(ArrowController), typeof(ArrowDragSimulator), typeof(Rigidbody), typeof(MeshRenderer), typeof(TrailRenderer), typeof(BoxCollider) };
            // Each mission scene a region names (regions.json) is built for the mission loaded.
            var regions = (ArrayList)MiniJSON.jsonDecode(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Data", "Regions", "regions.json")));
            foreach (Hashtable region in regions)
                foreach (Hashtable scene in (ArrayList)region["scenes"])
                    EngineHost.Scenes[(string)scene["name"]] = new Type[0];
            EngineHost.SceneBuilt -= BuildMissionScene;
            EngineHost.SceneBuilt += BuildMissionScene;
            EngineHost.AssetPrefabLoaded -= BuildCharacter;
            EngineHost.AssetPrefabLoaded += BuildCharacter;
        }

        // The prefabs' tags and values (the archer's with its main camera), once UIScene's
        // GameManager is built, and the root of the HUD's texts under the UI root.
        private static void LinkMissionPrefabs(GameManager game)
        {
            NGUITools.AddChild(UnityEngine.Object.FindObjectOfType<UIRootController>().gameObject).AddComponent<HUDRoot>().name = "HUD Root";
            GameObject archer = game.archerPrefab.gameObject;
            archer.tag = Tags.Player;
            archer.GetComponent<BowController>().bowId = BowShop.Instance.DefaultBow.Id;
            game.controlsPrefab.gameObject.tag = Tags.Controls;
            // The player's view: the main camera on the archer, looking where it aims, on the
            // host's screen.
            GameObject eye = NGUITools.AddChild(archer);
            eye.name = "Main Camera";
            eye.tag = Tags.MainCamera;
            Camera camera = eye.AddComponent<Camera>();
            camera.pixelWidth = ScreenWidth;
            camera.pixelHeight = ScreenHeight;
            GameObject arrow = archer.GetComponent<ArcherController>().arrowPrefab.gameObject;
            arrow.tag = Tags.Arrow;
            Rigidbody body = arrow.GetComponent<Rigidbody>();
            body.isKinematic = true;
            body.mass = 2f;
            BoxCollider shaft = arrow.GetComponent<BoxCollider>();
            shaft.isTrigger = true;
            shaft.size = new Vector3(0.05f, 0.05f, 0.8f);
        }

        private static void BuildMissionScene(string scene)
        {
            GameManager game = UnityEngine.Object.FindObjectOfType<GameManager>();
            Mission mission = game == null ? null : game.lastMission;
            if (mission == null || mission.Scene.Name != scene) return;
            new GameObject("Mission Parent");
            string camera = mission.MissionSpecifics.ContainsKey("camera") ? (string)mission.MissionSpecifics["camera"] : "Scene Camera";
            Place(new GameObject("Cameras"), camera, ArcherPlace).AddComponent<Camera>();
            var markers = new GameObject((string)mission.MissionSpecifics["markerParent"]);
            GameObject archerMarker = Place(markers, "Archer Marker", ArcherPlace, Tags.ArcherMarker);
            archerMarker.AddComponent<ArcherConfig>().orientationConfig = new ArcherOrientationConfig();
            foreach (string marker in new[] { Tags.SurvivorMarker, Tags.BaitMarker, Tags.ScientistMarker, Tags.SupplyCollectorMarker, Tags.SafehouseMarker })
                Place(markers, marker, HumanPlace, marker);
            string[] spawns = mission.SpawnLocationInfos.Select(s => s.LocationId).Distinct().ToArray();
            for (int i = 0; i < spawns.Length; i++)
                Place(markers, spawns[i], new Vector3((i - (spawns.Length - 1) / 2f) * SpawnSpacing, 0f, SpawnDistance)).transform.rotation = Quaternion.Euler(new Vector3(0f, 180f, 0f));
            // The places the quest's specifics name: the samples and supplies in a row 5 m ahead,
            // the refugees' start locations 12 m to the left, their exits and safe locations as far
            // to the right (with a trigger, which the refugee reaches), and the scientist's final
            // target (with a trigger) 4 m to the right of the human's marker.
            Hashtable specifics = mission.MissionSpecifics;
            Row(markers, Names(specifics["samplesInfo"] as Hashtable ?? new Hashtable(), "requiredLocations").Concat(Names(specifics, "suppliesInfo", "location")), 0f, false);
            Row(markers, Names(specifics, "refugeesInfo", "startLocation"), -12f, false);
            Row(markers, Names(specifics, "refugeesInfo", "exitLocation").Concat(Names(specifics, "safeLocations")), 12f, true);
            Trigger(Place(markers, "Scientist Final Target", HumanPlace + new Vector3(4f, 0f, 0f), Tags.ScientistFinalTarget));
        }

        private static IEnumerable<string> Names(Hashtable specifics, string list, string key = null)
        {
            return (specifics[list] as ArrayList ?? new ArrayList()).Cast<object>().Select(item => (string)(key == null ? item : ((Hashtable)item)[key]));
        }

        // A row across at x = 0, else a column along z at x.
        private static void Row(GameObject markers, IEnumerable<string> names, float x, bool trigger)
        {
            string[] row = names.Distinct().ToArray();
            for (int i = 0; i < row.Length; i++)
            {
                Vector3 place = x == 0f ? new Vector3((i - (row.Length - 1) / 2f) * SpawnSpacing, 0f, 5f) : new Vector3(x, 0f, 5f + 2f * i);
                GameObject marker = Place(markers, row[i], place);
                if (trigger) Trigger(marker);
            }
        }

        private static GameObject Trigger(GameObject go, string tag = null)
        {
            if (tag != null) go.tag = tag;
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(2f, 2f, 2f);
            return go;
        }

        // What the host prints of a mission as it plays.
        private static void HearMission()
        {
            foreach (string name in new[] { "ArrowReleased", "OutOfArrows", "GamePaused", "GameResumed" })
                Messenger.AddListener(name, () => Console.WriteLine("[host] heard " + name));
            Messenger.AddListener<ArcherState>("ArcherStateChanged", state => Console.WriteLine("[host] heard ArcherStateChanged " + state));
            foreach (string name in new[] { "KillCamStart", "KillCamArrowHit", "KillCamEnd" })
                Messenger.AddListener<KillCamOptions>(name, options => Console.WriteLine("[host] heard " + name + " (" + options.simResult.Zombie.name + ", " + options.simResult.DamageInfo.damagedPart + ")"));
            Messenger.AddListener<GameObject>("ZombieSpawned", zombie => Console.WriteLine("[host] heard ZombieSpawned " + zombie.name + " at " + zombie.transform.position));
            Messenger.AddListener<GameObject, ZombieType, ZombiePart>("ZombieDead", (zombie, type, part) => Console.WriteLine("[host] heard ZombieDead " + type.Id + " " + part + " at " + zombie.transform.position));
            Messenger.AddListener<Transform, float, ZombiePart>("OnZombieHit", (part, health, kind) => Console.WriteLine("[host] heard OnZombieHit " + part.parent.name + " " + kind + ", health left " + health));
            foreach (string name in new[] { "TargetKilled", "RefugeeKilled" })
                Messenger.AddListener<TargetDeathEventArgs>(name, e => Console.WriteLine("[host] heard " + name + " " + e.DeathReason));
            foreach (string name in new[] { "TargetActivityFinished", "RefugeeReachedSafety", "ZombieSpawnsDone" })
                Messenger.AddListener(name, () => Console.WriteLine("[host] heard " + name));
            Messenger.AddListener<MissionEndEventArgs>("MissionEnded", e => Console.WriteLine("[host] heard MissionEnded " + e.Mission.Id + (e.MissionSuccess ? " success" : " failure " + e.FailureReason)));
        }

        private static GameObject Place(GameObject parent, string name, Vector3 position, string tag = "Untagged")
        {
            var go = new GameObject(name) { tag = tag };
            go.transform.parent = parent.transform;
            go.transform.position = position;
            return go;
        }

        // A character or prop prefab from the bundles, by its asset name: a zombie (its brain,
        // walk, animation, and hit parts), a human to protect (with its HUD marker), the safehouse
        // or a dead zombie (the scientist's sample). No survivor or supply collector controller is
        // in the code: they, humans that stay where they are placed, hold the bait's. The
        // scientist's animator sends the events of its collecting clips (sitting down to collect,
        // rising done).
        private static void BuildCharacter(GameObject prefab)
        {
            if (prefab.name.StartsWith("dead-zombie"))
                Trigger(prefab, Tags.Sample);
            else if (prefab.name.Contains("zombie"))
                BuildZombie(prefab, ZombieType.GetZombieType(Regex.Replace(prefab.name, "-city\\d+$", "")));
            else if (prefab.name.StartsWith("survivor"))
                BuildHuman(prefab, Tags.Survivor, typeof(BaitController));
            else if (prefab.name.StartsWith("bait"))
                BuildHuman(prefab, Tags.Bait, typeof(BaitController));
            else if (prefab.name.StartsWith("supply-collector"))
                BuildHuman(prefab, Tags.SupplyCollector, typeof(BaitController));
            else if (prefab.name.StartsWith("refugee"))
                BuildHuman(prefab, Tags.Refugee, typeof(NavMeshAgent), typeof(RefugeeLocomotionController), typeof(RefugeeController));
            else if (prefab.name.StartsWith("scientist"))
            {
                BuildHuman(prefab, Tags.Scientist, typeof(NavMeshAgent), typeof(ScientistLocomotionController), typeof(ScientistController));
                int collect = Animator.StringToHash("Collect");
                prefab.GetComponent<Animator>().Events = new Dictionary<(int, bool), string> { [(collect, true)] = "OnSampleCollectionStart", [(collect, false)] = "OnSampleCollectionCompoundEnd" };
            }
            else if (prefab.name.StartsWith("safehouse"))
                Trigger(prefab, Tags.Safehouse).AddComponent<SafehouseController>();
        }

        private static void BuildZombie(GameObject prefab, ZombieType type)
        {
            prefab.tag = Tags.Zombie;
            CapsuleCollider body = prefab.AddComponent<CapsuleCollider>();
            body.isTrigger = true;
            body.center = new Vector3(0f, 0.9f, 0f);
            body.height = 1.8f;
            body.radius = 0.4f;
            prefab.AddComponent<Rigidbody>().isKinematic = true;
            prefab.AddComponent<Animation>();
            prefab.AddComponent<AudioSource>();
            var mappings = prefab.AddComponent<ZombieLegacyAnimationMappings>();
            mappings.singleMappings = Enum.GetValues(typeof(ZombieAnimationState)).Cast<ZombieAnimationState>().Skip(1)
                .Select(state => new ZombieLegacyAnimationSingleMapping { state = state, animation = state.ToString() }).ToArray();
            mappings.multipleMappings = new ZombieLegacyAnimationMultipleMapping[0];
            prefab.AddComponent<ZombieLegacyLocomotionController>();
            prefab.AddComponent<ZombieLegacyAnimationSystem>();
            prefab.AddComponent<ZombieLegacyController>().ZombieType = type;
            HitPart(prefab, "Head", ZombiePart.Head, new Vector3(0f, 1.7f, 0f), new Vector3(0.4f, 0.4f, 0.4f));
            HitPart(prefab, "Body", ZombiePart.None, new Vector3(0f, 0.75f, 0f), new Vector3(0.6f, 1.5f, 0.4f));
        }

        private static void HitPart(GameObject zombie, string name, ZombiePart part, Vector3 center, Vector3 size)
        {
            GameObject go = Place(zombie, name, zombie.transform.position, Tags.ZombiePart);
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.center = center;
            box.size = size;
            go.AddComponent<ZombieHitDetector>().part = part;
        }

        private static void BuildHuman(GameObject prefab, string tag, params Type[] controllers)
        {
            prefab.tag = tag;
            prefab.AddComponent<Animator>();
            prefab.AddComponent<CapsuleCollider>().isTrigger = true;
            prefab.AddComponent<Rigidbody>().isKinematic = true;
            foreach (Type controller in controllers) prefab.AddComponent(controller);
            prefab.AddComponent<HumansMarkerController>();
            GameObject detector = Place(prefab, "Arrow Hit Detector", prefab.transform.position);
            detector.AddComponent<CapsuleCollider>().isTrigger = true;
            detector.AddComponent<ArrowHitDetector>();
        }
    }
}
