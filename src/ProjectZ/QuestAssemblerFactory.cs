/*
 * Chooses the quest assembler class for a mission by comparing its Type against each supported
 * MissionType in turn and constructing the first match with the mission.
 */
using System;

namespace Cynora.ProjectZ 
{
	public static class QuestAssemblerFactory
	{
		public static AbstractQuestAssembler GetQuestAssembler(Mission quest)
		{
			if (quest.Type.Equals(MissionType.SupplyCollector)) 
			{
				return new SupplyCollectorQuestAssembler(quest);
			}
			else if (quest.Type.Equals(MissionType.Scientist)) 
			{
				return new ScientistQuestAssembler(quest);
			}
			else if (quest.Type.Equals(MissionType.Survivor)) 
			{
				return new SurvivorQuestAssembler(quest);
			}
			else if (quest.Type.Equals(MissionType.Safehouse)) 
			{
				return new SafehouseQuestAssembler(quest);
			}
			else if (quest.Type.Equals(MissionType.Bait)) 
			{
				return new BaitQuestAssembler(quest);
			}
			else if (quest.Type.Equals(MissionType.ChasingRefugees))
			{
				return new ChasingRefugeesQuestAssembler(quest);
			}
			
			// Any other type, including one added to MissionType without a branch here, ends in an
			// ArgumentException naming that type.
			throw new ArgumentException(string.Format("Cannot build QuestAssembler: Unsupported quest type '{0}'", quest.Type));
		}
	}
}
