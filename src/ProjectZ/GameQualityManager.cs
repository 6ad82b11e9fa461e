/*
 * Sets fixed quality flags and anti-aliasing when the singleton wakes, then applies a quality
 * level already saved in the persistent store. If no level is saved yet, it listens for mission
 * events instead. During a tutorial mission it samples frame rate with a coroutine. When that
 * mission ends it averages the samples, picks level 0 or 2, saves that level, applies it, and
 * lowers control sensitivity for the low level. Other components read the ShadowSupported,
 * FXSuppported and AlphaSupported flags when they are enabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Cynora.Behaviours;
using Cynora.Persistence;

namespace Cynora.ProjectZ
{
    public class GameQualityManager : UnityPersistentSingleton<GameQualityManager>
    {   
        /// <summary>
        /// Store key for the chosen quality level; a stored value of -1 or no value means the level
        /// has not been measured yet.
        /// </summary>
        private const string QUALITY_LEVEL_KEY = "GameQualityManager.QualityLevel";

        private int aaLevel;
        /// <summary>
        /// Rolling window of frame-rate samples, recreated each time the collection coroutine
        /// starts.
        /// </summary>
        private Queue<int> collectedFPSes;

        public GameQualityManager() {}
        protected override void Awake()
        {
            base.Awake();
            // Flags and anti-aliasing must be set before detection, because a stored quality level
            // is then applied on top of them.
            CalculateCustomQualitySettings();
            DetectSuitableQualityLevel();
        }

        public CoarseDeviceCapabilityModel CoarseDeviceCapabilityModel { get; protected set; }
        public bool ShadowSupported { get; protected set; }
        public bool FXSuppported { get; protected set; }
        public bool AlphaSupported { get; protected set; }
            
        public int AALevel {
            get{
                return aaLevel;
            }
            protected set{
                // The Unity setting is written only when the value changes; aaLevel starts at 0,
                // so the first assignment of 2 does reach QualitySettings.
                if (aaLevel != value){
                    aaLevel = value;
                    QualitySettings.antiAliasing = aaLevel;
                }
            }
        }
        
        protected void CalculateCustomQualitySettings()
        {
            CalculateAndroidCustomQualitySettings();
        }

        private void CalculateAndroidCustomQualitySettings(){            
            CoarseDeviceCapabilityModel = CoarseDeviceCapabilityModel.HighEnd;
            ShadowSupported = true;
            FXSuppported = true;
            AlphaSupported = true;
            AALevel = 2;
        }
      
        private void DetectSuitableQualityLevel()
        {
            // GetQualityLevel returns -1 when nothing is stored, which marks the first run.
            int qualityLevel = GetQualityLevel();
            
            // If first-time starting the game listen for events.
            if (qualityLevel == -1) {
                Messenger.AddListener<MissionStartEventArgs>("MissionStarted", OnMissionStart);
                Messenger.AddListener<MissionEndEventArgs>("MissionEnded", OnMissionEnd);
            }
            else {
                // Passing true also applies the expensive changes of the level at once.
                QualitySettings.SetQualityLevel(qualityLevel, true);
            }
        }
        
        private int GetQualityLevel() {
            IPersistentStore store = PersistentStoreFactory.GetPersistentStore();
            return store.GetInt(QUALITY_LEVEL_KEY, -1);
        }
        
        private void SetQualityLevel(int level) {
            IPersistentStore store = PersistentStoreFactory.GetPersistentStore();
            store.SetInt(QUALITY_LEVEL_KEY, level);
            // The level is flushed at once, so the measurement happens only on the first run that
            // completes a tutorial.
            store.Save();
        }

        /// <summary>
        /// The string overload of StartCoroutine is required here, because
        /// StopCoroutine("CollectFPS") only stops coroutines started by name.
        /// </summary>
        private void OnMissionStart(MissionStartEventArgs e) {
            if (IsTutorialMission(e.Mission)) { 
                // Start FPS measurement.
                StartCoroutine("CollectFPS", 0.5f);
            }
        }
        
        private void OnMissionEnd(MissionEndEventArgs e) {
            if (IsTutorialMission(e.Mission)) {
                StopCoroutine("CollectFPS");
                
                // Calculate average FPS.
                var averageFPS = GetAverageCollectedFPS();
                // Example: an average of 24.6 gives level 0, and an average of 25 or more gives
                // level 2. An empty sample set averages to 0 and so also gives level 0.
                var level = (averageFPS < 25) ? 0 : 2;
                Debug.Log("FPS = " + averageFPS + " Setting quality level to " + level);
                
                // Store the Quality level as optimal.
                SetQualityLevel(level);
                
                // And apply it for the current session.
                QualitySettings.SetQualityLevel(level, true);

                // If low quality, reduce sensitivity
                if (level < 2) {
                    // Only level 0 reaches this branch.
                    ControlSettings.Instance.SetSensitivity(0.3f);
                }
            }
        }

        private System.Collections.IEnumerator CollectFPS(float frequency)
        {
            collectedFPSes = new Queue<int>(50);
            while (true)
            {
                var lastFrameCount = Time.frameCount;
                var lastTime = Time.realtimeSinceStartup;
                
                // One sample is taken every frequency seconds, which is 0.5 as started from
                // OnMissionStart.
                yield return new WaitForSeconds(frequency);
                
                var timeSpan = Time.realtimeSinceStartup - lastTime;
                var frameCount = Time.frameCount - lastFrameCount;
                // Real time is used, so time scaling does not distort the rate. Example: 15 frames
                // in 0.5 s gives 30.
                var fps = Mathf.RoundToInt(frameCount / timeSpan);

                // At most 50 samples are kept, about the last 25 seconds at 0.5 s intervals; the
                // oldest samples are dropped first.
                while (collectedFPSes.Count >= 50)
                    collectedFPSes.Dequeue();
                collectedFPSes.Enqueue(fps);
            }
        }

        /// <summary>
        /// Example: samples 30, 5 and 20 give (30 + 20) / 2 = 25, because the 5 is skipped.
        /// </summary>
        private float GetAverageCollectedFPS() {
            float sum = 0;
            int count = 0;
            foreach (int fps in collectedFPSes)
            {
                // Tueporarily discard FPS less than 10
                // cause we never know if the game has been paused.
                if (fps < 10)
                    continue;
                
                sum += fps;
                count++;
            }
            // Avoid divide by zero 
            sum = (count > 0) ? sum / count : 0;
            return sum;
        }

        private static bool IsTutorialMission(Mission mission) {
            // A mission counts as a tutorial when its series equals its region's tutorial series.
            return mission.Series.Equals(mission.Region.TutorialSeries);
        }
    }
}
