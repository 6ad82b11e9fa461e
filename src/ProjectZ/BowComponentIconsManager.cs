/*
 * Loads a JSON text asset of icon paths once and answers lookups by bow component and level. The
 * lazy Instance getter builds the single instance, whose constructor reads the asset with
 * Resources.Load and decodes it with MiniJSON into a Hashtable; six loaders each copy one array
 * into a list keyed by BowComponentCode. GetComponentIconPath then indexes that list directly by
 * level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Cynora.ProjectZ
{
	public class BowComponentIconsManager
	{
		/// <summary>
		/// Resources path, without file extension, of the TextAsset holding the icon JSON.
		/// </summary>
		private const string BOW_COMPONENT_ICONS_FILE_PATH = "Data/UI/BowComponentIcons";

		private static BowComponentIconsManager instance;
		Dictionary<BowComponentCode, List<string>> componentIconPaths = new Dictionary<BowComponentCode, List<string>>();

		private BowComponentIconsManager ()
		{
			LoadIcons ();	
		}
		
		public static BowComponentIconsManager Instance
		{
			get
			{
				// Created on first access, so the asset is read then and not again.
				if (instance == null)
				{
					instance = new BowComponentIconsManager();
				}
				return instance;
			}
		}

		public string GetComponentIconPath (BowComponentCode componentCode, int level)
		{
			// Level is a zero-based index: level 0 gives the first path in that component's array;
			// an unloaded component throws KeyNotFoundException and a level past the array's end
			// throws ArgumentOutOfRangeException.
			return componentIconPaths[componentCode][level];
		}

		private void LoadIcons ()
		{
			var jsonContent = Resources.Load<TextAsset> (BOW_COMPONENT_ICONS_FILE_PATH).text;
			var json = MiniJSON.jsonDecode (jsonContent) as Hashtable;

			// Each key must hold an array; a missing or non-array value becomes null and the
			// loader's foreach throws NullReferenceException.
			LoadBowSightIcons (json ["bowSight"] as ArrayList);
			LoadBowStringIcons (json ["bowString"] as ArrayList);
			LoadDrawWeightsIcons (json ["drawWeights"] as ArrayList);
			LoadGripIcons (json ["grip"] as ArrayList);
			LoadNockIcons (json ["nock"] as ArrayList);
			LoadQuiverIcons (json ["quiver"] as ArrayList);
		}

		private void LoadBowSightIcons (ArrayList bowSightIcons)
		{
			var icons = new List<string>();
			foreach (var icon in bowSightIcons) {
				// An entry that is not a string is stored as null because of the as cast.
				icons.Add(icon as string);
			}
			componentIconPaths.Add (BowComponentCode.BowSight, icons);
		}

		private void LoadBowStringIcons (ArrayList bowStringIcons)
		{
			var icons = new List<string> ();
			foreach (var icon in bowStringIcons) {
				icons.Add (icon as string);
			}
			componentIconPaths.Add (BowComponentCode.BowString, icons);
		}

		private void LoadDrawWeightsIcons (ArrayList bowDrawWeightsIcons)
		{
			var icons = new List<string> ();
			foreach (var icon in bowDrawWeightsIcons) {
				icons.Add (icon as string);
			}
			componentIconPaths.Add (BowComponentCode.DrawWeight, icons);
		}

		private void LoadGripIcons (ArrayList bowGripIcons)
		{
			var icons = new List<string> ();
			foreach (var icon in bowGripIcons) {
				icons.Add (icon as string);
			}
			componentIconPaths.Add (BowComponentCode.Grip, icons);
		}

		private void LoadNockIcons (ArrayList bowNockIcons)
		{
			var icons = new List<string> ();
			foreach (var icon in bowNockIcons) {
				icons.Add (icon as string);
			}
			componentIconPaths.Add (BowComponentCode.Nock, icons);
		}

		private void LoadQuiverIcons (ArrayList bowQuiverIcons)
		{
			var icons = new List<string> ();
			foreach (var icon in bowQuiverIcons) {
				icons.Add (icon as string);
			}
			componentIconPaths.Add (BowComponentCode.Quiver, icons);
		}
	}
}
