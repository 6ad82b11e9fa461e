// Stand-in for Unity's immediate-mode GUI (GUI, Rect): nothing is drawn. The engine calls OnGUI
// once a frame; what the calls show is kept for the host: each label's text (Labels), each
// button's text (Buttons) and each text field's place and text (Fields). The player's touches
// come from the host: Press(text) makes the button with that text return true once, at the next
// OnGUI; Fill(x, y, text) makes the text field placed at (x, y) return that text then.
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

    public static class GUI
    {
        public static readonly List<string> Labels = new List<string>();
        public static readonly List<string> Buttons = new List<string>();
        public static readonly Dictionary<(float, float), string> Fields = new Dictionary<(float, float), string>();

        private static readonly HashSet<string> pressed = new HashSet<string>();
        private static readonly Dictionary<(float, float), string> filled = new Dictionary<(float, float), string>();

        public static void Label(Rect position, string text) { Labels.Add(text); }

        public static bool Button(Rect position, string text)
        {
            Buttons.Add(text);
            return pressed.Remove(text);
        }

        // Typed text longer than maxLength is cut to it, as the field takes no more.
        public static string TextField(Rect position, string text, int maxLength)
        {
            if (filled.TryGetValue((position.x, position.y), out string typed))
            {
                filled.Remove((position.x, position.y));
                text = typed.Length > maxLength ? typed.Substring(0, maxLength) : typed;
            }
            Fields[(position.x, position.y)] = text;
            return text;
        }

        // False when no button with that text was shown in the last frame.
        public static bool Press(string text)
        {
            if (!Buttons.Contains(text)) return false;
            pressed.Add(text);
            return true;
        }

        // False when no text field was shown at that place in the last frame.
        public static bool Fill(float x, float y, string text)
        {
            if (!Fields.ContainsKey((x, y))) return false;
            filled[(x, y)] = text;
            return true;
        }

        // The engine's frame: what the OnGUI calls of one frame show replaces the last frame's;
        // a touch that found no taker is dropped.
        internal static void BeginFrame()
        {
            Labels.Clear();
            Buttons.Clear();
            Fields.Clear();
        }

        internal static void EndFrame()
        {
            pressed.Clear();
            filled.Clear();
        }

        internal static void Reset()
        {
            BeginFrame();
            EndFrame();
        }
    }
}
