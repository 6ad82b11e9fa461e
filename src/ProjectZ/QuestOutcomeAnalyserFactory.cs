/*
 * Chooses an outcome analyser by mission type. SupplyCollector, Scientist, Survivor, Safehouse and
 * Bait missions share the single-target analyser, and ChasingRefugees missions get their own
 * analyser.
 */
using System;

namespace Cynora.ProjectZ
{
    public static class QuestOutcomeAnalyserFactory
    {
        public static AbstractQuestOutcomeAnalyser GetQuestOutcomeAnalyser(Mission quest)
        {
            if (quest.Type.Equals(MissionType.SupplyCollector) ||
                quest.Type.Equals(MissionType.Scientist) ||
                quest.Type.Equals(MissionType.Survivor) ||
                quest.Type.Equals(MissionType.Safehouse) ||
                quest.Type.Equals(MissionType.Bait))
            {
                return new SingleTargetQuestOutcomeAnalyser(quest);
            }
            
            if (quest.Type.Equals(MissionType.ChasingRefugees))
            {
                return new ChasingRefugeesQuestOutcomeAnalyser(quest);
            }
            
            // Any other mission type throws ArgumentException, with the unsupported type in the
            // message.
            throw new ArgumentException(string.Format("Cannot build OutcomeAnalyser: Unsupported quest type '{0}'", quest.Type));
        }
    }
}
