// Stand-in for Unity's Cinematic Image Effects tonemapping component (a type the app holds a reference to); draws nothing.
using UnityEngine;

namespace UnityStandardAssets.CinematicEffects
{
    public class TonemappingColorGrading : MonoBehaviour
    {
    }
}
