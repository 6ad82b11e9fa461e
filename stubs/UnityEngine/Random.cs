// Stand-in for Unity's Random: Range over ints (upper bound excluded, as in Unity) and floats
// (both bounds included), value in [0, 1].
namespace UnityEngine
{
    public class Random
    {
        private static readonly System.Random generator = new System.Random();

        public static int Range(int min, int max) { return max <= min ? min : generator.Next(min, max); }
        public static float Range(float min, float max) { return min + (max - min) * value; }
        public static float value { get { return (float)generator.NextDouble(); } }
    }
}
