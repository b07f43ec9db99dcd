// Stand-in for Unity's animation (Animator, RuntimeAnimatorController, AnimationClip, AnimationEvent): keeps parameter values, plays nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, int> m_Integers = new Dictionary<string, int>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; } = new RuntimeAnimatorController();

        public int GetInteger(string name)
        {
            int value;
            return m_Integers.TryGetValue(name, out value) ? value : 0;
        }

        public void SetInteger(string name, int value)
        {
            m_Integers[name] = value;
        }

        /// <summary>
        /// Always empty, where Unity gives the clips playing on that layer.
        /// </summary>
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            return new AnimatorClipInfo[0];
        }
    }

    public struct AnimatorClipInfo
    {
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; internal set; } = new AnimationClip[0];
    }

    public sealed class AnimationClip : Object
    {
        readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();

        public float length { get; internal set; }

        /// <summary>
        /// Events are only stored and never fired, unlike Unity, which calls them during playback.
        /// </summary>
        public void AddEvent(AnimationEvent evt)
        {
            m_Events.Add(evt);
        }
    }

    public sealed class AnimationEvent
    {
        public float time { get; set; }
        public string functionName { get; set; }
        public string stringParameter { get; set; }
    }
}
