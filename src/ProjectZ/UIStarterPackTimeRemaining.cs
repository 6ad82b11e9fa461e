/*
 * Shows a countdown of the starter pack's remaining time, refreshed once per second. When
 * toggleTimeLeft is set, it also loops an alpha crossfade between the limited-time and time-left
 * labels. Both loops are coroutines started in OnEnable. When toggling, OnDisable stops them and
 * puts the labels back to limited-time visible and time-left hidden.
 */
using UnityEngine;
using System.Collections;
using Cynora.GUI.nGUI;
using Cynora.Behaviours;

namespace Cynora.ProjectZ
{
	public class UIStarterPackTimeRemaining : MonoBehaviour
	{
        public UILabel lbTimeRemaining;
        
        private StarterPackManager starterPackManager;
        public UILabel lbLimitedTime;
        public UILabel lbTimeLeft;
        public TweenAlpha tweenAlphaLimitedTime;
        public TweenAlpha tweenAlphaTimeLeft;
        public bool toggleTimeLeft;

        /// <summary>
        /// Resetting tweens, alphas and rotations first makes each enable start the crossfade from
        /// the same state.
        /// </summary>
        private void OnEnable() {
            starterPackManager = StarterPackManager.Instance;

            if (toggleTimeLeft) {
                tweenAlphaLimitedTime.ResetToBeginning();
                tweenAlphaTimeLeft.ResetToBeginning();
                lbLimitedTime.alpha = 1;
                lbTimeLeft.alpha = 0;
                lbTimeLeft.transform.localRotation = Quaternion.identity;
                lbLimitedTime.transform.localRotation = Quaternion.identity;
                ShowAnimation();
            }

            StartCoroutine(ShowTimeRemainig());
        }

        private void ShowAnimation() {
            StartCoroutine(ShowTimeLeftAnimation());
        }

        /// <summary>
        /// TimeSpan.Hours holds only the hours part, so whole days drop out: 90061 seconds (1 day,
        /// 1 h, 1 min, 1 s) shows as "01h 01m 01s".
        /// </summary>
        private IEnumerator ShowTimeRemainig() {
            while (true) {
                System.TimeSpan t = System.TimeSpan.FromSeconds(starterPackManager.TimeRemainig);
                lbTimeRemaining.text = string.Format("{0:D2}h {1:D2}m {2:D2}s", t.Hours, t.Minutes, t.Seconds);
                yield return new WaitForSeconds(1f);
            }
        }

        /// <summary>
        /// One cycle takes 9 seconds. Limited time shows for 3 s and then fades out; after 1 s time
        /// left fades in and holds for 3 s; the pair then swaps back. After a final 1 s wait,
        /// ShowAnimation starts a fresh cycle and this coroutine ends.
        /// </summary>
        private IEnumerator ShowTimeLeftAnimation() {
            yield return new WaitForSeconds(3f);
            ShowStarterPackLabelAnimation(Vector3.zero, new Vector3(90, 0, 0), 1 ,0);
            yield return new WaitForSeconds(1f);
            ShowTimeLeftLabelAnimation(new Vector3(-90, 0, 0), Vector3.zero, 0, 1);
            yield return new WaitForSeconds(3f);
            ShowTimeLeftLabelAnimation(Vector3.zero, new Vector3(90 ,0 ,0), 1, 0);
            yield return new WaitForSeconds(1f);
            ShowStarterPackLabelAnimation(new Vector3(-90, 0, 0), Vector3.zero, 0, 1);
            yield return new WaitForSeconds(1f);
            ShowAnimation();
        }

        /// <summary>
        /// Only the alpha tween is configured. Resetting it first makes the new from and to values
        /// play from the start of the tween.
        /// </summary>
        private void ShowStarterPackLabelAnimation(Vector3 fromPosition, Vector3 toPosition, float fromAlpha, float toAlpha) {
            //Set initial state
            tweenAlphaLimitedTime.ResetToBeginning();
            tweenAlphaLimitedTime.from = fromAlpha;
            tweenAlphaLimitedTime.to = toAlpha;
            tweenAlphaLimitedTime.PlayForward();
        }

        private void ShowTimeLeftLabelAnimation(Vector3 fromPosition, Vector3 toPosition, float fromAlpha, float toAlpha) {
            //Set initial state
            tweenAlphaTimeLeft.ResetToBeginning();
            tweenAlphaTimeLeft.from = fromAlpha;
            tweenAlphaTimeLeft.to = toAlpha;
            tweenAlphaTimeLeft.PlayForward();
        }

        /// <summary>
        /// In the toggle branch, StopAllCoroutines also ends the crossfade loop, and the labels
        /// return to the same alpha and rotation that OnEnable sets.
        /// </summary>
        private void OnDisable() {
            StopCoroutine(ShowTimeRemainig());

            if (toggleTimeLeft) {
                tweenAlphaTimeLeft.enabled = false;
                tweenAlphaLimitedTime.enabled = false;
                StopAllCoroutines();
                lbLimitedTime.alpha = 1;
                lbTimeLeft.alpha = 0;
                lbTimeLeft.transform.localRotation = Quaternion.identity;
                lbLimitedTime.transform.localRotation = Quaternion.identity;
            }
        }
	}

}
