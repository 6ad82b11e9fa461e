using UnityEngine;

namespace Cynora.GUI.nGUI
{
    /// <summary>
    /// On a button: a click leaves the panel the button is on for the given window, keeping that
    /// panel on the window stack. With no window set, the click is left to the button's own
    /// handlers.
    /// </summary>
    public class UIWindowNavigator : MonoBehaviour
    {
        public UIPanel window;

        void OnClick()
        {
            if (window == null) return;

            UIPanel current = GetComponentInParent<UIPanel>();
            if (current != null) UIWindow.PushWindow(current);
            UIWindow.Show(window);
        }
    }
}
