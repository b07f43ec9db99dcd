/*
 * Pushes an entity out of walls, floors, windows and ceilings that its trigger overlaps. Start
 * records the nearest surfaces around the owning BaseTag. Entering one of them stores a push
 * direction, and each frame Update moves the entity's attached tree by moveSize per stored
 * direction. With autoDestroy, the last exit makes the colliders solid and removes the Rigidbody
 * and this component.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/***************************
 * 改变物体的位置
 * 
 * 物体已经转换过世界坐标
 * ************************/
public class WallTrigger : MonoBehaviour
{
	/// 是否需要自动消失
	/// 
	/// 需要第一次，消失的时候，矫正位置，排除误差
	public bool autoDestroy;

	/// <summary>
	/// Owning BaseTag, looked up on each surface entry; Update moves nothing until it is set.
	/// </summary>
	BaseTag tagEntity;

	/// key:碰撞的物体 value：移动的方向
	public Dictionary<Collider, Vector3> collDict = new Dictionary<Collider, Vector3>();

	/// <summary>
	/// Nearest surfaces found by the start-up rays; only these may store a push direction.
	/// </summary>
	private List<Collider> hitArround = new List<Collider>();

	/// <summary>
	/// Step per frame for each stored direction, in world units. Example: a wall whose up is
	/// (1,0,0) plus a floor move the entity by (0.01, 0.01, 0) per frame.
	/// </summary>
	private float moveSize = 0.01f;

	/// <summary>
	/// Rays start 0.1 units ahead of the entity along its forward and run 20 units along the six
	/// world axes. The horizontal rays take Wall and Window and skip the entity's own collider; the
	/// vertical rays take Floor, WindowFloor and Ceiling.
	/// </summary>
	void HitRayAround()
	{
		BaseTag baseTag = CoreUtility.FindInParents<BaseTag>(gameObject);
		if (null != baseTag)
		{
			Vector3 position = baseTag.gameObject.transform.position + baseTag.gameObject.transform.forward * 0.1f;
			Ray rayLeft = new Ray(position, Vector3.left);
			Ray rayRight = new Ray(position, Vector3.right);
			Ray rayUp = new Ray(position, Vector3.up);
			Ray rayDown = new Ray(position, Vector3.down);
			Ray rayFront = new Ray(position, Vector3.forward);
			Ray rayBack = new Ray(position, Vector3.back);
			RaycastHit hit;

			hitArround.Clear();
			if (Physics.Raycast(rayLeft, out hit, 20f, 1 << LayerMask.NameToLayer("Wall") | 1 << LayerMask.NameToLayer("Window")))
			{
				if (baseTag.gameObject != hit.collider.gameObject)
				{
					hitArround.Add(hit.collider);
				}
			}
			if (Physics.Raycast(rayRight, out hit, 20f, 1 << LayerMask.NameToLayer("Wall") | 1 << LayerMask.NameToLayer("Window")))
			{
				if (baseTag.gameObject != hit.collider.gameObject)
				{
					hitArround.Add(hit.collider);
				}
			}
			if (Physics.Raycast(rayFront, out hit, 20f, 1 << LayerMask.NameToLayer("Wall") | 1 << LayerMask.NameToLayer("Window")))
			{
				if (baseTag.gameObject != hit.collider.gameObject)
				{
					hitArround.Add(hit.collider);
				}
			}
			if (Physics.Raycast(rayBack, out hit, 20f, 1 << LayerMask.NameToLayer("Wall") | 1 << LayerMask.NameToLayer("Window")))
			{
				if (baseTag.gameObject != hit.collider.gameObject)
				{
					hitArround.Add(hit.collider);
				}
			}
			if (Physics.Raycast(rayUp, out hit, 20f, 1 << LayerMask.NameToLayer("Floor") | 1 << LayerMask.NameToLayer("WindowFloor") | 1 << LayerMask.NameToLayer("Ceiling")))
			{
				hitArround.Add(hit.collider);
			}
			if (Physics.Raycast(rayDown, out hit, 20f, 1 << LayerMask.NameToLayer("Floor") | 1 << LayerMask.NameToLayer("WindowFloor") | 1 << LayerMask.NameToLayer("Ceiling")))
			{
				hitArround.Add(hit.collider);
			}
		}
	}

	void Start()
	{
		HitRayAround();
	}
	/**********************************************
	 * 找到碰撞物体的up向量，移动后的位置就是这个物体的位置方向上
	 * ********************************************/
	void OnTriggerEnter(Collider coll)
	{
		if (coll.gameObject.layer == LayerMask.NameToLayer("Wall")
		    || coll.gameObject.layer == LayerMask.NameToLayer("Floor")
		    || coll.gameObject.layer == LayerMask.NameToLayer("Ceiling")
		    || coll.gameObject.layer == LayerMask.NameToLayer("WindowFloor")
		    || coll.gameObject.layer == LayerMask.NameToLayer("Window"))
		{
			tagEntity = CoreUtility.FindInParents<BaseTag>(gameObject);
			if (null == tagEntity)
			{
				return;
			}
			// Walls and windows push along their own up, floors along world up and ceilings along
			// world down; re-entering overwrites the stored direction.
			if (hitArround.Contains(coll))
			{
				switch (LayerMask.LayerToName(coll.gameObject.layer))
				{
					case "Window":
					case "Wall":
						collDict[coll] = coll.gameObject.transform.up;
					break;
					case "WindowFloor":
					case "Floor":
						collDict[coll] = Vector3.up;
					break;
					case "Ceiling":
						collDict[coll] = Vector3.down;
					break;
				}
			}
		}
	}

	void OnTriggerExit(Collider coll)
	{
		if (collDict.ContainsKey(coll))
		{
			collDict.Remove(coll);
		}
		// With autoDestroy set, any exit that leaves the dictionary empty ends the correction,
		// even an exit from a collider that was never stored.
		if(autoDestroy && collDict.Count == 0)
		{
			if (gameObject.GetComponent<MeshCollider>())
			{
				// isTrigger is cleared before convex because Unity does not allow a non-convex
				// MeshCollider to be a trigger.
				gameObject.GetComponent<MeshCollider>().isTrigger = false;
				gameObject.GetComponent<MeshCollider>().convex = false;
			}
			if (gameObject.GetComponent<BoxCollider>())
			{
				gameObject.GetComponent<BoxCollider>().isTrigger = false;
			}
			Rigidbody rigidbody = gameObject.GetComponent<Rigidbody>();
			Destroy(rigidbody);
			Destroy(this);
		}
	}

	void Update()
	{
		if(collDict.Count == 0)
		{
			return;
		}
		if (null != tagEntity)
		{
			foreach (var pair in collDict)
			{
				// The entity and every tag reachable through attached lists move together, so
				// attached items keep their offsets.
				BaseTag baseTag = tagEntity;
				Queue<BaseTag> queue = new Queue<BaseTag>();
				queue.Enqueue(baseTag);
				while (queue.Count != 0)
				{
					baseTag = queue.Dequeue();
					baseTag.gameObject.transform.Translate(moveSize * pair.Value, Space.World);
					
					foreach(var temp in baseTag.attached)
					{
						BaseTag temp_tag = temp.GetComponent<BaseTag>();
						if(temp_tag!=null)
						{
							queue.Enqueue(temp_tag);
						}
					}
				}
				
				
				// For the selected entity, the transform controller is kept on it after each step.
				if(autoDestroy && null != Util.TranController && null != Util.SpecialEntity && tagEntity.gameObject == Util.SpecialEntity)
				{
					Util.TranController.transform.position = Util.SpecialEntity.transform.position;
				}
			}
		}
	}

}
