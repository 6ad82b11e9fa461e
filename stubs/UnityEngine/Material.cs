// Stand-in for Unity's Material asset: a named placeholder (no shader, nothing drawn).
namespace UnityEngine
{
    public class Material : Object
    {
    }
}
