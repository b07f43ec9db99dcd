/*
 * Calls VrMenuInit once from Start, visiting each direct child of this object.
 */
using UnityEngine;

public class VrMenuLogic : MonoBehaviour {      

    void Start () {
        VrMenuInit();
    }
	
    /// <summary>
    /// vr菜单初始化
    /// </summary>
    public void VrMenuInit()
    {
        foreach (Transform child in this.transform)
        {
        }
    }

    void Update ()
    {
    }
}
