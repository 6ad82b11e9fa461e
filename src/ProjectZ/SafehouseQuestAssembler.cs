/*
 * Assembles a safehouse quest, which has props but no characters: InstantiateCharacters is
 * overridden to do nothing, and InstantiateProps places the safehouse at the marker tagged
 * SafehouseMarker and records it in Props.
 */
using UnityEngine;
using Cynora.Behaviours;

namespace Cynora.ProjectZ 
{
	public class SafehouseQuestAssembler : AbstractQuestAssembler
	{
		private SafehousePropFactory propFactory;

		public SafehouseQuestAssembler(Mission mission) : base(mission) 
		{
			propFactory = PropFactories.Instance.GetSafehouseFactory();
		}
		
		protected override void InstantiateCharacters()
		{
			// No safehouse quest character
		}
		
		protected override void InstantiateProps()
		{
			Transform spawnLocation = MarkerParent.FindChildWithTagRecursively(Tags.SafehouseMarker);

			// Instantiate prop
			GameObject prop = propFactory.CreateSafehouse(quest.Region, spawnLocation);
			
			// Store reference
			Props.Add(prop); 
		}

	}
}
