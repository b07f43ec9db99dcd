/*
 * Cache entry pairing a material type and index with an untyped payload; Dispose drops the payload
 * reference.
 */
using UnityEngine;

public class MatOrTexture
{
    public MaterialTypeEnum type;
    private object _data;

    public object data
    {
        get { return _data; }
        set { _data = value; }
    }

    public int index;

    public void Dispose()
    {
        if (data != null && data is Material)
        {
        }
        _data = null;
    }
}
