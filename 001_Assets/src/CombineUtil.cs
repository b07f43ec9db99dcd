/*
 * Groups placed products into combines. Each combine keeps a flattened, oriented rectangle (a
 * center, right and forward axes, and half-extents) that grows to bound its members' footprints,
 * plus a box mesh GameObject placed over that rectangle. Each product's footprint comes from
 * CombineProductData.origin_param, which reads the product's mesh or box collider. CombineUtil.Me
 * holds that per-product data in product_to_join_combine, along with the list of combines.
 * TryAddProductToCombine works out the enlarged rectangle on copies and keeps it only if floor
 * raycasts at its center and inset corners all hit one tag group, while AddProductToCombine always
 * keeps it. Removing a product rebuilds the rectangle from the remaining members, and removing the
 * last one drops the combine. Footprint vectors keep the world z coordinate in their y component,
 * and that value is turned back into (x, 0, y) when the mesh is placed and when rays are cast.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// State of one combine. The axes and center are flattened 2D footprint values, size.x and size.z
/// are half-extents along right and forward, and size.y comes from member sizes.
/// </summary>
[System.Serializable]
public class CombineData
{
    /// <summary>
    /// Set to "combine-" plus the first member's object name; it becomes the GameObject's name only
    /// when that object is first created.
    /// </summary>
    public string combine_name;
    /// <summary>
    /// 正方向
    /// </summary>
    public Vector3 forward;
    /// <summary>
    /// 右方向
    /// </summary>
    public Vector3 right;
    /// <summary>
    /// 当前组合产品的投影中心
    /// </summary>
    public Vector3 project_center_position;
    /// <summary>
    /// 对应世界坐标的正方体的size参数
    /// </summary>
    public Vector3 size;
    /// <summary>
    /// 3D组合产品对象
    /// </summary>
    public GameObject combineObject;
    /// <summary>
    /// 产生组合的产品列表
    /// </summary>
    public List<TbProduct_Rep_Obj> rep_objs;

    /// <summary>
    /// 将rep_obj添加到当前组合中
    /// rep_obj必须是可以组合的对象
    /// </summary>
    /// <param name="rep_obj">可组合对象</param>
    public void AddProductToCombine(TbProduct_Rep_Obj rep_obj,bool direct = false)
    {
        // rep_obj must already have an entry in CombineUtil.Me.product_to_join_combine, because
        // this lookup is not guarded.
        var combine_data = CombineUtil.Me.product_to_join_combine[rep_obj];
        // An empty combine takes its axes, center and size straight from the first product, so the
        // first member decides the combine's orientation.
        if (null == rep_objs)
        {
            rep_objs = new List<TbProduct_Rep_Obj>();
            rep_objs.Add(rep_obj);
            combine_data.own_combine = this;
            combine_name = "combine-"+rep_obj.P_MainAssetObject.name;
            // The product's axes are projected onto the horizontal plane and then flattened into
            // the same 2D form as the footprint corners.
            forward = Vector3.ProjectOnPlane(rep_obj.P_MainAssetObject.transform.forward,Vector3.up);
            right = Vector3.ProjectOnPlane(rep_obj.P_MainAssetObject.transform.right, Vector3.up);
            forward = MathfTool.IgnoreYAxis(forward);
            right = MathfTool.IgnoreYAxis(right);
            project_center_position = combine_data.project_center_position;
            size = combine_data.size;
        }
        else {
            // Adding a product that is already a member changes nothing and skips the mesh
            // rebuild.
            if (rep_objs.Contains(rep_obj))
                return;
            rep_objs.Add(rep_obj);
            combine_data.own_combine = this;
            // When direct is set, the newest product's axes replace the combine's orientation
            // before the union is measured, so the union is aligned to that product.
            if (direct) {
                forward = Vector3.ProjectOnPlane(rep_obj.P_MainAssetObject.transform.forward, Vector3.up);
                right = Vector3.ProjectOnPlane(rep_obj.P_MainAssetObject.transform.right, Vector3.up);
                forward = MathfTool.IgnoreYAxis(forward);
                right = MathfTool.IgnoreYAxis(right);
            }
            // The combine's rectangle and the product's four footprint corners are merged into one
            // axis-aligned rectangle. UnionRectangle also overwrites project_center_position,
            // which is set again below.
            var curre_rect = CurrentRectangle();
            var union_rect = UnionRectangle(curre_rect,combine_data.project_extern_position);
            // Corners 0 and 1 both lie on the forward line through the left extreme, so x is half
            // the forward extent; corners 0 and 2 share a right line, so z is half the right
            // extent. They are stored swapped so that size.x stays along right. Example: a union 4
            // wide along right and 2 deep along forward gives x = 1, z = 2 and size (2, y, 1).
            float x = Vector3.Distance(union_rect[0],union_rect[1])/2;
            float z = Vector3.Distance(union_rect[0],union_rect[2])/2;
            // The height only grows: size.y becomes the larger of the current value and the new
            // product's size.y.
            if (size.y < combine_data.size.y) {
                size = new Vector3(z,combine_data.size.y,x);
            } else {
                size = new Vector3(z,size.y,x);
            }
            // The new center is the mean of the four union corners.
            project_center_position = (union_rect[0] + union_rect[1] + union_rect[2] + union_rect[3]) / 4;
        }
        // Every add that changes membership, including the first, rebuilds the box mesh and
        // repositions the combine object.
        MeshGenerateMesh();
    }
    /// <summary>
    /// 尝试将当前对象
    /// 添加到combine中
    /// </summary>
    /// <param name="rep_obj"></param>
    /// <returns></returns>
    public bool TryAddProductToCombine(TbProduct_Rep_Obj rep_obj, bool direct = false) {
        // Same computation as AddProductToCombine, but done on local copies, so a rejected product
        // leaves the combine untouched.
        var combine_data = CombineUtil.Me.product_to_join_combine[rep_obj];
        Vector3 tempForward = this.forward;
        Vector3 temRight = this.right;
        Vector3 tempProject_center_position = this.project_center_position;
        Vector3 tempSize = this.size;
        if (null == rep_objs) {
            tempForward = Vector3.ProjectOnPlane(rep_obj.P_MainAssetObject.transform.forward, Vector3.up);
            temRight = Vector3.ProjectOnPlane(rep_obj.P_MainAssetObject.transform.right, Vector3.up);
            tempForward = MathfTool.IgnoreYAxis(tempForward);
            temRight = MathfTool.IgnoreYAxis(temRight);
            tempProject_center_position = combine_data.project_center_position;
            tempSize = combine_data.size;
        }
        else {
            // An existing member counts as success, with no changes and no mesh rebuild.
            if (rep_objs.Contains(rep_obj))
                return true;
            if (direct) {
                tempForward = Vector3.ProjectOnPlane(rep_obj.P_MainAssetObject.transform.forward, Vector3.up);
                temRight = Vector3.ProjectOnPlane(rep_obj.P_MainAssetObject.transform.right, Vector3.up);
                tempForward = MathfTool.IgnoreYAxis(tempForward);
                temRight = MathfTool.IgnoreYAxis(temRight);
            }
            // The parameterised rectangle and union variants are used so that none of the
            // combine's fields, including project_center_position, are written during the trial.
            var curre_rect = CurrentRectangle2(tempProject_center_position,tempSize,temRight,tempForward);
            var union_rect = UnionRectangle2(curre_rect, combine_data.project_extern_position, tempProject_center_position, temRight, tempForward);
            float x = Vector3.Distance(union_rect[0], union_rect[1]) / 2;
            float z = Vector3.Distance(union_rect[0], union_rect[2]) / 2;
            if (tempSize.y < combine_data.size.y) {
                tempSize = new Vector3(z, combine_data.size.y, x);
            } else {
                tempSize = new Vector3(z, tempSize.y, x);
            }
            tempProject_center_position = (union_rect[0] + union_rect[1] + union_rect[2] + union_rect[3]) / 4;
        }
        // The test points are the candidate's corners pulled 0.1 inwards on each axis, so points
        // exactly on the rectangle's edge are not tested. Example: center (0,0), right (1,0),
        // forward (0,1) and size (0.5, y, 0.3) give (0.4,0.2), (-0.4,0.2), (-0.4,-0.2) and
        // (0.4,-0.2).
        const float extend = 0.1f;
        Vector3[] around_pos = new Vector3[4];
        if (tempSize.x > extend && tempSize.z > extend) {
            around_pos[0] = tempProject_center_position + temRight * (tempSize.x - extend) + tempForward * (tempSize.z - extend);
            around_pos[1] = tempProject_center_position - temRight * (tempSize.x - extend) + tempForward * (tempSize.z - extend);
            around_pos[2] = tempProject_center_position - temRight * (tempSize.x - extend) - tempForward * (tempSize.z - extend);
            around_pos[3] = tempProject_center_position + temRight * (tempSize.x - extend) - tempForward * (tempSize.z - extend);
        } else if (tempSize.x > extend) {
            around_pos[0] = tempProject_center_position + temRight * (tempSize.x - extend);
            around_pos[1] = tempProject_center_position - temRight * (tempSize.x - extend);
            around_pos[2] = tempProject_center_position - temRight * (tempSize.x - extend);
            around_pos[3] = tempProject_center_position + temRight * (tempSize.x - extend);
        } else {
            around_pos[0] = tempProject_center_position;
            around_pos[1] = tempProject_center_position;
            around_pos[2] = tempProject_center_position;
            around_pos[3] = tempProject_center_position;
        }
        // Turns the 2D points back into world positions at height 0, where y held the world z.
        around_pos[0] = new Vector3(around_pos[0].x,0, around_pos[0].y);
        around_pos[1] = new Vector3(around_pos[1].x, 0, around_pos[1].y);
        around_pos[2] = new Vector3(around_pos[2].x, 0, around_pos[2].y);
        around_pos[3] = new Vector3(around_pos[3].x, 0, around_pos[3].y);
        // The candidate is rejected unless its center and all four test points sit over floor
        // colliders of the same tag group.
        bool isSameProject = IsSameSpaceFromCombineAround(around_pos);
        if (!isSameProject) {
            return false;
        }
        // Only after the check passes are the trial values written back and the product registered
        // as a member.
        this.project_center_position = tempProject_center_position;
        this.forward = tempForward;
        this.right = temRight;
        this.size = tempSize;
        if (null == rep_objs) {
            rep_objs = new List<TbProduct_Rep_Obj>();
            rep_objs.Add(rep_obj);
            combine_data.own_combine = this;
            combine_name = "combine-" + rep_obj.P_MainAssetObject.name;
        }
        else {
            rep_objs.Add(rep_obj);
            combine_data.own_combine = this;
        }
        MeshGenerateMesh();
        return true;
    }
    /// <summary>
    /// 将rep_obj从组合中去除
    /// </summary>
    /// <param name="rep_obj"></param>
    public void RemoveProductFromCombine(TbProduct_Rep_Obj rep_obj) {
        // If rep_objs is null, or the product is not in it, the product's own_combine link is
        // still cleared below.
        if (null != rep_objs) {
            rep_objs.Remove(rep_obj);
            // When the last member leaves, the combine is removed from
            // CombineUtil.Me.all_combine_list and its mesh object is destroyed immediately.
            if(0 == rep_objs.Count) {
                CombineUtil.Me.all_combine_list.Remove(this);
                GameObject.DestroyImmediate(combineObject);
            }
            else {
                // Otherwise the rectangle is rebuilt from the remaining members, since adding a
                // product only ever grows it.
                OrigionSizeOrCenterOrDirect();
            }
        }
        // ContainsKey guards this lookup, unlike the unguarded lookups used when adding.
        if (CombineUtil.Me.product_to_join_combine.ContainsKey(rep_obj))
            CombineUtil.Me.product_to_join_combine[rep_obj].own_combine = null;
    }
    /// <summary>
    /// 将当前的组合时间的尺寸、中心、方向
    /// 重新恢复为原始组合
    /// </summary>
    public void OrigionSizeOrCenterOrDirect() {
        // Rebuilds the combine from scratch. Each member's footprint is re-read from its current
        // transform, then members are re-added largest first, with OnCeiling members added after
        // all the others.
        if(null != rep_objs) {
            for (int i = 0;i < rep_objs.Count;i++) {
                // Members whose main object is gone are not re-measured here and are dropped in
                // the re-add loop below.
                if(null != rep_objs[i].P_MainAssetObject) {
                    var data = CombineUtil.Me.Object_to_Data(rep_objs[i]);
                    data.origin_param(rep_objs[i].P_MainAssetObject);
                }
            }
            // Swap sort by footprint area, largest first, so that the largest member seeds the
            // rebuilt combine's orientation and size. Example: areas 1, 3, 2 end up as 3, 2, 1.
            for(int i = 0;i < rep_objs.Count - 1;i++) {
                for(int j = i + 1;j < rep_objs.Count;j++) {
                    float area1 = CombineUtil.Me.product_to_join_combine[rep_objs[i]].area;
                    float area2 = CombineUtil.Me.product_to_join_combine[rep_objs[j]].area;
                    if(area1 < area2) {
                        TbProduct_Rep_Obj tempRep = rep_objs[i];
                        rep_objs[i] = rep_objs[j];
                        rep_objs[j] = tempRep;
                    }
                }
            }
            // The sorted members are copied and rep_objs is set to null, so the first
            // AddProductToCombine call takes the empty-combine branch.
            List<TbProduct_Rep_Obj> tempTbProduct_Rep_Obj_List = new List<TbProduct_Rep_Obj>(rep_objs);
            forward = Vector3.zero;
            right = Vector3.zero;
            project_center_position = Vector3.zero;
            size = Vector3.zero;
            rep_objs = null;

            List<TbProduct_Rep_Obj> tempRoofObjs = new List<TbProduct_Rep_Obj>();
            for(int i = 0;i < tempTbProduct_Rep_Obj_List.Count;i++) {
                if(null == tempTbProduct_Rep_Obj_List[i].P_MainAssetObject) {
                    continue;
                }
                // OnCeiling products are held back, so they seed the combine only when no other
                // member with a live object remains.
                if(tempTbProduct_Rep_Obj_List[i].P_MainAssetObject.tag == "OnCeiling") {
                    tempRoofObjs.Add(tempTbProduct_Rep_Obj_List[i]);
                    continue;
                }
                // Passing direct as false keeps the first product's axes for every later member.
                AddProductToCombine(tempTbProduct_Rep_Obj_List[i], false);
            }
            for(int i = 0;i < tempRoofObjs.Count;i++) {
                AddProductToCombine(tempRoofObjs[i], false);
            }
        }
    }
    /// <summary>
    /// 根据当前组合的四个边的最外沿顶点，判断组合是否处于同一个空间内
    /// </summary>
    /// <param name="aroundPos"></param>
    /// <returns></returns>
    public bool IsSameSpaceFromCombineAround(Vector3[] aroundPos) {
        // Any input other than exactly four points is rejected.
        if(null == aroundPos || 4 != aroundPos.Length) {
            return false;
        }
        Vector3 centerPos = (aroundPos[0] + aroundPos[1] + aroundPos[2] + aroundPos[3]) / 4;
        // Rays start 0.2 above each point and reach 3 units down, hitting only colliders on the
        // Floor layer.
        Ray ray = new Ray(centerPos + new Vector3(0, 0.2f, 0), Vector3.down);
        RaycastHit hitInfo;
        GameObject hitObject;
        string spaceName = string.Empty;
        if (Physics.Raycast(ray, out hitInfo, 3, 1 << LayerMask.NameToLayer("Floor"))) {
            hitObject = hitInfo.collider.gameObject;
            // Every tag listed in these cases maps to the first listed tag, so those floors count
            // as one group; any other tag is compared as it is.
            switch (hitObject.tag) {
                case "客厅":
                case "餐厅":
                case "InFloor":
                    spaceName = "客厅";
                    break;
                case "入户花园":
                    spaceName = "客厅";
                    break;
                default:
                    spaceName = hitObject.tag;
                    break;
            }
        }
        // If there is no floor under the center, the rectangle is rejected.
        if (string.Empty == spaceName) {
            return false;
        }
        for (int i = 0; i < aroundPos.Length; i++) {
            // A point over no floor keeps an empty name and so fails the comparison with the
            // center's name.
            ray = new Ray(aroundPos[i] + new Vector3(0, 0.2f, 0), Vector3.down);
            string tempSpaceName = string.Empty;
            if (Physics.Raycast(ray, out hitInfo, 3, 1 << LayerMask.NameToLayer("Floor"))) {
                hitObject = hitInfo.collider.gameObject;
                switch (hitObject.tag) {
                    case "客厅":
                    case "餐厅":
                    case "InFloor":
                    case "入户花园":
                        tempSpaceName = "客厅";
                        break;
                    default:
                        tempSpaceName = hitObject.tag;
                        break;
                }
            }
            if (tempSpaceName != spaceName) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// 根据当前的size生成mesh
    /// </summary>
    public void MeshGenerateMesh() {
        // Builds a box in local space spanning ±size.x and ±size.z, with a fixed height from 0 to
        // 1. In each vertex index, bit 0 selects +x, bit 1 selects the top and bit 2 selects +z.
        Mesh mesh = new Mesh();
        List<Vector3> vertices = new List<Vector3>();
        vertices.Add(new Vector3(-size.x, 0, -size.z));
        vertices.Add(new Vector3(size.x, 0, -size.z));
        vertices.Add(new Vector3(-size.x, 1, -size.z));
        vertices.Add(new Vector3(size.x, 1, -size.z));
        vertices.Add(new Vector3(-size.x, 0, size.z));
        vertices.Add(new Vector3(size.x, 0, size.z));
        vertices.Add(new Vector3(-size.x, 1, size.z));
        vertices.Add(new Vector3(size.x, 1, size.z));
        mesh.vertices = vertices.ToArray();
        // Twelve triangles, two per face, in this order: the -z side, the +z side, the top, the
        // bottom, the +x side and the -x side.
        int[] triangles = new int[36];
        triangles[0] = 0;
        triangles[1] = 2;
        triangles[2] = 1;
        triangles[3] = 1;
        triangles[4] = 2;
        triangles[5] = 3;

        triangles[6] = 4;
        triangles[7] = 5;
        triangles[8] = 6;
        triangles[9] = 5;
        triangles[10] = 7;
        triangles[11] = 6;

        triangles[12] = 2;
        triangles[13] = 6;
        triangles[14] = 3;
        triangles[15] = 3;
        triangles[16] = 6;
        triangles[17] = 7;

        triangles[18] = 0;
        triangles[19] = 1;
        triangles[20] = 4;
        triangles[21] = 1;
        triangles[22] = 5;
        triangles[23] = 4;

        triangles[24] = 1;
        triangles[25] = 3;
        triangles[26] = 5;
        triangles[27] = 5;
        triangles[28] = 3;
        triangles[29] = 7;

        triangles[30] = 0;
        triangles[31] = 4;
        triangles[32] = 2;
        triangles[33] = 4;
        triangles[34] = 6;
        triangles[35] = 2;

        mesh.triangles = triangles;

        // The GameObject is created and named once; later calls only replace its MeshFilter's
        // mesh.
        if (null == combineObject) {
            combineObject = new GameObject();
            combineObject.name = combine_name;
            MeshFilter mesh_filter = combineObject.AddComponent<MeshFilter>();
            mesh_filter.mesh = mesh;
        }
        else {
            MeshFilter mesh_filter = combineObject.GetComponent<MeshFilter>();
            mesh_filter.mesh = mesh;
        }
        if (null != combineObject) {
            // CombineTag is attached on first use and re-initialised with this combine on every
            // rebuild.
            CombineTag combtag = combineObject.GetComponent<CombineTag>();
            if (null == combtag) {
                combtag = combineObject.AddComponent<CombineTag>();
            }
            combtag.InitCombineData(this);
            // Rotation and position are rebuilt from the 2D values by reading their y as the world
            // z, which puts the box on y = 0.
            combineObject.transform.rotation = Quaternion.LookRotation(new Vector3(forward.x,0,forward.y),Vector3.up);
            combineObject.transform.position = new Vector3(project_center_position.x, 0, project_center_position.y);
        }
    }
    /// <summary>
    /// 获得当前组合对象的矩形
    /// </summary>
    /// <returns></returns>
    Vector3[] CurrentRectangle(float extend = 0) {
        // Corners run +right+forward, -right+forward, -right-forward, +right-forward, and extend
        // pads each half-extent.
        Vector3[] around_pos = new Vector3[] {
            (project_center_position+right*(size.x+extend)+forward*(size.z+extend)),
            (project_center_position-right*(size.x+extend)+forward*(size.z+extend)),
            (project_center_position-right*(size.x+extend)-forward*(size.z+extend)),
            (project_center_position+right*(size.x+extend)-forward*(size.z+extend)),
        };
        return around_pos;
    }
    /// <summary>
    /// Same corners as CurrentRectangle, but built from explicit values, so a trial can measure a
    /// rectangle without touching the combine's fields.
    /// </summary>
    Vector3[] CurrentRectangle2(Vector3 cent,Vector3 siz,Vector3 righ,Vector3 forw, float extend = 0) {
        Vector3[] around_pos = new Vector3[]{
            (cent+righ*(siz.x+extend)+forw*(siz.z+extend)),
            (cent-righ*(siz.x+extend)+forw*(siz.z+extend)),
            (cent-righ*(siz.x+extend)-forw*(siz.z+extend)),
            (cent+righ*(siz.x+extend)-forw*(siz.z+extend)),
        };
        return around_pos;
    }
    /// <summary>
    /// 当前组合对象是否与某个矩形重叠
    /// </summary>
    /// <param name="rectangle"></param>
    /// <returns></returns>
    public bool Intersection(Vector3[] rectangle,float extend) {
        // Tests the given rectangle against the combine's own rectangle, padded by extend on every
        // side.
        Vector3[] around_pos = CurrentRectangle(extend);
        return Intersection(around_pos,rectangle);
    }
    /// <summary>
    /// 两个矩形是否有重叠
    /// </summary>
    /// <param name="rectangle1"></param>
    /// <param name="rectangle2"></param>
    /// <returns></returns>
    bool Intersection(Vector3[] rectangle1,Vector3[] rectangle2) {
        // Reports overlap when any corner of rectangle2 lies inside rectangle1, or when
        // rectangle1's first corner lies inside rectangle2. The second test covers the case where
        // rectangle1 lies wholly inside rectangle2.
        for(int i = 0;i < rectangle2.Length;i++) {
            bool in_poly = Triangulate.IndidePolygons(rectangle1,rectangle2[i]);
            if (in_poly) {
                return true;
            }
        }
        if (rectangle1.Length > 0) {
            bool in_poly = Triangulate.IndidePolygons(rectangle2, rectangle1[0]);
            if (in_poly) {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// 求两个矩形的并集的外接矩形
    /// 以当前正方向观测
    /// 需要对矩形重定义方向
    /// </summary>
    /// <param name="rectangle1"></param>
    /// <param name="rectangle2"></param>
    /// <returns></returns>
    Vector3[] UnionRectangle(Vector3[] rectangle1,Vector3[] rectangle2) {
        // All eight corners are grouped twice: into right or left by which side of the forward
        // line through the center they fall on, and into forward or backward by side of the right
        // line. Points lying on a line go to the >= 0 group.
        List<Vector3> left = new List<Vector3>();
        List<Vector3> right = new List<Vector3>();
        List<Vector3> forward = new List<Vector3>();
        List<Vector3> backward = new List<Vector3>();
        for (int i = 0;i < rectangle1.Length;i++) {
            int direct = MathfTool.DirectPoint2Line(rectangle1[i],project_center_position,this.forward);
            if(direct >=0) {
                right.Add(rectangle1[i]);
            }
            else {
                left.Add(rectangle1[i]);
            }
        }
        for (int i = 0;i < rectangle2.Length;i++) {
            int direct = MathfTool.DirectPoint2Line(rectangle2[i], project_center_position, this.forward);
            if (direct >= 0) {
                right.Add(rectangle2[i]);
            } else {
                left.Add(rectangle2[i]);
            }
        }
        for (int i = 0; i < rectangle1.Length; i++) {
            int direct = MathfTool.DirectPoint2Line(rectangle1[i], project_center_position,this.right);
            if (direct >= 0) {
                forward.Add(rectangle1[i]);
            } else {
                backward.Add(rectangle1[i]);
            }
        }
        for (int i = 0; i < rectangle2.Length; i++) {
            int direct = MathfTool.DirectPoint2Line(rectangle2[i], project_center_position, this.right);
            if (direct >= 0) {
                forward.Add(rectangle2[i]);
            } else {
                backward.Add(rectangle2[i]);
            }
        }
        Vector3[] arounds = new Vector3[4];
        // Starting at -1 makes the first point of a non-empty group win, while an empty group
        // leaves its arounds entry at Vector3.zero.
        float max_distance = -1;
        // arounds collects the points farthest to the left, right, forward and backward, each
        // measured from the matching axis line.
        for (int i = 0;i < left.Count;i++) {
            float dis = MathfTool.DisPoint2Line(left[i],project_center_position,this.forward);
            if(dis > max_distance) {
                max_distance = dis;
                arounds[0] = left[i];
            }
        }
        max_distance = -1;
        for (int i = 0;i < right.Count;i++) {
            float dis = MathfTool.DisPoint2Line(right[i],project_center_position,this.forward);
            if (dis > max_distance) {
                max_distance = dis;
                arounds[1] = right[i];
            }
        }
        max_distance = -1;
        for (int i = 0;i < forward.Count;i++) {
            float dis = MathfTool.DisPoint2Line(forward[i], project_center_position,this.right);
            if (dis > max_distance) {
                max_distance = dis;
                arounds[2] = forward[i];
            }
        }
        max_distance = -1;
        for (int i = 0;i < backward.Count;i++) {
            float dis = MathfTool.DisPoint2Line(backward[i], project_center_position,this.right);
            if (dis > max_distance) {
                max_distance = dis;
                arounds[3] = backward[i];
            }
        }
        //四个边缘点呈四边形相互连接
        /*
         * 2, |3
         * 0, |1
         * */
        Vector3[] realPoint = new Vector3[4];
        // Each corner is where a forward-direction line through the left or right extreme meets a
        // right-direction line through the forward or backward extreme. Together they give the
        // bounding rectangle aligned to the combine's axes.
        bool s0 = MathfTool.InterPoint(ref realPoint[0],arounds[0],this.forward,arounds[2],this.right);
        bool s1 = MathfTool.InterPoint(ref realPoint[1],arounds[0],this.forward, arounds[3],this.right);
        bool s2 = MathfTool.InterPoint(ref realPoint[2],arounds[1],this.forward, arounds[2],this.right);
        bool s3 = MathfTool.InterPoint(ref realPoint[3],arounds[1],this.forward, arounds[3],this.right);
        //=========算中心点
        project_center_position = (realPoint[0] + realPoint[1] + realPoint[2] + realPoint[3])/4;
        return new Vector3[] { realPoint[0], realPoint[1], realPoint[2], realPoint[3] };
    }
    /// <summary>
    /// Same as UnionRectangle, but the center and axes are passed in and project_center_position is
    /// never written.
    /// </summary>
    Vector3[] UnionRectangle2(Vector3[] rectangle1, Vector3[] rectangle2,Vector3 cent,Vector3 righ,Vector3 forw) {
        List<Vector3> left = new List<Vector3>();
        List<Vector3> right = new List<Vector3>();
        List<Vector3> forward = new List<Vector3>();
        List<Vector3> backward = new List<Vector3>();
        for (int i = 0; i < rectangle1.Length; i++) {
            int direct = MathfTool.DirectPoint2Line(rectangle1[i], cent, forw);
            if (direct >= 0) {
                right.Add(rectangle1[i]);
            }
            else {
                left.Add(rectangle1[i]);
            }
        }
        for (int i = 0; i < rectangle2.Length; i++) {
            int direct = MathfTool.DirectPoint2Line(rectangle2[i], cent, forw);
            if (direct >= 0) {
                right.Add(rectangle2[i]);
            } else {
                left.Add(rectangle2[i]);
            }
        }
        for (int i = 0; i < rectangle1.Length; i++) {
            int direct = MathfTool.DirectPoint2Line(rectangle1[i], cent, righ);
            if (direct >= 0) {
                forward.Add(rectangle1[i]);
            } else {
                backward.Add(rectangle1[i]);
            }
        }
        for (int i = 0; i < rectangle2.Length; i++) {
            int direct = MathfTool.DirectPoint2Line(rectangle2[i], cent, righ);
            if (direct >= 0) {
                forward.Add(rectangle2[i]);
            } else {
                backward.Add(rectangle2[i]);
            }
        }
        Vector3[] arounds = new Vector3[4];
        float max_distance = -1;
        for (int i = 0; i < left.Count; i++) {
            float dis = MathfTool.DisPoint2Line(left[i],cent, forw);
            if (dis > max_distance) {
                max_distance = dis;
                arounds[0] = left[i];
            }
        }
        max_distance = -1;
        for (int i = 0; i < right.Count; i++) {
            float dis = MathfTool.DisPoint2Line(right[i], cent, forw);
            if (dis > max_distance) {
                max_distance = dis;
                arounds[1] = right[i];
            }
        }
        max_distance = -1;
        for (int i = 0; i < forward.Count; i++) {
            float dis = MathfTool.DisPoint2Line(forward[i], cent, righ);
            if (dis > max_distance) {
                max_distance = dis;
                arounds[2] = forward[i];
            }
        }
        max_distance = -1;
        for (int i = 0; i < backward.Count; i++) {
            float dis = MathfTool.DisPoint2Line(backward[i], cent, righ);
            if (dis > max_distance) {
                max_distance = dis;
                arounds[3] = backward[i];
            }
        }
        //四个边缘点呈四边形相互连接
        /*
         * 2, |3
         * 0, |1
         * */
        Vector3[] realPoint = new Vector3[4];
        bool s0 = MathfTool.InterPoint(ref realPoint[0], arounds[0], forw, arounds[2], righ);
        bool s1 = MathfTool.InterPoint(ref realPoint[1], arounds[0], forw, arounds[3], righ);
        bool s2 = MathfTool.InterPoint(ref realPoint[2], arounds[1], forw, arounds[2], righ);
        bool s3 = MathfTool.InterPoint(ref realPoint[3], arounds[1], forw, arounds[3], righ);
        return new Vector3[] { realPoint[0], realPoint[1], realPoint[2], realPoint[3] };
    }
}
/// <summary>
/// 可组合产品数据
/// </summary>
public class CombineProductData
{
    /// <summary>
    /// 组合对象
    /// </summary>
    public CombineData own_combine;
    /// <summary>
    /// project_extern_position 内接正方体的各个方向的尺寸
    /// </summary>
    public Vector3 size;
    /// <summary>
    /// 投影后矩形的中心
    /// </summary>
    public Vector3 project_center_position;
    /// <summary>
    /// 内接正方体在组合投影平面上的投影
    /// </summary>
    public Vector3[] project_extern_position;
    /// <summary>
    /// 投影平面面积
    /// </summary>
    public float area;

    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="parentObject">家具物体</param>
    public bool origin_param(GameObject parentObject) {
        Vector3 leftUp = new Vector3(0, 0,0);
        Vector3 leftDown = new Vector3(0, 1,0);
        Vector3 rightUp = new Vector3(1,1,0);
        Vector3 rightDown = new Vector3(0,1,0);
        Vector3[] origin_test = new Vector3[]{leftUp,leftDown,rightUp,rightDown };
        leftUp = new Vector3(0, 0,0);
        leftDown = new Vector3(0, 1,0);
        rightUp = new Vector3(-1, -1,0);
        rightDown = new Vector3(-1, 0, 0);
        Vector3[] inner_test = new Vector3[] { leftUp, leftDown, rightUp, rightDown };
        GameObject inner = null;
        // The first MeshCollider found on the object or its children defines the footprint; a
        // BoxCollider is used only when no MeshCollider is found.
        MeshCollider mesh_collider_ = parentObject.transform.GetComponentInChildren<MeshCollider>();
        if (null != mesh_collider_) {
            inner = mesh_collider_.gameObject;
        }
        if (null == inner) {
            BoxCollider box_collider = parentObject.transform.GetComponentInChildren<BoxCollider>();
            if (null != box_collider) {
                inner = box_collider.gameObject;
            }
        }
        // Without either collider the method returns false and leaves the earlier values in place.
        if (null != inner) {
            Vector3 center = inner.MeshBoundCenter();
            Vector3 extentsSize = inner.MeshBoundExtentsSize(parentObject);
            // The four corners use the parent's right and forward axes with the half-extents from
            // MeshBoundExtentsSize, in the same order as CombineData's rectangles, and are then
            // flattened to 2D.
            project_extern_position = new Vector3[4];
            project_extern_position[0] = Vector3.ProjectOnPlane((center+parentObject.transform.right*extentsSize.x + parentObject.transform.forward*extentsSize.z),Vector3.up);
            project_extern_position[1] = Vector3.ProjectOnPlane((center-parentObject.transform.right*extentsSize.x + parentObject.transform.forward*extentsSize.z),Vector3.up);
            project_extern_position[2] = Vector3.ProjectOnPlane((center-parentObject.transform.right*extentsSize.x - parentObject.transform.forward*extentsSize.z),Vector3.up);
            project_extern_position[3] = Vector3.ProjectOnPlane((center+parentObject.transform.right*extentsSize.x - parentObject.transform.forward*extentsSize.z),Vector3.up);
            project_extern_position[0] = MathfTool.IgnoreYAxis(project_extern_position[0]);
            project_extern_position[1] = MathfTool.IgnoreYAxis(project_extern_position[1]);
            project_extern_position[2] = MathfTool.IgnoreYAxis(project_extern_position[2]);
            project_extern_position[3] = MathfTool.IgnoreYAxis(project_extern_position[3]);
            project_center_position = Vector3.ProjectOnPlane(center,Vector3.up);
            project_center_position = MathfTool.IgnoreYAxis(project_center_position);
            // OrigionSizeOrCenterOrDirect sorts members by this area of the flattened corners.
            area = Triangulate.Area(project_extern_position);
            // size keeps all three extents, and its y becomes the combine's height.
            size = extentsSize;
            return true;
        }
        /*
         * 能组合的条件
         * 拥有mesh_collider或box_collider
         */
        return false;
    }
}
