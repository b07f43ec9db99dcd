/*
 * Keeps a placed object, and the companion objects in combine_data.rep_objs, from passing through
 * walls, windows, doors and curtains while it is moved or rotated. Start turns the object into a
 * kinematic, gravity-free convex trigger and records its grouped floor tag and starting pose. The
 * trigger callbacks then maintain collDist, a map from each touched surface to its outward normal
 * and the object's reach toward it. AfterMoveResult and AfterRotationResult read that map to push
 * the object back against touched surfaces and to strip the part of a move that goes into them,
 * applying the same shift to each non-null companion. On destroy, if the object ends over a floor
 * whose grouped tag differs from the starting one, it returns to its start position, and then its
 * collider settings are undone.
 */
using System.Collections.Generic;
using UnityEngine;
using Effect;
public class CombineInForce : MonoBehaviour
{
    /// <summary>
    /// Supplies the size that TouchDistanceToPlane uses as extents and the rep_objs whose main
    /// asset objects move along with this one; when it is null, trigger contacts are ignored and no
    /// companions move.
    /// </summary>
    public CombineData combine_data;
    /// <summary>
    /// Floor object found under the object, or under the player, in Start; SameRayFloor compares
    /// later floor hits against it by identity, not by tag.
    /// </summary>
    private GameObject startRayFloorObject = null;
    private OriInfo oriInfo = null;
    private GameObject subObject = null;
    /// <summary>
    /// Maps each touched wall or opening collider to its outward normal and the distance from this
    /// object's pivot to the touching plane along that normal. OnTriggerEnter fills it,
    /// OnTriggerExit removes entries, and AfterMoveResult and AfterRotationResult read it.
    /// </summary>
    public Dictionary<Collider, KeyValuePair<Vector3, float>> collDist = new Dictionary<Collider, KeyValuePair<Vector3, float>>();
	// Use this for initialization
	void Start ()
	{
        // Must run first, because the convex trigger collider and the kinematic Rigidbody are what
        // make OnTriggerEnter and OnTriggerExit report contacts.
        AddForceForLimitExtent();
        oriInfo = new OriInfo();
        // The ray starts 0.2 above the pivot, so a floor at or just above pivot height is still
        // below the origin; it reaches 3 units down and tests only the Floor layer.
        Ray ray = new Ray(gameObject.transform.position + new Vector3(0, 0.2f, 0), Vector3.down);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, 3, 1 << LayerMask.NameToLayer("Floor")))
        {
            startRayFloorObject = hit.collider.gameObject;
            // Several floor tags are folded into one value, so moving between those areas counts
            // as staying in the same area; Recovery uses the same grouping.
            switch (startRayFloorObject.tag)
            {
                case "客厅":
                case "餐厅":
                case "InFloor":
                case "入户花园":
                    oriInfo.startTag = "客厅";
                    break;
                default:
                    oriInfo.startTag = startRayFloorObject.tag;
                    break;
            }
        }
        else
        {
            // Fallback when nothing lies under the object: the floor under the player root is used
            // instead. If both rays miss, startTag and startRayFloorObject both stay null.
            Ray player_ray = new Ray(Util.PlayerRoot.transform.position + new Vector3(0, 0.2f, 0), Vector3.down);
            if (Physics.Raycast(player_ray, out hit, 3, 1 << LayerMask.NameToLayer("Floor")))
            {
                startRayFloorObject = hit.collider.gameObject;
                switch (hit.collider.gameObject.tag)
                {
                    case "客厅":
                    case "餐厅":
                    case "InFloor":
                    case "入户花园":
                        oriInfo.startTag = "客厅";
                        break;
                    default:
                        oriInfo.startTag = hit.collider.gameObject.tag;
                        break;
                }
            }
        }
        // Captured once; Recovery moves the object back to this position.
        oriInfo.pos = gameObject.transform.position;
        oriInfo.rot = gameObject.transform.eulerAngles;

    }

    void OnDestroy()
    {
        // May move the object and its companions back to the start position before the collider
        // settings are reverted.
        Recovery();
        //设置碰撞体属性，否则对打           
        if (gameObject.GetComponent<MeshCollider>())
        {
            // Reverses the convex trigger setup made in AddForceForLimitExtent.
            gameObject.GetComponent<MeshCollider>().isTrigger = false;
            gameObject.GetComponent<MeshCollider>().convex = false;
        }
        if (gameObject.GetComponent<BoxCollider>())
        {
            gameObject.GetComponent<BoxCollider>().isTrigger = false;
        }

        // DestroyImmediate removes the collider within this call rather than at the end of the
        // frame.
        DestroyImmediate(gameObject.GetComponent<MeshCollider>());
    }
    /// <summary>
    /// 添加碰撞刚体
    /// </summary>
    public void AddForceForLimitExtent()
    {
        // Adds a new MeshCollider on every call; the move and rotate methods call this again only
        // when the Rigidbody is missing.
        gameObject.AddComponent<MeshCollider>();
        CoreUtility.setGameObject_layer(gameObject.transform, LayerMask.NameToLayer("SelectedEntity"), "Shadow");

        if (gameObject.GetComponent<MeshCollider>())
        {
            // Convex is set before isTrigger because Unity allows a MeshCollider to be a trigger
            // only when it is convex.
            gameObject.GetComponent<MeshCollider>().convex = true;
            gameObject.GetComponent<MeshCollider>().isTrigger = true;
        }
        if (gameObject.GetComponent<BoxCollider>())
        {
            gameObject.GetComponent<BoxCollider>().isTrigger = true;
        }            
        // The Rigidbody is kinematic and gravity-free in both branches, so physics never moves the
        // object; it only reports trigger contacts, and this script sets positions.
        if (null == gameObject.GetComponent<Rigidbody>())
        {
            Rigidbody rigidbody = gameObject.AddComponent<Rigidbody>();
            rigidbody.useGravity = false;
            rigidbody.isKinematic = true;
        }
        else
        {
            Rigidbody rigidbody = gameObject.GetComponent<Rigidbody>();
            rigidbody.useGravity = false;
            rigidbody.isKinematic = true;
        }
    }


    void OnTriggerEnter(Collider coll)
    {
        // Without combine_data there is no size for TouchDistanceToPlane, so the contact is not
        // recorded.
        if (combine_data == null) { return; }
        if (coll.gameObject.layer == LayerMask.NameToLayer("Wall"))
        {
            // Colliders named "qiang" or "QIANG" are never recorded, in either branch.
            if (coll.name == "qiang" || coll.name == "QIANG") { return; }
			// Samples the pivot and four corner points at 90% of the box size; if no MeshCollider
			// or BoxCollider is found under the object, the contact is dropped.
			Vector3 [] pos_array = arround_pos(gameObject,0.9F);
			if(null == pos_array)
			{
				return;
			}
			for(int s1=0;s1<pos_array.Length;s1++)
			{
				Vector3 arround_pos = pos_array[s1];
            
				// Casts from each sample point along the wall's negative up axis, treating the
				// wall's up as its outward normal. The first point whose ray hits this same wall
				// records the contact, and the loop stops.
				RaycastHit hit = UtilToolFunction.RayCastFromDirection(arround_pos + new Vector3(0,0.2F,0), -coll.gameObject.transform.up);
                if (null == hit.collider) { continue; }
				if(hit.collider != coll){continue;}
				float dis = TouchDistanceToPlane(coll.gameObject.transform.up);
				collDist[coll]  = new KeyValuePair<Vector3, float>(coll.gameObject.transform.up, Mathf.Abs(dis));
                break;
			}
        }
        else if (coll.gameObject.layer == LayerMask.NameToLayer("Window")
            || coll.gameObject.layer == LayerMask.NameToLayer("DoorController")
            || coll.gameObject.layer == LayerMask.NameToLayer("Door")
            || coll.gameObject.layer == LayerMask.NameToLayer("Curtain"))
        {
            if (coll.name == "qiang" || coll.name == "QIANG") { return; }
            // Key is the opening's facing direction and Value a point on it; a zero Key means no
            // direction was found, so the contact is ignored.
            KeyValuePair<Vector3, Vector3> tmp = UtilToolFunction.WallOrWindowForwardDirect(coll, gameObject.transform.position + new Vector3(0, 0.2F, 0));
            if (tmp.Key == Vector3.zero) return;
            float dis = TouchDistanceToPlane(tmp.Key);
            // Horizontal distance from the pivot to that point. The contact is kept only within
            // the object's reach plus 0.2; for example, a reach of 0.5 accepts distances up to
            // 0.7.
            float tmp_dis = Vector3.Distance(new Vector3(tmp.Value.x, 0, tmp.Value.z),
                new Vector3(gameObject.transform.position.x, 0, gameObject.transform.position.z));
            if (tmp_dis > dis + 0.2F) { return; }
            collDist[coll] = new KeyValuePair<Vector3, float>(tmp.Key, Mathf.Abs(dis));
        }
    }


    /// <summary>
    /// True only when the floor collider directly below trans is the same object recorded in Start;
    /// false on a miss or when Start found no floor.
    /// </summary>
    bool SameRayFloor(Transform trans, Vector3 offset_move)
    {
        Ray ray = new Ray(trans.transform.position + new Vector3(0, 0.2F, 0), Vector3.down);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, 3, 1 << LayerMask.NameToLayer("Floor")) && startRayFloorObject == hit.collider.gameObject)
        {
            return true;
        }
        return false;
    }

    private void Recovery()
    {
        RaycastHit hit;
        string curTag = string.Empty;
        Ray ray = new Ray(gameObject.transform.position + new Vector3(0, 0.2f, 0), Vector3.down);
        if (Physics.Raycast(ray, out hit, 3, 1 << LayerMask.NameToLayer("Floor")))
        {
            switch (hit.collider.gameObject.tag)
            {
                case "客厅":
                case "餐厅":
                case "InFloor":
                case "入户花园":
                    curTag = "客厅";
                    break;
                default:
                    curTag = hit.collider.gameObject.tag;
                    break;
            }
        }
        // Compares grouped tags, not floor objects, so a move to another floor object with the
        // same grouped tag is kept. When Start found no floor, startTag is null and never equals
        // curTag, so the object always returns to its start position.
        if (curTag != oriInfo.startTag)
        {
            // This world-space delta is added to each companion's localPosition.
            Vector3 backVect = oriInfo.pos - gameObject.transform.position;
            gameObject.transform.position = oriInfo.pos;

            if (combine_data != null)
            {
                for (int s1 = 0; s1 < combine_data.rep_objs.Count; s1++)
                {
                    if (null != combine_data.rep_objs[s1].P_MainAssetObject)
                    {
                        combine_data.rep_objs[s1].P_MainAssetObject.transform.localPosition += backVect;
                    }
                }
            }
        }
    }
    //触碰到了墙或门窗
    void StartTriggerWallOrWindow(Vector3 rayPos, Vector3 wall_or_window_forward, float distance)
    {
        Vector3 new_pos = Vector3.zero;
        Vector3 old_pos = gameObject.transform.position;
        // Subtracting 0.2 undoes the 0.2 added to ray origins, bringing a point at ray height back
        // to pivot height.
        gameObject.transform.position = rayPos + wall_or_window_forward.normalized * distance - new Vector3(0, 0.2F, 0);
        // Only the horizontal part of the jump is passed on to companions.
        new_pos = Vector3.ProjectOnPlane(gameObject.transform.position - old_pos, Vector3.up);

        //同一楼层，计算相对于父物体距离，往墙的法线方向移动该距离
        if (SameRayFloor(gameObject.transform, new_pos) && combine_data != null)
        {
            // The object itself has already moved even if the floor check fails; only the
            // companions depend on that check.
            for (int s1 = 0; s1 < combine_data.rep_objs.Count; s1++)
            {
                if (null != combine_data.rep_objs[s1].P_MainAssetObject)
                {
                    combine_data.rep_objs[s1].P_MainAssetObject.transform.position += new_pos;
                }
            }
        }
    }

    /// <summary>
    /// 计算周围的点坐标
    /// </summary>
    /// <param name="parentObject">计算点坐标的目标物体</param>
    /// <returns></returns>
    public Vector3 [] arround_pos(GameObject parentObject,float percent)
    {
        //获得指定目标物体的所有合到一个mesh中的物体中的其中的一个（不知道在哪合的）
		if( subObject == null)
		{
			// Looked up once and cached in subObject. GetComponentInChildren also checks
			// parentObject itself, and later calls reuse the cache whatever parentObject is
			// passed.
			MeshCollider mc = parentObject.transform.GetComponentInChildren<MeshCollider>();
			if(null != mc ) subObject = mc.gameObject;
			if(null == subObject)
			{
				BoxCollider bc = parentObject.transform.GetComponentInChildren<BoxCollider>();
				if(null != bc)subObject = bc.gameObject;
			}
		}
        //先求出正方体的xyz尺寸
        if (null != subObject)
        {
            Vector3 center = UtilToolFunction.MeshBoundCenter(subObject, null);
            Vector3 size = UtilToolFunction.MeshBoundExtentsSize(subObject,parentObject);
			Vector3[] pos_arry = new Vector3[5];
			// Index 0 is the pivot; 1 to 4 are the right-forward, left-forward, left-back and
			// right-back corners scaled by percent. For size (1, _, 0.5) and percent 0.9, corner 1
			// is the centre + 0.9·right + 0.45·forward.
			pos_arry[0] = parentObject.transform.position;
			pos_arry[1] = center + parentObject.transform.right * size.x * percent + parentObject.transform.forward * size.z * percent;
			pos_arry[2] = center - parentObject.transform.right * size.x * percent + parentObject.transform.forward * size.z * percent;
			pos_arry[3] = center - parentObject.transform.right * size.x * percent - parentObject.transform.forward * size.z * percent;
			pos_arry[4] = center + parentObject.transform.right * size.x * percent - parentObject.transform.forward * size.z * percent;
			return pos_arry;
        }
        // Null tells OnTriggerEnter that there is nothing to sample.
        return null;
    }

    void OnTriggerExit(Collider coll)
    {
        // Leaving a surface drops its entry, so that surface no longer constrains movement.
        if (collDist.ContainsKey(coll))
        {
            collDist.Remove(coll);
        }
    }
    //移动前预先处理
    public Vector3 AfterMoveResult(Vector3 offset_move)
    {
        // A zero move returns at once, before any snapping or contact correction.
        if (offset_move == Vector3.zero)
        {
            return Vector3.zero;
        }
        if (null == gameObject.GetComponent<Rigidbody>())
        {
            AddForceForLimitExtent();
        }
        if (collDist.Count != 0) //检测是否会碰撞到墙
        {
            foreach (KeyValuePair<Collider, KeyValuePair<Vector3, float>> item in collDist)
            {
               //判断是否触碰到墙壁
               if (0 >= Vector3.Dot(offset_move.normalized, item.Value.Key))
                {
                    // Only moves that point into a surface or run along it (dot ≤ 0 with the
                    // outward normal) are constrained. The ray along the inward normal checks that
                    // the surface is still directly behind the object.
                    RaycastHit hit = UtilToolFunction.RayCastFromDirection(gameObject.transform.position + new Vector3(0, 0.2F, 0), -item.Value.Key);
                    if (hit.collider == item.Key)
                    {
                        Vector3 pos = Vector3.zero;
                        Vector3 old_pos = gameObject.transform.position;
                       
                        // Places the pivot exactly its recorded reach from the hit point along the
                        // normal; this is applied only if the pivot is still over the start floor.
                        Vector3 new_pos = hit.point + item.Value.Key * item.Value.Value - new Vector3(0, 0.2F, 0);
                        pos = new_pos - old_pos;
                        if (SameRayFloor(gameObject.transform, pos))
                        {
                            gameObject.transform.position = new_pos;
                            if (combine_data != null)
                            {
                                for (int s1 = 0; s1 < combine_data.rep_objs.Count; s1++)
                                {
                                    if (null != combine_data.rep_objs[s1].P_MainAssetObject)
                                    {
                                        combine_data.rep_objs[s1].P_MainAssetObject.transform.position += pos;
                                    }
                                }
                            }
                        }
                    }
                    //垂直碰撞方向向量
                    Quaternion roomUpEuler_ = Quaternion.Euler(0, 90, 0);
                    // Rotating the normal 90° about Y gives the surface's horizontal tangent, and
                    // projecting onto it removes the part of the move going into the surface. For
                    // normal (1,0,0) the tangent is (0,0,-1), so a move of (-0.3,0,0.2) becomes
                    // (0,0,0.2). Projections stack, so two perpendicular walls that the move
                    // points into cancel it entirely.
                    Vector3 dirAfter = roomUpEuler_ * item.Value.Key;
                    offset_move = Vector3.Project(offset_move, dirAfter);//投影                    

                }
            }
        }
        // The object and its companions both move through localPosition; the returned value is the
        // adjusted move that was actually applied.
        gameObject.transform.localPosition += offset_move;
        if (combine_data != null)
        {
            for (int s1 = 0; s1 < combine_data.rep_objs.Count; s1++)
            {
                if (null != combine_data.rep_objs[s1].P_MainAssetObject)
                {
                    combine_data.rep_objs[s1].P_MainAssetObject.transform.localPosition += offset_move;
                }
            }
        }
        return offset_move;
    }
    //旋转后处理
    public void AfterRotationResult(float offset_angle)
    {
        if (null == gameObject.GetComponent<Rigidbody>())
        {
            AddForceForLimitExtent();
        }
        // Turns about the negated up axis in world space, so a positive offset_angle turns the
        // opposite way to a Rotate around up.
        gameObject.transform.Rotate(-gameObject.transform.up, offset_angle, Space.World);
		if (TSingletonX<UtilGlobalEvent>.Me!= null)
		{
			TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(UtilGlobalEvent.EventType.AdsorptionObjRotate, gameObject.transform.localEulerAngles.y);
		}

        if (combine_data != null)
        {
            for (int s1= 0; s1 < combine_data.rep_objs.Count; s1++)
            {
                if (null != combine_data.rep_objs[s1].P_MainAssetObject)
                {
                    // Companions orbit this object's pivot by the same angle, which keeps their
                    // arrangement.
                    combine_data.rep_objs[s1].P_MainAssetObject.transform.RotateAround(gameObject.transform.position, -gameObject.transform.up, offset_angle);
                }
            }
        }

        // Iterates over a copy because the loop writes into collDist, which would invalidate an
        // enumerator over collDist itself.
        Dictionary<Collider, KeyValuePair<Vector3, float>> tmp_dic = new Dictionary<Collider, KeyValuePair<Vector3, float>>(collDist);
        if (tmp_dic.Count != 0) //检测是否会碰撞到墙
        {
            foreach (KeyValuePair<Collider, KeyValuePair<Vector3, float>> item in tmp_dic)
            {
                RaycastHit hit = UtilToolFunction.RayCastFromDirection(gameObject.transform.position + new Vector3(0, 0.2F, 0), -item.Value.Key);
                if (hit.collider == item.Key)
                {
                    // Reach toward a surface changes with orientation, so it is recomputed and
                    // stored before the push-out. Unlike in AfterMoveResult, the push is applied
                    // without the same-floor check.
                    float dis = TouchDistanceToPlane(item.Value.Key);
                    collDist[item.Key] = new KeyValuePair<Vector3, float>(item.Value.Key, dis);

                    Vector3 pos = Vector3.zero;
                    Vector3 old_pos = gameObject.transform.position;
                    gameObject.transform.position = hit.point + item.Value.Key * dis - new Vector3(0, 0.2F, 0);
                    pos = gameObject.transform.position - old_pos;

                    if (combine_data != null)
                    {
                        for (int s1 = 0; s1 < combine_data.rep_objs.Count; s1++)
                        {
                            if (null != combine_data.rep_objs[s1].P_MainAssetObject)
                            {
                                combine_data.rep_objs[s1].P_MainAssetObject.transform.position += pos;
                            }
                        }
                    }
                }
            }
        }
    }
    //触碰物体到指定平面最大距离
    public float TouchDistanceToPlane(Vector3 plane_normal)
    {
        // For unit vectors the dot product is the cosine of the angle; exactly ±1 or 0 short-cuts
        // to size.z or size.x.
        float angle_diff = Vector3.Dot(plane_normal.normalized, gameObject.transform.forward.normalized);
        if (angle_diff == 1 || angle_diff == -1)
        {
            return combine_data.size.z;
        }
        else if (angle_diff == 0)
        {
            return combine_data.size.x;
        }
        //d_ad_b是x,c_ad_b是y,f_d_b是z//sphitA+sphiB=pi - sphitA 求出来是二分之pi + sphitA 在加上sphitB
        float atanV = Mathf.Atan(combine_data.size.z / combine_data.size.x);
        float angleRTB = Vector3.Angle(plane_normal, angle_diff > 0 ? gameObject.transform.forward : -gameObject.transform.forward);
        float sphitAB = (180 / Mathf.PI) * atanV + angleRTB;
        float sinSphitAB = Mathf.Sin(Mathf.PI / 180 * sphitAB);
        float faAB = Mathf.Sqrt(combine_data.size.z * combine_data.size.z + combine_data.size.x * combine_data.size.x);

        return faAB * sinSphitAB;
    }
    /// <summary>
    /// Start-of-placement record holding the grouped floor tag, world position and Euler angles.
    /// </summary>
    public class OriInfo
    {
        public string startTag;
        public Vector3 pos;
        public Vector3 rot;
    }
}
