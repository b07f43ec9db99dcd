/*
 * Plain data class holding a point, a name and a GameObject.
 */
using UnityEngine;

public class Point_door {

    public Vector3 point;
    public string name;
    public GameObject obj;

    private Point_door me;//就是自己
    void Start()
    {
        me = this;
    }
}
