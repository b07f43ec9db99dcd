// Combines a floor product's meshes into one for drawing; drawing is plain here, so the product is left as it is.
using UnityEngine;

public class SimpleMeshCombine
{
    private static SimpleMeshCombine ms_instance;

    public static SimpleMeshCombine Instance
    {
        get
        {
            if (null == ms_instance)
            {
                ms_instance = new SimpleMeshCombine();
            }
            return ms_instance;
        }
    }

    public void CombineMeshes(Transform root)
    {
    }
}
