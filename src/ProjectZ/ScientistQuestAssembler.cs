using System.Collections;
using UnityEngine;
using Cynora.Behaviours;

namespace Cynora.ProjectZ 
{
	public class ScientistQuestAssembler : AbstractQuestAssembler
	{
		private DeadZombiePropFactory propFactory;
		private ScientistFactory characterFactory;

		public ScientistQuestAssembler(Mission mission) : base(mission) {
			propFactory = PropFactories.Instance.GetDeadZombieFactory();
			characterFactory = CharacterFactories.Instance.GetScientistFactory(); 
		}
		
		protected override void InstantiateCharacters()
		{
			// Pick an available spawn location
			var spawnLocation = MarkerParent.FindChildWithTagRecursively(Tags.ScientistMarker);

			// Instantiate character
			GameObject character = characterFactory.CreateScientist(quest.Region, spawnLocation);
			
			// Store reference
			Characters.Add(character);
			
			// Wait a bit as a solution to docking animation work-around
			PauseCharacters(waitTime: 0.25f);
		}
		
		/// <summary>
		/// Places one dead zombie at each marker named in samplesInfo.requiredLocations, parented
		/// under the scene object named Mission Parent.
		/// </summary>
		protected override void InstantiateProps()
		{
			// cache mission parent
			Transform missionParentTransform = GameObject.Find("Mission Parent")
				.GetComponent<Transform>();
			
			// get info about dead zombies
			Hashtable sampleData = quest.MissionSpecifics["samplesInfo"] as Hashtable;
			ArrayList zombiesInfo = sampleData["requiredLocations"] as ArrayList;
			
			// Entries are marker names. A name listed twice gets two zombies at the same marker.
			foreach (string markerName in zombiesInfo) 
			{
				Transform spawnLocation = MarkerParent.FindChildRecursively(markerName).transform;
				
				// Instantiate prop
				GameObject zombie = propFactory.CreateDeadZombie(quest.Region, spawnLocation);
				zombie.transform.parent = missionParentTransform;

				// Store reference
				Props.Add(zombie);
			}
		}

	}
}
