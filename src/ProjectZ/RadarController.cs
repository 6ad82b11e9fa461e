using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;

namespace Cynora.ProjectZ
{
    /// <summary>
    /// Each frame draws pooled blips for live zombies and the human, and blinks the zombie that
    /// would reach its target first.
    /// </summary>
    public class RadarController : MonoBehaviour
    {
        public int blipSize = 5;
        public GameObject blipsContainer;
        public UISprite archerFocus;
        public string archerZoomSpriteName;
        public string archerRelaxSpriteName;
        public string zombieBlipSpriteName;
        public string humanBlipSpriteName;
        public bool archerPOV;

        private Dictionary<GameObject, GameObject> zombieToBlipMapper = new Dictionary<GameObject, GameObject>();
        private float radarScale = 1.0f;
        private Transform archerTransform;
        private Vector3 referenceXAxis;
        private List<GameObject> blips = new List<GameObject>();
        private GameObject human;
        private GameObject blinkingBlip;
        private GameObject zombieTarget;

        protected void Awake()
        {
            Messenger.AddListener<bool>("ArcherZoomStateChanged", OnArcherZoomStateChange);
        }

        protected void OnEnable()
        {
            // Rebuilds scale, human and target for the current mission on every enable, then
            // resets the blink and the zombie-to-blip mapping.
            UpdateState(GameManager.Instance.lastMission);
            blinkingBlip = null;     
            zombieToBlipMapper.Clear();
        }

        /// <summary>
        /// Blips are hidden first, then reused in list order, so a zombie can get a different blip
        /// object each frame. DrawBlip therefore refreshes the mapping every frame.
        /// </summary>
        protected void Update()
        {
            // Disable all blips
            DisableAllBlips();

            // Find active zombie game-objects.
            GameObject[] zombies = Array.FindAll(
                GameObject.FindGameObjectsWithTag(Tags.Zombie),
                z => z.GetComponent<ZombieLegacyController>().Alive);

            // Introduce blips for zombies
            foreach (GameObject zombie in zombies)
            {
                // Every Zombie-tagged object must carry a ZombieLegacyController for the filter
                // above.
                DrawBlip(zombie, zombieBlipSpriteName);
            }

            // Introduce blip for human/target
            if (human)
                DrawBlip(human, humanBlipSpriteName);

            // Let the player know which zombie has
            // to be killed first. The blip of this zombie will blink.
            if (zombies.Length > 0)
            {
                BlinkMostThreateningZombie();
            }
            else
            {
                // Halts the blink coroutine, restores full opacity and forgets blinkingBlip.
                StopAllCoroutines();
                if (blinkingBlip != null)
                {
                    blinkingBlip.GetComponent<UISprite>().alpha = 1f;
                    blinkingBlip = null;
                }
            }

            // Make archer focus face the right direction.
            Vector3 archerFocusEulerAngles = archerFocus.transform.localEulerAngles;

            // In archer view the focus stays upright, as the blips turn instead. Otherwise it
            // turns against the yaw of the archer's parent.
            archerFocusEulerAngles.z = (archerPOV)
                                           ? 0
                                           : -archerTransform.parent.localEulerAngles.y;

            archerFocus.transform.localEulerAngles = archerFocusEulerAngles;
        }
            
        /// <summary>
        /// Places one blip on the flat X/Z plane, relative to the archer.
        /// </summary>
        private void DrawBlip(GameObject go, string spriteName){
            // Ignore the Y distance, as we are only interested in the 2D distributions.
            Vector3 targetPosition = go.transform.position;
            targetPosition.y = 0;
            Vector3 archerPosition = archerTransform.position;
            archerPosition.y = 0;

            float angle = 0;
            // Rotate the compass and calculate angle relative to zero (top of the compass)
            if (archerPOV)
            {
                // Get angle relatively to archer's rotation.
                Vector3 localFromArcherPoint = archerTransform.InverseTransformPoint(targetPosition);
                // Local +z (straight ahead) gives π/2, drawn at the top of the gauge.
                angle = Mathf.Atan2(localFromArcherPoint.z, localFromArcherPoint.x);
            }
            else
            {
                // Get angle relatively to reference x-axis.
                Vector3 targetDirection = targetPosition - archerPosition;
                // Vector3.Angle is unsigned (0 to 180°), so targets on either side of the
                // reference axis map to the same upper half.
                angle = Vector3.Angle(targetDirection, referenceXAxis) * Mathf.Deg2Rad;
            }

            // Calculate scaled distance of the point of interest
            float distance = Vector3.Distance(archerPosition, targetPosition);
            Vector2 coordinates;
            coordinates = new Vector2();
            // A distance of 40, radarScale 2.5 and angle π/2 give (0, 100).
            coordinates.x = distance * radarScale * Mathf.Cos(angle);
            coordinates.y = distance * radarScale * Mathf.Sin(angle);

            // Handle case where target is behind the archer.
            if (coordinates.y < 0)
            {
                // A target behind is pinned to the horizontal line at full scaled distance, on the
                // side given by the cosine: distance 20 with scale 2.5 and a negative cosine gives
                // (-50, 0).
                coordinates.x = distance * radarScale * Mathf.Sign(Mathf.Cos(angle));
                coordinates.y = 0;
            }

            // Create dot on the compass
            GameObject dot = GetNextBlipObj();
            dot.name = string.Format("blip-{0}", go.name);
            dot.transform.localPosition = coordinates;
            dot.GetComponent<UISprite>().spriteName = spriteName;
            
            // Associate with mapper when zombie.
            if (!go.Equals(human)){
                // Only zombies are mapped. Entries for dead zombies stay until the next OnEnable
                // clears them.
                if (zombieToBlipMapper.ContainsKey(go)) {
                    zombieToBlipMapper[go] = dot;
                }else {
                    zombieToBlipMapper.Add(go, dot);
                }
            }
        }


