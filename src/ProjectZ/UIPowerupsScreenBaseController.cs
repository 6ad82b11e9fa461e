/*
 * Hosts the powerups popup, which shows either a tip or an IAP pack. Each Show method activates
 * this object and passes the request to the matching child controller. Disabling the object hides
 * both popup widgets, so neither stays visible across showings. It also holds large and small
 * icons, plus background and heading gradient colours, for each of the three powerup types.
 */
using Cynora.ProjectZ.IAP;
using UnityEngine;

namespace Cynora.ProjectZ
{
	public class UIPowerupsScreenBaseController : MonoBehaviour
	{
        public UIWidget wdtPopupIAP;
        public UIWidget wdtPopupTip;

		public Texture radarIconLarge;
		public Texture bulletTimeIconLarge;
		public Texture fatalIconLarge;

		public Texture radarIconSmall;
		public Texture bulletTimeIconSmall;
		public Texture fatalIconSmall;

        /// <summary>
        /// Readonly instance fields, set when the component is created. Each powerup type has a
        /// background colour and a top and bottom heading-gradient colour.
        /// </summary>
        public readonly Color BULLET_TIME_BG_COLOR = new Color(0.58431375f, 0.43529412f, 0.22352941f);
        public readonly Color BULLET_TIME_HEADING_GRADIENT_TOP_COLOR = new Color(0.90588236f, 0.84705883f, 0.38039216f);
        public readonly Color BULLET_TIME_HEADING_GRADIENT_BOTTOM_COLOR = new Color(0.88235295f, 0.6901961f, 0.3254902f);

        public readonly Color FATAL_BG_COLOR = new Color(0.30980393f, 0.39607844f, 0.40784314f);
        public readonly Color FATAL_HEADING_GRADIENT_TOP_COLOR = new Color(0.39607844f, 0.8862745f, 0.8901961f);
        public readonly Color FATAL_HEADING_GRADIENT_BOTTOM_COLOR = new Color(0.15686275f, 0.6f, 0.60784316f);

        public readonly Color RADAR_BG_COLOR = new Color(0.36862746f, 0.40784314f, 0.2784314f);
        public readonly Color RADAR_HEADING_GRADIENT_TOP_COLOR = new Color(0.6509804f, 0.74509805f, 0.32941177f);
        public readonly Color RADAR_HEADING_GRADIENT_BOTTOM_COLOR = new Color(0.48235294f, 0.5568628f, 0.22745098f);

        public void ShowPowerupTip(PowerupType powerupType)
        {
            gameObject.SetActive(true);
            // This object is activated before the child controller is called, so the child runs
            // inside an active hierarchy.
            wdtPopupTip.GetComponent<UIPowerupsScreenTipsController>().ShowPowerupTip(powerupType);
        }

        public void ShowPowerupIAP(PowerupsPack powerupsPack)
        {
            gameObject.SetActive(true);
            wdtPopupIAP.GetComponent<UIPowerupsScreenIAPController>().ShowPack(powerupsPack);
        }

		public void SetMissionOnRestartBtnPress(Mission mission)
		{
		}

        private void OnDisable()
        {
            // Both popups are hidden on disable, whichever one was showing.
            wdtPopupIAP.gameObject.SetActive(false);
            wdtPopupTip.gameObject.SetActive(false);
        }
	}
}
