// Stand-in for Unity's AudioClip asset: a named placeholder with a length in seconds (0 for a
// blank clip; no samples).
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }
}
