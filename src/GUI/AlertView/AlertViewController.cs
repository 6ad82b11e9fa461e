/*
 * Drives an NGUI alert pop-up. An Init overload fills the title and one, two or three button
 * labels, then makes the panel fully visible. A button click reports its index to the AlertView
 * singleton and starts a fade that destroys this object. Init depends on Awake having run, because
 * the panel is fetched there.
 */
using System.Collections;
using UnityEngine;

namespace Cynora.GUI.AlertView
{
    public class AlertViewController : MonoBehaviour
    {
        /// <summary>
        /// This is the UIPanel on the AlertView singleton's GameObject, not on this object, so its
        /// alpha shows or hides the whole alert.
        /// </summary>
        private UIPanel panAlertView;
        private AlertView alertViewManager;
        public UILabel lbButtonOneText;
        public UILabel lbButtonTwoText;
        public UILabel lbButtonThreeText;
        public UILabel lbTitle;

        public AlertViewController(){}

        public void SetAlertViewGameObjectListener(string name)
        {
        }

        public void Init(string title, string buttonOneTitle, string buttonTwoTitle)
        {
            // Button captions are upper-cased, while the title is shown as given.
            lbButtonOneText.text = buttonOneTitle.ToUpper();
            lbButtonTwoText.text = buttonTwoTitle.ToUpper();
            lbTitle.text = title;
            panAlertView.alpha = 1;
        }

        public void Init(string title, string buttonOneTitle)
        {
            lbButtonOneText.text = buttonOneTitle.ToUpper();
            lbTitle.text = title;
            panAlertView.alpha = 1;
        }

        public void Init(string title, string buttonOneTitle, string buttonTwoTitle, string buttonThreeTitle)
        {
            lbButtonOneText.text = buttonOneTitle.ToUpper();
            lbButtonTwoText.text = buttonTwoTitle.ToUpper();
            lbButtonThreeText.text = buttonThreeTitle.ToUpper();
            lbTitle.text = title;
            panAlertView.alpha = 1;
        }

        public string Title { get; private set; }
        public string Message { get; private set; }
        public string CancelButtonTitle { get; private set; }
        public string OtherButtonTitle { get; private set; }

        private void Awake()
        {
            alertViewManager = AlertView.Instance;
            panAlertView = alertViewManager.GetComponent<UIPanel>();
        }

        /// <summary>
        /// Button indices are zero-based: button one reports 0, two reports 1, three reports 2. The
        /// coroutine is started by name, so the string must match the method name exactly.
        /// </summary>
        private void OnBtnOneClick()
        {
            alertViewManager.OnButtonClickRecieved(0);
            StartCoroutine("DestroyAlertView");
        }

        private void OnBtnTwoClick()
        {
            alertViewManager.OnButtonClickRecieved(1);
            StartCoroutine("DestroyAlertView");
        }

        private void OnBtnThreeClick()
        {
            alertViewManager.OnButtonClickRecieved(2);
            StartCoroutine("DestroyAlertView");
        }


        /// <summary>
        /// Each frame, alpha drops by six times RealTime.deltaTime and is clamped to 0..1, so a
        /// fully opaque panel fades in about a sixth of a second. When alpha reaches 0, this
        /// controller's GameObject is destroyed.
        /// </summary>
        private IEnumerator DestroyAlertView()
        {
            var uiPanel = panAlertView;
            while (uiPanel.alpha > 0)
            {
                UIPanel uIPanel = uiPanel;
                float a = Mathf.Clamp01(uiPanel.alpha - RealTime.deltaTime * 6f);
                uiPanel.alpha = a;
                uIPanel.alpha = a;
                yield return null;
            }
            Destroy(this.gameObject);
        }
    }
}
