// Stand-in for NGUI's tweens (UITweener, TweenAlpha, TweenColor, TweenPosition, TweenRotation,
// TweenScale): a tween runs while enabled, one frame step at a time on the game's frames (after its
// delay), from 'from' to 'to' over 'duration' seconds, once, looping or ping-ponging; a tween run
// once disables itself at the end. PlayForward enables it and plays on from where it stands;
// ResetToBeginning puts it back at 'from'.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Style { Once, Loop, PingPong }

    public float delay;
    public float duration = 1f;
    public Style style = Style.Once;

    private float factor;
    private float direction = 1f;
    private bool started;
    private float delayLeft;

    void Update()
    {
        if (!started)
        {
            started = true;
            delayLeft = delay;
            return;
        }
        if (delayLeft > 0f)
        {
            delayLeft -= Time.unscaledDeltaTime;
            if (delayLeft > 0f) return;
        }
        factor += (duration > 0f ? Time.unscaledDeltaTime / duration : 1f) * direction;
        if (style == Style.Loop && factor > 1f) factor -= Mathf.FloorToInt(factor);
        else if (style == Style.PingPong && (factor > 1f || factor < 0f))
        {
            factor = factor > 1f ? 2f - factor : -factor;
            direction = -direction;
        }
        if (style == Style.Once && (factor >= 1f || factor <= 0f))
        {
            factor = Mathf.Clamp01(factor);
            Sample(factor);
            enabled = false;
            return;
        }
        Sample(factor);
    }

    public void PlayForward()
    {
        direction = 1f;
        enabled = true;
        Update();
    }

    public void ResetToBeginning()
    {
        started = false;
        factor = direction < 0f ? 1f : 0f;
        Sample(factor);
    }

    // Applies the value at the given point of the tween (0 = from, 1 = to).
    protected abstract void Sample(float f);

    protected static float Lerp(float a, float b, float f) { return a + (b - a) * f; }

    protected static Vector3 Lerp(Vector3 a, Vector3 b, float f) { return new Vector3(Lerp(a.x, b.x, f), Lerp(a.y, b.y, f), Lerp(a.z, b.z, f)); }

    // Starts a tween of the given kind on go from where it stands now.
    protected static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T tween = go.GetComponent<T>() ?? go.AddComponent<T>();
        tween.started = false;
        tween.factor = 0f;
        tween.direction = 1f;
        tween.duration = duration;
        tween.enabled = true;
        return tween;
    }
}

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    protected override void Sample(float f)
    {
        float value = Lerp(from, to, f);
        UIWidget widget = GetComponent<UIWidget>();
        if (widget != null) widget.alpha = value;
        else if (GetComponent<UIPanel>() != null) GetComponent<UIPanel>().alpha = value;
    }
}

public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    protected override void Sample(float f)
    {
        UIWidget widget = GetComponent<UIWidget>();
        if (widget != null) widget.color = new Color(Lerp(from.r, to.r, f), Lerp(from.g, to.g, f), Lerp(from.b, to.b, f), Lerp(from.a, to.a, f));
    }

    public static TweenColor Begin(GameObject go, float duration, Color color)
    {
        TweenColor tween = Begin<TweenColor>(go, duration);
        UIWidget widget = go.GetComponent<UIWidget>();
        tween.from = widget != null ? widget.color : Color.white;
        tween.to = color;
        if (duration <= 0f)
        {
            tween.Sample(1f);
            tween.enabled = false;
        }
        return tween;
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void Sample(float f) { transform.localPosition = Lerp(from, to, f); }
}

// Turns nothing: the stand-in's transforms keep no rotation maths.
public class TweenRotation : UITweener
{
    protected override void Sample(float f) { }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void Sample(float f) { transform.localScale = Lerp(from, to, f); }
}
