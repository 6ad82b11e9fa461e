/*
 * Drives the bow upgrade screen for one selected bow and one selected component. It shows each
 * stat with the change a chosen level would bring, the level label, the cost, and which of the
 * equip, equipped, purchase, timer and speed-up widgets are visible. SelectBow must come first,
 * because the detail and layout paths read currentBow. OnComponentSelected must run before the
 * level and purchase handlers, because they reuse the stored selectedComponent. Each public
 * handler mixes ShowUpgradeDetails, ShowComponentDetails and UpdateLevelLayoutState with a
 * different level. UpdateLevelLayoutState hides every widget, then turns on exactly one layout.
 */
using Cynora.Behaviours;
using Cynora.ProjectZ.BobTheBuilder;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Cynora.ProjectZ
{
    public class UIUpgradeScreenLayoutController : MonoBehaviour
    {
        public UILabel lbBowName, lbCapacityValue, lbPowerValue, lbBowSightValue, lbStabilityValue, lbLevel, lbGoldPrice,
            lbCashPrice, lbOr, lbActivationTime, lbSpeedUpCost;

        public UISprite buttonLevelUp, buttonLevelDown, buttonEquip, buttonCurrentelyEquipped;

        public UIGrid grdParent;

        public UITexture componentIcon;

        public UIWidget upgradeByGold, upgradeByCash, wdtActivationTimer, wdtSpeedUp;

        public UIBowWindowPreviewController uiBowWindowPreview;

        public GameObject holyExplosionEffect;

        public AudioClip weaponUpgradeClip;

        private Bow currentBow;

        private GameObject selectedComponent, explosionEffect;

        /// <summary>
        /// RGB 204, 181, 0 scaled from the 0-255 range to Unity's 0-1 range.
        /// </summary>
        private static Color SELECTED_COMPONENT_COLOR = new Color(204.0f / 255.0f, 181.0f / 255.0f, 0);

        /// <summary>
        /// Set in OnEnable from the singleton. ShowComponentDetails calls it, so this object must
        /// have been enabled before any component icon is shown.
        /// </summary>
        private BowComponentIconsManager bowComponentIconsManager;

        public void SelectBow(Bow bow)
        {
            currentBow = bow;
            SetBowWindowPreview(bow);
        }

        /// <summary>
        /// After stepping down there is always a higher level to return to, so level-up is shown
        /// here, because CheckLevelBounds changes the buttons only at the two ends. Passing 0 as
        /// the activation time means the activating layout is never chosen.
        /// </summary>
        public void OnLevelDown(BowComponentCode component, int level)
        {
            buttonLevelUp.gameObject.SetActive(true);
            ShowUpgradeDetails(component, level);
            ShowComponentDetails(selectedComponent, level);
            UpdateLevelLayoutState(component, level, 0);
        }

        public void OnLevelUp(BowComponentCode component, int level, int activationTime)
        {
            ShowUpgradeDetails(component, level);
            ShowComponentDetails(selectedComponent, level);
            UpdateLevelLayoutState(component, level, activationTime);
        }

        /// <summary>
        /// Unlike the level handlers, this one leaves the component icon unchanged.
        /// </summary>
        public void OnEquipUpgrade(BowComponentCode component, int level, int activationTime)
        {
            ShowUpgradeDetails(component, level);
            UpdateLevelLayoutState(component, level, activationTime);
        }

        /// <summary>
        /// The icon is drawn from the passed object before it is stored. The later handlers draw
        /// from the stored selectedComponent.
        /// </summary>
        public void OnComponentSelected(GameObject component, int level, int activationTime)
        {
            ShowComponentDetails(component, level);
            selectedComponent = component;

            BowComponentHint bowComponentHint = component.GetComponent<BowComponentHint>();
            string componentId = bowComponentHint.bowComponentId;

            BowComponentCode bowComponentCode = BowComponentCode.GetComponent(componentId);

            ShowUpgradeDetails(bowComponentCode, level);
            UpdateLevelLayoutState(bowComponentCode, level, activationTime);
            ChangeSelectedComponenetLabelColor(component);
        }

        public void OnUpgradePurchaseSuccessful()
        {
            ShowUpgradeEffects();
        }

        /// <summary>
        /// Stats, cost and icon use the requested level, but the layout uses the next possible
        /// level. For example, last activated 2 with max 5 lays out level 3.
        /// </summary>
        public void OnUpgradePurchase(BowComponentCode component, int level, int activationTime)
        {
            int nextLevel = GetNextPossibelLevel(component);
            ShowUpgradeDetails(component, level);
            UpdateLevelLayoutState(component, nextLevel, activationTime);
            ShowComponentDetails(selectedComponent, level);
        }

        /// <summary>
        /// After activation, both the details and the layout move to the next possible level, which
        /// is capped at the component's maximum.
        /// </summary>
        public void OnUpgradeActivated(BowComponentCode component, int level, int activationTime)
        {
            int nextLevel = GetNextPossibelLevel(component);

            ShowUpgradeDetails(component, nextLevel);
            UpdateLevelLayoutState(component, nextLevel, activationTime);
        }

        private void OnEnable()
        {
            bowComponentIconsManager = BowComponentIconsManager.Instance;
        }

        private void SetBowWindowPreview(Bow bow)
        {
            lbBowName.text = currentBow.Name;
            uiBowWindowPreview.SetLabels(lbBowName, lbCapacityValue, lbPowerValue, lbBowSightValue, lbStabilityValue);
            uiBowWindowPreview.SetBow(currentBow, true);
        }

        private void ShowComponentDetails(GameObject component, int level)
        {
            BowComponentHint bowComponentHint = component.GetComponent<BowComponentHint>();

            BowComponentCode bowComponentCode =
                BowComponentCode.GetComponent(bowComponentHint.bowComponentId);

            // Each call takes its own bundle reference and releases it after this single texture
            // load.
            IAssetBundleRef asset = UnityPersistentSingleton<Wendy>.Instance.GetAssetBundleRef(AssetBundleId.UIAssets);

            componentIcon.mainTexture =
                asset.LoadAsset<Texture>(bowComponentIconsManager.GetComponentIconPath(bowComponentCode, level));

            UnityPersistentSingleton<Wendy>.Instance.ReleaseAssetBundleRef(asset);
        }

        /// <summary>
        /// Each stat label shows the bow's current value plus the summed change between the last
        /// equipped level and the requested level. At level 0 the cost labels are not updated and
        /// keep their previous text.
        /// </summary>
        private void ShowUpgradeDetails(BowComponentCode component, int level)
        {
            BowUpgradeDelta bowUpgradeDelta = CalcualteUpgradeDeltas(component, level);

            ShowLabelText(lbPowerValue, currentBow.Power.Current, bowUpgradeDelta.powerDelta,
                bowUpgradeDelta.hasPowerChanged);
            ShowLabelText(lbBowSightValue, currentBow.BowSight.Pins.Current, bowUpgradeDelta.bowSightDelta,
                bowUpgradeDelta.hasSightChanged);
            ShowLabelText(lbStabilityValue, currentBow.Stability.Current, bowUpgradeDelta.stabilityDelta,
                bowUpgradeDelta.hasStabilityChanged);
            ShowLabelText(lbCapacityValue, currentBow.Quiver.Capacity.Current, bowUpgradeDelta.capacityDelta,
                bowUpgradeDelta.hasCapacityChanged);

            if (level != 0)
            {
                ShowUpgradeCost(component, level);
            }
            lbLevel.text = Localization.Get(LocalizationKeys.LEVEL_KEY) + " " + level;
        }

        private void ShowUpgradeCost(BowComponentCode bowComponentCode, int level)
        {
            Cost cost = currentBow.GetUpgrade(bowComponentCode, level).Cost;
            lbCashPrice.text = string.Format("{0:#,###0}", cost.Cash);
            lbGoldPrice.text = string.Format("{0:#,###0}", cost.Gold);
        }

        /// <summary>
        /// Sums the upgrades for the levels above the lower level, up to and including the higher
        /// one, adding when going up and subtracting when going down. With equipped 1 and target 3,
        /// levels 2 and 3 are added. With equipped 3 and target 1, levels 2 and 3 are subtracted.
        /// With equal levels the loop is empty, so every delta is zero and every flag false. A flag
        /// becomes true if any level in the range changed that stat, and nothing sets it back to
        /// false.
        /// </summary>
        private BowUpgradeDelta CalcualteUpgradeDeltas(BowComponentCode component, int targetLevel)
        {
            int currentLevel = currentBow.GetLastEquippedLevel(component);
            int delta = 1, startLevel = targetLevel, endLevel = currentLevel;

            if (currentLevel > targetLevel)
            {
                delta = -1;
                startLevel = currentLevel;
                endLevel = targetLevel;
            }

            BowUpgradeDelta upgradeDelta = new BowUpgradeDelta();

            for (int level = endLevel + 1; level <= startLevel; level++)
            {
                BowComponentUpgrade bowComponentUpgrade = currentBow.GetUpgrade(component, level);

                upgradeDelta.bowSightDelta += bowComponentUpgrade.BowSightDelta * delta;
                upgradeDelta.capacityDelta += bowComponentUpgrade.CapacityDelta * delta;
                upgradeDelta.powerDelta += bowComponentUpgrade.PowerDelta * delta;
                upgradeDelta.stabilityDelta += bowComponentUpgrade.StabilityDelta * delta;

                if (bowComponentUpgrade.BowSightChanged)
                {
                    upgradeDelta.hasSightChanged = bowComponentUpgrade.BowSightChanged;
                }

                if (bowComponentUpgrade.CapacityChanged)
                {
                    upgradeDelta.hasCapacityChanged = bowComponentUpgrade.CapacityChanged;
                }

                if (bowComponentUpgrade.PowerChanged)
                {
                    upgradeDelta.hasPowerChanged = bowComponentUpgrade.PowerChanged;
                }

                if (bowComponentUpgrade.StabilityChanged)
                {
                    upgradeDelta.hasStabilityChanged = bowComponentUpgrade.StabilityChanged;
                }
            }

            return upgradeDelta;
        }

        /// <summary>
        /// The label turns yellow when the stat changed and white otherwise. The delta is compared
        /// with a zero of type T made by Convert.ChangeType, so T must be convertible from int and
        /// comparable, such as int or float. With base 10, a delta of 2 reads "10+2" and a delta of
        /// -2 reads "10-2", because the minus sign comes from the number itself.
        /// </summary>
        private void ShowLabelText<T>(UILabel label, T baseValue, T deltaValue, bool valueChanged)
        {
            if (valueChanged)
            {
                TweenColor.Begin(label.gameObject, 0.05f, Color.yellow);
            }
            else
            {
                TweenColor.Begin(label.gameObject, 0.05f, Color.white);
            }

            int comparison = Comparer<T>.Default.Compare(deltaValue, (T) Convert.ChangeType(0, typeof (T)));

            if (comparison == 0)
            {
                label.text = RoundOffValue(baseValue);
            }
            else if (comparison > 0) //print positive value with plus sign
            {
                label.text = RoundOffValue(baseValue) + "+" + RoundOffValue(deltaValue);
            }
            else //print negative value
            {
                label.text = RoundOffValue(baseValue) + string.Empty + RoundOffValue(deltaValue);
            }
        }

        /// <summary>
        /// Floats are formatted with one decimal in the invariant culture, including group
        /// separators. A trailing ".0" is dropped, so 12.0 gives "12", 12.5 stays "12.5" and 1234.0
        /// gives "1,234". Any other type uses ToString.
        /// </summary>
        private string RoundOffValue<T>(T value)
        {
            if (value.GetType().Equals(typeof (float)))
            {
                string parameterValue = Convert.ToSingle(value).ToString("N1", System.Globalization.CultureInfo.InvariantCulture);

                Int32 length = parameterValue.Length;
            
                // N1 always ends in one decimal digit, so cutting two characters removes exactly
                // the ".0".
                if (parameterValue[length - 1] == '0')
                {
                    parameterValue = parameterValue.Substring(0, length - 2);
                }
                return parameterValue;
            }
            else
            {
                return value.ToString();
            }
        }

        /// <summary>
        /// Every grid child must have a UILabel among its children. All of them are reset to white
        /// before the chosen one is coloured.
        /// </summary>
        private void ChangeSelectedComponenetLabelColor(GameObject component)
        {
            for (int i = 0; i < grdParent.transform.childCount; i++)
            {
                UILabel lbComponentName = grdParent.transform.GetChild(i).GetComponentInChildren<UILabel>();
                lbComponentName.color = Color.white;
            }
            component.GetComponentInChildren<UILabel>().color = SELECTED_COMPONENT_COLOR;
        }

        /// <summary>
        /// The state is chosen in this order. It is activating when the timer is positive and that
        /// level's upgrade is purchased. It is equipped when the level equals the last equipped
        /// level, and equip when the level is at or below the last activated upgrade. Otherwise it
        /// is purchase. For example, with last activated 3 and last equipped 2, level 2 is
        /// equipped, levels 1 and 3 offer equip, and level 4 offers purchase.
        /// </summary>
        private void UpdateLevelLayoutState(BowComponentCode component, int level, int activationTime)
        {
            LayoutHide();
            CheckLevelBounds(component, level);

            lbLevel.text = Localization.Get(LocalizationKeys.LEVEL_KEY) + " " + level;

            // Stops every coroutine on this behaviour, which ends the previous countdown and
            // speed-up cost loops before a new layout may start them again.
            StopAllCoroutines();

            if (activationTime > 0 && isUpgradePurchased(currentBow, component, level))
            {
                LayoutUpgradeActivating(component, level, activationTime);
            }
            else if (level == currentBow.GetLastEquippedLevel(component))
            {
                LayoutUpgradeAlreadyEquipped();
            }
            else if (level <= currentBow.GetLastActivatedUpgrade(component))
            {
                LayoutUpgradeEquip();
            }
            else
            {
                LayoutUpgradePurchase(component, level, activationTime);
            }
        }

        private void LayoutUpgradeAlreadyEquipped()
        {
            buttonEquip.gameObject.SetActive(false);
            buttonCurrentelyEquipped.gameObject.SetActive(true);
        }

        private void LayoutUpgradeEquip()
        {
            buttonEquip.gameObject.SetActive(true);
            buttonCurrentelyEquipped.gameObject.SetActive(false);
        }

        /// <summary>
        /// Shows cash, gold, or both with the "or" label, depending on which currencies the cost
        /// accepts. If it accepts neither, both stay hidden from LayoutHide.
        /// </summary>
        private void LayoutUpgradePurchase(BowComponentCode component, int level, int activationTime)
        {
            if (currentBow.GetUpgrade(component, level).Cost.CashApplicable &&
                currentBow.GetUpgrade(component, level).Cost.GoldApplicable)
            {
                lbOr.gameObject.SetActive(true);
                upgradeByCash.gameObject.SetActive(true);
                upgradeByGold.gameObject.SetActive(true);
            }
            else if (currentBow.GetUpgrade(component, level).Cost.CashApplicable)
            {
                upgradeByCash.gameObject.SetActive(true);
            }
            else if (currentBow.GetUpgrade(component, level).Cost.GoldApplicable)
            {
                upgradeByGold.gameObject.SetActive(true);
            }

            if (activationTime > 0)
            {
                wdtActivationTimer.gameObject.SetActive(true);
                TimeSpan timeSpan = TimeSpan.FromSeconds(activationTime);
                // Hours are counted in the minutes, so 3700 seconds reads "61m : 40s".
                lbActivationTime.text = string.Format("{0:D1}m : {1:D2}s", (int) timeSpan.TotalMinutes, timeSpan.Seconds);
            }
            else
            {
                wdtActivationTimer.gameObject.SetActive(false);
            }

            ShowUpgradeCost(component, level);
        }

        /// <summary>
        /// The two coroutines each tick once per second from the same starting seconds, and both
        /// end only through StopAllCoroutines.
        /// </summary>
        private void LayoutUpgradeActivating(BowComponentCode component, int level, int activationTime)
        {
            wdtActivationTimer.gameObject.SetActive(true);
            wdtSpeedUp.gameObject.SetActive(true);

            StartCoroutine(UpdateSpeedCost(component, level, activationTime));
            StartCoroutine(ShowActivationTime(activationTime));
        }

        private void LayoutHide()
        {
            buttonEquip.gameObject.SetActive(false);
            buttonCurrentelyEquipped.gameObject.SetActive(false);
            upgradeByCash.gameObject.SetActive(false);
            upgradeByGold.gameObject.SetActive(false);
            lbOr.gameObject.SetActive(false);
            wdtActivationTimer.gameObject.SetActive(false);
            wdtSpeedUp.gameObject.SetActive(false);
        }

        /// <summary>
        /// Acts only at the two ends of the range. Levels in between leave both buttons as earlier
        /// calls set them.
        /// </summary>
        private void CheckLevelBounds(BowComponentCode component, int level)
        {
            if (level == 0)
            {
                buttonLevelDown.gameObject.SetActive(false);
                buttonLevelUp.gameObject.SetActive(true);
            }

            if (level == GetNextPossibelLevel(component))
            {
                buttonLevelUp.gameObject.SetActive(false);
                buttonLevelDown.gameObject.SetActive(true);
            }
        }

        private void ResetAllOtherComponentIcons(GameObject component)
        {
            Transform symbolWindow = component.transform.parent;

            for (int i = 0, childCount = symbolWindow.childCount; i < childCount; i++)
            {
                GameObject upgradeComponentIcon = symbolWindow.GetChild(i).gameObject;
                upgradeComponentIcon.transform.localScale = Vector3.one; //Reset size of the icon

                TweenScale tween = upgradeComponentIcon.GetComponent<TweenScale>();
                tween.enabled = false;

                UISprite sprite = upgradeComponentIcon.GetComponent<UISprite>();
                sprite.color = Color.white;
                sprite.alpha = 0.78431374f;
            }
        }

        /// <summary>
        /// True only when the purchase manager reports this level's purchaseable as Purchased.
        /// </summary>
        private bool isUpgradePurchased(Bow bow, BowComponentCode component, int level)
        {
            return PurchaseableManager.Instance.GetPurchaseState(bow.GetUpgrade(component, level).Purchaseable)
                .Equals(PurchaseState.Purchased);
        }

        /// <summary>
        /// Each successful purchase creates a new effect instance centred on the component icon and
        /// plays the clip at the world origin.
        /// </summary>
        private void ShowUpgradeEffects()
        {
            explosionEffect = Instantiate(holyExplosionEffect) as GameObject;
            explosionEffect.transform.parent = componentIcon.transform;
            explosionEffect.transform.localPosition = Vector3.zero;
            AudioSource.PlayClipAtPoint(weaponUpgradeClip, Vector3.zero);
        }

        /// <summary>
        /// Counts down once per second. A start of 3 shows 3, 2 and 1 seconds, then the coroutine
        /// ends.
        /// </summary>
        private IEnumerator ShowActivationTime(int time)
        {
            while (time > 0)
            {
                TimeSpan timeSpan = TimeSpan.FromSeconds(time);
                lbActivationTime.text = string.Format("{0:D1}m : {1:D2}s", (int) timeSpan.TotalMinutes, timeSpan.Seconds);

                yield return new WaitForSeconds(1);

                time--;
            }
        }

        /// <summary>
        /// Loops without end, recomputing the gold speed-up cost from the remaining seconds each
        /// tick, until StopAllCoroutines ends it.
        /// </summary>
        private IEnumerator UpdateSpeedCost(BowComponentCode component, int level, int activationTime)
        {
            BowComponentUpgrade upgrade = currentBow.GetUpgrade(component, level);

            while (true)
            {
                lbSpeedUpCost.text =
                    upgrade.BuildData.GetDeprecatedSpeedupCost(TimeSpan.FromSeconds(activationTime)).Gold.ToString();

                yield return new WaitForSeconds(1);

                activationTime--;
            }
        }

        /// <summary>
        /// The last activated upgrade plus one, capped at the maximum. Activated 4 with max 5 gives
        /// 5, and activated 5 with max 5 also gives 5.
        /// </summary>
        private int GetNextPossibelLevel(BowComponentCode bowComponentCode)
        {
            return Mathf.Min(currentBow.GetLastActivatedUpgrade(bowComponentCode)+1, currentBow.GetMaxUpgradeLevel(bowComponentCode));
        }

        private void OnDisable()
        {
            StopAllCoroutines();
        }
    }
}
