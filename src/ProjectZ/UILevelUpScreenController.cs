/*
 * Plays the level-up celebration and may ask the player to rate the game. Each enable shows the
 * new level, deposits one gold, spawns an explosion effect, plays a delayed sound and runs the
 * tweens; OnDisable rewinds the tweens and destroys the effect. Pressing continue hides the
 * screen, and from level 3 a rating prompt appears unless a stored flag says not to ask again.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using System.Collections;
using Cynora.Behaviours;
using Cynora.GUI.AlertView;
using Cynora.Persistence;

namespace Cynora.ProjectZ
{
    public class UILevelUpScreenController : MonoBehaviour
    {
        /// <summary>
        /// Stored flag. Once true, the rating prompt is never shown again.
        /// </summary>
        private const string RATE_DO_NOT_DISTURB_KEY = "Rate.DoNotDisturb";
        private const string RATE_TEXT = "Please rate us on the App Store so that we can keep creating more zombies, cities and quests to play!";
        private const string PLAY_STORE_RATE_TEXT = "Please rate us on the Play Store so that we can keep creating more zombies, cities and quests to play!";
        public UISprite sprtGoldIcon;
        public UISprite sprtContinueButton;


        public UILabel lbLevel;
        public UILabel lbCurrentLevel;
        public UILabel lbGoldReward;
        public UILabel lbYouHaveEarned;

        public AudioClip sfxClip;

        private GameObject explosionEffect;
        public GameObject holyExplosionEffect;

        private void OnEnable()
        {
            lbCurrentLevel.text = UnityPersistentSingleton<LevelManager>.Instance.CurrentLevel.ToString();
            Wallet.Instance.DepositGold(1u, false);

            // A new effect is created on each enable and destroyed in ResetAllAnimations, so only
            // one exists while the screen is visible.
            explosionEffect = Instantiate(holyExplosionEffect) as GameObject;
            
            explosionEffect.transform.position = new Vector3(0.03722119f,
                                                             0.1325437f,
                                                             1.78356f);

            StartCoroutine(PlayClip());
            PlayAllAnimations();
        }
        
        void Start()
        {
            IPersistentStore preferences = PersistentStoreFactory.GetPersistentStore();

            if (!preferences.HasKey(RATE_DO_NOT_DISTURB_KEY))
            {
                // Seeds the flag as false only when it is absent, so an earlier decline is never
                // overwritten.
                preferences.SetBool(RATE_DO_NOT_DISTURB_KEY, false);
            }
        }

        IEnumerator PlayClip()
        {
            // The sound starts 0.6 seconds after the tweens; WaitForSeconds runs on scaled time.
            yield return new WaitForSeconds(0.6f);
            AudioSource.PlayClipAtPoint(sfxClip, Vector3.zero);
        }   

        void PlayAllAnimations()
        {
            lbLevel.GetComponent<TweenPosition>().PlayForward();
            lbCurrentLevel.GetComponent<TweenAlpha>().PlayForward();
            lbGoldReward.GetComponent<TweenPosition>().PlayForward();
            sprtGoldIcon.GetComponent<TweenPosition>().PlayForward();
            sprtContinueButton.GetComponent<TweenPosition>().PlayForward();
            lbYouHaveEarned.GetComponent<TweenAlpha>().PlayForward();
        }

        void ResetAllAnimations()
        {
            // The level label is made transparent before the rewind so it cannot flash at full
            // alpha on the next showing.
            lbCurrentLevel.alpha = 0;
            lbLevel.GetComponent<TweenPosition>().ResetToBeginning();
            lbCurrentLevel.GetComponent<TweenAlpha>().ResetToBeginning();
            lbGoldReward.GetComponent<TweenPosition>().ResetToBeginning();
            sprtGoldIcon.GetComponent<TweenPosition>().ResetToBeginning();
            sprtContinueButton.GetComponent<TweenPosition>().ResetToBeginning();
            lbYouHaveEarned.GetComponent<TweenAlpha>().ResetToBeginning();
            Destroy(explosionEffect);
        }

        public void ShowRateAlertView()
        {
            IPersistentStore preferences = PersistentStoreFactory.GetPersistentStore();
            if (!preferences.GetBool(RATE_DO_NOT_DISTURB_KEY, false))
            {
                UnityPersistentSingleton<Cynora.GUI.AlertView.AlertView>.Instance.Init(PLAY_STORE_RATE_TEXT, OnButtonClickRecieved, Localization.Get("Sure"), Localization.Get("Not Now"), Localization.Get("Never"));
            }
        }

        void OnContinueButtonPress()
        {
            gameObject.SetActive(false);

            // Hiding first runs OnDisable; for example, reaching level 2 prompts nothing, while
            // level 3 or higher prompts.
            if (UnityPersistentSingleton<LevelManager>.Instance.CurrentLevel >= 3)
            {
                ShowRateAlertView();
            }
        }
        

        /// <summary>
        /// Index 0, the first label passed, opens the store listing and stops future prompts; index
        /// 2 also stops them. Index 1 leaves the flag unset, so the next qualifying level-up asks
        /// again.
        /// </summary>
        void OnButtonClickRecieved(int buttonIndex)
        {
            IPersistentStore preferences = PersistentStoreFactory.GetPersistentStore();
            if (buttonIndex == 0)
            {
                OpenAppStoreListing();
            }

            if (buttonIndex == 0 || buttonIndex == 2)
            {
                preferences.SetBool(RATE_DO_NOT_DISTURB_KEY, true);
            }
        }

        void OpenAppStoreListing()
        {
            Application.OpenURL("https://play.google.com/store/apps/details?id=YOUR_PACKAGE_ID");
        }

        void OnDisable()
        {
            ResetAllAnimations();
        }

        /// <summary>
        /// Binds to a native function linked into the player binary.
        /// </summary>
        [DllImport("__Internal", EntryPoint = "goto_reviews")]
        static extern void goto_reviews();
    }
}
