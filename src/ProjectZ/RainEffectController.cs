using UnityEngine;

namespace Cynora.ProjectZ
{
	public class RainEffectController : AbstractWeatherEffectController
	{
		public Transform killCamCameraTransform;
		public UVAnimation nearUVAnimation;
		public UVAnimation farUVAnimation;

		private Transform initialParent;

		protected override void Awake()
		{
			base.Awake();

			Messenger.AddListener<string>("ScreenEnabled", OnUIScreenEnable);

			initialParent = transform.parent;
		}

		public override WeatherEffect Effect
		{
			get { return WeatherEffect.Rain; }
		}

		public override void EnableEffect()
		{
#if !UNITY_EDITOR
			if (QualitySettings.GetQualityLevel() >= 2)
			{
#endif
				gameObject.SetActive(true);
				nearUVAnimation.gameObject.SetActive(true);
				farUVAnimation.gameObject.SetActive(true);
#if !UNITY_EDITOR
			}
#endif
		}

		public override void DisableEffect()
		{
			gameObject.SetActive(false);
			nearUVAnimation.gameObject.SetActive(false);
			farUVAnimation.gameObject.SetActive(false);
		}

		private void UpdateSpeed(float factor)
		{
			nearUVAnimation.scrollSpeed *= factor;
			farUVAnimation.scrollSpeed *= factor;
		}

		private void SetParent(Transform newParent)
		{
			transform.parent = newParent;
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.identity;
		}

		private void OnUIScreenEnable(string screenFriendlyName)
		{
			if (!enabled)
				return;

			if (ScreenCode.BeginMissionScreen.FriendlyName.Equals (screenFriendlyName)) 
			{
				Transform cameraTransform = GetSceneCamera().transform;
				SetParent(cameraTransform);
			}
		}

		protected override void OnQuestStart(MissionStartEventArgs e)
		{
			base.OnQuestStart(e);
			SetParent(initialParent);
		}

		protected override void OnKillCamStart(KillCamOptions options)
		{
			base.OnKillCamStart(options);

			BulletTimeManager instance = PowerupsManager.Instance.BulletTimeManager;
			if (instance.IsBulletTimeEnabled)
				RemoveBulletTimeEffect(PowerupsManager.Instance.BulletTimeManager.BulletTimeConfig);

			UpdateSpeed(options.slowDownFactor);
			SetParent(killCamCameraTransform);
		}

		protected override void OnKillCamEnd(KillCamOptions options)
		{
			base.OnKillCamEnd(options);
			UpdateSpeed(1f / options.slowDownFactor);
			SetParent(initialParent);
		}

		protected override void OnBulletTimeEnabled(BulletTimeConfig config)
		{
            ApplyBulletTimeEffect(config);
		}

		protected override void OnBulletTimeDisabled(BulletTimeConfig config)
		{
			RemoveBulletTimeEffect(config);
		}

		private void ApplyBulletTimeEffect(BulletTimeConfig config)
		{
            UpdateSpeed(config.SpeedFactor);
		}

		private void RemoveBulletTimeEffect(BulletTimeConfig config)
		{
            UpdateSpeed(1.0f / config.SpeedFactor);
		}

		protected override void OnGamePause()
		{
			base.OnGamePause ();

			nearUVAnimation.Pause ();
			farUVAnimation.Pause ();
		}

		protected override void OnGameResume()
		{
			base.OnGameResume ();

			nearUVAnimation.Resume ();
			farUVAnimation.Resume ();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			Messenger.RemoveListener<string>("ScreenEnabled", OnUIScreenEnable);

			initialParent = null;
		}

	}
}
