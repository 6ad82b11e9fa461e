// Stand-in for Unity's QualitySettings: the device runs at quality level 0, the lowest (nothing is
// drawn).
namespace UnityEngine
{
    public static class QualitySettings
    {
        public static int GetQualityLevel() { return 0; }
    }
}