        /// <summary>
        /// Reuses the first inactive blip. The pool only grows, and new sprites get the atlas, size
        /// and depth here.
        /// </summary>
        private GameObject GetNextBlipObj(){
            foreach(GameObject blip in blips){
                if(blip.activeSelf)
                    continue;
                
                blip.SetActive(true);
                return blip;
            }
            
            // If no disabled blip available, create a new one.
            UISprite newBlip = NGUITools.AddChild<UISprite>(blipsContainer);

            GameObject newBlipObj = newBlip.gameObject;
            newBlip.atlas = UIRootController.Instance.referenceAtlas;
            newBlip.width = blipSize; 
            newBlip.height = blipSize;
            // With a bottom pivot, the sprite's bottom edge sits on the computed point.
            newBlip.pivot = UIWidget.Pivot.Bottom;
            newBlip.depth = 13; // Gauge 13, Dot 15
            blips.Add(newBlipObj);
            return newBlipObj;
        }

        private void DisableAllBlips(){
            blips.ForEach(b =>{ b.SetActive(false); });
        }

        private void UpdateState(Mission mission)
        {
            float maxDistance = 0f;

            // Retrieve archer transform.
            archerTransform = GameObject.FindGameObjectWithTag(Tags.Player).transform;
            // Needs objects tagged Player and ArcherMarker in the scene.
            referenceXAxis = GameObject.FindGameObjectWithTag(Tags.ArcherMarker).transform.TransformDirection(Vector3.right);

            // Find distance between archer and target or the nth farthest zombie spawnpoint
            Vector3 archerPosition = archerTransform.position;
            archerPosition.y = 0;
            
            // The markerParent entry must name a scene object, and each spawn location id must be
            // found beneath it.
            GameObject spawnLocationsParent = GameObject.Find(mission.MissionSpecifics["markerParent"] as string);
            
            foreach(MissionLocationSpawnInfo spawnLocationInfo in mission.SpawnLocationInfos)
            {
                Transform spawnLocationInfoTransform = spawnLocationsParent.transform.FindChildRecursively(spawnLocationInfo.LocationId);
                Vector3 spawnLocationInfoPosition = spawnLocationInfoTransform.position;
                spawnLocationInfoPosition.y = 0;
                float distance = Vector3.Distance(archerPosition, spawnLocationInfoPosition);
                if(distance > maxDistance)
                    maxDistance = distance;
            }

            // Scale the longest spawn-point's distance from archer to the nearest
            // line that the gauge passes so as to make sure that adequate margin is 
            // left for more complex mazes. We plan to have a static rather than a dynamic gauge.
            maxDistance = Mathf.Ceil(maxDistance / 10) * 10;

            // Half the gauge width maps to the farthest spawn distance rounded up to tens: 43
            // becomes 50, and a width of 200 gives a scale of 100 / 50 = 2.
            float gaugeWidth = gameObject.GetComponent<UIWidget>().width / 2;
            radarScale = gaugeWidth / maxDistance;
            
            // The mission type picks the human's tag. Other types leave human null, so no human
            // blip is drawn.
            if (mission.Type.Equals(MissionType.Bait)){
                human = GameObject.FindGameObjectWithTag(Tags.Bait);
            }else if(mission.Type.Equals(MissionType.Scientist)){
                human = GameObject.FindGameObjectWithTag(Tags.Scientist);
            }else if(mission.Type.Equals(MissionType.SupplyCollector)){
                human = GameObject.FindGameObjectWithTag(Tags.SupplyCollector);
            }else if(mission.Type.Equals(MissionType.Survivor)){
                human = GameObject.FindGameObjectWithTag(Tags.Survivor);
            }else if(mission.Type.Equals(MissionType.ChasingRefugees)){
                human = GameObject.FindGameObjectWithTag(Tags.Refugee);
            }else {
                human = null;
            }

            // Safehouse zombies head for the safehouse, and the others head for the human. The
            // threat ranking measures to zombieTarget.
            if (mission.Type.Equals(MissionType.Safehouse)){
                zombieTarget = GameObject.FindGameObjectWithTag(Tags.Safehouse);
            }else{
                zombieTarget = human;
            }
        }

