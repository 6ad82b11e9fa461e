// Stand-in for NGUI's NGUITools helpers the game calls: adding children (new or from a prefab,
// reset under the parent and on its layer), widgets and sprites on top of the parent's widgets, a
// box collider sized to a widget, and DestroyImmediate.
using UnityEngine;

public static class NGUITools
{
    public static GameObject AddChild(GameObject parent)
    {
        var go = new GameObject();
        Attach(go, parent);
        return go;
    }

    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        var go = Object.Instantiate(prefab);
        Attach(go, parent);
        return go;
    }

    public static T AddChild<T>(GameObject parent) where T : Component
    {
        GameObject go = AddChild(parent);
        go.name = typeof(T).Name;
        return go.AddComponent<T>();
    }

    public static T AddWidget<T>(GameObject go) where T : UIWidget
    {
        int depth = 0;
        foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true)) depth = Mathf.Max(depth, w.depth + 1);
        T widget = AddChild<T>(go);
        widget.depth = depth;
        return widget;
    }

    public static UISprite AddSprite(GameObject go, UIAtlas atlas, string spriteName)
    {
        UISprite sprite = AddWidget<UISprite>(go);
        sprite.atlas = atlas;
        sprite.spriteName = spriteName;
        return sprite;
    }

    public static void AddWidgetCollider(GameObject go)
    {
        BoxCollider box = go.GetComponent<BoxCollider>() ?? go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        UIWidget widget = go.GetComponent<UIWidget>();
        if (widget != null) box.size = new Vector3(widget.width, widget.height, 0f);
    }

    public static void DestroyImmediate(Object obj)
    {
        if (obj != null) Object.DestroyImmediate(obj);
    }

    private static void Attach(GameObject go, GameObject parent)
    {
        if (go == null || parent == null) return;
        Transform t = go.transform;
        t.parent = parent.transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        go.layer = parent.layer;
    }
}
