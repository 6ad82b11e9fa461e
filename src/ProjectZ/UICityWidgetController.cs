/*
 * Hosts one city page in the quest screen's scroll view and chooses its content. OnEnable
 * subscribes to the region-downloaded event, sizes the page to the parent scroll view and starts
 * Init. After half a second, Init adds either the ready or the unready prefab as a child and
 * places the next and previous arrows. OnRegionDownloaded swaps the unready child for a ready one,
 * and the arrow handlers move the quest screen to a neighbouring city.
 */
using System.Collections;
using UnityEngine;
using LitJson;
using System.Collections.Generic;
using Cynora.Behaviours;
using Cynora.GUI.nGUI;
using Cynora.ProjectZ.BobTheBuilder;

namespace Cynora.ProjectZ
{
    public class UICityWidgetController : MonoBehaviour
    {
        private const string REGION_DOWNLOAD_INST = "";

        public GameObject prefabCityReady;
        public GameObject prefabCityUnready;

        public UILabel lbCityNumber;
        public UILabel lbInstruction;

        public UIWidget wdtCityStatusBar;

        /// <summary>
        /// Set per page; it selects the RegionData and lets OnRegionDownloaded ignore events for
        /// other cities.
        /// </summary>
        public string cityId;

        public UISprite sprtNextCityBtn;
        public UISprite sprtPreviousCityBtn;
        public UISprite sprtCityIndicator;

        public TweenPosition tweenNextCityBtn;
        public TweenPosition tweenPreviousCityBtn;

        private RegionData city;
        private UIQuestScreenController questScreenController;
        private UIWidget wdtCityReady;
        private UIWidget wdtCityUnready;

        private void OnEnable()
        {
            wdtCityStatusBar.gameObject.SetActive(false);

            // Every enabled page subscribes, so each page receives every city's download event.
            AWSEmptyClass.Instance.RegionDownloaded += new System.Action<string> (OnRegionDownloaded);
            city = RegionManager.Instance.GetRegion (cityId);
            questScreenController = transform.GetComponentUpInHeirarchy<UIQuestScreenController> ();
            SetContainerSize ();
            StartCoroutine(Init());
        }

        private IEnumerator Init()
        {
            // The status bar stays hidden for the first half second after enabling, and then the
            // content is built.
            yield return new WaitForSeconds (0.5f);
            wdtCityStatusBar.gameObject.SetActive(true);
            SetCityNumber ();
            SetCityInstruction ();

            // The ready prefab is used only when the city is released, unlocked and its bundles
            // are present; any other combination gets the unready prefab.
            if (city.IsReady && !city.IsLocked &&
				Wendy.Instance.AreAssetBundlesAvailable(city))
            {
                InstantiateCityReadyContainer ();
            }
            else
            {
                InstantiateCityUnreadyContainer ();
            }

            sprtCityIndicator.color = UICityIndicatorColorManager.GetCityColor(city.Id);

            StartCoroutine(SetCityNaviagtionButtons());
        }

        public void OnRegionDownloaded(string cityId)
        {
            // Only the page whose cityId matches reacts, and a locked city keeps its unready
            // content even after a download.
            if (this.cityId == cityId &&
                !city.IsLocked)
            {
                // Once destroyed, wdtCityUnready compares equal to null under Unity's equality,
                // which is what Clean's check depends on.
                GameObject.Destroy (wdtCityUnready.gameObject);
                InstantiateCityReadyContainer ();
                SetCityInstruction ();
            }
        }

        /// <summary>
        /// Each container is checked separately because a page normally holds only one of them.
        /// </summary>
        public void Clean()
        {
            if (wdtCityReady != null)
            {
                NGUITools.DestroyImmediate(wdtCityReady.gameObject);
            }

            if (wdtCityUnready != null)
            {
                NGUITools.DestroyImmediate(wdtCityUnready.gameObject);
            }
        }

        private void SetCityNumber()
        {
            lbCityNumber.text = city.Number.ToString ();
        }

