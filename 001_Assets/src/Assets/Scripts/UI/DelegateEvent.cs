using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// URL请求地址
/// </summary>
public class DelegateEvent
{
    public static readonly string PathURL =
#if UNITY_ANDROID && !UNITY_EDITOR
	    "jar:file://" + Application.dataPath + "!/assets/";
#elif UNITY_IPHONE && !UNITY_EDITOR
	    "file://" + Application.dataPath + "/Raw/";
#else
        string.Empty;
#endif
}
