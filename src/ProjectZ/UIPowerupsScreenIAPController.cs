/*
 * Shows an in-app purchase offer for a powerups pack inside the parent powerups screen, and closes
 * it after a purchase or a dismissal. A caller passes the pack to ShowPack, which activates the
 * object. OnEnable then runs Init, which subscribes to the store's PurchaseSucceeded event. Init
 * fills either the single-pack or the combo-pack layout using colours and icons from the parent's
 * UIPowerupsScreenBaseController, and broadcasts PromptedForIAP. The dismiss, alert and buy
 * handlers move between the buy popup and a confirmation alert. OnDisable unsubscribes and hides
 * every sub-widget, so the next showing starts from a blank layout.
 */
using System.Collections.Generic;
using Cynora.Behaviours;
using Cynora.GUI.nGUI;
using Cynora.ProjectZ.IAP;
using UnityEngine;
using Cynora.IAP;
using Cynora.Utils;

namespace Cynora.ProjectZ
{
    public class UIPowerupsScreenIAPController : MonoBehaviour
    {
		public UIPanel panZombieInfoHUD;
        
        public UIWidget wdtAlertPopup;
        public UIWidget wdtBuyPopup;
        public UIWidget wdtSinglePack;
        public UIWidget wdtComboPack;
        public UIWidget wdtComicBubbleAlertInst;
        public UIWidget[] wdtComboPackPowerupIcons;
        
        public UITexture txrSinglePackPowerupIcon;
        public UITexture[] txrComboPowerupsIcons;
        
        public UISprite sprtBg;
        
        public UILabel lbHeading;
        public UILabel lbBodyInst;
        public UILabel lbPackPrice;
        public UILabel lbSinglePowerupUnits;
        public UILabel[] lbComboPowerupsUnits;

        /// <summary>
        /// Looked up on the parent transform in Awake and used for all colours and icon textures,
        /// so this object must be a child of a GameObject carrying that controller.
        /// </summary>
        private UIPowerupsScreenBaseController powerupsScreenBaseController;
        /// <summary>
        /// Set by ShowPack before activation. Init dereferences it, so it must be assigned before
        /// the first OnEnable runs.
        /// </summary>
        private PowerupsPack powerupsPack;
        
        /// <summary>
        /// These header and body strings are passed to Localization.Get as keys, so editing the
        /// text changes which localization entry is looked up.
        /// </summary>
        private const string BULLET_TIME_HEADER_TEXT = "SLOW TIME PACK";
        private const string RADAR_HEADER_TEXT = "RADAR PACK";
        private const string FATAL_HEADER_TEXT = "KILL SHOT PACK";
        private const string COMBO_PACK_HEADER_TEXT = "POWER UP PACK";
        
        private const string BULLET_TIME_BODY_TEXT = "Slow down time and aim better with SLOW TIME power up";
        private const string RADAR_BODY_TEXT = "Instantly locate zombies with RADAR power up";
        private const string FATAL_BODY_TEXT = "Kill any zombie in one shot with KILL SHOT power up";
        private const string COMBO_PACK_BODY_TEXT = "Don't give up! POWER UPS are helpful in difficult quests! Get some and give another try!";

        /// <summary>
        /// Stores the pack before turning the component and object on, because activation triggers
        /// OnEnable and Init, which read the pack. If the component and object are already enabled
        /// and active, neither call triggers OnEnable, so the layout is not rebuilt for the new
        /// pack.
        /// </summary>
        public void ShowPack(PowerupsPack powerupsPack)
        {
            this.powerupsPack = powerupsPack;
            enabled = true;
            gameObject.SetActive(true);
        }
        
        private void Awake()
        {
            powerupsScreenBaseController = transform.parent.GetComponent<UIPowerupsScreenBaseController>();
        }

        private void OnEnable()
        {
            Init();
        }

        private void Init()
        {
            wdtBuyPopup.gameObject.SetActive(true);
            panZombieInfoHUD.gameObject.SetActive(false);
            
            // Subscribed on each enable and removed in OnDisable, so one handler is attached per
            // showing. Any successful store purchase while subscribed closes this popup, because
            // the handler ignores which item was bought.
            UnityPersistentSingleton<IAPManager>.Instance.Store.PurchaseSucceeded += OnPurchaseSucceeded;
            
            if (powerupsPack.Combo)
            {
                ShowComboPack();
            }
            else
            {
                ShowSinglePack();
            }

            lbPackPrice.text = powerupsPack.Price.ToString();
            
            // The same message is broadcast again from OnDisable, so listeners receive it once
            // when the offer opens and once when it closes.
            Messenger.Broadcast("PromptedForIAP");
        }

