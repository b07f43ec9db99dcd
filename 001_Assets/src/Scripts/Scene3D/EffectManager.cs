/*
 * Component with an empty OnEnable, so enabling it has no effect.
 */
using UnityEngine;
using UnityEngine.UI;

public class EffectManager : MonoBehaviour
{
    void OnEnable()//MonoBehaviour默认的函数
    {
        
    }
}
