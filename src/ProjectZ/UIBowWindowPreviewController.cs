using UnityEngine;

namespace Cynora.ProjectZ
{
	/// <summary>
	/// The bow preview of the bow screens: writes a bow's name and attributes into the labels the
	/// screen hands it (a null label is left out).
	/// </summary>
	public class UIBowWindowPreviewController : MonoBehaviour
	{
		private UILabel lbName, lbCapacity, lbPower, lbSight, lbStability;
		private Bow shownBow;

		public void SetLabels(UILabel name, UILabel capacity, UILabel power, UILabel sight, UILabel stability)
		{
			lbName = name;
			lbCapacity = capacity;
			lbPower = power;
			lbSight = sight;
			lbStability = stability;
		}

		/// <summary>
		/// The bow already shown is written again only when forced.
		/// </summary>
		public void SetBow(Bow bow, bool forceRefresh)
		{
			if (bow == shownBow && !forceRefresh)
			{
				return;
			}
			shownBow = bow;

			if (lbName != null) lbName.text = Localization.Get(bow.Name).ToUpper();
			lbCapacity.text = bow.Quiver.Capacity.Current.ToString();
			lbPower.text = bow.Power.Current.ToString();
			lbSight.text = bow.BowSight.Pins.Current.ToString();
			lbStability.text = bow.GetAttributeValue(BowAttributeCode.Stability).ToString();
		}
	}
}
