/*
 * Measures quest play time from messenger events that are registered in the constructor.
 * MissionStarted starts the clock, and pause and resume events freeze and restart it. Bullet time
 * and kill cam change the speed multiplier. MissionEnded stops the clock and removes every
 * listener. Time is summed in segments: each event adds multiplier times the Time.time elapsed
 * since startTime to elapsedTime, then starts a new segment. Because Teardown runs at quest end,
 * an instance times a single quest.
 */
using UnityEngine;

namespace Cynora.ProjectZ
{
    public class QuestSessionTimer
    {
        /// <summary>
        /// Time.time at which the current segment began.
        /// </summary>
        private float startTime;
        /// <summary>
        /// Scaled time already folded in from finished segments.
        /// </summary>
        private float elapsedTime;
        /// <summary>
        /// Scale applied to the current segment: 1 normally, or the kill cam or bullet time factor.
        /// </summary>
        private float multiplier = 1.0f;

        public QuestSessionTimer(){
            Setup();
        }
        
        public bool Started { get; private set; }
        public bool Paused { get; private set; }
        public float ElapsedTime {
            get {
                // Example: with elapsedTime 10, multiplier 0.5 and 4 s since startTime, the result
                // is 12.
                if (Started && !Paused)
                    return elapsedTime + multiplier * (Time.time - startTime);
                return elapsedTime;
            }
        }
        
        private void Start ()
        {
            if (Started)
                return;
            Started = true;
            startTime = Time.time;
        }
        
        private void Stop ()
        {
            if (Started == false)
                return;
            Started = false;
            // A paused timer already added its last segment when it was paused.
            if (!Paused)
                elapsedTime += multiplier * (Time.time - startTime);
        }

        private void Pause ()
        {
            if (Paused)
                return;     
            if (Started)
                elapsedTime += multiplier * (Time.time - startTime);
            Paused = true;
        }
        
        private void Resume ()
        { 
            if (Paused == false)
                return;
            // The new segment begins now, so the paused interval is never counted.
            startTime = Time.time;
            Paused = false;
        }
        
        private void OnKillCamStart (KillCamOptions options)
        {
            // The running segment is closed at the old multiplier before the new one takes effect.
            // Example: 2 s at 1.0, then 4 s at 0.25, adds 2 and then 1.
            elapsedTime += multiplier * (Time.time - startTime);
            startTime = Time.time;
            multiplier = options.slowDownFactor;
        }

        private void OnKillCamEnd (KillCamOptions options)
        {
            elapsedTime += multiplier * (Time.time - startTime);
            startTime = Time.time;
            multiplier = 1.0f;
        }

        private void OnBulletTimeEnabled (BulletTimeConfig config)
        {
            elapsedTime += multiplier * (Time.time - startTime);
            startTime = Time.time;
            multiplier = config.SpeedFactor;
        }

        private void OnBulletTimeDisabled (BulletTimeConfig config)
        {
            if (!Paused)
                elapsedTime += multiplier * (Time.time - startTime);
            startTime = Time.time;
            multiplier = 1.0f;
        }
        
        private void OnGamePause ()
        {
            Pause();
        }
        
        private void OnGameResume ()
        {
            Resume();
        }
        
        private void OnQuestStart (MissionStartEventArgs e)
        {
            Start();
        }
        
        private void OnQuestEnd (MissionEndEventArgs e)
        {   
            Stop();
            // All listeners are removed, so this timer no longer reacts to any event.
            Teardown();
        }
        
        private void Setup ()
        {
            Messenger.AddListener("GamePaused", OnGamePause);
            Messenger.AddListener("GameResumed", OnGameResume);
            Messenger.AddListener<BulletTimeConfig>("BulletTimeEnabled", OnBulletTimeEnabled);
            Messenger.AddListener<BulletTimeConfig>("BulletTimeDisabled", OnBulletTimeDisabled);
            Messenger.AddListener<KillCamOptions>("KillCamStart", OnKillCamStart);
            Messenger.AddListener<KillCamOptions>("KillCamEnd", OnKillCamEnd);
            Messenger.AddListener<MissionStartEventArgs>("MissionStarted", OnQuestStart);
            Messenger.AddListener<MissionEndEventArgs>("MissionEnded", OnQuestEnd);
        }

        private void Teardown ()
        {
            Messenger.RemoveListener("GamePaused", OnGamePause);
            Messenger.RemoveListener("GameResumed", OnGameResume);
            Messenger.RemoveListener<BulletTimeConfig>("BulletTimeEnabled", OnBulletTimeEnabled);
            Messenger.RemoveListener<BulletTimeConfig>("BulletTimeDisabled", OnBulletTimeDisabled);
            Messenger.RemoveListener<KillCamOptions>("KillCamStart", OnKillCamStart);
            Messenger.RemoveListener<KillCamOptions>("KillCamEnd", OnKillCamEnd);
            Messenger.RemoveListener<MissionStartEventArgs>("MissionStarted", OnQuestStart);
            Messenger.RemoveListener<MissionEndEventArgs>("MissionEnded", OnQuestEnd);
        }
    }
}
