/*
 * Sets up the loading screen shown before a mission. During the controls intro it shows a
 * headphones hint in place of the logo and tip; otherwise it shows the next tip from a persisted
 * rotation. It also starts breathing audio plus night or day gameplay music, and after two seconds
 * may start screen recording. The tip index is saved to the persistent store, so the rotation
 * continues across sessions.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Cynora.Utils;
using Cynora.Persistence;
using Cynora.Behaviours;


namespace Cynora.ProjectZ
{
    public class UILoadingScreenController : MonoBehaviour
    {
        private const string INSTRUCTION_TEXT_KEY = "LoadingScreenController.InstructionKey";
        public UIWidget wdtPlayWithHeadphones;
        public UITexture txrDAULogo;
        public UILabel lbInstruction;

        public AudioClip archerBreathingClip;
        public AudioClip dayGameplayClip;
        public AudioClip nightGameplayClip;

        private List<string> instructions = new List<string>();
        /// <summary>
        /// Number of localized tip keys in the rotation, numbered 1 through 24.
        /// </summary>
        private const int instructionsCount = 24;

        private void Awake()
        {
        }

        private void OnEnable()
        {
            // The intro case swaps the logo and tip for the headphones hint. Only the other case
            // advances the tip rotation.
            bool isControlsIntro = UnityPersistentSingleton<TutorialManager>.Instance.CurrentTutorialState == TutorialState.ControlsIntro;
            wdtPlayWithHeadphones.gameObject.SetActive(isControlsIntro);
            txrDAULogo.gameObject.SetActive(!isControlsIntro);
            lbInstruction.gameObject.SetActive(!isControlsIntro);
            
            if (!isControlsIntro)
            {
                ShowInstruction();
            }      

            StartCoroutine(StartRecording());
            StartMusic();
        }

        void StartMusic()
        {
            var audioSource = UnityPersistentSingleton<UIRootController>.Instance.GetComponent<AudioSource>();

            // Breathing plays on the UI root's AudioSource while the AudioManager plays the music,
            // so both sound at once.
            audioSource.clip = archerBreathingClip;
            audioSource.Play();

            UnityPersistentSingleton<AudioManager>.Instance.GetComponent<AudioSource>().volume = 0.75f;
            // Reads GameManager's lastMission, which has to be set by the time this screen opens;
            // trophy series missions get the night track and all others the day track.
            if(UnityPersistentSingleton<GameManager>.Instance.lastMission.Series.Type == SeriesType.TrophySeries)
            {
                 UnityPersistentSingleton<AudioManager>.Instance.PlayClip(nightGameplayClip);
            }
            else
            {
                 UnityPersistentSingleton<AudioManager>.Instance.PlayClip(dayGameplayClip);
            }           
        }

        IEnumerator StartRecording()
        {
            // The two-second wait runs on scaled time; recording starts only if the setting is
            // enabled at that moment.
            yield return new WaitForSeconds(2.0f);
            if (UnityPersistentSingleton<KamcordSettings>.Instance.IsKamcordEnabled)
            {
                Kamcord.StartRecording();
            }
        }

        private void InitializeList()
        {
            instructions.Add("When using the Radar, you will notice one of the zombie markers blinking. This indicates the most immediate threat.");
            instructions.Add("Power-ups can also be used in combination, example: Try using Radar and Slow Time.");
            instructions.Add("Don’t have sufficient ‘Power’ on your Bow? Try using the ‘Kill Shot’ power-up.");
            instructions.Add("The ‘Slow Time’ power-up only takes effect when you draw the arrow.");
            instructions.Add("Always keep an eye out for zombies. Just because an alley looked empty a second ago does not mean there won’t be any zombies there the next time.");
            instructions.Add("Visit the store for Free Gold.");
            instructions.Add("Having any trouble completing a level? Make sure you have the recommended gear equipped.");
            instructions.Add("Completing ‘Star’ quests helps you progress to other cities.");
            instructions.Add("‘Regular’ quests are a good and easy way to earn cash and XP.");
            instructions.Add("Unlike a bullet, an arrow follows a curved trajectory because of gravity. Take into account the distance between you and the zombie before you shoot.");
            instructions.Add("The top right corner of the HUD displays the current level’s zombie count and the number of arrows you have in your quiver.");
            instructions.Add("Faster zombies are a high level threat, try to spot & shoot them as soon as they spawn. The longer you wait, the tougher it gets.");
            instructions.Add("That's the thing about zombies. They don't adapt and they don't think. That's why they're so scary.");
            instructions.Add("Use your head: cut off theirs.");
            instructions.Add("Hooking on scuba gear and blindly diving into zombie-infested water is a wonderful way to mix the two childhood terrors of being eaten and drowning.");
            instructions.Add("Follow Dead Among Us on Twitter: @example_studio");
            instructions.Add("Buying an item with gold skips the import times.");
            instructions.Add("Follow Dead Among Us on Facebook: facebook.com/examplestudio");
            instructions.Add("Be strategic with your upgrade choices. Think ahead.");
            instructions.Add("Leveling up earns you free gold.");
            instructions.Add("Winning quests earns you XP.");
            instructions.Add("Different quests use different amount of stamina.");
            instructions.Add("Any in-app purchase automatically removes the ads.");
            instructions.Add("If you find a quest hard to complete, buy some upgrades or power ups and attempt again.");
        }

        private void ShowInstruction()
        {
            lbInstruction.text = GetNextInstruction();
        }

        private string GetNextInstruction()
        {
            string instruction;
            int instIndex;

            IPersistentStore prefs = PersistentStoreFactory.GetPersistentStore();

            // The stored index is zero-based and the key is one-based. On a first run the default
            // 0 reads key _1 and stores 1.
            instIndex = prefs.GetInt(INSTRUCTION_TEXT_KEY, 0);
            instruction = Localization.Get(BuildKeyForLoadingInst(instIndex + 1));

            // Wraps at the end: stored 23 reads key _24 and stores 0. A stored value above 23
            // reads its own key once and then resets to 0.
            int nextInstIndex = (instIndex + 1) >= instructionsCount ? 0 : instIndex + 1;
            prefs.SetInt(INSTRUCTION_TEXT_KEY, nextInstIndex);
            // Saved at once so the advance survives even if the app closes before the mission
            // loads.
            prefs.Save();

            return instruction;
        }


        private string BuildKeyForLoadingInst(int instId)
        {
            return  "LOADING_SCREEN_INST_" + instId;
        }

    }
}
