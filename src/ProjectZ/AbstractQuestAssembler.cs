/*
 * Builds and tears down a quest's scene content. The constructor looks up the marker parent object
 * named in the quest's specifics. Assemble creates props and then characters through hooks that
 * subclasses override, and Disassemble destroys characters and then props and empties both lists.
 * Characters made during assembly can be frozen by a delayed pause on the persistent coroutine
 * scheduler. BeginQuest then calls Resume on every IPauseable component of each listed character.
 * Subclasses must add what they spawn to Props or Characters, or teardown and pause/resume will
 * not reach it.
 */
using System.Collections;
using System.Collections.Generic;
using Cynora.Behaviours;
using UnityEngine;

namespace Cynora.ProjectZ
{
    public abstract class AbstractQuestAssembler
    {
        protected Mission quest;

        public AbstractQuestAssembler(Mission quest)
        {
            this.quest = quest;

            // GetMarkerParent runs inside the constructor, so the named object must already exist
            // in the scene when the assembler is created. If it does not, GameObject.Find returns
            // null and reading .transform throws.
            MarkerParent = GetMarkerParent(quest);
            Props = new List<GameObject>();
            Characters = new List<GameObject>();
        }

        protected Transform MarkerParent { get; set; }

        protected IList<GameObject> Props { get; set; }

        protected IList<GameObject> Characters { get; set; }

        public virtual void Assemble()
        {
            InstantiateProps();
            InstantiateCharacters();
        }

        public virtual void Disassemble()
        {
            DestroyCharacters();
            DestroyProps();
        }

        public virtual void BeginQuest()
        {
            ResumeCharacters();
        }

        /// <summary>
        /// The pause runs after waitTime seconds (0.25 by default) on the shared scheduler. If
        /// BeginQuest comes within that window, the later pause still applies.
        /// </summary>
        protected void PauseCharacters(float waitTime = 0.25f)
        {
            // This class is not a MonoBehaviour, so the coroutine is started on the persistent
            // scheduler singleton instead.
            UnityPersistentSingleton<CoroutineScheduler>.Instance.StartCoroutine(this._PauseCharacters(waitTime));
        }

        protected void ResumeCharacters()
        {
            foreach (GameObject character in Characters)
            {
                ResumeCharacter(character);
            }
        }

        #region Implementation hooks

        protected virtual void InstantiateCharacters()
        {
        }

        protected virtual void InstantiateProps()
        {
        }

        protected virtual void DestroyCharacters()
        {
            // Destroy takes effect at the end of the frame. The list is then cleared, so a second
            // Disassemble finds nothing left to destroy.
            foreach (GameObject character in Characters)
            {
                GameObject.Destroy(character);
            }
            Characters.Clear();
        }

        protected virtual void DestroyProps()
        {
            foreach (GameObject prop in Props)
            {
                GameObject.Destroy(prop);
            }
            Props.Clear();
        }

        #endregion

        private IEnumerator _PauseCharacters(float delay)
        {
            yield return new WaitForSeconds(delay);
            // Characters is read after the delay, so the pause reaches whatever the list holds at
            // that moment, not what it held when PauseCharacters was called.
            foreach (GameObject character in Characters)
            {
                PauseCharacter(character);
            }
        }

        #region Utility methods

        /// <summary>
        /// The "markerParent" entry of MissionSpecifics is used as the name of a scene object.
        /// </summary>
        protected static Transform GetMarkerParent(Mission quest)
        {
            string markerParentName = quest.MissionSpecifics["markerParent"] as string;
            return GameObject.Find(markerParentName).transform;
        }

        protected static void PauseCharacter(GameObject character)
        {
            foreach (IPauseable pauseable in character.GetComponentsWithInterface<IPauseable>())
            {
                pauseable.Pause();
            }
        }

        protected static void ResumeCharacter(GameObject character)
        {
            foreach (IPauseable pauseable in character.GetComponentsWithInterface<IPauseable>())
            {
                pauseable.Resume();
            }
        }

        #endregion
    }
}
