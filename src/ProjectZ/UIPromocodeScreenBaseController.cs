/*
 * Picks which child panel the promocode screen opens with: the promocode widget when the manager
 * already has a user id, otherwise the login widget. Disabling the screen turns both panels off,
 * so each enable starts with both hidden.
 */
using Cynora.Behaviours;
using UnityEngine;

namespace Cynora.ProjectZ
{
	public class UIPromocodeScreenBaseController : MonoBehaviour
	{
		public UIWidget wdtLogin;
		public UIWidget wdtPromocode;

		void OnEnable()
		{
			if (UnityPersistentSingleton<PromocodeManager>.Instance.IsUserIdAvailable)
			{
				wdtPromocode.gameObject.SetActive(true);
			}
			else
			{
				wdtLogin.gameObject.SetActive(true);
			}
		}

		void OnBtnDismissPress()
		{
			gameObject.SetActive(false);
		}

		void OnDisable()
		{
			wdtLogin.gameObject.SetActive(false);
			wdtPromocode.gameObject.SetActive(false);
		}
	}
}
