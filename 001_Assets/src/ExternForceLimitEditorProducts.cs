/*
 * Stops a placed product and everything attached to it from being dragged or turned into walls,
 * windows, doors and curtains, and puts it back where it started if it ends up on a different
 * floor area. On Start the parent BaseTag's colliders become kinematic triggers, the product's
 * size is measured, and its starting pose and the tag of the floor below it are saved in oriInfo.
 * OnTriggerEnter and OnTriggerExit maintain collDist, which maps each touching obstacle to its
 * outward normal and a contact distance. AfterMoveResult and AfterRotationResult use collDist to
 * snap the product against an obstacle and to slide a move along it. Each move or turn is passed
 * breadth-first down the BaseTag.attached chain. OnDestroy runs Recovery and then turns the
 * triggers back into solid colliders.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class ExternForceLimitEditorProducts : MonoBehaviour
{
	/// <summary>
	/// The nearest BaseTag up the hierarchy, set by AddForceForLimitExtent. Most methods bail out
	/// or skip their work when it is null, and arround_pos, arround_pos2 and TouchDistanceToPlane
	/// need it set.
	/// </summary>
	private BaseTag parentBaseTag;
	/// <summary>
	/// Size of the product along its right, up and forward axes, taken in Start from EntityTouchMe
	/// or from the mesh bounds. arround_pos2 and TouchDistanceToPlane read it, so they need Start
	/// to have run first.
	/// </summary>
	private Vector3 extents_size;
	private EntityTouchMe touchMe;
	//记录进入的碰撞体
	public Dictionary<Collider, KeyValuePair<Vector3, float>> collDist = new Dictionary<Collider, KeyValuePair<Vector3, float>> ();
	/// <summary>
	/// Scratch state for the breadth-first walks in AfterMoveResult and AfterRotationResult.
	/// AddForceForLimitExtent and Recovery declare their own locals with the same names instead.
	/// </summary>
	BaseTag p;
	Queue<BaseTag> q;
	/// <summary>
	/// Pose of the parent and the normalized floor tag under it, saved at Start. Recovery compares
	/// against it and restores it, and an empty startTag turns Recovery off.
	/// </summary>
	CombineInForce.OriInfo oriInfo;
	/// <summary>
	/// The Floor collider hit below the parent in Start. SameRayFloor requires the product to still
	/// stand on this same object.
	/// </summary>
	GameObject startRayFloorObject;
	
	void Start ()
	{
		// Runs first because it sets parentBaseTag, which the size fallback, the probe position
		// and the wall check below all read.
		AddForceForLimitExtent ();
		// Size comes from EntityTouchMe when present, otherwise from the mesh bounds of this
		// object relative to the parent. With neither, extents_size stays zero.
		touchMe = GetComponent<EntityTouchMe> ();
		if (null != touchMe) {
			extents_size = touchMe.Extents_Size ();
		} else {
			if (null == parentBaseTag) {
				parentBaseTag = CoreUtility.FindInParents<BaseTag> (this.gameObject);
			}
			if (null != parentBaseTag) {
				extents_size = UtilToolFunction.MeshBoundExtentsSize (this.gameObject, parentBaseTag.gameObject);
			}
		}
		// The probe starts 0.2 above the parent origin, or 0.2 in front of it for wall-hung items,
		// so the downward ray begins above the floor it should hit. If parentBaseTag is null the
		// probe stays at the world origin.
		Vector3 temp_pos = Vector3.zero;
		if (null != parentBaseTag) {
			if (parentBaseTag.tag == "OnWall") {
				temp_pos = parentBaseTag.transform.position + parentBaseTag.transform.forward * 0.2f;
			} else {
				temp_pos = parentBaseTag.transform.position + new Vector3 (0, 0.2f, 0);
			}
		}

		oriInfo = new CombineInForce.OriInfo ();
		// The four tags listed below all collapse to one value, so moving between those floors
		// never counts as a change of area. Any other floor keeps its own tag.
		Ray ray = new Ray (temp_pos, Vector3.down);
		RaycastHit hit;
		//#1逻辑上判断是否在客厅楼层内
		if (Physics.Raycast (ray, out hit, 3, 1 << LayerMask.NameToLayer ("Floor"))) {
			startRayFloorObject = hit.collider.gameObject;
			switch (hit.collider.gameObject.tag) {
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
		} else if (Physics.Raycast (ray, out hit, 3, 1 << LayerMask.NameToLayer ("Floor"))) {
			startRayFloorObject = hit.collider.gameObject;
			switch (startRayFloorObject.tag) {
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
		if (null != parentBaseTag) {
			oriInfo.pos = parentBaseTag.transform.position;
			oriInfo.rot = parentBaseTag.transform.eulerAngles;
		}

		//#2对于壁挂物的情况，再判断背面是否有墙体碰撞，没有碰撞就不做位置恢复
		if (null != parentBaseTag && parentBaseTag.tag == "OnWall") {
			// For wall-hung items, five points in the wall plane, pushed 1 unit out along forward,
			// each cast 2 units back. If any of them finds no wall, window, door, curtain or
			// door-controller layer, startTag is cleared and Recovery will never move the item.
			Vector3[] allC = arround_pos2 (1f, parentBaseTag.transform.forward, 1f);
			if (allC != null) {
				for (int i = 0; i < allC.Length; i++) {
					ray = new Ray (allC [i], -parentBaseTag.transform.forward);
					if (!Physics.Raycast (ray, out hit, 2, 1 << LayerMask.NameToLayer ("Wall") | 1 << LayerMask.NameToLayer ("Window") | 1 << LayerMask.NameToLayer ("Door") | 1 << LayerMask.NameToLayer ("Curtain") | 1 << LayerMask.NameToLayer ("DoorController"))) {
						oriInfo.startTag = string.Empty;
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Recovery runs while the colliders are still triggers. Afterwards both collider types are set
	/// to non-trigger and the mesh collider to non-convex, whatever they were before
	/// AddForceForLimitExtent changed them.
	/// </summary>
	void OnDestroy ()
	{
		Recovery ();
		if (gameObject.GetComponent<MeshCollider> ()) {
			((Collider)gameObject.GetComponent<MeshCollider> ()).isTrigger = false;
			gameObject.GetComponent<MeshCollider> ().convex = false;
		}
		if (gameObject.GetComponent<BoxCollider> ())
			((Collider)gameObject.GetComponent<BoxCollider> ()).isTrigger = false;
	}

	/// <summary>
	/// 增加碰撞器
	/// </summary>
	public void AddForceForLimitExtent ()
	{
		// Puts the parent and its attached chain on the SelectedEntity layer, then makes this
		// object's colliders triggers and gives it a kinematic, gravity-free Rigidbody. Unity only
		// sends trigger messages when one of the two colliders has a Rigidbody, so OnTriggerEnter
		// depends on this setup.
		parentBaseTag = CoreUtility.FindInParents<BaseTag> (this.gameObject);
        //松花主件不是产品的，没有父物体，就跳出
		if (null == parentBaseTag) {
			return;
		}
		BaseTag p = parentBaseTag;
		Queue<BaseTag> q = new Queue<BaseTag> ();
		q.Enqueue (p);
		// The counter caps the walk at 25 dequeued BaseTags, parent included, so a long or cyclic
		// attached chain cannot loop forever.
		int i = 0;
		while (q.Count != 0) {
			i++;
			if (i > 25) {
				break;
			}
			p = q.Dequeue ();
			CoreUtility.setGameObject_layer (p.gameObject.transform, LayerMask.NameToLayer ("SelectedEntity"), "Shadow");
			foreach (var o in p.attached) {
				BaseTag tmp = o.GetComponent<BaseTag> ();
				if (tmp != null) {
					q.Enqueue (tmp);
				}
			}
		}

		// Convex is set before isTrigger because Unity only supports triggers on convex mesh
		// colliders.
		if (gameObject.GetComponent<MeshCollider> ()) {
			gameObject.GetComponent<MeshCollider> ().convex = true;
			((Collider)gameObject.GetComponent<MeshCollider> ()).isTrigger = true;
		}
		if (gameObject.GetComponent<BoxCollider> ()) {
			((Collider)gameObject.GetComponent<BoxCollider> ()).isTrigger = true;
		}

		if (null == gameObject.GetComponent<Rigidbody> ()) {
			Rigidbody tmpRig = gameObject.AddComponent<Rigidbody> ();
			tmpRig.useGravity = false;
			tmpRig.isKinematic = true;
		} else {
			Rigidbody tmpRig = gameObject.GetComponent<Rigidbody> ();
			tmpRig.useGravity = false;
			tmpRig.isKinematic = true;
		}
	}

	/// <summary>
	/// Only products tagged OnFloor, InFloor, OnCeiling or OnWindowFloor record contacts. Wall,
	/// window and desk items ignore triggers, so their collDist stays empty.
	/// </summary>
	void OnTriggerEnter (Collider coll)
	{
		if (null == parentBaseTag) {
			return;
		}
		switch (parentBaseTag.tag) {
		case "OnFloor":
		case "InFloor":
		case "OnCeiling":
		case "OnWindowFloor":
			if (coll.gameObject.layer == LayerMask.NameToLayer ("Wall")) {
				// Wall colliders with either of these two names are skipped entirely.
				if (coll.name == "qiang" || coll.name == "QIANG") {
					break;
				}
				// Takes the wall normal at the parent and five probe points: the parent origin
				// plus four bound corners pushed 0.3 along the normal. If every point lies on the
				// normal's side of the wall's bounds center, the contact is recorded at once.
				// Otherwise it is recorded only if some point, raised 0.2, casts back along
				// -normal and hits this exact wall.
				Vector3 right_normal = UtilToolFunction.WallNormalDirector (coll, parentBaseTag.transform.position);
				Vector3[] allC = arround_pos (1f, right_normal, 0.3f);
				if (allC == null) {
					return;
				}
				bool bIn = SameSide (allC, coll, right_normal);
				if (bIn) {
					float dist_ = TouchDistanceToPlane (right_normal);
					// The indexer overwrites an existing entry, so re-entering the same collider
					// just refreshes its normal and distance.
					collDist [coll] = new KeyValuePair<Vector3, float> (right_normal, Mathf.Abs (dist_));		
				} else {
					for (int i = 0; i < allC.Length; i++) {
						RaycastHit hit = UtilToolFunction.RayCastFromDirection (allC [i] + new Vector3 (0, 0.2f, 0), -right_normal);
						if (null == hit.collider) {
							continue;
						}
						if (hit.collider != coll) {
							continue;
						}
						float dist_ = TouchDistanceToPlane (right_normal);
						collDist [coll] = new KeyValuePair<Vector3, float> (right_normal, Mathf.Abs (dist_));
						break;
					}
				}

			} else if (coll.gameObject.layer == LayerMask.NameToLayer ("Window")
				|| coll.gameObject.layer == LayerMask.NameToLayer ("DoorController")
				|| coll.gameObject.layer == LayerMask.NameToLayer ("Door")
				|| coll.gameObject.layer == LayerMask.NameToLayer ("Curtain")) {
				if (coll.name == "qiang" || coll.name == "QIANG") {
					return;
				}

                // For windows, doors, curtains and door controllers, the normal and contact point
                // come from WallOrWindowForwardDirect. A zero normal means it found nothing, and
                // the code falls back to the wall normal and its own probe.
                KeyValuePair<Vector3, Vector3> nomal_point_pair = UtilToolFunction.WallOrWindowForwardDirect(coll, parentBaseTag.gameObject.transform.position + new Vector3(0, 0.2f, 0));
				if (nomal_point_pair.Key == Vector3.zero) {
					Vector3 wall_normal = UtilToolFunction.WallNormalDirector (coll, parentBaseTag.transform.position + new Vector3 (0, 0.1f, 0));
					if (wall_normal == Vector3.zero) {
						return;
					}
					Vector3[] allC = arround_pos (1f, wall_normal, 0.3f);
					if (allC == null) {
						return;
					}
					// -1 marks "no hit yet". The loop keeps the hit whose XZ distance to this
					// object is smallest, and if no probe ray hits the collider within 4 units the
					// contact is dropped.
					float min_dist = -1f;
					Vector3 hit_point = Vector3.zero;
					for (int i = 0; i < allC.Length; i++) {
						RaycastHit hit;
						if (coll.Raycast (new Ray (allC [i] + new Vector3 (0f, 0.1f, 0f), -wall_normal), out hit, 4)) {
							float dist_ = Vector3.Distance (new Vector3 (hit.point.x, 0, hit.point.z),
								new Vector3 (gameObject.transform.position.x, 0, gameObject.transform.position.z));
							if (min_dist == -1) {
								min_dist = dist_;
								hit_point = hit.point;
							} else {
								if (dist_ < min_dist) {
									min_dist = dist_;
									hit_point = hit.point;
								}
							}
						}
					}
					if (min_dist == -1) {
						return;
					}
					nomal_point_pair = new KeyValuePair<Vector3, Vector3> (wall_normal, hit_point);
				}
			
				// dist is the product's reach toward the plane. The contact is ignored when the
				// contact point is more than dist + 0.2 away horizontally: with dist 0.5, a point
				// 0.8 away is skipped since 0.8 > 0.7.
				float dist = TouchDistanceToPlane (nomal_point_pair.Key);
                //当前物体距离墙面的距离
                float distanceItemToWall= Vector3.Distance(new Vector3(nomal_point_pair.Value.x, 0, nomal_point_pair.Value.z),
                    new Vector3(gameObject.transform.position.x, 0, gameObject.transform.position.z));
                //碰撞结果不考虑距离大于碰撞面范围的
                if (distanceItemToWall>dist+0.2f) {
                    return;
				}
			
				collDist [coll] = new KeyValuePair<Vector3, float> (nomal_point_pair.Key, Mathf.Abs (dist));
			}
			break;
		case "OnWindow":
		case "OnWall":
			break;
		case "OnDesk":
			break;
		}
	}

    /// <summary>
    /// 点缀物的碰撞范围点集合
    /// </summary>
    /// <returns>碰撞坐标集合</returns>
    /// <param name="percent">碰撞范围程度</param>
    /// <param name="normal">壁面法向</param>
    /// <param name="dist">人体厚度</param>
    public Vector3[] arround_pos (float percent, Vector3 normal, float dist = 0.3f)
	{
		// Returns five points: the parent origin unshifted, then the four horizontal corners of
		// this object's bounds (center ± right·size.x ± forward·size.z, scaled by percent), each
		// pushed dist along normal. The size is measured afresh on every call, unlike in
		// arround_pos2.
		Vector3 center = UtilToolFunction.MeshBoundCenter (this.gameObject, null);
		Vector3 size = UtilToolFunction.MeshBoundExtentsSize (this.gameObject, parentBaseTag.gameObject);
		Vector3[] all_pos = new Vector3[5] {
			parentBaseTag.transform.position,
			center + parentBaseTag.transform.right * size.x * percent + parentBaseTag.transform.forward * size.z * percent + normal * dist,
			center - parentBaseTag.transform.right * size.x * percent + parentBaseTag.transform.forward * size.z * percent + normal * dist,
			center - parentBaseTag.transform.right * size.x * percent - parentBaseTag.transform.forward * size.z * percent + normal * dist,
			center + parentBaseTag.transform.right * size.x * percent - parentBaseTag.transform.forward * size.z * percent + normal * dist
		};
		return all_pos;
	}
    /// <summary>
    /// 没有墙壁存在时的平面碰撞范围点集合
    /// </summary>
    /// <returns>碰撞坐标集合</returns>
    public Vector3[] arround_pos2 (float percent, Vector3 normal, float dist = 0.3f)
	{
		// Same five-point pattern, but the corners span the right/up plane using the cached
		// extents_size. For a wall-hung item that plane is the wall face, so with normal = forward
		// and dist = 1 the corners sit 1 unit in front of the item.
		Vector3 center = UtilToolFunction.MeshBoundCenter (this.gameObject, null);
		Vector3[] all_pos = new Vector3[5] {
			parentBaseTag.transform.position,
			center + parentBaseTag.transform.right * extents_size.x * percent + parentBaseTag.transform.up * extents_size.y * percent + normal * dist,
			center - parentBaseTag.transform.right * extents_size.x * percent + parentBaseTag.transform.up * extents_size.y * percent + normal * dist,
			center - parentBaseTag.transform.right * extents_size.x * percent - parentBaseTag.transform.up * extents_size.y * percent + normal * dist,
			center + parentBaseTag.transform.right * extents_size.x * percent - parentBaseTag.transform.up * extents_size.y * percent + normal * dist
		};
		return all_pos;
	}

	/// <summary>
	/// Projects each point's offset from the collider's bounds center onto normal and returns false
	/// as soon as one points against normal. An empty array counts as same side, and so does a
	/// point with zero projection, since it normalizes to zero and gives dot 0.
	/// </summary>
	public bool SameSide (Vector3[] allPos, Collider coll, Vector3 normal)
	{
		for (int i = 0; i < allPos.Length; i++) {
			float dot = Vector3.Dot (Vector3.Project (allPos [i] - coll.bounds.center, normal).normalized, normal);
			if (dot < 0) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Casts 3 units down from 0.2 above trans, testing the current position of trans. It is true
	/// only when the first Floor collider hit is startRayFloorObject.
	/// </summary>
	private bool SameRayFloor (Transform trans, Vector3 offset_move)
	{
		Ray ray = new Ray (trans.transform.position + new Vector3 (0, 0.2f, 0), Vector3.down);
		RaycastHit hit;
		//#1逻辑上判断是否在客厅楼层内
		if (Physics.Raycast (ray, out hit, 3, 1 << LayerMask.NameToLayer ("Floor"))
			&& startRayFloorObject == hit.collider.gameObject) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// 位置恢复
	/// </summary>
	void Recovery ()
	{
		// Nothing happens when Start cleared startTag, or when parentBaseTag is null, since the
		// probe then stays at zero.
		if (String.IsNullOrEmpty (oriInfo.startTag)) {
			return;
		}
		RaycastHit hit;
		string now_tag = string.Empty;

		Vector3 temp_pos = Vector3.zero;
		if (null != parentBaseTag) {
			if (parentBaseTag.tag == "OnWall") {
				temp_pos = parentBaseTag.transform.position + parentBaseTag.transform.forward * 0.2f;
			} else {
				temp_pos = parentBaseTag.transform.position + new Vector3 (0, 0.2f, 0);
			}
		}

		if (temp_pos == Vector3.zero) {
			return;
		}
		// The floor ray here reaches 8 units against 3 in Start. If it hits nothing, now_tag stays
		// empty and differs from any saved tag, so the item is sent back.
		Ray ray = new Ray (temp_pos, Vector3.down);
		//#1逻辑上判断是否在客厅楼层内，保证依附物会被移动
		if (Physics.Raycast (ray, out hit, 8, 1 << LayerMask.NameToLayer ("Floor"))) {
			switch (hit.collider.gameObject.tag) {
			case "客厅":
			case "餐厅":
			case "InFloor":
			case "入户花园":
				now_tag = "客厅";
				break;
			default:
				now_tag = hit.collider.gameObject.tag;
				break;
			}
		}
		//#1不在客厅楼层就存在不满足客厅的要求
		if (now_tag != oriInfo.startTag) {
            //原始坐标转换为场景坐标，保证依附转换的线性
            Vector3 offsetMove = oriInfo.pos - parentBaseTag.transform.position; 
			// Offsets are taken before the parent is reset and then added to each attached
			// BaseTag, so attached items shift and turn by the same amounts. The parent is skipped
			// in the walk because it was set directly. Euler differences can wrap: 10 − 350 =
			// −340, which is the same turn as +20.
			Vector3 offsetRot = oriInfo.rot - parentBaseTag.transform.eulerAngles;
            //保证静态碰撞得到刷新
			parentBaseTag.transform.position = oriInfo.pos;
			parentBaseTag.transform.eulerAngles = oriInfo.rot;
			//进行连带依附
			BaseTag p = parentBaseTag;
			Queue<BaseTag> q = new Queue<BaseTag> ();
			q.Enqueue (p);
			int i = 0;
			while (q.Count != 0) {
				i++;
				if(i > 25){
					break;
				}
				p = q.Dequeue ();
				if(p != parentBaseTag){
					p.gameObject.transform.localPosition += offsetMove;
					p.gameObject.transform.eulerAngles += offsetRot;
				}
				foreach (var o in p.attached) {
					if (null == o) {
						Debug.LogError ("drag GameObject have destroy!!!");
						continue;
					}
					BaseTag tmp = o.GetComponent<BaseTag> ();
					if (tmp != null) {
						q.Enqueue (tmp);
					}
				}
			}
		}else if (parentBaseTag.tag == "OnWall") {
			//#2对于壁挂物的情况，再判断背面是否有碰撞，可能操作已经脱离墙面了，有碰撞就直接回到初始位置
			Vector3[] allC = arround_pos2 (1f, parentBaseTag.transform.forward, 1f);
			if (allC != null) {
				for (int i = 0; i < allC.Length; i++) {
					ray = new Ray (allC [i], -parentBaseTag.transform.forward);
					if (Physics.Raycast (ray, out hit, 2, 1 << LayerMask.NameToLayer ("Ceiling"))) {
						Vector3 offsetMove = oriInfo.pos - parentBaseTag.transform.position;
						Vector3 offsetRot = oriInfo.rot - parentBaseTag.transform.eulerAngles;
						parentBaseTag.transform.position = oriInfo.pos;
						parentBaseTag.transform.eulerAngles = oriInfo.rot;
						BaseTag p = parentBaseTag;
						Queue<BaseTag> q = new Queue<BaseTag> ();
						q.Enqueue (p);
						int j = 0;
						while (q.Count != 0) {
							j++;
							if(j > 25){
								break;
							}
							p = q.Dequeue ();
							if(p != parentBaseTag){
								p.gameObject.transform.localPosition += offsetMove;
								p.gameObject.transform.eulerAngles += offsetRot;
							}
							foreach (var o in p.attached) {
								if (null == o) {
									Debug.LogError ("drag GameObject have destroy!!!");
									continue;
								}
								BaseTag tmp = o.GetComponent<BaseTag> ();
								if (tmp != null) {
									q.Enqueue (tmp);
								}
							}
						}
						break;
					} else if (!Physics.Raycast (ray, out hit, 2, 1 << LayerMask.NameToLayer ("Wall")
					                             | 1 << LayerMask.NameToLayer ("Window")
					                             | 1 << LayerMask.NameToLayer ("Door")
					                             | 1 << LayerMask.NameToLayer ("Curtain")
					                             | 1 << LayerMask.NameToLayer ("DoorController"))) {
						Vector3 offsetMove = oriInfo.pos - parentBaseTag.transform.position;
						Vector3 offsetRot = oriInfo.rot - parentBaseTag.transform.eulerAngles;
						parentBaseTag.transform.position = oriInfo.pos;
						parentBaseTag.transform.eulerAngles = oriInfo.rot;
						BaseTag p = parentBaseTag;
						Queue<BaseTag> q = new Queue<BaseTag> ();
						q.Enqueue (p);
						int j = 0;
						while (q.Count != 0) {
							j++;
							if(j > 25){
								break;
							}
							p = q.Dequeue ();
							if(p != parentBaseTag){
								p.gameObject.transform.localPosition += offsetMove;
								p.gameObject.transform.eulerAngles += offsetRot;
							}
							foreach (var o in p.attached) {
								if (null == o) {
									Debug.LogError ("drag GameObject have destroy!!!");
									continue;
								}
								BaseTag tmp = o.GetComponent<BaseTag> ();
								if (tmp != null) {
									q.Enqueue (tmp);
								}
							}
						}
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// For foward cast, start trigger wall or window
	/// </summary>
	void StartTriggerWallOrWindow (Vector3 rayPos, Vector3 wall_or_window_forward, float distance)
	{
		// Both tag branches do the same thing. The parent is dequeued first, placed distance along
		// the normalized forward from rayPos and lowered 0.2, and the offset it moved is then
		// added to each attached BaseTag. This walk has no 25-item counter.
		Vector3 offsetMove = Vector3.zero;
		BaseTag p = parentBaseTag;
		Queue<BaseTag> q = new Queue<BaseTag> ();
		q.Enqueue (p);
		switch (parentBaseTag.gameObject.tag) {
		case "OnWindow":
		case "OnWall":
			while (q.Count != 0) {
				p = q.Dequeue ();
				if (p.gameObject == parentBaseTag.gameObject) {
					Vector3 oriPos = parentBaseTag.transform.position;
					parentBaseTag.transform.position = rayPos + wall_or_window_forward.normalized * distance - new Vector3 (0, 0.2f, 0);
					offsetMove = parentBaseTag.transform.position - oriPos;
				} else {
					p.gameObject.transform.position += offsetMove;
				}
				foreach (var o in p.attached) {
					BaseTag tmp = o.GetComponent<BaseTag> ();
					if (tmp != null) {
						q.Enqueue (tmp);
					}
				}
			}
			break;
		default:
			while (q.Count != 0) {
				p = q.Dequeue ();
				if (p.gameObject == parentBaseTag.gameObject) {
					Vector3 oriPos = parentBaseTag.transform.position;
					parentBaseTag.transform.position = rayPos + wall_or_window_forward.normalized * distance - new Vector3 (0, 0.2f, 0);
					offsetMove = parentBaseTag.transform.position - oriPos;
				} else {
					p.gameObject.transform.position += offsetMove;
				}
				foreach (var o in p.attached) {
					BaseTag tmp = o.GetComponent<BaseTag> ();
					if (tmp != null) {
						q.Enqueue (tmp);
					}
				}
			}
			break;
		}
	}

	/// <summary>
	/// Dropping the contact means later moves are no longer constrained by that collider.
	/// </summary>
	void OnTriggerExit (Collider coll)
	{
		if (collDist.ContainsKey (coll)) {
			collDist.Remove (coll);
		}
	}

	//根据位置移动陈设
	public Vector3 AfterMoveResult (Vector3 offset_move)
	{
		// Applies a drag offset to the parent and its attached chain and returns the offset
		// actually applied, or zero when the input is zero or there is no parent. The Rigidbody
		// check re-runs AddForceForLimitExtent if the trigger setup is missing.
		if (offset_move == Vector3.zero) {
			return Vector3.zero;
		}
		if (null == parentBaseTag) {
			return Vector3.zero;
		}
		if (null == this.gameObject.GetComponent<Rigidbody> ()) {
			AddForceForLimitExtent ();
		}
		if (collDist.Count != 0) {
			int i = 0;
			foreach (var o in collDist) {
				// Normals point from the obstacle toward the product, so a positive dot means the
				// move leaves it and the contact is ignored. The test uses offset_move as already
				// projected by earlier contacts, so the order of entries matters.
				if (0 < Vector3.Dot (offset_move.normalized, o.Value.Key)) {
					continue;
				}
				// Casts from 0.2 above the parent along -normal. Only if its first hit is this
				// same collider is the parent snapped to hit.point + normal·distance, with the 0.2
				// lift taken back off so a horizontal ray leaves the height unchanged.
				RaycastHit hit = UtilToolFunction.RayCastFromDirection (
					                 parentBaseTag.gameObject.transform.position
					+ new Vector3 (0, 0.2f, 0), -o.Value.Key); //防止地面碰撞
				if (hit.collider == o.Key) {
					Vector3 offsetMove = Vector3.zero;
					p = parentBaseTag;
					q = new Queue<BaseTag> ();
					q.Enqueue (p);
					switch (parentBaseTag.gameObject.tag) {
					case "OnWindow":
					case "OnWall":
						i = 0;
						while (q.Count != 0) {
							i++;
							if(i > 25){
								break;
							}
							p = q.Dequeue ();
							if (p.gameObject == parentBaseTag.gameObject) {
								Vector3 oriPos = parentBaseTag.transform.position;
								parentBaseTag.transform.position = hit.point + o.Value.Key * o.Value.Value - new Vector3 (0, 0.2f, 0);
								offsetMove = parentBaseTag.transform.position - oriPos;
							} else {
								p.gameObject.transform.position += offsetMove;
							}
							foreach (var child in p.attached) {
								BaseTag tmp = child.GetComponent<BaseTag> ();
								if (tmp != null) {
									q.Enqueue (tmp);
								}
							}
						}
						break;
					default:
						i = 0;
						while (q.Count != 0) {
							i++;
							if(i > 25){
								break;
							}
							p = q.Dequeue ();
							if (p.gameObject == parentBaseTag.gameObject) {
								Vector3 parent_pos = parentBaseTag.transform.position;
					            // For floor-type tags the snap is cancelled when SameRayFloor
					            // fails. The break leaves the walk before the parent or any
					            // attached item moves.
					            Vector3 hit_pos = hit.point + o.Value.Key * o.Value.Value - new Vector3(0, 0.2f, 0);
					            offsetMove = hit_pos - parent_pos;
	                            if (!SameRayFloor(parentBaseTag.transform, offsetMove)) {
	                                break;
	                            }
	                            parentBaseTag.transform.position = hit_pos;
							} else {
								p.gameObject.transform.position += offsetMove;
							}
							foreach (var child in p.attached) {
								BaseTag tmp = child.GetComponent<BaseTag> ();
								if (tmp != null) {
									q.Enqueue (tmp);
								}
							}
						}
						break;
					}
				}

				//x-z平面，绕y轴旋转90度
				Quaternion qpy = Quaternion.Euler (0, 90, 0);
				//双y轴。左乘相当于世界绕y轴，右乘相当于自身绕y轴，因为对于x–z项，y轴方向没有旋转分量，所以先左乘，再右乘
				Vector3 temp_Normal = qpy * o.Value.Key;
				offset_move = Vector3.Project (offset_move, temp_Normal);
			}
		}
		//移动
		p = parentBaseTag;
		// This walk has no counter. It adds the possibly reduced offset to the localPosition of
		// the parent and each attached BaseTag, logging and skipping destroyed entries.
		q = new Queue<BaseTag> ();
		q.Enqueue (p);
		while (q.Count != 0) {
			p = q.Dequeue ();
			p.gameObject.transform.localPosition += offset_move;
			foreach (var o in p.attached) {
				if (null == o) {
					Debug.LogError ("drag GameObject have destroy!!!");
					continue;
				}
				BaseTag tmp = o.GetComponent<BaseTag> ();
				if (tmp != null) {
					q.Enqueue (tmp);
				}
			}
		}
		return offset_move;
	}

	/// <summary>
	/// Turns the parent and its attached chain by offset_angle, then re-snaps against each recorded
	/// contact, because a turn changes the product's reach toward each plane.
	/// </summary>
	public void AfterRotationResult (float offset_angle)
	{
		if (null == parentBaseTag) {
			return;
		}
		if (null == gameObject.GetComponent<Rigidbody> ()) {
			AddForceForLimitExtent ();
		}
		//旋转相应
		p = parentBaseTag;
		q = new Queue<BaseTag> ();
		q.Enqueue (p);
		switch (parentBaseTag.gameObject.tag) {
		case "OnWindow":
		case "OnWall":
			while (q.Count != 0) {
				p = q.Dequeue ();
				if (p.gameObject == parentBaseTag.gameObject) {
					// Wall and window items turn about their own forward axis: the parent's local
					// Z angle drops by offset_angle, and attached items orbit the parent about
					// -forward by the same amount. The new angle is broadcast through
					// UtilGlobalEvent when the singleton exists.
					p.gameObject.transform.localEulerAngles = new Vector3 (p.gameObject.transform.localEulerAngles.x,
						p.gameObject.transform.localEulerAngles.y,
						p.gameObject.transform.localEulerAngles.z - offset_angle);
					if(TSingletonX<UtilGlobalEvent>.Me != null){
						TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(
						(int)UtilGlobalEvent.IntWhat.TurnBlinds_RealTimeSetAngle,
							parentBaseTag.gameObject.transform.localEulerAngles.z);
					}
				} else {
					p.gameObject.transform.RotateAround (
						parentBaseTag.gameObject.transform.position,
						-parentBaseTag.gameObject.transform.forward, offset_angle); 
				}
				foreach (var o in p.attached) {
					BaseTag tmp = o.GetComponent<BaseTag> ();
					if (tmp != null) {
						q.Enqueue (tmp);
					}
				}
			}
			break;
		default:
			while (q.Count != 0) {
				p = q.Dequeue ();
				if (p.gameObject == parentBaseTag.gameObject) {
					// Other items turn about -up in world space, and attached items orbit the
					// parent about the same axis. The broadcast carries the local Y angle.
					p.gameObject.transform.Rotate (
					-parentBaseTag.gameObject.transform.up, offset_angle, Space.World); 
					if(TSingletonX<UtilGlobalEvent>.Me != null)
						TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(
						(int)UtilGlobalEvent.IntWhat.TurnBlinds_RealTimeSetAngle,
						parentBaseTag.gameObject.transform.localEulerAngles.y);
                } else {
                    p.gameObject.transform.RotateAround(
						parentBaseTag.gameObject.transform.position,
						-parentBaseTag.gameObject.transform.up, offset_angle);
				} 
				foreach (var o in p.attached) {
					BaseTag tmp = o.GetComponent<BaseTag> ();
					if (tmp != null) {
						q.Enqueue (tmp);
					}
				}
            }
            break;
        }
        //这一段是移动相应
        Dictionary<Collider, KeyValuePair<Vector3, float>> tmpDic = new Dictionary<Collider, KeyValuePair<Vector3, float>> (collDist);
		// collDist is copied because the loop writes back into it. Each contact still straight
		// behind the parent gets its distance recomputed for the new orientation, and the parent
		// is placed at hit.point + normal·new_dist, lowered 0.2, with attached items following.
		// Unlike AfterMoveResult, there is no SameRayFloor check and no direction filter.
		if (tmpDic.Count != 0) {
			foreach (var o in tmpDic) {
				//防止地面碰撞
				RaycastHit hit = UtilToolFunction.RayCastFromDirection (
					                 parentBaseTag.gameObject.transform.position
					+ new Vector3 (0, 0.2f, 0), -o.Value.Key);
				if (hit.collider != o.Key) {
					continue;
				}
				//根据射线方向计算底盘和顶盘转动时碰撞盒各个边的占比
				float new_dist = TouchDistanceToPlane (o.Value.Key);
				collDist [o.Key] = new KeyValuePair<Vector3, float> (o.Value.Key, new_dist);

				//移动
				Vector3 offsetMove = Vector3.zero;
				p = parentBaseTag;
				q = new Queue<BaseTag> ();
				q.Enqueue (p);
				switch (parentBaseTag.gameObject.tag) {
				case "OnWindow":
				case "OnWall":
					while (q.Count != 0) {
						p = q.Dequeue ();
						if (p.gameObject == parentBaseTag.gameObject) {
							Vector3 oriPos = parentBaseTag.transform.position;
							parentBaseTag.transform.position = hit.point + o.Value.Key * new_dist - new Vector3 (0, 0.2f, 0);
							offsetMove = parentBaseTag.transform.position - oriPos;
						} else {
							p.gameObject.transform.position += offsetMove;
						}
						foreach (var child in p.attached) {
							BaseTag tmp = child.GetComponent<BaseTag> ();
							if (tmp != null) {
								q.Enqueue (tmp);
							}
						}
					}
					break;
				default:
					while (q.Count != 0) {
						p = q.Dequeue ();
						if (p.gameObject == parentBaseTag.gameObject) {
							Vector3 oriPos = parentBaseTag.transform.position;
							parentBaseTag.transform.position = hit.point + o.Value.Key * new_dist - new Vector3 (0, 0.2f, 0);
							offsetMove = parentBaseTag.transform.position - oriPos;
						} else {
							p.gameObject.transform.position += offsetMove;
						}
						foreach (var child in p.attached) {
							BaseTag tmp = child.GetComponent<BaseTag> ();
							if (tmp != null) {
								q.Enqueue (tmp);
							}
						}
					}
					break;
				}
			}
		}
	}

	/// <summary>
	/// Reach of the product's X-Z footprint toward a plane with the given normal: z·cosθ + x·sinθ,
	/// where θ is the angle between the normal and whichever of ±forward it is closer to, written
	/// as √(x²+z²)·sin(θ + atan(z/x)). Exactly parallel or perpendicular normals return z or x
	/// directly. Example: x = z = 1 at θ = 45° gives √2·sin 90° ≈ 1.41, and at θ = 0 gives √2·sin
	/// 45° = 1 = z.
	/// </summary>
	public float TouchDistanceToPlane (Vector3 plane_normal)
	{
		float dot_angel = Vector3.Dot (plane_normal.normalized, parentBaseTag.transform.forward.normalized);
		if (dot_angel == 1 || dot_angel == -1) {
			return extents_size.z;
		} else if (dot_angel == 0) {
			return extents_size.x;
		}
		float proj_angel = Mathf.Atan (extents_size.z / extents_size.x);
		float normal_foward_angel = Vector3.Angle (plane_normal, dot_angel > 0 ? parentBaseTag.transform.forward : -parentBaseTag.transform.forward);
		float plane_line_angel = 180f / Mathf.PI * proj_angel + normal_foward_angel;
		return Mathf.Sqrt (extents_size.z * extents_size.z + extents_size.x * extents_size.x) * Mathf.Sin (Mathf.PI / 180f * plane_line_angel);
	}
}
