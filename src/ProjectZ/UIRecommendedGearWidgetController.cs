/*
 * Shows a row of recommended-attribute slots for a mission. Each slot has the attribute icon and a
 * check or alert mark that compares the mission's recommended value with the current bow.
 * ShowQuestRecommendedGear fills one slot per recommended pair and stores the comparison results
 * on that slot's UIRecommendedGearHint. Pressing a slot reads those hints back to choose between
 * the value popup and the bow shop popup of the sibling UIRecommendedGearValueWidget.
 */
using UnityEngine;

namespace Cynora.ProjectZ
{
	public class UIRecommendedGearWidgetController : MonoBehaviour
	{
		public UIWidget[] wdtRecommendedGears;
		public UISprite[] sprtRecommendedGearIcon;
		public UISprite[] sprtRecommendedGearState;

		public bool inverted = false;

		Mission quest;
		UIRecommendedGearValueWidget recommendedGearValueWidget;

		static string IMG_ICON_ALERT = "img_icon_alert";
		static string IMG_ICON_CHECK_SMALL = "img_icon_check";

		void OnEnable()
		{
			recommendedGearValueWidget = GetComponent<UIRecommendedGearValueWidget>();
			DisableRecommendedGearWidgets();
		}

		public void ShowQuestRecommendedGear(Mission quest)
		{
			int i = 0;
			Bow currentBow = Loadout.Instance.CurrentBow;

			DisableRecommendedGearWidgets();
			recommendedGearValueWidget.HideWidget();

			// Slots are filled in enumeration order, so the slot arrays need at least as many
			// entries as the mission has recommendations. Slots past that count stay disabled from
			// the reset above.
			foreach (var gearPair in quest.GetRecommendedGears())
			{
				BowAttributeCode code = (BowAttributeCode)gearPair.Key;
				wdtRecommendedGears[i].gameObject.SetActive(true);

				sprtRecommendedGearIcon[i].spriteName = BowAttributeIconManager.GetAttributeSpriteName(code);

				UIRecommendedGearHint hint = wdtRecommendedGears[i].GetComponent<UIRecommendedGearHint>() as UIRecommendedGearHint;
				hint.bowAttributeCode = code;
				hint.quest = quest;

				Types.BaseValue value = currentBow.GetAttributeValue(gearPair.Key);

				// A check mark appears when the bow's current value is at least the recommended
				// one (CompareTo <= 0), and an alert otherwise.
				if (gearPair.Value.CompareTo(value) <= 0)
				{
					sprtRecommendedGearState[i].spriteName = IMG_ICON_CHECK_SMALL;
					hint.isRecommendedValueSatisfied = true;
				}
				else
				{
					sprtRecommendedGearState[i].spriteName = IMG_ICON_ALERT;
					hint.isRecommendedValueSatisfied = false;
				}

				Types.BaseValue maxValue = currentBow.GetMaxAttributeValue(gearPair.Key);

				// If even the bow's maximum value for this attribute falls short of the
				// recommendation, the hint is flagged so that a press opens the bow shop popup
				// instead of the value popup.
				if (gearPair.Value.CompareTo(maxValue) > 0)
				{
					hint.isBowRecommended = true;
				}
				else
				{
					hint.isBowRecommended = false;
				}

				hint.recommendedValue = gearPair.Value.ToString();

				i++;
			}
		}

		void DisableRecommendedGearWidgets()
		{
			foreach (UIWidget widget in wdtRecommendedGears)
			{
				widget.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Receives the pressed slot object. The inverted flag is forwarded only to the value
		/// popup, not to the bow shop popup.
		/// </summary>
		void OnBtnRecommendedGearPress(GameObject go)
		{
			UIRecommendedGearHint uiRecommendedGearHint = go.GetComponent<UIRecommendedGearHint>() as UIRecommendedGearHint;
			if (!uiRecommendedGearHint.isBowRecommended)
				recommendedGearValueWidget.ShowWidget(go, uiRecommendedGearHint.bowAttributeCode, uiRecommendedGearHint.isRecommendedValueSatisfied, inverted);
			else
				recommendedGearValueWidget.ShowBowShopWidget(go, uiRecommendedGearHint.bowAttributeCode, uiRecommendedGearHint.isRecommendedValueSatisfied);
		}
	}
}
