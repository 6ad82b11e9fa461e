/*
 * Assembles the chasing-refugees quest by pairing the base assembler's steps with a
 * RefugeeSpawner: the spawner is created and set up when characters are instantiated, started when
 * the quest begins, and stopped, cleaned up and dropped when characters are destroyed.
 */
using UnityEngine;
using Cynora.Behaviours;
using Cynora.Persistence;

namespace Cynora.ProjectZ
{
	public class ChasingRefugeesQuestAssembler : AbstractQuestAssembler
	{
		private RefugeeFactory characterFactory;
		private RefugeeSpawner refugeeSpawner;

		public ChasingRefugeesQuestAssembler(Mission mission) : base(mission)
		{
			characterFactory = CharacterFactories.Instance.GetRefugeeFactory();
		}

		protected override void InstantiateCharacters()
		{
			base.InstantiateCharacters();

			refugeeSpawner = RefugeeSpawnerFactory.GetRefugeeSpawner(characterFactory, quest);
			refugeeSpawner.Setup();
		}

		protected override void DestroyCharacters()
		{
			base.DestroyCharacters();

			refugeeSpawner.Stop();
			refugeeSpawner.Cleanup();
			refugeeSpawner = null;
		}

		public override void BeginQuest()
		{
			base.BeginQuest();

			refugeeSpawner.Start();
		}

	}
}
