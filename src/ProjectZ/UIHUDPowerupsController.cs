/*
 * Drives the in-game buttons for the bullet time, fatal arrow and radar powerups. On enable it
 * caches the singletons it uses, listens for powerup pack purchases, hides all three buttons while
 * the tutorial is in its archery state, and refreshes the unit counters. A button press does
 * nothing while that powerup is active. Otherwise it either spends one unit, activates the
 * powerup, shows a localized "ON" label and broadcasts PowerupUsed, or, with no units left, pauses
 * the game and opens the purchase screen for a pack holding only that powerup.
 */
using System.Collections.Generic;
using Cynora.Behaviours;
using Cynora.ProjectZ.IAP;
using UnityEngine;

namespace Cynora.ProjectZ{
    public class UIHUDPowerupsController : MonoBehaviour{

        public GameObject radarObject;

		public UIWidget wdtBtnBulletTime;
        public UIWidget wdtBtnFatal;
        public UIWidget wdtBtnRadar;

        public UILabel lbBulletTimeUnits;
        public UILabel lbFatalUnits;
        public UILabel lbRadarUnits;

        public UISprite sprtBulletTimeIAPIcon;
        public UISprite sprtFatalIAPIcon;
        public UISprite sprtRadarIAPIcon;
        public UISprite sprtBulletTimeUnitsBg;
        public UISprite sprtRadarUnitsBg;
        public UISprite sprtFatalUnitsBg;

        /// <summary>
        /// Cached in Init on every enable; the press handlers rely on these being set.
        /// </summary>
        private PowerupsInventory PowerupsInventoryInstance;
        private PowerupsManager PowerupsManagerInstance;
        private GameManager GameManagerInstance;
        private IAPManager IAPManagerInstance;
        private UIRootController RootControllerInstance;

        /// <summary>
        /// Counter background colors: red marks an empty powerup, green one with units left.
        /// </summary>
        private static Color RED_COLOR_SHADE = new Color(204f / 255f, 64f / 255f, 65f / 255f);
        private static Color GREEN_COLOR_SHADE = new Color(100f / 255f, 135f / 255f, 47f / 255f);

        private void OnEnable(){
            Init();
        }
        
        private void Init(){
            
            PowerupsInventoryInstance = PowerupsInventory.Instance;
            PowerupsManagerInstance = UnityPersistentSingleton<PowerupsManager>.Instance;
            GameManagerInstance = UnityPersistentSingleton<GameManager>.Instance;
            IAPManagerInstance = UnityPersistentSingleton<IAPManager>.Instance;
            RootControllerInstance = UnityPersistentSingleton<UIRootController>.Instance;

            Messenger.AddListener<PowerupsPack>("OnPowerupPackPurchased", OnPurchaseSucceeded);

            // During the archery tutorial none of the powerup buttons are available.
            if(UnityPersistentSingleton<TutorialManager>.Instance.CurrentTutorialState == TutorialState.Archery) {
                wdtBtnBulletTime.gameObject.SetActive(false);
                wdtBtnFatal.gameObject.SetActive(false);
                wdtBtnRadar.gameObject.SetActive(false);
            }
			else {
				wdtBtnBulletTime.gameObject.SetActive(true);
				wdtBtnFatal.gameObject.SetActive(true);
				wdtBtnRadar.gameObject.SetActive(true);
			}
            SetPowerupsUnits();

        }

        /// <summary>
        /// A powerup that is currently active is skipped, so its "ON" label is not overwritten by a
        /// count.
        /// </summary>
        private void SetPowerupsUnits() {

            if(!PowerupsManagerInstance.BulletTimeManager.IsBulletTimeActive) {
                uint powerupTimeCount = PowerupsInventoryInstance.Count(PowerupType.BulletTime);
                ShowPowerupUnits(lbBulletTimeUnits, sprtBulletTimeIAPIcon, powerupTimeCount, sprtBulletTimeUnitsBg);
            }

            if(!PowerupsManagerInstance.FatalArrowManager.IsActive) {
                uint fatalArrowCount = PowerupsInventoryInstance.Count(PowerupType.FatalArrow);
                ShowPowerupUnits(lbFatalUnits, sprtFatalIAPIcon, fatalArrowCount, sprtFatalUnitsBg);
            }

            if(!PowerupsManagerInstance.RadarManager.IsActive) {
                uint radarCount = PowerupsInventoryInstance.Count(PowerupType.Radar);
                ShowPowerupUnits(lbRadarUnits, sprtRadarIAPIcon, radarCount, sprtRadarUnitsBg);
            }

        }

