// Stand-in for Unity's Time: frame clock advanced by EngineLoop.Step.
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Runs from this class's first use, not from app start as in Unity.
        /// </summary>
        internal static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        internal static float s_Time;
        internal static float s_DeltaTime;
        internal static int s_FrameCount;

        public static float time { get { return s_Time; } }
        public static float deltaTime { get { return s_DeltaTime; } }
        public static int frameCount { get { return s_FrameCount; } }
        public static float realtimeSinceStartup { get { return (float)s_Clock.Elapsed.TotalSeconds; } }
    }
}
