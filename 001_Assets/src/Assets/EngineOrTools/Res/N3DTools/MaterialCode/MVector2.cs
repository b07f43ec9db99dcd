/*
 * Plain pair of float fields holding x and y.
 */
using UnityEngine;

 
public class  MVector2
{
    public float x;
    public float y;

    public MVector2(float x, float y)
    {
        this.x = x;
        this.y = y;
    }
}
