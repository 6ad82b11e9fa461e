/*
 * Central list of GameObject tag names, so code compares tags against these fields instead of
 * repeating string literals. Each value equals its field name. Because Unity matches tags by exact
 * string, every value must match a tag defined in the project's tag settings, and renaming a tag
 * there means changing the string here as well.
 */
using UnityEngine;

namespace Cynora.ProjectZ
{
	public static class Tags
	{
		/// <summary>
		/// Untagged through GameController are Unity's built-in tags; the rest are defined by the
		/// project. The fields are static readonly rather than const, so other assemblies read the
		/// value at run time instead of compiling it in.
		/// </summary>
		public static readonly string Untagged = "Untagged";		
		public static readonly string Respawn = "Respawn";		
		public static readonly string Finish = "Finish";
		public static readonly string EditorOnly = "EditorOnly";
		public static readonly string MainCamera = "MainCamera";
		public static readonly string Player = "Player";
		public static readonly string GameController = "GameController";
		public static readonly string Levelbar = "Levelbar";
		public static readonly string Energybar = "Energybar";
		public static readonly string ArcherMarker = "ArcherMarker";
		public static readonly string Zombie = "Zombie";
		public static readonly string Bait = "Bait";
		public static readonly string BaitMarker = "BaitMarker";
		public static readonly string Arrow = "Arrow";
		public static readonly string ZombiePart = "ZombiePart";
		public static readonly string SceneCamera = "SceneCamera";
		public static readonly string SafehouseMarker = "SafehouseMarker";
		public static readonly string Safehouse = "Safehouse";
		public static readonly string Sample = "Sample";
		public static readonly string SampleMarker = "SampleMarker";
		public static readonly string Scientist = "Scientist";
		public static readonly string ScientistMarker = "ScientistMarker";
		public static readonly string ScientistFinalTarget = "ScientistFinalTarget";
		public static readonly string SurvivorTarget = "SurvivorTarget";
		public static readonly string Fire = "Fire";
		public static readonly string SurvivorMarker = "SurvivorMarker";
		public static readonly string Survivor = "Survivor";
		public static readonly string SupplyUnloadMarker = "SupplyUnloadMarker";
		public static readonly string SupplyUnloadTarget = "SupplyUnloadTarget";
		public static readonly string SupplyStack = "SupplyStack";
		public static readonly string Supply = "Supply";
		public static readonly string SupplyCollector = "SupplyCollector";
		public static readonly string SupplyCollectorMarker = "SupplyCollectorMarker";
		public static readonly string StatusBar = "StatusBar";
		public static readonly string UICamera = "UICamera";
		public static readonly string Controls = "Controls";
		/// <summary>
		/// The only value in lower case; tag comparison is case-sensitive, so the tag settings must
		/// use this exact spelling.
		/// </summary>
		public static readonly string missile = "missile";
		public static readonly string MotionComicCamera = "MotionComicCamera";
		public static readonly string ComicAudioManager = "ComicAudioManager";
		public static readonly string ComicManager = "ComicManager";		
		public static readonly string UIManager = "UIManager";		
		public static readonly string Radar = "Radar";		
		public static readonly string UICamera2D = "UICamera2D";
		public static readonly string UICamera3D = "UICamera3D";
		public static readonly string Refugee = "Refugee";
		public static readonly string LocalNotificationScheduler = "LocalNotificationScheduler";
	}
}
