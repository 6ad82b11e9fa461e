/*
 * Handles a click on one bow entry in either the weapon shop or the swap-out screen. It updates
 * that screen's stat layout for the bow, fills the price labels only in the shop, sets a fixed
 * model texture and refreshes the preview without forcing it.
 */
using UnityEngine;

namespace Cynora.ProjectZ
{
    public class UIWeaponShopBowSelectController : MonoBehaviour
    {
        public Bow bow;
        public UIBowWindowPreviewController uiBowWindowPreviewController;
        public UIShopScreenController uiShopScreenController;
        public UISwapOutWeaponScreenController uiSwapOutWIndowController;
        /// <summary>
        /// Only WeaponShopWindow takes the shop path. Any other value sends the click to the
        /// swap-out controller.
        /// </summary>
        public CurrentWindow currentWindow;
        public UILabel lbGoldValue, lbCashValue;
        public UITexture bowModelTexture;
        public Texture bowModelTextureInstant;

        public void ShowBow(bool forceRefresh)
        {
            uiBowWindowPreviewController.SetBow(bow, forceRefresh);
        }

        private void OnClick()
        {
            if (currentWindow == CurrentWindow.WeaponShopWindow)
            {
                uiShopScreenController.UpdateStatelayout(bow);
                lbCashValue.text = bow.Cost.Cash.ToString();
                lbGoldValue.text = bow.Cost.Gold.ToString();
            }
            else
            {
                uiSwapOutWIndowController.UpdateStatelayout(bow);
            }
            bowModelTexture.mainTexture = bowModelTextureInstant;
            ShowBow(false);
        }
    }
}
