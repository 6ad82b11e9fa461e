/*
 * Plays a six-step scripted conversation between two labels. On enable the panel fades in, then
 * the first step starts. Each tap stops every running coroutine and moves to the next step. A tap
 * on the last step hides this screen and opens the main menu window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Cynora.Behaviours;
using Cynora.GUI.nGUI;

namespace Cynora.ProjectZ
{
	public class UIStoryPage1Controller : MonoBehaviour
	{
		private const string DARIUSE_LINE_ONE = "You alright, mate?";
		private const string SURVIVOR_LINE_ONE = "I’ve had better days! Thanks for your help back there.";

		private const string DARIUSE_LINE_TWO = "I am Darius.\n\nWhat the heck were you doing out here, all by yourself?";
		private const string SURVIVOR_LINE_TWO = "The same as you were! SURVIVING!\n\nHey, your bow is broken. ";

		private const string DARIUSE_LINE_THREE = "Yea, don’t worry. I will find another.\n\nWe need to get to 120 E’ 87th Street.\n\nGot some folks back there who could fix you up.";
		private const string SURVIVOR_LINE_THREE = "Alright. Lets go.";


		public UILabel lbDariusConversation;

		public UILabel lbSurvivorConversation;

		public UITexture txrBg;

		#region Serialized Fields
		#endregion
		
		#region Private Fields

		/// <summary>
		/// Current dialogue step. ShowScreen sets it to Chat1, and each tap raises it by one, so
		/// the steps play in the enum's order.
		/// </summary>
		private ChatState chatState;
		#endregion
		
		#region Unity LifeCycle Methods

		#endregion

		private void OnEnable()
		{
			// The dialogue waits until the panel's fade-in coroutine has brought alpha to 1.
			StartCoroutine(ShowScreen(GetComponent<UIPanel>()));
		}

		/// <summary>
		/// Chat2, Chat4 and Chat6 first write the previous line in full, because OnTap's
		/// StopAllCoroutines may have cut its typing off mid-line.
		/// </summary>
		private void ShowChat()
		{
			switch(chatState)
			{
				case ChatState.Chat1:
					StartCoroutine(AnimateChatText(lbDariusConversation, DARIUSE_LINE_ONE));
					break;

				case ChatState.Chat2:
					lbDariusConversation.text = DARIUSE_LINE_ONE;
					StartCoroutine(AnimateChatText(lbSurvivorConversation, SURVIVOR_LINE_ONE));
					break;

				case ChatState.Chat3:
					StartCoroutine(FadeOutLabel(lbSurvivorConversation));
					StartCoroutine(AnimateChatText(lbDariusConversation, DARIUSE_LINE_TWO));
					StartCoroutine(FadeOutLabel(lbSurvivorConversation));

					break;

				case ChatState.Chat4:
					lbDariusConversation.text = DARIUSE_LINE_TWO;
					StartCoroutine(AnimateChatText(lbSurvivorConversation, SURVIVOR_LINE_TWO));
					break;

				case ChatState.Chat5:
					lbDariusConversation.text = DARIUSE_LINE_THREE;
					StartCoroutine(AnimateChatText(lbDariusConversation, DARIUSE_LINE_THREE));
					StartCoroutine(FadeOutLabel(lbSurvivorConversation));
					break;

				case ChatState.Chat6:
					lbDariusConversation.text = DARIUSE_LINE_THREE;
					StartCoroutine(AnimateChatText(lbSurvivorConversation, SURVIVOR_LINE_THREE));
					break;


			}
		}
		#region Private Methods

		private IEnumerator ShowScreen(UIPanel panel)
		{
			while (panel.alpha < 1f) 
			{
				// At 6 per second a panel starting at alpha 0 becomes opaque in about 0.17 s.
				// Clamp01 stops it at exactly 1, which ends the loop.
				panel.alpha = Mathf.Clamp01(panel.alpha + RealTime.deltaTime * 6f);
				
				yield return null;
			}

			chatState = ChatState.Chat1;
			ShowChat();
		}

		private IEnumerator FadeInLabel(UILabel label)
		{
			// The background texture's collider stays off while the label fades in. It is turned
			// back on only once alpha reaches 1.
			txrBg.GetComponent<BoxCollider>().enabled = false;

			while (label.alpha < 1f) 
			{
				label.alpha = Mathf.Clamp01(label.alpha + RealTime.deltaTime * 6f);
				
				yield return null;
			}

			txrBg.GetComponent<BoxCollider>().enabled = true;
		}

		private IEnumerator FadeOutLabel(UILabel label)
		{
			while (label.alpha > 0) 
			{
				// Clamp01 brings alpha to exactly 0, which ends the loop.
				label.alpha = Mathf.Clamp01(label.alpha - RealTime.deltaTime * 6f);
				
				yield return null;
			}
		}

		private IEnumerator AnimateChatText(UILabel label, string text)
		{
			// Alpha is forced to 1 because an earlier fade-out may have left the label invisible.
			label.alpha = 1f;
			label.text = string.Empty;
			foreach(char letter in text.ToCharArray())
			{
				label.text += letter;

				// A period waits 0.05 s on top of the usual 0.03 s. For example, "Alright. Lets
				// go." has 17 characters and two periods, so it takes 17 × 0.03 + 2 × 0.05 = 0.61
				// s.
				if(letter == '.')
				{
					yield return new WaitForSeconds(0.05f);
				}
				
				yield return new WaitForSeconds(0.03f);
			}

		}

		private void OnTap()
		{
			// Stopping everything cuts off any typing or fading still in progress before the next
			// step rewrites the labels.
			StopAllCoroutines();

			if(chatState == ChatState.Chat6)
			{
				gameObject.SetActive(false);

				UIRootController.Instance.panMainMenuScreen.gameObject.SetActive(true);

				UIWindow.PushWindow(UIRootController.Instance.panMainMenuScreen);
			}
			else
			{
				chatState++;

				ShowChat();
			}

		}

		#endregion

		#region Nested Types

		/// <summary>
		/// Declaration order is the dialogue order, since OnTap advances with chatState++.
		/// </summary>
		private enum ChatState
		{
			Chat1,
			Chat2,
			Chat3,
			Chat4,
			Chat5,
			Chat6
		}

		#endregion
	}
}
