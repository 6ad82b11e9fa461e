/*
 * Shows a 2D UI marker that follows this object: an icon plus a label that depends on the mission
 * type. Start turns on the zombie info HUD panel. If the last mission is a refugee chase, Start
 * builds the marker at once. Otherwise it waits for "MissionStarted", which stores the mission,
 * and for "GameResumed" before building it. Each build destroys the previous marker, and OnDestroy
 * removes the listeners and the marker.
 */
using Cynora.Behaviours;
using UnityEngine;


namespace Cynora.ProjectZ
{
    public class HumansMarkerController : MonoBehaviour
    {
        UIRootController rootController;
        GameObject parentObject;
        Mission mission;
        Camera camera2D;

        protected void Start()
        {
            rootController = UnityPersistentSingleton<UIRootController>.Instance;
            camera2D = GameObject.FindGameObjectWithTag(Tags.UICamera2D).GetComponent<Camera>();
            GameObject.Find("UI Root (2D)").transform.FindChild("Panel - Zombie Info HUD").gameObject.SetActive(true);

            // Listeners are added only in the else branch, and OnDestroy repeats this mission-type
            // check to decide whether to remove the MissionStarted listener.
            if (UnityPersistentSingleton<GameManager>.Instance.lastMission.Type.Equals(MissionType.ChasingRefugees))
            {
               mission = UnityPersistentSingleton<GameManager>.Instance.lastMission;
               ShowMarker();
            }
            else
            {
                Messenger.AddListener<MissionStartEventArgs>("MissionStarted", OnMissionStart);
                // A resume rebuilds the marker with the stored mission, so OnMissionStart must
                // already have set mission, because ShowMarkerLabel reads mission.Type.
                Messenger.AddListener("GameResumed", OnGameResume);
            }
        }

        private void ShowMarker()
        {
            // Each call replaces the previous marker object under the HUD root with a new one.
            if (parentObject != null)
            {
                Destroy(parentObject);
            }
            // This holder carries both the icon and the label, and UIFollowTarget keeps it over
            // this object's transform as seen through the 2D UI camera.
            parentObject = NGUITools.AddChild(HUDRoot.go);
            parentObject.layer = LayerMask.NameToLayer("2D UI");

            UIFollowTarget followTarget = parentObject.gameObject.AddComponent<UIFollowTarget>();
            followTarget.target = transform;
            followTarget.uiCamera = camera2D;

            ShowMarkerSprite();
            ShowMarkerLabel();
        }

        private void ShowMarkerSprite()
        {
            UISprite markerSprite = NGUITools.AddSprite(parentObject, rootController.referenceAtlas,
                "img_icon_human_marker");
            markerSprite.height = 18;
            markerSprite.width = 18;
        }

        private void ShowMarkerLabel()
        {
            UILabel markerSpriteLabel = NGUITools.AddWidget<UILabel>(parentObject);

            // Bait and SupplyCollector missions show COMPANION, Scientist shows SCIENTIST, and
            // every other type shows Human. Each text is uppercased after the lookup.
            if (MissionType.Bait.Equals(mission.Type) || MissionType.SupplyCollector.Equals(mission.Type))
            {
                markerSpriteLabel.text = Localization.Get("COMPANION").ToUpper();
            }
            else if (MissionType.Scientist.Equals(mission.Type))
            {
                markerSpriteLabel.text = Localization.Get("SCIENTIST").ToUpper();
            }
            else
            {
                markerSpriteLabel.text = Localization.Get("Human").ToUpper();
            }
            markerSpriteLabel.fontSize = 12;
            // Places the label 15 units above the centre of the 18 by 18 icon.
            markerSpriteLabel.transform.localPosition = new Vector3(0,15,0);
            markerSpriteLabel.ambigiousFont = rootController.fontHelveticaBold;
            markerSpriteLabel.alpha = 0.8f;
        }

        private void OnMissionStart(MissionStartEventArgs e)
        {
            mission = e.Mission;
            ShowMarker();
        }

        private void OnGameResume()
        {
            ShowMarker();
        }

        void OnDestroy()
        {
            // Uses the same test as Start, so the MissionStarted listener is removed only when it
            // was added.
            if (!UnityPersistentSingleton<GameManager>.Instance.lastMission.Type.Equals(MissionType.ChasingRefugees))
            {
                Messenger.RemoveListener<MissionStartEventArgs>("MissionStarted", OnMissionStart);
            }
            Messenger.RemoveListener("GameResumed", OnGameResume);
            if (parentObject != null)
            {
                Destroy(parentObject);
            }
        }
    }
}
