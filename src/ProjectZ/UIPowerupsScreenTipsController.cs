/*
 * Shows an informational tip for one powerup type inside the parent powerups screen.
 * ShowPowerupTip stores the type and activates the object. OnEnable then fills the heading, tip
 * text, background and large icon for that type from the parent's UIPowerupsScreenBaseController.
 * Dismissing deactivates the parent, and OnDisable turns the component off so only ShowPowerupTip
 * brings the tip back.
 */
using Cynora.Behaviours;
using Cynora.ProjectZ.IAP;
using UnityEngine;
using Cynora.Utils;
using Cynora.GUI.nGUI;

namespace Cynora.ProjectZ
{
    public class UIPowerupsScreenTipsController : MonoBehaviour
    {
        public UITexture txrPowerupIcon;

        public UILabel lbTip;
        public UILabel lbHeading;
        
        public UISprite sprtBg;

        /// <summary>
        /// Read in OnEnable, so ShowPowerupTip must set it before activation. A value matching no
        /// case leaves the previous texts, colours and icon in place.
        /// </summary>
        private PowerupType powerupType;
        /// <summary>
        /// Looked up on the parent in Awake, so this object must sit under a GameObject carrying
        /// that controller.
        /// </summary>
        private UIPowerupsScreenBaseController powerupScreenBaseController;

        /// <summary>
        /// These strings are localization keys passed to Localization.Get, not display text used
        /// directly.
        /// </summary>
        private const string BULLET_TIME_HEADER_TEXT = "SLOW TIME";
        private const string RADAR_HEADER_TEXT = "RADAR";
        private const string FATAL_HEADER_TEXT = "KILL SHOT";
        
        private const string BULLET_TIME_TIP_TEXT = "By slowing down time, you can aim better";
        private const string RADAR_TIP_TEXT = "Radar can help you to instantly locate zombies";
        private const string FATAL_TIP_TEXT = "With KILL SHOT, you can kill any zombie in just one hit";

        /// <summary>
        /// Assigns the type before enabling, because enabling is what triggers OnEnable and the
        /// refill of the popup.
        /// </summary>
        public void ShowPowerupTip(PowerupType powerupType)
        {
            this.powerupType = powerupType;
            enabled = true;
            gameObject.SetActive(true);
        }
        
        private void Awake()
        {
            powerupScreenBaseController = transform.parent.GetComponent<UIPowerupsScreenBaseController>();
        }

        private void OnEnable()
        {
            Init();
        }

        private void Init()
        {
            PreparePopupForPowerup();
        }

        private void PreparePopupForPowerup()
        {
            switch (powerupType)
            {
                case PowerupType.BulletTime:
                    SetHeadingGradient(powerupScreenBaseController.BULLET_TIME_HEADING_GRADIENT_TOP_COLOR, powerupScreenBaseController.BULLET_TIME_HEADING_GRADIENT_BOTTOM_COLOR);
                     SetBgColor(powerupScreenBaseController.BULLET_TIME_BG_COLOR);
                     SetHeadingText(Localization.Get(BULLET_TIME_HEADER_TEXT));
                     SetTipText(Localization.Get(BULLET_TIME_TIP_TEXT));
                     SetPowerupIcon(powerupScreenBaseController.bulletTimeIconLarge);
                    break;
                case PowerupType.FatalArrow:
                    SetHeadingGradient(powerupScreenBaseController.FATAL_HEADING_GRADIENT_TOP_COLOR, powerupScreenBaseController.FATAL_HEADING_GRADIENT_BOTTOM_COLOR);
                     SetBgColor(powerupScreenBaseController.FATAL_BG_COLOR);
                     SetHeadingText(Localization.Get(FATAL_HEADER_TEXT));
                     SetTipText(Localization.Get(FATAL_TIP_TEXT));
                     SetPowerupIcon(powerupScreenBaseController.fatalIconLarge);
                    break;
                case PowerupType.Radar:
                    SetHeadingGradient(powerupScreenBaseController.RADAR_HEADING_GRADIENT_TOP_COLOR, powerupScreenBaseController.RADAR_HEADING_GRADIENT_TOP_COLOR);
                    SetBgColor(powerupScreenBaseController.RADAR_BG_COLOR);
                    SetHeadingText(Localization.Get(RADAR_HEADER_TEXT));
                    SetTipText(Localization.Get(RADAR_TIP_TEXT));
                    SetPowerupIcon(powerupScreenBaseController.radarIconLarge);
                    break;
            }
        }

        private void SetHeadingGradient(Color topColor, Color bottomColor)
        {
            lbHeading.gradientTop = topColor;
            lbHeading.gradientBottom = bottomColor;
        }

        /// <summary>
        /// The fixed alpha is set after the colour, so it overrides whatever alpha the passed
        /// colour carried.
        /// </summary>
        private void SetBgColor(Color color)
        {
            sprtBg.color = color;
            sprtBg.alpha = 0.50980395f;
        }
        
        private void SetHeadingText(string text)
        {
            lbHeading.text = text.ToUpper();
        }
        
        private void SetTipText(string text)
        {
            lbTip.text = text;
        }
        
        private void SetPowerupIcon(Texture texture)
        {
            txrPowerupIcon.mainTexture = texture;
        }

        /// <summary>
        /// Hides the whole powerups screen by deactivating the parent. This child's OnDisable then
        /// runs through the hierarchy change.
        /// </summary>
        private void OnBtnDismissPress()
        {
            transform.parent.gameObject.SetActive(false);
            
        }
        
        /// <summary>
        /// Turning the component off means reactivating the parent alone does not rerun OnEnable.
        /// ShowPowerupTip sets enabled back to true, and that is what triggers the refresh.
        /// </summary>
        private void OnDisable()
        {
            enabled = false;
        }
    }

}
