// Stand-in for Unity's QualitySettings: the level and anti-aliasing the game sets are kept (nothing
// is drawn); the device starts at quality level 0, the lowest.
namespace UnityEngine
{
    public static class QualitySettings
    {
        private static int level;

        public static int antiAliasing { get; set; }

        public static int GetQualityLevel() { return level; }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = index; }
    }
}
