/*
 * Base class for weather effect controllers. On Awake it subscribes the virtual hooks to pause,
 * mission, kill-cam and bullet-time messages and registers with WeatherEffectsController under its
 * Effect. OnDestroy removes that registration and those subscriptions. The hooks do nothing here,
 * so subclasses override only the events they care about. They also supply EnableEffect and
 * DisableEffect, which the registry calls when a mission's weather is applied. A subclass that
 * overrides Awake or OnDestroy must call the base method, or it will never be registered or will
 * stay subscribed.
 */
using Cynora.Behaviours;
using UnityEngine;

namespace Cynora.ProjectZ
{
	public abstract class AbstractWeatherEffectController : MonoBehaviour
	{
		public abstract WeatherEffect Effect { get; }

		public abstract void EnableEffect();
		public abstract void DisableEffect();

		protected virtual void Awake()
		{
			Messenger.AddListener("GamePaused", OnGamePause);
			Messenger.AddListener("GameResumed", OnGameResume);

			Messenger.AddListener<MissionStartEventArgs>("MissionStarted", OnQuestStart);
			Messenger.AddListener<MissionEndEventArgs>("MissionEnded", OnQuestEnd);

			Messenger.AddListener<KillCamOptions>("KillCamStart", OnKillCamStart);
			Messenger.AddListener<KillCamOptions>("KillCamEnd", OnKillCamEnd);

			Messenger.AddListener<BulletTimeConfig>("BulletTimeEnabled", OnBulletTimeEnabled);
			Messenger.AddListener<BulletTimeConfig>("BulletTimeDisabled", OnBulletTimeDisabled);

			// Effect is read here during Awake, so an override must not depend on fields that are
			// only set in Start.
			WeatherEffectsController.RegisterEffectController(Effect, this);
		}

		protected virtual void OnQuestStart(MissionStartEventArgs quest)
		{
		}

		protected virtual void OnQuestEnd(MissionEndEventArgs e)
		{
		}

		protected virtual void OnKillCamStart(KillCamOptions options)
		{
		}

		protected virtual void OnKillCamEnd(KillCamOptions options)
		{
		}

		protected virtual void OnBulletTimeEnabled(BulletTimeConfig config)
		{
		}

		protected virtual void OnBulletTimeDisabled(BulletTimeConfig config)
		{
		}
			
		protected virtual void OnGamePause()
		{
		}

		protected virtual void OnGameResume()
		{
		}

		protected virtual void OnDestroy()
		{
			WeatherEffectsController.DeregisterEffectController(Effect, this);

			Messenger.RemoveListener("GamePaused", OnGamePause);
			Messenger.RemoveListener("GameResumed", OnGameResume);

			Messenger.RemoveListener<MissionStartEventArgs>("MissionStarted", OnQuestStart);
			Messenger.RemoveListener<MissionEndEventArgs>("MissionEnded", OnQuestEnd);

			Messenger.RemoveListener<KillCamOptions>("KillCamStart", OnKillCamStart);
			Messenger.RemoveListener<KillCamOptions>("KillCamEnd", OnKillCamEnd);

			Messenger.RemoveListener<BulletTimeConfig>("BulletTimeEnabled", OnBulletTimeEnabled);
			Messenger.RemoveListener<BulletTimeConfig>("BulletTimeDisabled", OnBulletTimeDisabled);
		}

		/// <summary>
		/// Scans the children of the object named "Cameras" in hierarchy order and returns the
		/// first one active in the hierarchy, or null when none of them is active.
		/// </summary>
		protected static GameObject GetSceneCamera()
		{
			GameObject cameraParent = GameObject.Find("Cameras");
			for (int i = 0; i < cameraParent.transform.childCount; ++i)
			{
				GameObject thisChild = cameraParent.transform.GetChild(i).gameObject;
				if (thisChild.activeInHierarchy)
					return thisChild;
			}

			return null;
		}
	}
}
