// Stand-in for Unity's yield instructions: Coroutine, WaitForSeconds, WaitForEndOfFrame, CustomYieldInstruction ...
using System.Collections;

namespace UnityEngine
{
    // Anything a coroutine yields that implements this waits until IsDone (WWW, AsyncOperation ... implement it).
    public interface IEngineWaitable
    {
        bool IsDone { get; }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal object m_Waiting;
        internal float m_ResumeAt;
        internal int m_YieldFrame;
        internal bool m_Done;

        internal Coroutine()
        {
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }
}
