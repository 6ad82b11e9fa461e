// Stand-in for Unity's Font asset: a named placeholder (no glyphs).
namespace UnityEngine
{
    public class Font : Object { }
}
