// Stand-in for NGUI's UIGrid: lays its active children out in cells (a row, or a column when
// arranged vertically), by name when sorted alphabetically; setting repositionNow repositions them
// on the next Update.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical }
    public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

    public Arrangement arrangement = Arrangement.Horizontal;
    public Sorting sorting = Sorting.None;
    public float cellWidth = 200f;
    public float cellHeight = 200f;

    public bool repositionNow { get; set; }

    void Update()
    {
        if (!repositionNow) return;
        repositionNow = false;
        Reposition();
    }

    public void Reposition()
    {
        var children = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++)
            if (transform.GetChild(i).gameObject.activeSelf) children.Add(transform.GetChild(i));
        if (sorting == Sorting.Alphabetic) children = children.OrderBy(t => t.name, System.StringComparer.Ordinal).ToList();
        for (int i = 0; i < children.Count; i++)
            children[i].localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(i * cellWidth, 0f, children[i].localPosition.z)
                : new Vector3(0f, -i * cellHeight, children[i].localPosition.z);
    }
}