        private void SetCityInstruction()
        {
            lbInstruction.gameObject.SetActive(true);
            if(city.IsLocked)
            {
                // Names the city before this one; for example, a locked city 3 formats its unlock
                // text with 2.
                lbInstruction.text = string.Format(Localization.Get(LocalizationKeys.CITY_UNLOCK_INST_KEY), (city.Number - 1)); 
            } 
            else if(city.IsReady && !Wendy.Instance.AreAssetBundlesAvailable(city))
            {
                lbInstruction.text = Localization.Get(LocalizationKeys.CITY_DOWNLOAD_INST_KEY); 
            }
            else 
            {
                lbInstruction.gameObject.SetActive(false);
            }
        }

        private void SetContainerSize()
        {
            GetComponent<UIWidget>().height = (int)(questScreenController.parentScrollViewHeight);
            GetComponent<UIWidget>().width = (int)questScreenController.parentScrollViewWidth;
        }

        private void InstantiateCityReadyContainer()
        {
            wdtCityReady = NGUITools.AddChild(gameObject, prefabCityReady).GetComponent<UIWidget>();
        }

        private void InstantiateCityUnreadyContainer()
        {
            wdtCityUnready = NGUITools.AddChild(gameObject, prefabCityUnready).GetComponent<UIWidget>();
        }

        private IEnumerator SetCityNaviagtionButtons()
        {
            yield return new WaitForEndOfFrame();

            // The arrows sit 20 units inside each edge and bob 5 units outward. For example, a
            // width of 720 places them at x = 340 and −340, tweening to 345 and −345.
            sprtNextCityBtn.transform.localPosition = new Vector3(GetComponent<UIWidget>().width/2 - 20, -2, 0);
            sprtPreviousCityBtn.transform.localPosition = new Vector3(-(GetComponent<UIWidget>().width/2 - 20) , -2, 0);

            var nextBtnPosition = sprtNextCityBtn.transform.localPosition;
            tweenNextCityBtn.from = nextBtnPosition;
            tweenNextCityBtn.to = new Vector3(nextBtnPosition.x + 5, nextBtnPosition.y, nextBtnPosition.z);
            tweenNextCityBtn.style = UITweener.Style.PingPong;

            var previousBtnPosition = sprtPreviousCityBtn.transform.localPosition;
            tweenPreviousCityBtn.from = previousBtnPosition;
            tweenPreviousCityBtn.to = new Vector3(previousBtnPosition.x - 5, previousBtnPosition.y, previousBtnPosition.z);
            tweenPreviousCityBtn.style = UITweener.Style.PingPong;

            // The first city shows only the next arrow. The last city, whose number equals the
            // region count, shows only the previous arrow.
            if (city.Number == 1)
            {
                sprtPreviousCityBtn.gameObject.SetActive(false);
                tweenNextCityBtn.PlayForward();
            }

            else if (city.Number == RegionManager.Instance.GetAllRegions().Count)
            {
                sprtNextCityBtn.gameObject.SetActive(false);
                tweenPreviousCityBtn.PlayForward();
            }

            else
            {
                tweenPreviousCityBtn.PlayForward();
                tweenNextCityBtn.PlayForward();
            }
        }

        private void OnBtnNextCityPress()
        {
            // Relies on cities being numbered from 1 and the grid holding one child per city in
            // that order. Child index city.Number is then the next city's page; for city 4,
            // SelecityCity gets 5 and child 4 is used.
            questScreenController.SelecityCity(city.Number + 1);
            questScreenController.GetComponentInChildren<UIQuestPageController>().SetPageControl(questScreenController.parentGrid.transform.GetChild(city.Number).gameObject);   
        }

        private void OnBtnPreviousCityPress()
        {
            questScreenController.SelecityCity(city.Number - 1);
            // By the same numbering, child city.Number − 2 is the previous city's page; for city
            // 4, that is child 2, which holds city 3.
            questScreenController.GetComponentInChildren<UIQuestPageController>().SetPageControl(questScreenController.parentGrid.transform.GetChild(city.Number-2).gameObject);

        }

        private void OnDisable()
        {
            // A new delegate built from the same method and target compares equal to the one
            // added, so this removes the subscription.
            AWSEmptyClass.Instance.RegionDownloaded -= new System.Action<string> (OnRegionDownloaded);
        }

    }

}
