using System.Collections.Generic;
using UnityEngine;

namespace Cynora.GUI.nGUI
{
    /// <summary>
    /// The window stack. A pushed window is a place to come back to; Show replaces the window on
    /// top of the stack (the one being left) with the given one on screen. Popping a window only
    /// takes it off the stack: callers pop a window once it is on screen again or closed.
    /// </summary>
    public static class UIWindow
    {
        private static readonly List<UIPanel> stack = new List<UIPanel>();

        public static void Show(UIPanel window)
        {
            // Windows destroyed with their scene drop off the stack.
            stack.RemoveAll(panel => panel == null);

            if (stack.Count > 0 && stack[stack.Count - 1] != window)
            {
                stack[stack.Count - 1].gameObject.SetActive(false);
            }

            window.gameObject.SetActive(true);
        }

        public static void PushWindow(UIPanel window)
        {
            stack.Remove(window);
            stack.Add(window);
        }

        public static void PopWindow(UIPanel window)
        {
            stack.Remove(window);
        }
    }
}
