// Stand-in for Unity's Random: pseudo-random numbers.
namespace UnityEngine
{
    public static class Random
    {
        static readonly System.Random s_Random = new System.Random();

        public static float Range(float min, float max)
        {
            // Never yields max itself, unlike Unity, whose float Range includes both ends.
            return min + (float)s_Random.NextDouble() * (max - min);
        }

        public static int Range(int min, int max)
        {
            return max <= min ? min : s_Random.Next(min, max);
        }

        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax)
        {
            Color c = Color.HSVToRGB(Range(hueMin, hueMax), Range(saturationMin, saturationMax), Range(valueMin, valueMax));
            c.a = 1f;
            return c;
        }
    }
}