        /// <summary>
        /// Uses the radar colours for the combo layout and fills one icon slot per powerup type
        /// that passes the unit filter. Example: BulletTime 3, FatalArrow 0, Radar 2 fills slot 0
        /// with "x 3" and the small slow-time icon, and slot 1 with "x 2" and the small radar icon.
        /// The third slot stays hidden from the last OnDisable.
        /// </summary>
        private void ShowComboPack()
        {
            wdtComboPack.gameObject.SetActive(true);
            
            SetBgColor(powerupsScreenBaseController.RADAR_BG_COLOR);
            SetHeadingGradient(powerupsScreenBaseController.RADAR_HEADING_GRADIENT_TOP_COLOR,powerupsScreenBaseController.RADAR_HEADING_GRADIENT_BOTTOM_COLOR);

            Dictionary<PowerupType, uint> ComboPackPowerups = new Dictionary<PowerupType, uint>();
            
            SetHeadingText(Localization.Get(COMBO_PACK_HEADER_TEXT));
            BuildComboPackPowerupsUnitsDictionary(ComboPackPowerups);
            
            // The slot index is shared by three parallel arrays: icon widgets, unit labels and
            // icon textures. It advances once per dictionary entry, so each array needs at least
            // as many elements as there are entries.
            int index = 0;
            foreach (var powerup in ComboPackPowerups)
            {
                wdtComboPackPowerupIcons[index].gameObject.SetActive(true);
                
                lbComboPowerupsUnits[index].text = "x " + powerup.Value;

                switch (powerup.Key)
                {
                        case PowerupType.BulletTime:
                        txrComboPowerupsIcons[index].mainTexture = powerupsScreenBaseController.bulletTimeIconSmall;
                        break;
                        case PowerupType.FatalArrow:
                        txrComboPowerupsIcons[index].mainTexture = powerupsScreenBaseController.fatalIconSmall;
                        break;
                        case PowerupType.Radar:
                        txrComboPowerupsIcons[index].mainTexture = powerupsScreenBaseController.radarIconSmall;
                        break;
                }
                
                index++;
            }
        }

        /// <summary>
        /// Adds a type only when its unit count is from 1 to 5. Zero and counts of 6 or more are
        /// left out, so a pack with 10 radar units shows no radar slot. Each type is added at most
        /// once, so Add never meets a duplicate key.
        /// </summary>
        private void BuildComboPackPowerupsUnitsDictionary(Dictionary<PowerupType,uint> ComboPackPowerups)
        {
            if(powerupsPack.BulletTimeUnits > 0 && powerupsPack.BulletTimeUnits < 6)
            {
                ComboPackPowerups.Add(PowerupType.BulletTime,powerupsPack.BulletTimeUnits);
            }
            if(powerupsPack.FatalArrowUnits > 0 && powerupsPack.FatalArrowUnits < 6)
            {
                ComboPackPowerups.Add(PowerupType.FatalArrow,powerupsPack.FatalArrowUnits);
            }
            if(powerupsPack.RadarUnits > 0 && powerupsPack.RadarUnits < 6)
            {
                ComboPackPowerups.Add(PowerupType.Radar,powerupsPack.RadarUnits);
            }
        }

        /// <summary>
        /// Chooses one powerup type, then applies that type's heading colours, background,
        /// localized heading and body, unit count and large icon.
        /// </summary>
        private void ShowSinglePack()
        {
            wdtSinglePack.gameObject.SetActive(true);
            
            PowerupType powerupType = GetSinglePackPowerupType();

            switch (powerupType)
            {
                case PowerupType.BulletTime:
                    SetHeadingGradient(powerupsScreenBaseController.BULLET_TIME_HEADING_GRADIENT_TOP_COLOR, powerupsScreenBaseController.BULLET_TIME_HEADING_GRADIENT_BOTTOM_COLOR);
                    SetBgColor(powerupsScreenBaseController.BULLET_TIME_BG_COLOR);
                    SetHeadingText(Localization.Get(BULLET_TIME_HEADER_TEXT));
                    lbSinglePowerupUnits.text = "x " + powerupsPack.BulletTimeUnits;
                    SetPowerupBodyText(Localization.Get(BULLET_TIME_BODY_TEXT));
                    SetPowerupIcon(txrSinglePackPowerupIcon,powerupsScreenBaseController.bulletTimeIconLarge);
                    break;
                case PowerupType.FatalArrow:
                    SetHeadingGradient(powerupsScreenBaseController.FATAL_HEADING_GRADIENT_TOP_COLOR, powerupsScreenBaseController.FATAL_HEADING_GRADIENT_BOTTOM_COLOR);
                    SetBgColor(powerupsScreenBaseController.FATAL_BG_COLOR);
                    SetHeadingText(Localization.Get(FATAL_HEADER_TEXT));
                    lbSinglePowerupUnits.text = "x " + powerupsPack.FatalArrowUnits;
                    SetPowerupBodyText(Localization.Get(FATAL_BODY_TEXT));
                    SetPowerupIcon(txrSinglePackPowerupIcon,powerupsScreenBaseController.fatalIconLarge);
                    break;
                case PowerupType.Radar:
                    SetHeadingGradient(powerupsScreenBaseController.RADAR_HEADING_GRADIENT_TOP_COLOR,powerupsScreenBaseController.RADAR_HEADING_GRADIENT_TOP_COLOR);
                    SetBgColor(powerupsScreenBaseController.RADAR_BG_COLOR);
                    SetHeadingText(Localization.Get(RADAR_HEADER_TEXT));
                    lbSinglePowerupUnits.text = "x " +  powerupsPack.RadarUnits;
                    SetPowerupBodyText(Localization.Get(RADAR_BODY_TEXT));
                    SetPowerupIcon(txrSinglePackPowerupIcon,powerupsScreenBaseController.radarIconLarge);
                    break;
            }
        }


