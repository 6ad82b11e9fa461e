// Stand-in for NGUI's UIPanel: no drawing; it keeps its alpha, depth and clip region, and its size
// is the clip region's.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
    private float panelAlpha = 1f;

    public float alpha
    {
        get { return panelAlpha; }
        set { panelAlpha = Mathf.Clamp01(value); }
    }

    public int depth { get; set; }
    public Vector4 baseClipRegion { get; set; }
    public float width { get { return baseClipRegion.z; } }
    public float height { get { return baseClipRegion.w; } }

    // Rebuilds the panel's draw calls: nothing to draw here.
    public void Refresh() { }
}
