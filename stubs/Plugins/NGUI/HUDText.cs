// Stand-in for the HUD Text add-on to NGUI (HUDRoot, HUDText): the root object the floating texts
// hang under, and a HUDText that keeps the texts it was given (text, colour, stay time, size) and
// prints them; nothing floats or fades.
using System.Collections.Generic;
using UnityEngine;

public class HUDRoot : MonoBehaviour
{
    public static GameObject go;

    void Awake() { go = gameObject; }
}

public class HUDText : MonoBehaviour
{
    private readonly List<(object text, Color color, float stayDuration, int size)> entries = new List<(object, Color, float, int)>();

    public void Add(object text, Color color, float stayDuration, int size)
    {
        entries.Add((text, color, stayDuration, size));
        Debug.Log("[hud] " + text);
    }
}
