/*
 * Scales the playback speed of this object's ParticleSystem while kill cam and bullet time are
 * active. Each start or enable multiplies the speed by a factor, and the matching end or disable
 * divides by the same factor to restore it. Listeners are added in Awake and removed in OnDestroy.
 */
using System;
using Cynora.Behaviours;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Cynora.ProjectZ
{
	public class ParticleSystemSpeedController : MonoBehaviour 
	{
		void Awake()
		{
			Messenger.AddListener<KillCamOptions>("KillCamStart", OnKillCamStart);
			Messenger.AddListener<KillCamOptions>("KillCamEnd", OnKillCamEnd);
			Messenger.AddListener<BulletTimeConfig>("BulletTimeEnabled", OnBulletTimeEnabled);
			Messenger.AddListener<BulletTimeConfig>("BulletTimeDisabled", OnBulletTimeDisabled);
		}
		void OnKillCamStart(KillCamOptions options)
		{
			var config = PowerupsManager.Instance.BulletTimeManager;
			if (config.IsBulletTimeEnabled)
			{
				// An active bullet time factor is divided out first, so the kill cam factor is not
				// stacked on it. For example, base speed 1 with bullet time 0.5 gives 0.5; kill
				// cam start restores 1 and then multiplies by a slowDownFactor of 0.2, giving 0.2.
				RemoveBulletTimeEffect(PowerupsManager.Instance.BulletTimeManager.BulletTimeConfig);
			}
			GetComponent<ParticleSystem>().playbackSpeed *= options.slowDownFactor;
		}

		void OnKillCamEnd(KillCamOptions options)
		{
			GetComponent<ParticleSystem>().playbackSpeed /= options.slowDownFactor;
		}
		
		void OnBulletTimeEnabled(BulletTimeConfig config)
		{
			ApplyBulletTimeEffect(config);
		}

		void OnBulletTimeDisabled(BulletTimeConfig config)
		{
			RemoveBulletTimeEffect(config);
		}
		
		void ApplyBulletTimeEffect(BulletTimeConfig config)
		{
			GetComponent<ParticleSystem>().playbackSpeed *= config.SpeedFactor;
		}

		void RemoveBulletTimeEffect(BulletTimeConfig config)
		{
			GetComponent<ParticleSystem>().playbackSpeed /= config.SpeedFactor;
		}

		void OnDestroy()
		{
			Messenger.RemoveListener<KillCamOptions>("KillCamStart", OnKillCamStart);
			Messenger.RemoveListener<KillCamOptions>("KillCamEnd", OnKillCamEnd);
			Messenger.RemoveListener<BulletTimeConfig>("BulletTimeEnabled", OnBulletTimeEnabled);
			Messenger.RemoveListener<BulletTimeConfig>("BulletTimeDisabled", OnBulletTimeDisabled);
		}
	}
}
