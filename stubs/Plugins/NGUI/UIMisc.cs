// Stand-ins for NGUI's small components the game names: UIAtlas (the sprite atlas), UIAnchor,
// UIFollowTarget (HUD follow), UIButton, UIButtonMessage (sends functionName to target on a click)
// and UIProgressBar/UISlider (a value in [0, 1]). Nothing is drawn or laid out.
using UnityEngine;

public class UIAtlas : MonoBehaviour { }

public class UIAnchor : MonoBehaviour { }

public class UIFollowTarget : MonoBehaviour
{
    public Transform target;
    public Camera uiCamera;
}

public class UIButton : MonoBehaviour { }

public class UIButtonMessage : MonoBehaviour
{
    public enum Trigger { OnClick, OnMouseOver, OnMouseOut, OnPress, OnRelease, OnDoubleClick }

    public GameObject target;
    public string functionName;
    public Trigger trigger = Trigger.OnClick;

    void OnClick()
    {
        if (trigger != Trigger.OnClick || string.IsNullOrEmpty(functionName)) return;
        GameObject receiver = target != null ? target : gameObject;
        receiver.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
    }
}

public class UIProgressBar : MonoBehaviour
{
    private float current = 1f;

    public float value
    {
        get { return current; }
        set { current = Mathf.Clamp01(value); }
    }
}

public class UISlider : UIProgressBar { }
