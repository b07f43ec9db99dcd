/*
 * Plain data classes: a key with two values set by the constructor, and a point with an array of
 * rectangles.
 */
using UnityEngine;

public class KeyValuePair22<TKey, TValue, TValue2>
{
	public TKey Key;
	public TValue Value;
    public TValue2 Value2;


    public KeyValuePair22(TKey Key3, TValue Value3, TValue2 Value23)
    {
        this.Key = Key3;
        this.Value = Value3;
        this.Value2 = Value23;
    }
}

public class Point_cube {



    public Vector3 point;
    public Rect[] rect;

    Point_cube me;
    void Start()
    {
        me = this;
    }
}
