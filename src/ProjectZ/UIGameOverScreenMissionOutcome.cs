/*
 * Fills in and animates the mission outcome banner on the game-over screen. On the "MissionEnded"
 * message it sets the headline text and colour for success or failure and picks the outcome
 * message from the mission or the failure reason. It then adds a quoted encouragement line and
 * resets and replays the four tweens. The encouragement lines rotate: a per-outcome index saved in
 * the persistent store advances by one each time and wraps at the size of the matching list. The
 * localized text for that index has its player-name placeholder filled in or removed.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using Cynora.Behaviours;
using Cynora.Persistence;

namespace Cynora.ProjectZ
{
	public class UIGameOverScreenMissionOutcome : MonoBehaviour
	{
		/// <summary>
		/// Persistent-store keys holding the index of the last win line and the last lose line
		/// shown.
		/// </summary>
		const string GAME_OVER_WIN_TEXT_KEY = "GameOverScreen.GameWinKey";
		const string GAME_OVER_LOSE_TEXT_KEY = "GameOverScreen.GameLoseKey";
		const string MISSION_SUCCESS_TEXT = "Quest Completed";
		const string MISSION_FAILURE_TEXT = "Quest Failed";
		const string RAN_OUT_OF_ARROW_TEXT = "You ran out of arrows";

		public UILabel lbMissionOutcome;
		public UILabel lbMissionOutcomeMessage;
		public UILabel lbGameOVerPlayerMessage;
		public TweenPosition tweenPositionMissionOutcomeMessage;
		public TweenPosition tweenPositionMissionOutcome;
		public TweenAlpha tweenAlphaMissionOutcome;
		public TweenAlpha tweenAlphaGameOverPlayerMessage;
		/// <summary>
		/// Filled in Awake, but only Count is read: it sets how many GAME_WIN_MESSAGE_n and
		/// GAME_LOSE_MESSAGE_n keys the rotation cycles through, 30 and 6.
		/// </summary>
		List <string> gameWinMessages = new List <string> ();
		List <string> gameLoseMessages = new List <string> ();

		readonly Color MISSION_SUCCESS_TEXT_COLOR = new Color (101f / 256f, 197f / 256f, 49f / 256f);
		readonly Color MISSION_FAILURE_TEXT_COLOR = new Color (219f / 256f, 53f / 256f, 24f / 256f);
		IPersistentStore persistentStore;

		void Awake ()
		{
			AddListeners ();
			InitGameWinMessages ();
			initGameLoseMessages ();
			// The store must exist before any MissionEnded message, because both message lookups
			// read and write it.
			persistentStore = PersistentStoreFactory.GetPersistentStore ();
		}

		void Init ()
		{
			ResetAnimations ();
			PlayAnimations ();
		}

		void AddListeners ()
		{
			Messenger.AddListener <MissionEndEventArgs> ("MissionEnded", OnMissionEnd);
		}

		void RemoveListeners ()
		{
			Messenger.RemoveListener <MissionEndEventArgs> ("MissionEnded", OnMissionEnd);
		}

		void SetMissionOutcomeText (string text)
		{
			lbMissionOutcome.text = text.ToUpper ();
		}

		void SetMissionOutcomeTextColor (Color color)
		{
			lbMissionOutcome.color = color;
		}

		void SetMissionOutcomeMessageText (string text)
		{
			lbMissionOutcomeMessage.text = text.ToUpper ();
		}

		void SetGameOverWinPlayerMessage ()
		{
			// Wraps the rotated line in double quotes.
			lbGameOVerPlayerMessage.text = "\"" + GetGameWinMessage () + "\"";
		}

		void SetGameOverLosePlayerMessage ()
		{
			lbGameOVerPlayerMessage.text = "\"" + GetGameLoseMessage () + "\"";
		}

		string GetGameWinMessage ()
		{
			// With nothing stored, -1 makes the first index 0, and after index 29 the next is (29
			// + 1) % 30 = 0. The index is saved before the text is fetched, so each game over
			// advances it exactly once.
			int index = persistentStore.GetInt (GAME_OVER_WIN_TEXT_KEY, -1);
			index = (index + 1) % gameWinMessages.Count;
			persistentStore.SetInt (GAME_OVER_WIN_TEXT_KEY, index);

			StringBuilder message = new StringBuilder (
				Localization.Get (BuildLocalizationKeyForGameWinMessage (index)));
			
			if (UserProfile.Instance.IsNameAvailable) {
				message = message.Replace ("[Player Name]", UserProfile.Instance.Name);
			} else {
				message = message.Replace (", [Player Name]", string.Empty);
				message = message.Replace ("[Player Name]", string.Empty);
			}

			return message.ToString ();
		}

		string GetGameLoseMessage ()
		{
			int index = persistentStore.GetInt (GAME_OVER_LOSE_TEXT_KEY, -1);
			// Same rotation over the six lose lines, so a stored 5 wraps to 0.
			index = (index + 1) % gameLoseMessages.Count;
			persistentStore.SetInt (GAME_OVER_LOSE_TEXT_KEY, index);

			StringBuilder message = new StringBuilder (
				Localization.Get (BuildLocalizationKeyForGameLoseMessage (index)));
			
			if (UserProfile.Instance.IsNameAvailable) {
				message = message.Replace ("[Player Name]", UserProfile.Instance.Name);
			} else {
				message = message.Replace (", [Player Name]", string.Empty);
				message = message.Replace ("[Player Name]", string.Empty);
			}
				
			return message.ToString ();
		}

		void ResetAnimations ()
		{
			tweenPositionMissionOutcome.ResetToBeginning ();
			tweenAlphaMissionOutcome.ResetToBeginning ();
			tweenPositionMissionOutcomeMessage.ResetToBeginning ();
			tweenAlphaGameOverPlayerMessage.ResetToBeginning ();

			// Alpha is zeroed along with the tween reset, so both labels start hidden.
			lbMissionOutcome.alpha = 0;
			lbGameOVerPlayerMessage.alpha = 0;
		}

		void PlayAnimations ()
		{
			tweenPositionMissionOutcome.PlayForward ();
			tweenAlphaMissionOutcome.PlayForward ();
			tweenPositionMissionOutcomeMessage.PlayForward ();
			tweenAlphaGameOverPlayerMessage.PlayForward ();
		}

		void InitGameWinMessages ()
		{
			gameWinMessages.Add ("Well played, [Player Name]!");
			gameWinMessages.Add ("You’re the best, [Player Name]!");
			gameWinMessages.Add ("[Player Name], you're a very good shooter!");
			gameWinMessages.Add ("Wow! Excellent shooting, [Player Name]");
			gameWinMessages.Add ("Super Duper!");
			gameWinMessages.Add ("[Player Name], you've a winner’s attitude!");
			gameWinMessages.Add ("Bravo, [Player Name]!");
			gameWinMessages.Add ("You made it happen, [Player Name]!");
			gameWinMessages.Add ("You’re #1, [Player Name]!");
			gameWinMessages.Add ("Unbelievable shooting, [Player Name]!");
			gameWinMessages.Add ("[Player Name], you’re a class apart!");
			gameWinMessages.Add ("[Player Name], you’re the greatest!");
			gameWinMessages.Add ("Magnificent shooting, [Player Name]!");
			gameWinMessages.Add ("Outstanding shooting, [Player Name]!");
			gameWinMessages.Add ("Incredible shooting, [Player Name]!");
			gameWinMessages.Add ("[Player Name], you rock!");
			gameWinMessages.Add ("Phenomenal shooting, [Player Name]!");
			gameWinMessages.Add ("Marvelous shooting, [Player Name]!");
			gameWinMessages.Add ("Awesome shooting!");
			gameWinMessages.Add ("Super Job, [Player Name]!");
			gameWinMessages.Add ("You’re a champ, [Player Name]!");
			gameWinMessages.Add ("Exceptional shooting, [Player Name]!");
			gameWinMessages.Add ("Fantastic shooting, [Player Name]!");
			gameWinMessages.Add ("High Five!");
			gameWinMessages.Add ("Spectacular shooting, [Player Name]!");
			gameWinMessages.Add ("[Player Name], you’re extraordinary!");
			gameWinMessages.Add ("[Player Name], you’re a natural!");
			gameWinMessages.Add ("Brilliant shooting, [Player Name]!");
			gameWinMessages.Add ("Top Notch!");
			gameWinMessages.Add ("[Player Name], you’ve got what it takes!");

		}

		void initGameLoseMessages ()
		{
			gameLoseMessages.Add ("Good Try, [Player Name]");
			gameLoseMessages.Add ("[Player Name], you can do it");
			gameLoseMessages.Add ("You can do better, [Player Name]");
			gameLoseMessages.Add ("[Player Name], you’ve almost got it");
			gameLoseMessages.Add ("Nice effort, [Player Name]");
			gameLoseMessages.Add ("[Player Name], keep on trying");
		}

		void OnMissionEnd (MissionEndEventArgs e)
		{
			if (e.MissionSuccess) {
				SetMissionOutcomeText (Localization.Get (LocalizationKeys.QUEST_COMPLETED_KEY));
				SetMissionOutcomeTextColor (MISSION_SUCCESS_TEXT_COLOR);

				string successMessage = e.Mission.SuccessMessage;
				// For trophy missions whose message contains "Sector", a placeholder is inserted
				// after every occurrence and filled with a number and a letter. Region 2, mission
				// 3 gives 5 × 1 + 3 = 8 and character 5 × 1 + 65 + 3 - 1 = 72, which is 'H',
				// producing "8H". The edited string is what gets passed to Localization.Get as the
				// key.
				if (e.Mission.Series.Type == SeriesType.TrophySeries && successMessage.Contains ("Sector")) {
					successMessage = successMessage.Replace ("Sector", "Sector {0}");
					int letterAsciiValue = 5 * (e.Mission.Region.Number - 1) + 65 + (int)e.Mission.Number - 1;
					int missionNumberNew = 5 * (e.Mission.Region.Number - 1) + (int)e.Mission.Number;
					successMessage = string.Format (Localization.Get (successMessage), missionNumberNew.ToString () + (char)letterAsciiValue);
				} else {
					successMessage = Localization.Get (successMessage);
				}
				SetMissionOutcomeMessageText (successMessage);
				SetGameOverWinPlayerMessage ();
			} else {
				SetMissionOutcomeText (Localization.Get (LocalizationKeys.QUEST_FAILED_KEY));
				SetMissionOutcomeTextColor (MISSION_FAILURE_TEXT_COLOR);

				// Running out of arrows uses a fixed text, a target killed by arrow uses the
				// mission's own message, and every other reason uses the mission's failure
				// message.
				if (e.FailureReason == FailureReason.OutOfArrows) {
					SetMissionOutcomeMessageText (Localization.Get (RAN_OUT_OF_ARROW_TEXT));
				} else if (e.FailureReason == FailureReason.TargetKilledByArrow) {
					SetMissionOutcomeMessageText (Localization.Get (e.Mission.KilledByArrowMessage));
				} else {
					SetMissionOutcomeMessageText (Localization.Get (e.Mission.FailureMessage));
				}
				SetGameOverLosePlayerMessage ();
			}
			// Init runs after every label is set, so the tweens replay with the new text.
			Init ();
		}

		string BuildLocalizationKeyForGameWinMessage (int index)
		{
			// Index 0 yields GAME_WIN_MESSAGE_0.
			return "GAME_WIN_MESSAGE_" + index;
		}

		string BuildLocalizationKeyForGameLoseMessage (int index)
		{
			return "GAME_LOSE_MESSAGE_" + index;
		}
	}
}
