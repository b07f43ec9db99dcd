/*
 * Exposes the BackgroundWorker instance whose Awake ran last through the static Me property.
 */
using UnityEngine;

public class BackgroundWorker : MonoBehaviour
{
    static BackgroundWorker ms_me = null;

    void Awake()
    {
        ms_me = this;
    }
    public static BackgroundWorker Me
    {
        get { return ms_me; }
    }
}
