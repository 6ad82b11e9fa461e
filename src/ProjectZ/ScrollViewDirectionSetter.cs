using UnityEngine;

namespace Cynora.ProjectZ
{
    /// <summary>
    /// On a draggable widget inside a vertical scroll view that sits in a horizontal one: while the
    /// vertical scrolling is disabled, drags go to the horizontal scroll view instead.
    /// </summary>
    public class ScrollViewDirectionSetter : MonoBehaviour
    {
        public UIScrollView horizontalScrollView;
        public bool isVerticalScrollViewDisabled;

        private UIDragScrollView dragScrollView;
        private UIScrollView verticalScrollView;

        void Awake()
        {
            dragScrollView = GetComponent<UIDragScrollView>();
            if (dragScrollView != null) verticalScrollView = dragScrollView.scrollView;
        }

        void Update()
        {
            if (dragScrollView != null)
                dragScrollView.scrollView = isVerticalScrollViewDisabled ? horizontalScrollView : verticalScrollView;
        }
    }
}
