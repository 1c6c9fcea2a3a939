// Stand-in for Unity's UnityEngine.Random: a seedable generator for Range and value.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random generator = new System.Random();

        public static void InitState(int seed) { generator = new System.Random(seed); }

        /// <summary>min inclusive, max exclusive (max is returned when min == max).</summary>
        public static int Range(int min, int max) { return max <= min ? min : generator.Next(min, max); }

        /// <summary>min and max inclusive.</summary>
        public static float Range(float min, float max) { return min + (float)generator.NextDouble() * (max - min); }

        public static float value { get { return (float)generator.NextDouble(); } }

        public static Vector2 insideUnitCircle
        {
            get
            {
                float a = Range(0f, Mathf.PI * 2f), r = Mathf.Sqrt(value);
                return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r);
            }
        }
    }
}
