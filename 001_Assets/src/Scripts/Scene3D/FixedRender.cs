/*
 * At Start, re-enables the MeshCollider on the object named "5_men", if it has one.
 */
using UnityEngine;

public class FixedRender : MonoBehaviour {
    void Awake()
    {        
        
    }
    void Start()
    {
        if(gameObject.name == "5_men")
        {
            MeshCollider mc = GetComponent<MeshCollider>();
            if(mc!=null)
            {
                mc.enabled = true;
            }
        }      
    }
}
