/*
 * Base for character controllers that follow the global pause. While enabled, it maps GamePaused
 * and GameResumed messages to Pause and Resume, which subclasses can override.
 */
using UnityEngine;

using Cynora.Behaviours;

namespace Cynora.ProjectZ
{
	public abstract class CharacterControllerBase : EnhancedMonoBehaviour, IPauseable
	{
        private Callback onGamePausedDelegate;
        private Callback onGameResumedDelegate;

		protected CharacterControllerBase ()
		{
		}

        /// <summary>
        /// The lambdas are built once and kept in fields, so RemoveListener receives the same
        /// instances that AddListener got. Unity runs Awake before OnEnable, so an overriding Awake
        /// must call base.Awake or null delegates are registered.
        /// </summary>
        protected virtual void Awake() {
            onGamePausedDelegate = () => { 
                OnGamePaused();
            };
            onGameResumedDelegate = () => { 
                OnGameResumed();
            };
        }

        protected virtual void OnEnable() { 
            Messenger.AddListener("GamePaused", onGamePausedDelegate);
            Messenger.AddListener("GameResumed", onGameResumedDelegate);
        }

        public virtual bool Paused { get; protected set; }

        public virtual void Pause() {
            Paused = true;
        }

        public virtual void Resume() {
            Paused = false; 
        }

        protected virtual void OnGamePaused() {
            Pause();
        }

        protected virtual void OnGameResumed() {
            Resume();
        }

        protected virtual void OnDisable() {
            Messenger.RemoveListener("GamePaused", onGamePausedDelegate);
            Messenger.RemoveListener("GameResumed", onGameResumedDelegate);
        }
    }
}
