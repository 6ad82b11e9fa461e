using System.Collections;
using UnityEngine;

namespace Cynora.ProjectZ
{
    public class LightningController : AbstractWeatherEffectController
    {
        public AudioClip[] extinguishSounds;
    
        Light light;
        AudioSource audio;
        bool disableLight;

        void Start()
        {
            light = GetComponent<Light>();
            audio = GetComponent<AudioSource>();
        }

        public override WeatherEffect Effect
        {
            get { return WeatherEffect.Lightning; }
        }

        public override void EnableEffect()
        {
#if !UNITY_EDITOR
            if (QualitySettings.GetQualityLevel() >= 2)
            {
#endif
                gameObject.SetActive(true);
                EnableLight();
                StartCoroutine(PlayAudioClip(3.0f));
#if !UNITY_EDITOR
            }
#endif
        }

        public override void DisableEffect()
        {
            gameObject.SetActive(false);
        }

        void Update()
        {
            BlinkRandomly();
        }
    
        void BlinkRandomly()
        {
            if (!disableLight)
            {
                if (Random.value > 0.9f)
                {
                    light.enabled = !light.enabled;
                }
            }
            else
            {
                light.enabled = false;
            }
        }

        void DisableLight()
        {
            disableLight = true;
            Invoke("EnableLight", 8.0f);
        }

        void EnableLight()
        {
            disableLight = false;
            Invoke("DisableLight", 3.0f);
        }

        void PlaySound()
        {
            StartCoroutine(PlayAudioClip(8.0f));
        }

        IEnumerator PlayAudioClip(float delay)
        {
            yield return new WaitForSeconds(delay);

            audio.clip = extinguishSounds[0];
            audio.Play();

            PlaySound();
        }
        
        protected override void OnGamePause()
        {
            base.OnGamePause();
            enabled = false;
        }

        protected override void OnGameResume()
        {
            base.OnGameResume();
            enabled = true;
        }
    }
}
