// Stand-in for Unity's Random: Range over ints, upper bound excluded as in Unity.
namespace UnityEngine
{
    public class Random
    {
        private static readonly System.Random generator = new System.Random();

        public static int Range(int min, int max) { return max <= min ? min : generator.Next(min, max); }
    }
}
