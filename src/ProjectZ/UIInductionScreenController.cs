/*
 * Runs a three-step intro dialogue in which the player enters a name, sees it inserted into the
 * next line, and then goes on to the main menu. Every enable restarts at step one. Update sets the
 * Next button every frame from the name label. OnBtnNextPress advances screenState and calls
 * ShowScreenState to fill the two dialogue labels.
 */
using System;
using System.Text;
using UnityEngine;
using Cynora.Behaviours;
using Cynora.GUI.nGUI;

namespace Cynora.ProjectZ
{
	public class UIInductionScreenController : MonoBehaviour
	{
		/// <summary>
		/// These texts are also the localization keys, and Localization.Get looks each one up when
		/// its state is shown.
		/// </summary>
		private const string DARIUS_CONVERSATION_TEXT_ONE = "You alright, mate?";
		private const string DARIUS_CONVERSATION_TEXT_TWO = "I am [Player Name], what the heck were you doing out there, all by yourself?";
		private const string DARIUS_CONVERSATION_TEXT_THREE = "Yea, don’t worry. I’ll find another. We need to get to sector 5E. Got some folks back there who could fix you up.";
		private const string JACK_CONVERSATION_TEXT_ONE = "I’ve had better days. Thanks for your help back there. Who are you?";
		private const string JACK_CONVERSATION_TEXT_TWO = "Same as you - surviving. Hey, your bow is broken.";
		private const string JACK_CONVERSATION_TEXT_THREE = "I thought nobody survived the outbreak.";

		private enum ScreenState
		{
			One,
			Two,
			Three
		}

		private ScreenState screenState;

		public UILabel lbDariusDialogue;
		public UILabel lbJackDialogue;
		public UISprite sprtBtnNext;

		public UIWidget wdtPlayerName;
		public UILabel lbPlayerName;

		void OnEnable ()
		{
			DisableNextBtn ();
			screenState = ScreenState.One;
			ShowScreenState ();
		}

		void Update ()
		{
			// A name must have at least two characters and must differ from the localized
			// placeholder, so "Al" passes and "A" does not. The check keeps running in later
			// steps, where the label still holds the saved name.
			if(lbPlayerName.text.Length >= 2 && !lbPlayerName.text.Equals(Localization.Get ("ENTER YOUR NAME")))
				EnableNextBtn();else
				DisableNextBtn();
		}



		void EnableNextBtn ()
		{
			sprtBtnNext.alpha = 1;
			sprtBtnNext.GetComponent<BoxCollider>().enabled = true;
		}

		void DisableNextBtn ()
		{
			// 100/255 gives an alpha of about 0.39, and disabling the collider stops presses as
			// well as dimming the button.
			sprtBtnNext.alpha = 100 / 255f;
			sprtBtnNext.GetComponent<BoxCollider>().enabled = false;
		}

		void ShowScreenState ()
		{
			switch (screenState)
			{
			case ScreenState.One:
				wdtPlayerName.gameObject.SetActive (true);
				lbDariusDialogue.text = Localization.Get (DARIUS_CONVERSATION_TEXT_ONE);
				lbJackDialogue.text = Localization.Get (JACK_CONVERSATION_TEXT_ONE);
				break;
			case ScreenState.Two:
				wdtPlayerName.gameObject.SetActive (false);
				var ConversationTextTwo = new StringBuilder (Localization.Get (DARIUS_CONVERSATION_TEXT_TWO));
				// The placeholder is replaced after localization, so translated strings must keep
				// the exact "[Player Name]" token.
				ConversationTextTwo = ConversationTextTwo.Replace ("[Player Name]", Cynora.Behaviours.UnityPersistentSingleton<UserProfile>.Instance.Name);
				lbDariusDialogue.text = ConversationTextTwo.ToString ();
				lbJackDialogue.text = Localization.Get (JACK_CONVERSATION_TEXT_TWO);
				break;
			case ScreenState.Three:
				lbDariusDialogue.text = Localization.Get (DARIUS_CONVERSATION_TEXT_THREE);
				lbJackDialogue.text = Localization.Get (JACK_CONVERSATION_TEXT_THREE);
				break;
			} 
		}

		void ShowMainMenuScreen()
		{
			Cynora.Behaviours.UnityPersistentSingleton<UIRootController>.Instance.panMainMenuScreen.gameObject.SetActive (true);
			UIWindow.PushWindow (Cynora.Behaviours.UnityPersistentSingleton<UIRootController>.Instance.panMainMenuScreen);
		}

		void OnBtnNextPress ()
		{
			switch (screenState)
			{
			case ScreenState.One:
				// The name is saved before step two, which reads it back from UserProfile to fill
				// the dialogue.
				Cynora.Behaviours.UnityPersistentSingleton<UserProfile>.Instance.Name = lbPlayerName.text;
				wdtPlayerName.gameObject.SetActive (false);
				LocalNotificationScheduler scheduler = GameObject.FindGameObjectWithTag(Tags.LocalNotificationScheduler).GetComponent<LocalNotificationScheduler>();
				scheduler.RescheduleNotifications();
				screenState = ScreenState.Two;
				ShowScreenState ();
				break;
			case ScreenState.Two:
				screenState = ScreenState.Three;
				ShowScreenState ();
				break;
			case ScreenState.Three:
				// Deactivates this screen first, then shows the main menu panel and pushes it onto
				// the window stack.
				gameObject.SetActive(false);
				ShowMainMenuScreen();
				break;
			} 
		}
	}
}
