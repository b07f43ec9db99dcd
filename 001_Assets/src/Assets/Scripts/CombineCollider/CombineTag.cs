/*
 * Copies the forward and right axes, projected centre and size from a CombineData into public
 * fields, and keeps its own list of the main asset objects from data.rep_objs.
 */
using System.Collections.Generic;
using Common.PhysicsUtility.ObjectAdsorption;
using UnityEngine;

public class CombineTag : MonoBehaviour
{
    private List<GameObject> combineObjects;
    public Vector3 forward;
    public Vector3 right;
    public Vector3 project_center_position;
    public Vector3 size;
    public void InitCombineData(CombineData data)
    {
        forward = data.forward;
        right = data.right;
        project_center_position = data.project_center_position;
        size = data.size;
        // combineObjects stays null when rep_objs is null; null P_MainAssetObject entries are
        // added as they are.
        if (data.rep_objs != null)
        {
            combineObjects = new List<GameObject>();
            for (int s1 = 0; s1 < data.rep_objs.Count; s1++)
            {
                combineObjects.Add(data.rep_objs[s1].P_MainAssetObject);               
            }
        }
    }
}
