// Stand-in for Unity's Light component: a behaviour that can be switched on and off (no lighting).
namespace UnityEngine
{
    public class Light : Behaviour
    {
    }
}
