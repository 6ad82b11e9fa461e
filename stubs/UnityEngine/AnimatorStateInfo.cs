// Stand-in for Unity's AnimatorStateInfo: the hash of the state an Animator is in.
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public int fullPathHash { get; internal set; }
    }
}