        /// <summary>
        /// With units left the count is shown on green, e.g. 3 shows "3"; at zero the count is
        /// hidden and the IAP icon shows on red.
        /// </summary>
        private void ShowPowerupUnits(UILabel lbUnits, UISprite sprtIAPIcon, uint units, UISprite sprtBg) {
			
			if (units > 0) {
				sprtBg.color = GREEN_COLOR_SHADE;
				lbUnits.gameObject.SetActive (true);
				sprtIAPIcon.gameObject.SetActive (false);
				lbUnits.text = units.ToString ();
			} 
            else {
				sprtBg.color = RED_COLOR_SHADE;
				lbUnits.gameObject.SetActive (false);
				sprtIAPIcon.gameObject.SetActive (true);
			}

        }

        /// <summary>
        /// Recounts every powerup from the inventory rather than reading the purchased pack's
        /// contents.
        /// </summary>
        private void OnPurchaseSucceeded(PowerupsPack pack){
            SetPowerupsUnits();
        }

        private void OnBtnBulletTimePress(){

            if(!PowerupsManagerInstance.BulletTimeManager.IsBulletTimeActive) {
                
                uint timeUnits = PowerupsInventoryInstance.Count(PowerupType.BulletTime);
                if(timeUnits > 0) {
                    // One unit is spent before activation; the counter keeps "ON" instead of the
                    // reduced count until the next refresh of an inactive powerup.
                    PowerupsInventoryInstance.Remove(PowerupType.BulletTime, 1);
                    PowerupsManagerInstance.BulletTimeManager.ActivateBulletTime();
                    lbBulletTimeUnits.text =  Localization.Get("ON");				
                    Messenger.Broadcast<PowerupType>("PowerupUsed", PowerupType.BulletTime);                	
                } 
			    else {	
                    // The game is paused before the purchase screen opens.
                    GameManagerInstance.PauseGame();
                    // Selects the first pack containing bullet-time units and none of the other
                    // two powerups.
                    PowerupsPack pack = IAPManagerInstance.Assets.PowerupsPacks.Find(x => x.FatalArrowUnits == 0 && x.BulletTimeUnits > 0 && x.RadarUnits == 0);
                    RootControllerInstance.panPowerupsScreen.GetComponent<UIPowerupsScreenBaseController>().ShowPowerupIAP(pack);
                }
            }

        }

        private void OnBtnFatalPress(){

            if(!PowerupsManagerInstance.FatalArrowManager.IsActive) {
                
                uint fatalArrowUnits = PowerupsInventoryInstance.Count(PowerupType.FatalArrow);
                if(fatalArrowUnits > 0) {
                    PowerupsInventoryInstance.Remove(PowerupType.FatalArrow, 1);
                    PowerupsManagerInstance.FatalArrowManager.ActivateFatalArrow();
                    lbFatalUnits.text = Localization.Get("ON");                    
                    Messenger.Broadcast<PowerupType>("PowerupUsed", PowerupType.FatalArrow);
                } 
			    else {	
                    GameManagerInstance.PauseGame();
                    // Selects the first pack containing only fatal-arrow units.
                    PowerupsPack pack = IAPManagerInstance.Assets.PowerupsPacks.Find(x => x.FatalArrowUnits > 0 && x.BulletTimeUnits == 0 && x.RadarUnits == 0);
                    RootControllerInstance.panPowerupsScreen.GetComponent<UIPowerupsScreenBaseController>().ShowPowerupIAP(pack);
                }
            }

        }

        private void OnBtnRadarPress(){

            if(!PowerupsManagerInstance.RadarManager.IsActive) {

                uint radarUnits = PowerupsInventoryInstance.Count(PowerupType.Radar);
                if(radarUnits > 0) {
                    PowerupsInventoryInstance.Remove(PowerupType.Radar, 1);
                    // Radar activation is given the radar object assigned to this component.
                    PowerupsManagerInstance.RadarManager.ActivateRadar(radarObject);
                    lbRadarUnits.text =  Localization.Get("ON"); 						
                    Messenger.Broadcast<PowerupType>("PowerupUsed", PowerupType.Radar);
                }
			    else {	
                    GameManagerInstance.PauseGame();        
                    // Selects the first pack with nonzero radar units and no other powerups.
                    PowerupsPack pack = IAPManagerInstance.Assets.PowerupsPacks.Find(x => x.FatalArrowUnits == 0 && x.BulletTimeUnits == 0 && x.RadarUnits != 0);
                    RootControllerInstance.panPowerupsScreen.GetComponent<UIPowerupsScreenBaseController>().ShowPowerupIAP(pack);
                }
            }

        }

        /// <summary>
        /// Removes the purchase listener added in Init, so refreshes stop while the HUD is
        /// disabled.
        /// </summary>
        private void OnDisable(){
            Messenger.RemoveListener<PowerupsPack>("OnPowerupPackPurchased", OnPurchaseSucceeded);
        }

    }
}
