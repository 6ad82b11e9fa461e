/*
 * Decides a single-target quest's outcome from messages: the target being killed fails the quest,
 * and the target finishing its activity succeeds it. Setup subscribes both handlers and Cleanup
 * removes them, each after the base class's own work.
 */
namespace Cynora.ProjectZ
{
	public class SingleTargetQuestOutcomeAnalyser : AbstractQuestOutcomeAnalyser
	{
		public SingleTargetQuestOutcomeAnalyser (Mission quest) : base(quest)
		{
		}
		
		public override void Setup ()
		{
			base.Setup ();
			Messenger.AddListener<TargetDeathEventArgs>("TargetKilled", HandleTargetKilled);
			Messenger.AddListener("TargetActivityFinished", HandleTargetActivityFinished);
		}
		
		public override void Cleanup ()
		{
			base.Cleanup ();
			Messenger.RemoveListener<TargetDeathEventArgs>("TargetKilled", HandleTargetKilled);
			Messenger.RemoveListener("TargetActivityFinished", HandleTargetActivityFinished);
		}
		
		private void HandleTargetKilled(TargetDeathEventArgs e)
		{
			OnQuestFailure (e);
		}
		
		private void HandleTargetActivityFinished ()
		{
			OnQuestSucess ();
		}
	}
}
