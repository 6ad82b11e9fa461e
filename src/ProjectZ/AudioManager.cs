/*
 * Persistent singleton that plays one clip at a time through the AudioSource on its own GameObject
 * and keeps a mute preference in the persistent store under "AudioMute". Awake caches the
 * components and the stored flag, then subscribes to bullet-time, kill-cam and mission-end
 * messages, and OnDestroy removes the same five listeners. Bullet-time messages ramp the source's
 * pitch over one second through a single tracked coroutine. Kill-cam start stops that ramp, and
 * mission end puts pitch back to 1.
 */
using Cynora.Behaviours;
using Cynora.Persistence;
using System.Collections;
using UnityEngine;

namespace Cynora.ProjectZ
{
    public class AudioManager : UnityPersistentSingleton<AudioManager>
    {
        private Transform myTransform;
        private AudioSource audioSource;
        private bool isMute;

        /// <summary>
        /// The running pitch ramp, kept so that a later bullet-time or kill-cam message can stop it
        /// before anything else changes pitch.
        /// </summary>
        private Coroutine audioSpeedCoroutine;

        protected override void Awake()
        {
            base.Awake();

            this.myTransform = this.GetComponent<Transform>();
            this.audioSource = this.GetComponent<AudioSource>();
            this.isMute = GetAudioState();

            Messenger.AddListener<BulletTimeConfig>("BulletTimeEnabled", OnBulletTimeEnabled);
            Messenger.AddListener<BulletTimeConfig>("BulletTimeDisabled", OnBulletTimeDisabled);

            Messenger.AddListener<KillCamOptions>("KillCamStart", OnKillCamStart);
            Messenger.AddListener<KillCamOptions>("KillCamArrowHit", OnKillCamArrowHit);

            Messenger.AddListener<MissionEndEventArgs>("MissionEnded", OnMissionEnd);
        }

        public bool GetAudioState()
        {
            IPersistentStore storage = PersistentStoreFactory.GetPersistentStore();
            // A missing key is first written as false, so later reads find the key and the default
            // is unmuted.
            if (!storage.HasKey("AudioMute"))
            {
                storage.SetBool("AudioMute", false);
            }

            return storage.GetBool("AudioMute", false);
        }

        public void SetAudioState(bool isMute)
        {
            IPersistentStore storage = PersistentStoreFactory.GetPersistentStore();
            storage.SetBool("AudioMute", isMute);
            storage.Save();

            // The flag is read back from the store after Save rather than taken from the argument.
            // Muting also stops and clears the current clip, while unmuting restarts nothing.
            this.isMute = storage.GetBool("AudioMute", false);
            if (isMute)
            {
                Stop();
            }
        }

        public void PlayClip(AudioClip clip)
        {
            // Returns on the cached flag. The two-argument overload then re-reads the stored flag,
            // which also refreshes the cache before playing.
            if (isMute) return;
            
            this.PlayClip(clip, false);
        }

        public void PlayClip(AudioClip clip, bool loop)
        {
            isMute = GetAudioState();
            if (isMute)
            {
                return;
            }

            this.audioSource.clip = clip;
            this.audioSource.loop = loop;
            this.audioSource.Play();
        }

        public bool IsPlaying
        {
            get { return this.audioSource.isPlaying; }
        }

        public void Stop()
        {
            // Clearing the clip after stopping means a later Resume has nothing to unpause.
            this.audioSource.Stop();
            this.audioSource.clip = null;
        }

        public void SetAudioPosition(Vector3 position)
        {
            this.myTransform.position = position;
        }

        public void Pause()
        {
            this.audioSource.Pause();
        }

        public void Resume()
        {
            this.audioSource.UnPause();
        }

        /// <summary>
        /// Silences the source without stopping it or changing the persisted preference, so
        /// playback keeps advancing while muted.
        /// </summary>
        public void MuteAudio()
        {
            this.audioSource.mute = true;
        }

        public void UnMuteAudio()
        {
            this.audioSource.mute = false;
        }

        private void OnBulletTimeEnabled(BulletTimeConfig config)
        {
            // Stopping the old ramp first keeps two coroutines from writing pitch on alternate
            // frames.
            if (audioSpeedCoroutine != null)
                StopCoroutine(audioSpeedCoroutine);
            audioSpeedCoroutine = StartCoroutine(SetAudioSpeed(0.5f, 1f));
        }

        private void OnBulletTimeDisabled(BulletTimeConfig config)
        {
            if (audioSpeedCoroutine != null)
                StopCoroutine(audioSpeedCoroutine);
            audioSpeedCoroutine = StartCoroutine(SetAudioSpeed(1f, 1f));
        }

        private void OnKillCamStart(KillCamOptions options)
        {
            if (audioSpeedCoroutine != null)
                StopCoroutine(audioSpeedCoroutine);
        }

        private void OnKillCamArrowHit(KillCamOptions options)
        {
        }

        private void OnMissionEnd(MissionEndEventArgs e)
        {
            this.audioSource.pitch = 1.0f; 
        }

        /// <summary>
        /// Moves pitch linearly from its current value to targetSpeed over duration seconds of
        /// Time.time, one step per frame. Example: starting at 1 with target 0.5 and duration 1,
        /// half a second in t is 0.5 and pitch is 0.75. After the loop, pitch is set exactly to
        /// targetSpeed, since the last frame inside the loop can stop short of it.
        /// </summary>
        private IEnumerator SetAudioSpeed(float targetSpeed, float duration)
        {
            float startTime = Time.time;
            float endTime = startTime + duration;
            float startSpeed = this.audioSource.pitch;

            while (Time.time <= endTime)
            {
                float t = Mathf.InverseLerp(startTime, endTime, Time.time);
                this.audioSource.pitch = Mathf.Lerp(startSpeed, targetSpeed, t);
                yield return new WaitForEndOfFrame();
            }

            this.audioSource.pitch = targetSpeed;
        }

        private void OnDestroy()
        {
            Messenger.RemoveListener<BulletTimeConfig>("BulletTimeEnabled", OnBulletTimeEnabled);
            Messenger.RemoveListener<BulletTimeConfig>("BulletTimeDisabled", OnBulletTimeDisabled);
            Messenger.RemoveListener<KillCamOptions>("KillCamStart", OnKillCamStart);
            Messenger.RemoveListener<KillCamOptions>("KillCamArrowHit", OnKillCamArrowHit);
            Messenger.RemoveListener<MissionEndEventArgs>("MissionEnded", OnMissionEnd);
        }
    }
}