        /// <summary>
        /// Picks by priority: BulletTime if it has units, else FatalArrow if it has units, else
        /// Radar. Radar is returned even when all three counts are zero. A pack with BulletTime 2
        /// and Radar 4 is therefore shown as a slow-time pack.
        /// </summary>
        private PowerupType GetSinglePackPowerupType()
        {
            if (powerupsPack.BulletTimeUnits > 0)
            {
                return PowerupType.BulletTime;
            }
            if (powerupsPack.FatalArrowUnits > 0)
            {
                return PowerupType.FatalArrow;
            }
            return PowerupType.Radar;
        }

        /// <summary>
        /// Resumes gameplay, then closes the parent screen and this popup. Deactivating runs
        /// OnDisable, which removes this handler.
        /// </summary>
        private void OnPurchaseSucceeded(IAPStore store, IAPTransaction transaction)
        {
            ResumeGame();
            
            transform.parent.gameObject.SetActive(false);
            gameObject.SetActive(false);
        }

        private void SetHeadingGradient(Color topColor, Color bottomColor)
        {
            lbHeading.gradientTop = topColor;
            lbHeading.gradientBottom = bottomColor;
        }

        /// <summary>
        /// Applies the tint first and then sets alpha on its own, so the colour's own alpha is
        /// replaced by the fixed value.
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
        
        private void SetPowerupBodyText(string text)
        {
            lbBodyInst.text = text;
        }
        
        private void SetPowerupIcon(UITexture uitexture,Texture texture)
        {
            uitexture.mainTexture = texture;
        }

        /// <summary>
        /// Resumes only through the HUD controller, and only when the HUD panel is active.
        /// Otherwise nothing is resumed.
        /// </summary>
        private void ResumeGame()
        {
            if(UnityPersistentSingleton<UIRootController>.Instance.panHUDScreen.gameObject.activeSelf)
            {
				UnityPersistentSingleton<UIRootController>.Instance.panHUDScreen.GetComponent<UIHUDScreenController>().ResumeGame();
			}
        }
        
        /// <summary>
        /// Requests one unit of the pack. The popup stays open until OnPurchaseSucceeded closes it.
        /// </summary>
        private void OnBtnBuyButtonPress()
        {
            UnityPersistentSingleton<IAPManager>.Instance.Store.PurchaseItem(powerupsPack,1);
        }

        /// <summary>
        /// For a combo pack, dismissing first asks for confirmation by swapping the buy popup for
        /// the alert and its comic bubble. A single pack resumes play and closes this popup and its
        /// parent at once.
        /// </summary>
        private void OnBtnDismissPress()
        {
            if (powerupsPack.Combo)
            {
                wdtComicBubbleAlertInst.gameObject.SetActive(true);
                wdtBuyPopup.gameObject.SetActive(false);
                wdtAlertPopup.gameObject.SetActive(true);
            }
            else{
                ResumeGame();
                gameObject.transform.parent.gameObject.SetActive(false);
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Confirms the dismissal: resumes play and closes the alert, this popup and the parent.
        /// </summary>
        private void OnBtnAlertYesPress()
        {
            ResumeGame();
            wdtAlertPopup.gameObject.SetActive(false);
            gameObject.SetActive(false);
            gameObject.transform.parent.gameObject.SetActive(false);
        }

        /// <summary>
        /// Cancels the dismissal and returns to the buy popup without closing anything.
        /// </summary>
        private void OnBtnAlertNoPress()
        {
            wdtComicBubbleAlertInst.gameObject.SetActive(false);
            wdtAlertPopup.gameObject.SetActive(false);
            wdtBuyPopup.gameObject.SetActive(true);
        }

        /// <summary>
        /// Undoes Init: removes the purchase handler and hides both layouts, every combo icon slot
        /// and both popups. The next Init then only has to switch on what the new pack needs.
        /// </summary>
        private void OnDisable()
        {
            UnityPersistentSingleton<IAPManager>.Instance.Store.PurchaseSucceeded -= OnPurchaseSucceeded;
            wdtSinglePack.gameObject.SetActive(false);
            wdtComboPack.gameObject.SetActive(false);
            foreach (UIWidget icon in wdtComboPackPowerupIcons)
            {
                icon.gameObject.SetActive(false);
            }
            wdtBuyPopup.gameObject.SetActive(false);
            wdtAlertPopup.gameObject.SetActive(false);
            Messenger.Broadcast("PromptedForIAP");
        }
    }
}
