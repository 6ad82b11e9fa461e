// Stand-in for NGUI's widgets (UIWidget, UIBasicSprite, UISprite, UITexture, UILabel): no drawing;
// each keeps the values the game sets and reads back (colour, alpha, depth, size, pivot, text,
// sprite name, texture, fill).
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    public Color color { get; set; } = Color.white;
    public int depth { get; set; }
    public int width { get; set; } = 100;
    public int height { get; set; } = 100;
    public Pivot pivot { get; set; } = Pivot.Center;

    public float alpha
    {
        get { return color.a; }
        set { Color c = color; c.a = value; color = c; }
    }

    public Vector2 localSize { get { return new Vector2(width, height); } }

    // Fits the widget's box collider, if it has one, to the widget's size.
    public void ResizeCollider()
    {
        BoxCollider box = GetComponent<BoxCollider>();
        if (box != null) box.size = new Vector3(width, height, box.size.z);
    }
}

public class UIBasicSprite : UIWidget
{
    private float fill = 1f;

    public float fillAmount
    {
        get { return fill; }
        set { fill = Mathf.Clamp01(value); }
    }
}

public class UISprite : UIBasicSprite
{
    public UIAtlas atlas { get; set; }
    public string spriteName { get; set; }
}

public class UITexture : UIBasicSprite
{
    public Texture mainTexture { get; set; }
}

public class UILabel : UIWidget
{
    public string text { get; set; } = "";
    public int fontSize { get; set; } = 16;
    public Object ambigiousFont { get; set; }
    public Color gradientTop { get; set; } = Color.white;
    public Color gradientBottom { get; set; } = new Color(0.7f, 0.7f, 0.7f);
}
