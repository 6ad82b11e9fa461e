// Stand-in for Unity's Texture2D asset: a named placeholder (no pixels).
namespace UnityEngine
{
    public class Texture2D : Texture
    {
    }
}
