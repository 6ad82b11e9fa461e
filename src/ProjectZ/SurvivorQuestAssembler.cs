using UnityEngine;
using Cynora.Behaviours;

namespace Cynora.ProjectZ 
{
	/// <summary>
	/// Places one survivor at the SurvivorMarker. The factory gets the whole mission so it can
	/// choose the tutorial variant.
	/// </summary>
	public class SurvivorQuestAssembler : AbstractQuestAssembler
	{
		private SurvivorFactory characterFactory;

		public SurvivorQuestAssembler(Mission mission) : base(mission) {
			characterFactory = CharacterFactories.Instance.GetSurvivorFactory(); 
		}
		
		protected override void InstantiateCharacters()
		{
			// Pick an available spawn location
			var spawnLocation = MarkerParent.FindChildWithTagRecursively(Tags.SurvivorMarker);

			// Instantiate character
			GameObject character = characterFactory.CreateSurvivor(quest, spawnLocation);
			
			// Store reference
			Characters.Add(character);

			// Wait a bit as a solution to docking animation work-around
			PauseCharacters(waitTime: 0.25f);
		}
		
	}
}
