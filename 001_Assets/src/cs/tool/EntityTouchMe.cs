// Marks the selected product's part that takes touches; knows the product's half-size.
using UnityEngine;

public class EntityTouchMe : MonoBehaviour
{
    public Vector3 Extents_Size()
    {
        BaseTag parentTag = CoreUtility.FindInParents<BaseTag>(gameObject);
        return UtilToolFunction.MeshBoundExtentsSize(gameObject, null == parentTag ? null : parentTag.gameObject);
    }
}
