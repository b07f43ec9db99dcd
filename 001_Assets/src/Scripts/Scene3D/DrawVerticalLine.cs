/*
 * Draws a thin black vertical line from this object straight down to the floor below it. Start
 * creates a parent object with two child points and puts a LineRenderer on the first child. Update
 * keeps the parent on this object and refreshes the line's two ends. The parent is destroyed
 * together with this component.
 */
using UnityEngine;

public class DrawVerticalLine : MonoBehaviour {
    GameObject[] ObjectVex = new GameObject[2];
    float lineWidth ;
    GameObject lineObject;
    LineRenderer renderLine;
    // Use this for initialization
    void Start() {
        lineWidth = 0.01f;
        lineObject = new GameObject();
        lineObject.name = "vertical-line";
        // vex0 and vex1 are the line's two end points. They are parented under lineObject so that
        // moving lineObject carries both.
        for (int i = 0; i < 2; i++) {   //设置向量长度
            ObjectVex[i] = new GameObject();
            ObjectVex[i].name = "vex" + i;
            ObjectVex[i].transform.SetParent(lineObject.transform);
        }

        Ray ray1 = new Ray(gameObject.transform.position, Vector3.down);
        
        RaycastHit hit;
        // Looks at most 6 units down on the Floor layer. If nothing is hit, both points stay at
        // the origin and the line has zero length.
        if (Physics.Raycast(ray1, out hit, 6f, 1 << LayerMask.NameToLayer("Floor")))
        {
            ObjectVex[0].transform.position = Vector3.zero;
            // These are set while the parent is still at the origin, so they act as offsets. With
            // the object at (2,3,0) and a hit at (2,0,0), vex1 gets (0,-3,0). After the parent
            // moves to (2,3,0), vex1 sits at (2,0,0) on the floor.
            ObjectVex[1].transform.position = hit.point - gameObject.transform.position;
        }
        Material mat = (Resources.Load("Material/Line3D-black", typeof(Material)) as Material);
        mat.color = Color.black;
        // Runs once, so only vex0 gets a LineRenderer; vex1 serves only as a position.
        for (int i = 0; i < 1; i++)  
        {
            renderLine = ObjectVex[i].AddComponent<LineRenderer>();
            if (null != mat)
            {
                renderLine.sharedMaterial = mat; //渲染器上的材质。
            }
        }
        lineObject.transform.position = gameObject.transform.position;
        renderLine.SetWidth(lineWidth, lineWidth);
        renderLine.useWorldSpace = true;
        renderLine.SetVertexCount(2);
        renderLine.SetPosition(0, ObjectVex[0].transform.position);
        renderLine.SetPosition(1, ObjectVex[1].transform.position);
    }
    // Update is called once per frame
    void Update() {
        // Following the object keeps the line's length fixed at the first floor distance, and the
        // floor is not raycast again.
        lineObject.transform.position = gameObject.transform.position;
        renderLine.SetWidth(lineWidth, lineWidth);       
        renderLine.useWorldSpace = true;//使用世界坐标坐标系统和localspace的对照。
        renderLine.SetVertexCount(2);//计算出LineRenderer系统的星群，总共有2个。
        renderLine.SetPosition(0, ObjectVex[0].transform.position);//将前两个交错的星对象放进去。  
        renderLine.SetPosition(1, ObjectVex[1].transform.position);
               
    }
    void OnDestroy()
    {
        // Destroying the parent also removes both child points and the renderer.
        DestroyImmediate(lineObject); 
    }
}
