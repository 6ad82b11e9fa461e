/*
 * Tracks tutorial progress as an integer index in the persistent store. The index is set to 0 on
 * first start and goes up by one after each successful mission, capped at the WeaponsIntro value.
 */
using UnityEngine;
using Cynora.Behaviours;
using Cynora.Persistence;

namespace Cynora.ProjectZ
{
	public class TutorialManager : UnityPersistentSingleton<TutorialManager>
	{
		private const string CURRENT_TUTORIAL_KEY = "currentTutorial";

		public TutorialState CurrentTutorialState { get; private set; }

		/// <summary>
		/// Reads the stored index rather than CurrentTutorialState, adds one and caps it. For
		/// example, a stored 0 becomes 1, and once the index reaches WeaponsIntro, further calls
		/// keep it there.
		/// </summary>
		public void SetNextTutorialState()
		{
			IPersistentStore store = PersistentStoreFactory.GetPersistentStore();
			int nextTutorial = Mathf.Min((int) TutorialState.WeaponsIntro,
			                             store.GetInt(CURRENT_TUTORIAL_KEY, 0) + 1);
			store.SetInt(CURRENT_TUTORIAL_KEY, nextTutorial);
			store.Save();
			CurrentTutorialState = (TutorialState) nextTutorial;
		}

		private static TutorialManager tutorialManager;

		private void Start()
		{
			Messenger.AddListener<MissionEndEventArgs>("MissionEnded", OnMissionEnd);

			IPersistentStore store = PersistentStoreFactory.GetPersistentStore();
			if (!store.HasKey(CURRENT_TUTORIAL_KEY))
			{
				store.SetInt(CURRENT_TUTORIAL_KEY, 0);
			    store.Save();
			    
				CurrentTutorialState = TutorialState.ControlsIntro;
			}
			else
			{
				// The stored index is capped on load as well, so a larger stored value still maps
				// to WeaponsIntro.
				int nextTutorial = Mathf.Min((int) TutorialState.WeaponsIntro,
				                             store.GetInt(CURRENT_TUTORIAL_KEY, 0));
				CurrentTutorialState = (TutorialState) nextTutorial;
			}

			DontDestroyOnLoad(gameObject);
		}
		
		private void OnMissionEnd(MissionEndEventArgs e)
		{
			if (e.MissionSuccess)
			{
				SetNextTutorialState();
			}
		}
	}
}
