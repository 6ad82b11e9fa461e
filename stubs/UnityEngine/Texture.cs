// Stand-in for Unity's Texture asset: a named placeholder with a size (no pixels).
namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }
}