        /// <summary>
        /// Restarts blinking only when the top threat's blip differs from the current one.
        /// </summary>
        private void BlinkMostThreateningZombie ()
        {
            // Find most threatening
            GameObject mostThreateningZombie = GetMostThreateningZombie ();

            // Fetch corresponding blip
            GameObject blip = GetCorrespondingBlip(mostThreateningZombie);
        
            // If corresponding blip is null, stop all processing.
            if (blip != null) {
                // If blip wasn't initialized, do so now.
                if (blinkingBlip == null){
                    blinkingBlip = blip;
                    StartCoroutine(BlinkCorrespondingDot(blinkingBlip));
                }else if(!blip.Equals(blinkingBlip)){
                    // Since a different blip
                    // has taken its place, forget 
                    // the previous one.
                    //
                    // 1. Stop all previous, to make sure it doesn't interfere
                    // with the new one.
                    // 2. Reset the original sprite
                    // 3. Assign the current to previous.
                    // 4. Start hightlighting the new blip..

                    StopAllCoroutines();
                    // StopAllCoroutines may halt the old blip while it is hidden, so full opacity
                    // is restored.
                    UISprite sprt = blinkingBlip.GetComponent<UISprite>();
                    sprt.alpha = 1f;
                    blinkingBlip = blip;
                    StartCoroutine(BlinkCorrespondingDot(blinkingBlip));
                }
            }
        }

        // A zombie is the most threatening if it can finish the archer in the least duration.
        private GameObject GetMostThreateningZombie()
        {
            // Duration is distance over speed: 12 units at speed 2 × 1.5 takes 4 s. Ties keep the
            // first found, and a zombie with zero speed gets infinity and is never picked.
            GameObject[] zombies = Array.FindAll(
                GameObject.FindGameObjectsWithTag(Tags.Zombie),
                z => z.GetComponent<ZombieLegacyController>().Alive);
            
            float mostThreateningDuration = float.MaxValue;
            GameObject mostThreateningZombie = null;
            
            foreach(GameObject zombie in zombies){
                float distance = Vector3.Distance(zombie.transform.position, zombieTarget.transform.position);
                ZombieLegacyLocomotionController locomotionController = zombie.GetComponent<ZombieLegacyLocomotionController>();
                float speed = locomotionController.speed * locomotionController.speedMultiplier;
                float duration = distance / speed;
                
                // Update most threatening zombie.
                if (duration < mostThreateningDuration){
                    mostThreateningDuration = duration;
                    mostThreateningZombie = zombie;
                }
            }  
            return mostThreateningZombie;
        }

        private GameObject GetCorrespondingBlip (GameObject zombie){
            // Returns a blip only for a mapped zombie that is still alive.
            if (zombie != null && zombieToBlipMapper.ContainsKey(zombie) && zombie.GetComponent<ZombieLegacyController>().Alive){
                return zombieToBlipMapper[zombie];
            }
            
           return null;
        }
            
        // Make corresponding blip's opacity vary from 1f to 0f.
        private IEnumerator BlinkCorrespondingDot(GameObject blip)
        {
            // Hidden 0.5 s, shown 0.5 s, repeating until StopAllCoroutines.
            UISprite sprt = blip.GetComponent<UISprite>();
            while (true) {
                sprt.alpha = 0f;
                yield return new WaitForSeconds(0.5f);
                sprt.alpha = 1f;
                yield return new WaitForSeconds(0.5f);
            }
        }

        private void OnArcherZoomStateChange(bool zoom){
            archerFocus.spriteName = (zoom) ? archerZoomSpriteName : archerRelaxSpriteName;
        }
        
        private void OnDisable()
        {
        }
    }
}
