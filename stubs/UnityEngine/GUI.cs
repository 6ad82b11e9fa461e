// Stand-in for Unity's immediate-mode GUI (GUI, Rect): nothing is drawn. The engine calls OnGUI of
// every running MonoBehaviour once a frame; the labels drawn in that pass are kept in Drawn (the
// stand-in's own list, read by the host) until the next pass.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public class GUI
    {
        public static readonly List<string> Drawn = new List<string>();

        public static void Label(Rect position, string text) { Drawn.Add(text); }
    }
}
