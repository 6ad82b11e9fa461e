/*
 * Animates a sprite's fill amount from one value to another over half a second, as a coroutine the
 * caller must start. When it ends, a fill above 0.95 or below 0.05 is set to zero.
 */
using System.Collections;
using UnityEngine;

namespace Cynora.GUI.nGUI
{
    public class ProgressBar
    {
        private UISprite progressBarSprite;

        public ProgressBar(UISprite progressbarSprite)
        {
            progressBarSprite = progressbarSprite;
        }

        public IEnumerator ShowProgress(float fromValue, float toValue)
        {
            float startTime = Time.time;
            float endTime = startTime + 0.5f;


            while (Time.time < endTime)
            {
                // At 0.25 s the factor is 0.5, so going from 0.2 to 0.6 sets the fill to 0.4.
                float interpolationFactor = Mathf.InverseLerp(startTime, endTime, Time.time);
                progressBarSprite.fillAmount = Mathf.Lerp(fromValue, toValue, interpolationFactor);
                yield return null;
            }

            if (progressBarSprite.fillAmount > 0.95f || progressBarSprite.fillAmount < 0.05)
            {
                progressBarSprite.fillAmount = 0;
            }
        }
    }
}
