/*
 * Shows which component was activated, and on the equip button hides itself and shows the upgrade
 * screen.
 */
using UnityEngine;
using Cynora.GUI.nGUI;
using Cynora.Behaviours;

namespace Cynora.ProjectZ
{
	public class UIUpgradeActivatedScreenController : MonoBehaviour
	{
		#region Serialized Fields

		public UILabel lbActivatedComponentName;
		
		#endregion
		
		#region Private Fields

		private UIRootController uiRootController;
		
		#endregion
		
		#region Properties
		#endregion
		
		#region Unity LifeCycle Methods
		#endregion
		

		#region Public Methods

		public void SetActivatedComponent(string componentName)
		{
			// The component name, uppercased, is the localization key. Its localized text is
			// uppercased again and inserted into the gear-arrived format string.
			lbActivatedComponentName.text = string.Format(Localization.Get(LocalizationKeys.GEAR_ARRIVED_KEY), Localization.Get(componentName.ToUpper()).ToUpper());
		}

		#endregion

		private void OnEnable()
		{
			// OnEquipButtonPress uses this cached root controller, so it relies on OnEnable having
			// run first.
			uiRootController = UIRootController.Instance;
		}

		#region Unity Callbacks

		private void OnEquipButtonPress()
		{	
			gameObject.SetActive(false);

			UIWindow.Show(uiRootController.panUpgradeScreen);
		}

		#endregion
	}
}
