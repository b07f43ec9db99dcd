// The one-key layout's saved form (a theme: products, wall and floor materials, intelligent-space data) and the sorting of walls/floors by size.
using System.Collections.Generic;
using UnityEngine;

public class SaveOneKeyLayout : MonoBehaviour
{
    public class SaveAttachProduct
    {
        public string AB_id;
        public int cat_id;
        public Vector3 local_pos;
        public Vector3 local_rot;
    }

    public class SaveMainProduct
    {
        public string AB_id;
        public int cat_id;
        public int SpaceName;
        public int channel;
        public SaveAttachProduct[] attach;
    }

    public class usdBund
    {
        public int channel;
        public string Dep_Bundle_Id;
        public Vector3 render_size;
    }

    public class IntelliSpace
    {
        public string space;
        public string[] content;
    }

    public class ThemeStruct
    {
        public SaveMainProduct[] product;
        public usdBund[] wall;
        public usdBund[] floor;
        public IntelliSpace[] intelli;
    }

    // The render objects of the given floors (the floors themselves or their parts), largest first.
    public static List<Transform> FloorGroupRenderList(List<Transform> floors)
    {
        List<Transform> renders = new List<Transform>();
        foreach (Transform floor in floors)
        {
            foreach (MeshRenderer mr in floor.GetComponentsInChildren<MeshRenderer>())
            {
                renders.Add(mr.transform);
            }
        }
        WallMaxSortRenderSize(renders);
        return renders;
    }

    // Sorts the objects by the area of their largest face, largest first.
    public static void WallMaxSortRenderSize(List<Transform> list)
    {
        list.Sort((a, b) => RenderArea(b).CompareTo(RenderArea(a)));
    }

    private static float RenderArea(Transform t)
    {
        Renderer r = t.GetComponent<Renderer>();
        if (null == r)
        {
            return 0f;
        }
        Vector3 s = r.bounds.size;
        return Mathf.Max(s.x * s.y, s.y * s.z, s.x * s.z);
    }
}
