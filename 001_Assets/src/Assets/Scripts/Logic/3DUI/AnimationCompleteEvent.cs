/*
 * A MonoBehaviour with a single CompleteAnimation method whose body is empty.
 */
using UnityEngine;

public class AnimationCompleteEvent : MonoBehaviour
{
    void CompleteAnimation(string animationName)
    {
    }
}
