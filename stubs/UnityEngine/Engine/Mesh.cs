// Stand-in for Unity's Mesh and CombineInstance: real vertex/triangle data, bounds and combining.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Holds only positions and triangles: unlike Unity's Mesh, there are no normals, UVs, colours
    /// or submeshes.
    /// </summary>
    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        int[] m_Triangles = new int[0];

        public Mesh()
        {
        }

        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            set
            {
                m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone();
                RecalculateBounds();
            }
        }

        public int[] triangles
        {
            get { return (int[])m_Triangles.Clone(); }
            // Indices are not checked against vertexCount here, whereas Unity refuses triangles
            // that point past the vertex array and logs an error.
            set { m_Triangles = value == null ? new int[0] : (int[])value.Clone(); }
        }

        public int vertexCount
        {
            get { return m_Vertices.Length; }
        }

        public Bounds bounds { get; set; }

        public void Clear()
        {
            m_Vertices = new Vector3[0];
            m_Triangles = new int[0];
            bounds = new Bounds();
        }

        void RecalculateBounds()
        {
            if (m_Vertices.Length == 0)
            {
                bounds = new Bounds();
                return;
            }
            Vector3 min = m_Vertices[0];
            Vector3 max = m_Vertices[0];
            foreach (Vector3 v in m_Vertices)
            {
                min = Vector3.Min(min, v);
                max = Vector3.Max(max, v);
            }
            Bounds b = new Bounds();
            b.SetMinMax(min, max);
            bounds = b;
        }

        public void CombineMeshes(CombineInstance[] combine)
        {
            List<Vector3> vertices = new List<Vector3>();
            List<int> triangles = new List<int>();
            foreach (CombineInstance ci in combine)
            {
                if (ci.mesh == null)
                {
                    continue;
                }
                int offset = vertices.Count;
                Matrix4x4 m = ci.transform;
                foreach (Vector3 v in ci.mesh.m_Vertices)
                {
                    vertices.Add(m.MultiplyPoint3x4(v));
                }
                foreach (int t in ci.mesh.m_Triangles)
                {
                    triangles.Add(t + offset);
                }
            }
            m_Vertices = vertices.ToArray();
            m_Triangles = triangles.ToArray();
            RecalculateBounds();
        }

        // A unit cube centred on the origin: the mesh of placeholder prefabs.
        internal static Mesh UnitCube(string name)
        {
            Mesh mesh = new Mesh();
            mesh.name = name;
            List<Vector3> vertices = new List<Vector3>();
            List<int> triangles = new List<int>();
            Vector3[] axes = { Vector3.right, Vector3.up, Vector3.forward };
            for (int a = 0; a < 3; a++)
            {
                for (int s = -1; s <= 1; s += 2)
                {
                    Vector3 n = axes[a] * s;
                    Vector3 u = axes[(a + 1) % 3];
                    Vector3 v = axes[(a + 2) % 3] * s;
                    int start = vertices.Count;
                    vertices.Add((n - u - v) * 0.5f);
                    vertices.Add((n + u - v) * 0.5f);
                    vertices.Add((n + u + v) * 0.5f);
                    vertices.Add((n - u + v) * 0.5f);
                    triangles.AddRange(new[] { start, start + 1, start + 2, start, start + 2, start + 3 });
                }
            }
            mesh.vertices = vertices.ToArray();
            mesh.triangles = triangles.ToArray();
            return mesh;
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public Matrix4x4 transform { get; set; }
    }
}
