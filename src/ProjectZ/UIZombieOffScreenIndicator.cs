/*
 * While the radar is active, places an indicator sprite inside this panel for each living zombie
 * that is off screen. Radar activation caches the main camera and the panel size from the two
 * anchors, then turns on painting in LateUpdate. Deactivation or mission end stops painting and
 * destroys every indicator. Sprites are pooled: each paint rewinds a cursor, reuses or creates one
 * sprite per off-screen zombie, then destroys the surplus.
 */
using Cynora.Behaviours;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Cynora.ProjectZ
{
    public class UIZombieOffScreenIndicator : MonoBehaviour
    {
        public UIAnchor topLeftAnchor, bottomRightAnchor;

        private readonly List<UISprite> indicatorPool = new List<UISprite>();
        private int indicatorPoolCursor = 0;
        private Camera playerCamera;
        private bool showOffScreenIndicator;
        private Transform cameraTransform;
        private float panelWidth, panelHeight;

        private void Start()
        {
            Messenger.AddListener("RadarActivated", OnRadarActivated);
            Messenger.AddListener("RadarDeactivated", OnRadarDeactivated);
            Messenger.AddListener<MissionEndEventArgs>("MissionEnded", OnMissionEnd);

            showOffScreenIndicator = false;
        }

        private void LateUpdate()
        {
            if (showOffScreenIndicator) Paint();
        }

        private void Paint()
        {
            ResetPool();
            
            // Every object tagged as a zombie must carry a ZombieLegacyController. The search runs
            // again on every painted frame.
            GameObject[] zombies = Array.FindAll(GameObject.FindGameObjectsWithTag(Tags.Zombie),
                                                 z => z.GetComponent<ZombieLegacyController>().Alive);

            foreach (GameObject zombie in zombies)
            {
                Transform zombieTransform = zombie.transform;

                Vector3 positionInCameraSpace = cameraTransform.InverseTransformPoint
                    (zombieTransform.position + Vector3.up);
                
                // Points behind the camera are moved to at least 1 unit in front while keeping
                // their x and y. Afterwards the z test in isVisibleOnScreen always passes, and
                // only x and y decide visibility.
                positionInCameraSpace.z = Mathf.Max(positionInCameraSpace.z, 1);

                Vector3 screenCoordinates = playerCamera.WorldToScreenPoint(
                                            playerCamera.transform.TransformPoint(positionInCameraSpace));

                if (!isVisibleOnScreen(screenCoordinates))
                {
                    UISprite indicator = GetIndicator();

                    Vector3 offScreenIndicatorPosition = screenCoordinates;

                    // Each axis is clamped within its own half. With a panel width of 800 and a
                    // 37-unit sprite, the left half clamps to 22..400 and the right half to
                    // 400..778.
                    if (offScreenIndicatorPosition.x < (panelWidth / 2))
                    {
                        offScreenIndicatorPosition.x =
                            Mathf.Clamp(offScreenIndicatorPosition.x, 0 + indicator.width - 15, panelWidth / 2);
                    }
                    else
                    {
                        offScreenIndicatorPosition.x = Mathf.Clamp(offScreenIndicatorPosition.x, panelWidth / 2,
                                                                                  panelWidth - indicator.width + 15);
                    }

                    if (offScreenIndicatorPosition.y < (panelHeight / 2))
                    {
                        offScreenIndicatorPosition.y =
                            Mathf.Clamp(offScreenIndicatorPosition.y, 0 + indicator.height - 15, panelHeight / 2);
                    }
                    else
                    {
                        offScreenIndicatorPosition.y = Mathf.Clamp(offScreenIndicatorPosition.y, panelHeight / 2,
                                                                              panelHeight - indicator.height + 15);
                    }
                    
                    // Shifts the position to panel-centred coordinates, so the 800 example ends
                    // between -378 and 378.
                    float x = offScreenIndicatorPosition.x - panelWidth/2;
                    float y = offScreenIndicatorPosition.y - panelHeight/2;
                    
                    indicator.transform.localPosition = new Vector3(x, y, 0);

                    GetComponent<UIPanel>().Refresh();
                }
            }

            CleanPool();
        }

        private bool isVisibleOnScreen(Vector3 position)
        {
            // Uses the camera's pixel size, not the panel size derived from the anchors.
            return position.z > 0 && position.x > 0 &&
                   position.x < playerCamera.pixelWidth && position.y > 0 && position.y < playerCamera.pixelHeight;
        }

        private void ResetPool()
        {
            indicatorPoolCursor = 0;
        }

        /// <summary>
        /// Hands out pool entries in order. When the cursor reaches the end, it creates a 37 by 37
        /// sprite at depth 10 under this object and appends it.
        /// </summary>
        private UISprite GetIndicator()
        {
            UISprite indicator;

            if (indicatorPoolCursor < indicatorPool.Count)
            {
                indicator = indicatorPool[indicatorPoolCursor];
            }
            else
            {
                indicator = NGUITools.AddSprite(gameObject,
                    UnityPersistentSingleton<UIRootController>.Instance.referenceAtlas, "img_icon_zombie_offscreen_indicator");
                indicator.height = indicator.width = 37;
                indicator.depth = 10;
                indicatorPool.Add(indicator);
            }

            indicatorPoolCursor++;
            return indicator;
        }

        /// <summary>
        /// Destroys entries from the end down to the cursor, so a cursor of 0 empties the whole
        /// pool.
        /// </summary>
        private void CleanPool()
        {
            while (indicatorPool.Count > indicatorPoolCursor)
            {
                UISprite sprite = indicatorPool[indicatorPool.Count - 1];
                indicatorPool.Remove(sprite);
                Destroy(sprite.gameObject);
            }
        }

        private void OnRadarActivated()
        {
            playerCamera = GameObject.FindGameObjectWithTag(Tags.MainCamera).GetComponent<Camera>();
            cameraTransform = playerCamera.transform;
            // Adds the anchors' absolute offsets. This gives the full width, for example -400 and
            // 400 give 800, when the anchors sit on opposite sides of the panel centre.
            panelWidth = Mathf.Abs(topLeftAnchor.transform.localPosition.x) +
                         Mathf.Abs(bottomRightAnchor.transform.localPosition.x);
            panelHeight = Mathf.Abs(topLeftAnchor.transform.localPosition.y) +
                          Mathf.Abs(bottomRightAnchor.transform.localPosition.y);

            showOffScreenIndicator = true;
        }

        private void OnRadarDeactivated()
        {
            showOffScreenIndicator = false;
            ResetPool();
            CleanPool();
        }

        private void OnMissionEnd(MissionEndEventArgs e)
        {
            showOffScreenIndicator = false;
            ResetPool();
            CleanPool();
        }
    }
}
