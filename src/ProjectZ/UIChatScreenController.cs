/*
 * Fills the chat screen between the player and an NPC each time it is enabled. The tutorial state
 * held by the TutorialManager singleton picks the NPC portrait, the NPC line and the player's
 * reply. The NPC line is prefixed with the profile name and a comma. On the Next button, a press
 * in the Done state before the reward flag exists writes that flag and swaps this screen for the
 * powerup reward screen. Every other press hands control to the quest screen's chat handler.
 */
using UnityEngine;
using System.Collections;
using Cynora.Behaviours;
using Cynora.Persistence;

namespace Cynora.ProjectZ
{
	/// <summary>
	/// UI chat screen controller.
	/// Purpose of this script is to control chat screen between user and NPC.
	/// </summary>
	public class UIChatScreenController : MonoBehaviour {

		/// <summary>
		/// Only the presence of this key matters: OnNextButtonPress checks HasKey, so once it has
		/// been set the reward branch is not taken again.
		/// </summary>
		private const string POWERUP_REWARD_KEY =		"ChatScreenController.PowerupRewarded";
		private const string DARIUS_DIALOGUE_ONE_TEXT =	"Roger that.";
		private const string DARIUS_DIALOGUE_TWO_TEXT =	"On my way, doc.";
		private const string DARIUS_DIALOGUE_THREE_TEXT =	"BRING IT ON";
		private const string GENERAL_CONVERSATION_TEXT =@"General here. Pete is on his way to get supplies from sector 2B. Cover him, will you?";
		private const string SCIENTIST_CONVERSATION_TEXT =@"Dr. Gray here. We need zombie samples for the anti-virus. Need your help. I heard there are some bodies at sector 4D.";
		private const string KATE_CONVERSATION_TEXT =@"Kate here. You've shown great potential so General has now opened star quests for you - these are high priority elite quests. It's time to flush them out and clean the city. I’ll be around to assist you.";
		private const string GENERAL_CONVERSATION_LOCALIZATION_KEY =	"general_dialogue_1";
		private const string SCIENTIST_CONVERSATION_LOCALIZATION_KEY =	"scientist_dialogue_1";
		private const string KATE_CONVERSATION_LOCALIZATION_KEY =		"kate_dialogue_3";
		private const string GENERAL_NAME_TEXT =	"General Stone";
		private const string SCIENTIST_NAME_TEXT =	"Dr. Gray";
		private const string KATE_NAME_TEXT =	"Kate Brown";
		public UITexture txrOtherPerson;
		public UILabel lbDariusDialogue;
		public UILabel lbOtherPersonDialogue;
		public UILabel lbOtherPersonName;
		public Texture txrGeneral;
		public Texture txrScientist;
		public Texture txrKate;

		void OnEnable ()
		{
			// Runs on every enable, so the text always matches the tutorial state at the moment
			// the screen is shown.
			ShowChatConversation ();
		}

		private void ShowChatConversation ()
		{
			// A tutorial state other than the three handled here leaves the portrait and both
			// labels as they were last set.
			switch(UnityPersistentSingleton<TutorialManager>.Instance.CurrentTutorialState)
			{
				case TutorialState.BuyWeapon:
					txrOtherPerson.mainTexture = txrGeneral;
					lbOtherPersonDialogue.text = UnityPersistentSingleton<UserProfile>.Instance.Name + ", " + Localization.Get (GENERAL_CONVERSATION_TEXT);
					lbDariusDialogue.text =Localization.Get(DARIUS_DIALOGUE_ONE_TEXT);
				break;
				case TutorialState.RecommendeGearIntro:
					txrOtherPerson.mainTexture = txrScientist;
					lbOtherPersonDialogue.text = UnityPersistentSingleton<UserProfile>.Instance.Name + ", " + Localization.Get (SCIENTIST_CONVERSATION_TEXT);
					lbDariusDialogue.text = Localization.Get (DARIUS_DIALOGUE_TWO_TEXT);
				break;
				case TutorialState.Done:
					txrOtherPerson.mainTexture = txrKate;
					lbOtherPersonDialogue.text = UnityPersistentSingleton<UserProfile>.Instance.Name + ", " + Localization.Get (KATE_CONVERSATION_TEXT);
					// Only this reply gets an exclamation mark appended after localization.
					lbDariusDialogue.text = Localization.Get (DARIUS_DIALOGUE_THREE_TEXT)+"!";
				break;
			}
		}

		/// <summary>
		/// Types the text into the NPC label one character every 0.05 s, so a 40-character line
		/// takes about 2 s; it has to be run through StartCoroutine.
		/// </summary>
		IEnumerator AnimateChatText(string text)
		{
			lbOtherPersonDialogue.text = string.Empty;
			foreach(char letter in text.ToCharArray())
			{
				lbOtherPersonDialogue.text +=letter;
				yield return new WaitForSeconds(0.05f);
			}
		}

		private void OnNextButtonPress()
		{
			// The store is fetched on every press rather than cached in a field.
			var persistentStore = PersistentStoreFactory.GetPersistentStore ();
			// Both conditions must hold: the tutorial is finished and the reward flag has never
			// been written.
			if(UnityPersistentSingleton<TutorialManager>.Instance.CurrentTutorialState == TutorialState.Done && !persistentStore.HasKey(POWERUP_REWARD_KEY))
			{
				persistentStore.SetBool(POWERUP_REWARD_KEY,true);
				UnityPersistentSingleton<UIRootController>.Instance.panPowerupRewardScreen.gameObject.SetActive(true);
				// Hiding this screen after activating the reward screen leaves the reward screen
				// as the one on display.
				gameObject.SetActive(false);
			}
			else
			{
				// All other presses, including later ones in the Done state, defer to the quest
				// screen's chat-next handler.
				UnityPersistentSingleton<UIRootController>.Instance.panLevelSelectionScreen.GetComponent<UIQuestScreenController>().OnBtnChatScreenNextPress();
			}
		}
	}
}
