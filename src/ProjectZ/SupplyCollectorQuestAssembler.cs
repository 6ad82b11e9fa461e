using System;
using System.Collections;
using UnityEngine;

namespace Cynora.ProjectZ 
{
	public class SupplyCollectorQuestAssembler : AbstractQuestAssembler
	{
		private SupplyStackPropFactory propFactory;
		private SupplyCollectorFactory characterFactory;

		public SupplyCollectorQuestAssembler(Mission mission) : base(mission) {
			propFactory = PropFactories.Instance.GetSupplyStackFactory();
			characterFactory = CharacterFactories.Instance.GetSupplyCollectorFactory(); 
		}
		
		protected override void InstantiateCharacters()
		{
			// Pick an available spawn location
			var spawnLocation = MarkerParent.FindChildWithTagRecursively(Tags.SupplyCollectorMarker);

			// Instantiate character
			GameObject character = characterFactory.CreateSupplyCollector(quest.Region, spawnLocation);

			// Store reference
			Characters.Add(character);
			
			// Wait a bit as a solution to docking animation work-around
			PauseCharacters(waitTime: 0.25f);
		}
		
		/// <summary>
		/// Each suppliesInfo entry holds a location marker name and a count used as stack height.
		/// Stacks are parented under Mission Parent.
		/// </summary>
		protected override void InstantiateProps()
		{
			// cache mission parent
			Transform missionParentTransform = GameObject.Find("Mission Parent").transform;
			
			// iterate over supplies information
			ArrayList suppliesData = quest.MissionSpecifics["suppliesInfo"] as ArrayList;
			foreach (Hashtable supplyData in suppliesData) 
			{
				// calculate stack height for current location
				int stackHeight = Convert.ToInt32(supplyData["count"]);
				// A zero or negative count places nothing at that marker.
				if (stackHeight <= 0) 
				{
					continue;
				}
				
				// find marker to start at
				string markerName = supplyData["location"] as string;
				Transform spawnLocation = MarkerParent.FindChildRecursively(markerName);
				
				// Create stack and position at marker
				GameObject supplyStack = propFactory.CreateStack(quest.Region, stackHeight, spawnLocation);
				supplyStack.transform.parent = missionParentTransform;
				
				// Store reference
				Props.Add(supplyStack);
			}
		}

	}
}
