/*
 * Keeps one globally reachable instance that survives scene loads and is cleared on destroy, and
 * deactivates Util.EntityRoot once at startup.
 */
using UnityEngine;

public class EntityManager : MonoBehaviour {
    private static EntityManager ms_instance = null;
    public static EntityManager Me
    {
        get { return ms_instance; }
    }

    void Awake()
    {
        ms_instance = this;
        DontDestroyOnLoad(this.gameObject);
    }

    // Use this for initialization
    void Start () {
        Util.EntityRoot.SetActive(false);
    }

    void OnDestroy()
    {
        ms_instance = null;
    }

}
