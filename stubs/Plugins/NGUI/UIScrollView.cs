// Stand-in for NGUI's scroll views (UIScrollView, UIDragScrollView, UICenterOnChild,
// UICenterOnClick): no dragging. UICenterOnChild centres, when it starts and when enabled again,
// the active child nearest its origin and tells onCenter.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
    // Moves the content back to its start: nothing is scrolled here.
    public void ResetPosition() { }
}

public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;
}

public class UICenterOnChild : MonoBehaviour
{
    public delegate void OnCenterCallback(GameObject centeredObject);

    public OnCenterCallback onCenter;

    public GameObject centeredObject { get; private set; }

    private bool started;

    // As NGUI does, the first centring waits for Start, when the children have woken.
    void Start() { started = true; Recenter(); }

    void OnEnable() { if (started) Recenter(); }

    public void Recenter()
    {
        Transform nearest = null;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (!child.gameObject.activeSelf) continue;
            if (nearest == null || Distance(child) < Distance(nearest)) nearest = child;
        }
        if (nearest != null) CenterOn(nearest);
    }

    public void CenterOn(Transform target)
    {
        centeredObject = target.gameObject;
        if (onCenter != null) onCenter(centeredObject);
    }

    private static float Distance(Transform t)
    {
        Vector3 p = t.localPosition;
        return p.x * p.x + p.y * p.y;
    }
}

// A click on a child centres its parent's UICenterOnChild on it.
public class UICenterOnClick : MonoBehaviour
{
    void OnClick()
    {
        UICenterOnChild center = transform.parent != null ? transform.parent.GetComponent<UICenterOnChild>() : null;
        if (center != null && center.enabled) center.CenterOn(transform);
    }
}
