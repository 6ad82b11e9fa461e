using System;

namespace Cynora.ProjectZ
{
    /// <summary>
    /// Decides a quest's outcome from the game's messages: subclasses subscribe in Setup,
    /// unsubscribe in Cleanup and report through OnQuestSucess and OnQuestFailure, which raise
    /// QuestSucceeded and QuestFailed.
    /// </summary>
    public abstract class AbstractQuestOutcomeAnalyser
    {
        protected Mission quest;

        protected AbstractQuestOutcomeAnalyser(Mission quest)
        {
            this.quest = quest;
        }

        public event Action QuestSucceeded;

        public event Action<TargetDeathEventArgs> QuestFailed;

        public virtual void Setup()
        {
        }

        public virtual void Cleanup()
        {
        }

        protected void OnQuestSucess()
        {
            if (QuestSucceeded != null)
            {
                QuestSucceeded();
            }
        }

        protected void OnQuestFailure(TargetDeathEventArgs e)
        {
            if (QuestFailed != null)
            {
                QuestFailed(e);
            }
        }
    }
}
