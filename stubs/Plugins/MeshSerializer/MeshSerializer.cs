// Stand-in for the MeshSerializer script (binary mesh reader): the served mesh files are blank placeholders, so it gives an empty mesh.
using UnityEngine;

public static class MeshSerializer
{
    public static Mesh ReadMeshWithSubMeshes(byte[] bytes)
    {
        return new Mesh();
    }
}
