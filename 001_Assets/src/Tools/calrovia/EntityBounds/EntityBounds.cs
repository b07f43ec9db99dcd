/*
 * Lets a selected entity be dragged and turned through a hidden physics proxy: a box collider
 * sized to the entity's renderers, whose pose is copied back onto the entity after each move.
 * Construction moves the entity onto the selection layer, adds line-drawing components and builds
 * the proxy. StartBoundsRay records where attached objects sit relative to the entity, and must
 * run first, because BoundsRayPlanePosByRayGameObject and BoundsRayRotationByTouchPad use those
 * records to carry attached objects along as they move or turn the proxy. StopBoundsRay clears the
 * hit tracking between drags. Attached objects are found by walking BaseTag.attached lists breadth
 * first, and CloseExtentSize or DestroyBounds put the layers back and remove the helpers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EntityBounds
{
	/// <summary>
	/// Proxy object that is moved and rotated in place of the entity; its BoxCollider matches the
	/// renderer bounds measured in CreateCheckCollider.
	/// </summary>
	private GameObject m_CheckCollider;
	private BaseTag TheSelectedParentBaseTag;
	private Transform parentObject;
	private Transform subObject;
	/// <summary>
	/// Parent tag captured when the proxy is built; BoundsPosByCurrentTag and the OnWall case of
	/// BoundsPosByTag read it.
	/// </summary>
	private string m_current_tag;
	private Bounds bounds;
	private bool isOnDesk;
	/// <summary>
	/// PrevOpe is called when a drag starts and AfterOpe when it stops.
	/// </summary>
	private EntityIllegal m_EntityIllegal;
	private bool isSelectTwoGreapThemMove;
	private bool is_move_ondesk_entity;
	/// <summary>
	/// Offsets of attached objects along the parent's right, up and forward axes, filled by
	/// StartBoundsRay and read after every move.
	/// </summary>
	Dictionary<GameObject, Vector3> attacted_project = new Dictionary<GameObject, Vector3>();
	/// <summary>
	/// Last object hit by the ray in OnDesk mode; links are rebuilt only when this changes.
	/// </summary>
	GameObject hitObject;
	static Dictionary<string, int> qu;
	static Dictionary<string, int> qv;

	/// <summary>
	/// Step between the current and previous ray hit points; m_OldHitInPoint equal to Vector3.zero
	/// means no previous hit.
	/// </summary>
	Vector3 m_OffsetInPlane = Vector3.zero;
	Vector3 m_OldHitInPoint = Vector3.zero;
	/// <summary>
	/// Order matters: the line helpers and layer change come first, then the proxy is built, and
	/// the BaseTag is cached before EntityIllegal receives this instance.
	/// </summary>
	public EntityBounds(Transform ptObject, Transform sbObject)
	{
		parentObject = ptObject;
		subObject = sbObject;
		ShowExtentSize();
		CreateCheckCollider(parentObject);
		TheSelectedParentBaseTag = parentObject.GetComponent<BaseTag>();
		isSelectTwoGreapThemMove = false;
		m_EntityIllegal = new EntityIllegal(parentObject.gameObject, this);
	}

	public GameObject CheckColliderGameObject
	{
		get
		{
			return m_CheckCollider;
		}
	}

	public Transform ParentObject
	{
		get
		{
			return parentObject;
		}
	}

	public bool IsSelectTwoGreapThemMove
	{
		get
		{
			return isSelectTwoGreapThemMove;
		}
		set
		{
			isSelectTwoGreapThemMove = value;
		}
	}

	public bool IsOnDesk
	{
		get
		{
			return isOnDesk;
		}
	}

	/// <summary>
	/// Components are added only when missing, so calling this again does not stack duplicate line
	/// drawers.
	/// </summary>
	public void ShowExtentSize()
	{
		if (null == parentObject || null == subObject)
		{
			return;
		}
		BaseTag m_BaseTag = parentObject.GetComponent<BaseTag>();
		if (null != m_BaseTag)
		{
			CoreUtility.setGameObject_layer(parentObject.transform, LayerMask.NameToLayer("SelectedEntity"), "Shadow");
			// Only entities whose typeName is 吊灯 also get a DrawVerticalLine.
			if (m_BaseTag.typeName == BaseTag.typeNameTag.吊灯)
			{
				DrawVerticalLine drawVerticalLine = subObject.GetComponent<DrawVerticalLine>();
				if (null == drawVerticalLine)
				{
					subObject.gameObject.AddComponent<DrawVerticalLine>();
				}
			}

			Draw3DLine draw3DLine = subObject.GetComponent<Draw3DLine>();
			if (null == draw3DLine)
			{
				subObject.gameObject.AddComponent<Draw3DLine>();
			}
		}
	}

	/// <summary>
	/// Puts the entity and everything reachable through attached back on the Entity layer, then
	/// removes the line helpers from subObject. The proxy is kept.
	/// </summary>
	public void CloseExtentSize()
	{
		BaseTag m_BaseTag = parentObject.GetComponent<BaseTag>();
		if (null == m_BaseTag) return;

		Queue<BaseTag> queue = new Queue<BaseTag>();
		queue.Enqueue(m_BaseTag);
		// count is decremented before each dequeue and the loop stops at zero, so at most 19
		// BaseTags are visited. The walk keeps no visited set, so this limit is also what ends it
		// if attached lists point back at each other.
		int count = 20;
		while (queue.Count != 0)
		{
			--count;
			if (count <= 0) break;
			m_BaseTag = queue.Dequeue();

			CoreUtility.setGameObject_layer(m_BaseTag.gameObject.transform, LayerMask.NameToLayer("Entity"), "Shadow");

			for (int i = 0; i < m_BaseTag.attached.Count; ++i)
			{
				GameObject go = m_BaseTag.attached[i];

				if (null == go) continue;

				BaseTag bt;
				bt = go.GetComponent<BaseTag>();
				if (bt != null) queue.Enqueue(bt);
			}
		}

		Draw3DLine draw3DLine = subObject.GetComponent<Draw3DLine>();
		if (null != draw3DLine)
		{
			GameObject.DestroyImmediate(draw3DLine);
		}

		DrawVerticalLine drawVerticalLine = subObject.GetComponent<DrawVerticalLine>();
		if (null != drawVerticalLine)
		{
			GameObject.DestroyImmediate(drawVerticalLine);
		}
	}

	/// <summary>
	/// Builds the proxy at most once, then gives it a Rigidbody and BoxCollider if missing and fits
	/// the collider to the parent's renderer bounds.
	/// </summary>
	void CreateCheckCollider(Transform parentObject)
	{
		if (null == parentObject)
		{
			return;
		}
		if (null == m_CheckCollider)
		{
			m_CheckCollider = new GameObject();
			m_CheckCollider.transform.position = Vector3.zero;
			m_CheckCollider.transform.rotation = Quaternion.identity;
			m_CheckCollider.transform.localScale = Vector3.one;
			m_CheckCollider.name = "m_CheckCollider";
		}

		if (null != m_CheckCollider)
		{
			m_CheckCollider.layer = LayerMask.NameToLayer("PlayerControll");
			Rigidbody rigidbody = m_CheckCollider.GetComponent<Rigidbody>();
			if (null == rigidbody)
			{
				// Rotation is frozen and gravity is off, so the proxy only turns or moves when
				// this class sets its transform.
				rigidbody = m_CheckCollider.AddComponent<Rigidbody>();
				rigidbody.mass = 100f;
				rigidbody.drag = 1f;
				rigidbody.angularDrag = 1f;
				rigidbody.freezeRotation = true;
				rigidbody.useGravity = false;
			}

			BoxCollider collider = m_CheckCollider.GetComponent<BoxCollider>();
			if (null == collider)
			{
				collider = m_CheckCollider.AddComponent<BoxCollider>();
				collider.center = new Vector3(0f, 0f, 0f);
				// Created at zero size; the real size is set below from the measured bounds.
				collider.size = new Vector3(0f, 0f, 0f);
			}
			// The pose is copied before measuring. Tb_GetFrameUpData measures with the parent at
			// the origin with no rotation, so its result is in the parent's own frame, which
			// matches the proxy now posed like the parent.
			m_CheckCollider.transform.position = parentObject.transform.position;
			m_CheckCollider.transform.rotation = parentObject.transform.rotation;
			bounds = Tb_GetFrameUpData(parentObject, true);

			if (null != collider)
			{
				collider.size = bounds.size;
				collider.center = bounds.center;
				m_current_tag = parentObject.tag;
				// Records whether the entity stands on another entity; IsOnDesk exposes this.
				if ("OnDesk" == m_current_tag)
				{
					isOnDesk = true;
				}
				else
				{
					isOnDesk = false;
				}
			}
		}
	}

	/// <summary>
	/// Same layer reset as CloseExtentSize but walks up to 99 BaseTags. It finds the line helpers
	/// under the parent rather than on subObject, and it also destroys the proxy, so this instance
	/// cannot be used afterwards.
	/// </summary>
	public void DestroyBounds()
	{
		if (null != parentObject)
		{
			BaseTag m_BaseTag = parentObject.GetComponent<BaseTag>();
			if (null == m_BaseTag) return;

			Queue<BaseTag> queue = new Queue<BaseTag>();
			queue.Enqueue(m_BaseTag);
			int count = 100;
			while (queue.Count != 0)
			{
				--count;
				if (count <= 0) break;
				m_BaseTag = queue.Dequeue();

				CoreUtility.setGameObject_layer(m_BaseTag.gameObject.transform, LayerMask.NameToLayer("Entity"), "Shadow");
				
				for (int i = 0; i < m_BaseTag.attached.Count; ++i)
				{
					GameObject go = m_BaseTag.attached[i];

					if (null == go) continue;

					BaseTag bt;
					bt = go.GetComponent<BaseTag>();
					if (bt != null) queue.Enqueue(bt);
				}
			}

			// GetComponentInChildren returns the first match in the parent or its children, so
			// only one of each helper is removed here.
			Draw3DLine draw3DLine = parentObject.GetComponentInChildren<Draw3DLine>();
			if (null != draw3DLine)
			{
				GameObject.DestroyImmediate(draw3DLine);
			}

			DrawVerticalLine drawVerticalLine = parentObject.GetComponentInChildren<DrawVerticalLine>();
			if (null != drawVerticalLine)
			{
				GameObject.DestroyImmediate(drawVerticalLine);
			}
		}
		if (null != m_CheckCollider)
		{
			GameObject.DestroyImmediate(m_CheckCollider);
		}
	}

	/// <summary>
	/// Measures the combined renderer box in the object's own frame by zeroing its position and
	/// rotation, reading world renderer bounds, then restoring the pose. Both return paths restore
	/// the pose first.
	/// </summary>
	Bounds Tb_GetFrameUpData(Transform frameUpObj, bool skipMeshWif4VertsOrLess = true)
	{
		Vector3 tmpPos = frameUpObj.position;
		Vector3 tmpRot = frameUpObj.rotation.eulerAngles;
		frameUpObj.position = Vector3.zero;
		frameUpObj.rotation = Quaternion.identity;

		MeshRenderer[] renders = frameUpObj.GetComponentsInChildren<MeshRenderer>();
		Dictionary<MeshRenderer, float> potentialShrinks = new Dictionary<MeshRenderer, float>();
		if (skipMeshWif4VertsOrLess)
		{
			List<MeshRenderer> renderTmpList = new List<MeshRenderer>();
			for (int i = 0; i < renders.Length; ++i)
			{
				// Quads of four vertices or fewer are dropped only when their name contains _YY or
				// _yy, or their shader name contains the listed string; other small meshes still
				// count.
				if (renders[i].transform.GetComponent<MeshFilter>().mesh.vertexCount <= 4)
				{
					if (renders[i].name.Contains("_YY") || renders[i].name.Contains("_yy"))
					{
						continue;
					}
					else if (null != renders[i].sharedMaterial && renders[i].sharedMaterial.shader.name.Contains("TbLightingStd_Transparent_1Pass"))
					{
						continue;
					}
				}

				renderTmpList.Add(renders[i]);
			}

			renders = renderTmpList.ToArray();
		}

		if (renders == null || renders.Length < 1)
		{
			frameUpObj.position = tmpPos;
			frameUpObj.rotation = Quaternion.Euler(tmpRot);
			// With no renderers left, the result is a unit box centred on the restored world
			// position rather than in the object's frame.
			return new Bounds(frameUpObj.position, Vector3.one);
		}

		// awv is the average of the renderer centres. Each centre lies inside the union box, so
		// starting from this point adds nothing beyond the corners: the result is the smallest
		// axis-aligned box around all renderer bounds.
		Vector3 awv = Vector3.zero;
		for (int j = 0; j < renders.Length; j++)
		{
			MeshRenderer render = renders[j];
			awv += render.bounds.center;
			// Only the keys of this dictionary are read below; the stored extents length is not
			// used.
			potentialShrinks.Add(render, render.bounds.extents.magnitude);
		}

		awv /= renders.Length;
		Bounds ele = new Bounds(awv, Vector3.zero);
		var enumerator = potentialShrinks.GetEnumerator();
		while (enumerator.MoveNext())
		{
			Vector3[] extremes = GetBoundingBoxExtremities(enumerator.Current.Key.bounds);
			for (int i = 0; i < extremes.Length; ++i)
			{
				ele.Encapsulate(extremes[i]);
			}
		}

		frameUpObj.position = tmpPos;
		frameUpObj.rotation = Quaternion.Euler(tmpRot);
		return ele;
	}

	/// <summary>
	/// Returns the eight corners: indices 0 to 3 on the -z face, 4 to 7 on the +z face, each face
	/// ordered top-left, top-right, bottom-right, bottom-left. For centre (0,0,0) and extents
	/// (1,2,3), index 0 is (-1,2,-3) and index 6 is (1,-2,3).
	/// </summary>
	Vector3[] GetBoundingBoxExtremities(Bounds bound)
	{
		Vector3[] extremes = new Vector3[8];
		extremes[0] = bound.center + new Vector3(-bound.extents.x, bound.extents.y, -bound.extents.z);
		extremes[1] = bound.center + new Vector3(bound.extents.x, bound.extents.y, -bound.extents.z);
		extremes[2] = bound.center + new Vector3(bound.extents.x, -bound.extents.y, -bound.extents.z);
		extremes[3] = bound.center + new Vector3(-bound.extents.x, -bound.extents.y, -bound.extents.z);

		extremes[4] = bound.center + new Vector3(-bound.extents.x, bound.extents.y, bound.extents.z);
		extremes[5] = bound.center + new Vector3(bound.extents.x, bound.extents.y, bound.extents.z);
		extremes[6] = bound.center + new Vector3(bound.extents.x, -bound.extents.y, bound.extents.z);
		extremes[7] = bound.center + new Vector3(-bound.extents.x, -bound.extents.y, bound.extents.z);

		return extremes;
	}

	/// <summary>
	/// Gives the point of the proxy's box that should touch a surface of the given kind.
	/// bounds.center is added as a world offset while the half-size steps use rotated axes. Example
	/// with the proxy at the origin, no rotation, centre (0,0.5,0) and size (1,1,2): the default
	/// case gives (0,0,0), the bottom face, and OnCeiling gives (0,1,0), the top face.
	/// </summary>
	public Vector3 BoundsPosByTag(string tag)
	{
		Vector3 vertex = m_CheckCollider.transform.position;

		switch (tag)
		{
			case "OnCeiling":
				vertex = m_CheckCollider.transform.position + (bounds.center + bounds.size.y / 2.0f * m_CheckCollider.transform.up);
				break;
			case "OnWall":
				// An entity that was not already on a wall or ceiling is anchored at the bottom
				// edge of its back face; otherwise only at the back face.
				if (m_current_tag != "OnWall" && m_current_tag != "OnCeiling")
				{
					vertex = m_CheckCollider.transform.position + (bounds.center - bounds.size.z / 2.0f * parentObject.transform.forward - bounds.size.y / 2.0f * m_CheckCollider.transform.up);
				}
				else
				{
					vertex = m_CheckCollider.transform.position + (bounds.center - bounds.size.z / 2.0f * parentObject.transform.forward);
				}
				break;
			default:
				vertex += bounds.center - bounds.size.y / 2.0f * m_CheckCollider.transform.up;
				break;
		}

		return vertex;
	}

	public Vector3 BoundsPosByCurrentTag()
	{
		return BoundsPosByTag(m_current_tag);
	}

	/// <summary>
	/// Picks wall, ceiling or floor placement from the hit object's layer, then moves the proxy so
	/// that its anchor point lands on pos.
	/// </summary>
	public void BoundsRaySpacePosByRayGameObject(GameObject rayObject, Vector3 pos, Vector3 direct)
	{
		int tLayer = rayObject.layer;
		string tag = string.Empty;
		if (tLayer == LayerMask.NameToLayer("Wall"))
		{
			tag = "OnWall";
		}
		else if (tLayer == LayerMask.NameToLayer("Ceiling"))
		{
			tag = "OnCeiling";
		}
		else
		{
			tag = "OnFloor";
		}

		Vector3 vertex = BoundsPosByTag(tag);

		// Shifts the proxy by pos minus the anchor. Proxy at (2,0,0) with anchor (2,-0.5,0) and
		// pos (5,1,5) ends at (5,1.5,5).
		vertex = m_CheckCollider.transform.position - vertex + pos;
		m_CheckCollider.transform.position = vertex;
		// Rotation is set after the move, so the anchor used above came from the previous
		// orientation. Wall hits face along direct; every other hit faces world +X.
		if (tag == "OnWall")
		{
			m_CheckCollider.transform.rotation = Quaternion.LookRotation(direct, Vector3.up);
		}
		else
		{
			m_CheckCollider.transform.rotation = Quaternion.LookRotation(Vector3.right, Vector3.up);
		}
	}

	/// <summary>
	/// Moves the proxy, the entity and its attached objects from one ray hit to the next, with
	/// behaviour chosen by the entity's tag.
	/// </summary>
	public void BoundsRayPlanePosByRayGameObject(GameObject rayObject, Vector3 pos, Vector3 direct)
	{
		// The first call after StopBoundsRay gives a zero step. A real hit exactly at the origin
		// is also read as no previous hit.
		if (m_OldHitInPoint == Vector3.zero)
		{
			m_OffsetInPlane = Vector3.zero;
		}
		else
		{
			m_OffsetInPlane = pos - m_OldHitInPoint;
		}

		m_OldHitInPoint = pos;

		if ("OnFloor" == parentObject.tag || "InFloor" == parentObject.tag || "OnCeiling" == parentObject.tag || "OnWindowFloor" == parentObject.tag)
		{
			// When the hit is not on the floor, the vertical part of the step is removed by
			// subtracting direct scaled by its length, with the sign taken from whether the hit
			// moved up or down.
			if (rayObject.layer != LayerMask.NameToLayer("Floor"))
			{
				Vector3 projectUp = Vector3.Project(m_OffsetInPlane, Vector3.up);
				int sign_x = Vector3.Dot(Vector3.up, projectUp) > 0 ? 1 : -1;

				m_OffsetInPlane -= sign_x * direct * projectUp.magnitude;
			}

			m_OffsetInPlane = Vector3.ProjectOnPlane(m_OffsetInPlane, Vector3.up);

			// Only steps shorter than about 0.316 units are applied. A step of (0.2,0,0.1) has
			// squared length 0.05 and moves the entity; a jump of (0.4,0,0) has 0.16 and is
			// ignored.
			if ((m_OffsetInPlane.sqrMagnitude > 0) && (m_OffsetInPlane.sqrMagnitude < 0.1f))
			{
				if (null != TheSelectedParentBaseTag)
				{
					m_CheckCollider.transform.position += m_OffsetInPlane;
					parentObject.transform.position = m_CheckCollider.transform.position;

					BaseTag bTag = TheSelectedParentBaseTag;

					Queue<BaseTag> queue = new Queue<BaseTag>();
					queue.Enqueue(bTag);

					while (queue.Count != 0)
					{
						bTag = queue.Dequeue();

						if (bTag != TheSelectedParentBaseTag)
						{
							// Objects with no offset recorded by StartBoundsRay are still walked
							// through but are not moved.
							if (attacted_project.ContainsKey(bTag.gameObject))
							{
								bTag.gameObject.transform.position = parentObject.transform.position +
									parentObject.transform.right * attacted_project[bTag.gameObject].x +
									parentObject.transform.up * attacted_project[bTag.gameObject].y +
									parentObject.transform.forward * attacted_project[bTag.gameObject].z;
							}
						}

						foreach (var i in bTag.attached)
						{
							if (null == i) continue;

							BaseTag childTag;
							childTag = i.GetComponent<BaseTag>();
							if (childTag != null) queue.Enqueue(childTag);
						}
					}
				}
				else
				{
					m_CheckCollider.transform.position += m_OffsetInPlane;
					parentObject.transform.position = m_CheckCollider.transform.position;
				}
			}
		}
		else if ("OnDesk" == parentObject.tag)//update:move onDesk entity
		{
			if (null != TheSelectedParentBaseTag)
			{
				if (rayObject.layer == LayerMask.NameToLayer("Entity"))
				{
					// Links are rebuilt only when the entity moves onto a different supporting
					// object.
					if (hitObject != rayObject)
					{
						MeshCollider meshCollider = rayObject.GetComponent<MeshCollider>();
						if (null != meshCollider)
						{
							// Sets the hit object's collider to non-trigger, and a MeshCollider to
							// non-convex.
							if (meshCollider.isTrigger) meshCollider.isTrigger = false;

							if (null != meshCollider)
								meshCollider.convex = false;
						}
						else
						{
							BoxCollider boxCollider = rayObject.GetComponent<BoxCollider>();
							if (null != boxCollider) boxCollider.isTrigger = false;
						}

						// Detaches from previous supports by removing this entity from each
						// support's attached list before the attach list is cleared.
						if (TheSelectedParentBaseTag.attach.Count != 0)
						{
							foreach (var i in TheSelectedParentBaseTag.attach)
							{
								if (null == i) continue;

								BaseTag attachTag = i.GetComponent<BaseTag>();
								if (null != attachTag)
								{
									attachTag.attached.Remove(TheSelectedParentBaseTag.gameObject);
								}
							}
						}

						TheSelectedParentBaseTag.attach.Clear();

						BaseTag tag = CoreUtility.FindInParents<BaseTag>(rayObject);
						if (tag != null)
						{
							TheSelectedParentBaseTag.attach.Add(tag.gameObject);
							// Remove before Add keeps the entity listed only once under its new
							// support.
							tag.attached.Remove(TheSelectedParentBaseTag.gameObject);
							tag.attached.Add(TheSelectedParentBaseTag.gameObject);
						}
					}

					BaseTag bTag = TheSelectedParentBaseTag;

					// The entity sits at the hit point raised by onDeskHigh, taking the proxy's
					// rotation.
					m_CheckCollider.transform.position = pos + TSingleton<UtilParam>.Me.onDeskHigh;
					bTag.gameObject.transform.position = m_CheckCollider.transform.position;
					bTag.gameObject.transform.rotation = m_CheckCollider.transform.rotation;

					Queue<BaseTag> queue = new Queue<BaseTag>();
					queue.Enqueue(bTag);
					int count = 20;
					while (queue.Count != 0)
					{
						--count;
						if (count <= 0) break;
						bTag = queue.Dequeue();

						if (bTag != TheSelectedParentBaseTag)
						{
							if (attacted_project.ContainsKey(bTag.gameObject))
							{
								bTag.gameObject.transform.position = parentObject.transform.position +
									parentObject.transform.right * attacted_project[bTag.gameObject].x +
									parentObject.transform.up * attacted_project[bTag.gameObject].y +
									parentObject.transform.forward * attacted_project[bTag.gameObject].z;
							}
						}

						foreach (var i in bTag.attached)
						{
							BaseTag childTag;
							childTag = i.GetComponent<BaseTag>();
							if (childTag != null) queue.Enqueue(childTag);
						}
					}
				}
				else
				{
					// Off an entity, the entity leaves its support and is placed on the wall,
					// floor or ceiling like a free object.
					if (hitObject != rayObject)
					{
						if (TheSelectedParentBaseTag.attach.Count != 0)
						{
							foreach (var i in TheSelectedParentBaseTag.attach)
							{
								BaseTag attachTag = i.GetComponent<BaseTag>();
								if (null != attachTag)
								{
									attachTag.attached.Remove(TheSelectedParentBaseTag.gameObject);
								}
							}
						}

						TheSelectedParentBaseTag.attach.Clear();
					}

					BaseTag bTag = TheSelectedParentBaseTag;
					BoundsRaySpacePosByRayGameObject(rayObject, pos, direct);
					bTag.gameObject.transform.position = m_CheckCollider.transform.position;
					bTag.gameObject.transform.rotation = m_CheckCollider.transform.rotation;
					Queue<BaseTag> queue = new Queue<BaseTag>();
					queue.Enqueue(bTag);
					int count = 20;
					while (queue.Count != 0)
					{
						--count;
						if (count <= 0) break;
						bTag = queue.Dequeue();

						if (bTag != TheSelectedParentBaseTag)
						{
							if (attacted_project.ContainsKey(bTag.gameObject))
							{
								bTag.gameObject.transform.position = parentObject.transform.position +
									parentObject.transform.right * attacted_project[bTag.gameObject].x +
									parentObject.transform.up * attacted_project[bTag.gameObject].y +
									parentObject.transform.forward * attacted_project[bTag.gameObject].z;
							}
						}

						foreach (var i in bTag.attached)
						{
							BaseTag childTag;
							childTag = i.GetComponent<BaseTag>();
							if (childTag != null) queue.Enqueue(childTag);
						}
					}
				}

				// Remembered so the next call can tell whether the supporting object changed.
				hitObject = rayObject;
			}
		}
		else if ("OnWall" == parentObject.tag || "OnWindow" == parentObject.tag)
		{
			// Wall items are pushed out from the hit point along direct by onWallWidth and turned
			// to face along direct.
			m_CheckCollider.transform.position = pos + direct * TSingleton<UtilParam>.Me.onWallWidth;
			m_CheckCollider.transform.rotation = Quaternion.LookRotation(direct, Vector3.up);

			parentObject.transform.position = m_CheckCollider.transform.position;
			parentObject.transform.rotation = m_CheckCollider.transform.rotation;
		}
	}

	//実物の角度を変更する
	public void BoundsRayRotationByTouchPad(float offset_angle)
	{
		// Loads the BaseTag again if it is missing, so rotation works even before StartBoundsRay.
		if (null == TheSelectedParentBaseTag && null != parentObject)
		{
			TheSelectedParentBaseTag = parentObject.GetComponent<BaseTag>();
		}
		if (null != TheSelectedParentBaseTag)
		{
			BaseTag bt = TheSelectedParentBaseTag;
			Queue<BaseTag> queue = new Queue<BaseTag>();
			queue.Enqueue(bt);
			int count = 20;
			switch (TheSelectedParentBaseTag.gameObject.tag)
			{
				case "OnWindow":
				case "OnWall":
					while (queue.Count != 0)
					{
						--count;
						if (count <= 0) break;
						bt = queue.Dequeue();

						// The selected entity is dequeued first and turns the proxy; every later
						// object orbits the entity's position, which the turn does not move.
						if (bt.gameObject == TheSelectedParentBaseTag.gameObject)
						{
							// Wall items spin about their local z axis by subtracting the angle
							// from the z Euler angle.
							m_CheckCollider.transform.localEulerAngles = new Vector3(
								m_CheckCollider.transform.localEulerAngles.x,
								m_CheckCollider.transform.localEulerAngles.y,
								m_CheckCollider.transform.localEulerAngles.z - offset_angle);

							bt.gameObject.transform.position = m_CheckCollider.transform.position;
							bt.gameObject.transform.rotation = m_CheckCollider.transform.rotation;
						}
						else
						{
							bt.gameObject.transform.RotateAround(TheSelectedParentBaseTag.gameObject.transform.position, -TheSelectedParentBaseTag.gameObject.transform.forward, offset_angle);
						}

						foreach (var i in bt.attached)
						{
							BaseTag childTag;
							childTag = i.GetComponent<BaseTag>();
							if (childTag != null) queue.Enqueue(childTag);
						}
					}
					break;
				default:
					while (queue.Count != 0)
					{
						--count;
						if (count <= 0) break;
						bt = queue.Dequeue();

						if (bt.gameObject == TheSelectedParentBaseTag.gameObject)
						{
							// Other items spin about the proxy's up axis. Their attached objects
							// orbit about the entity's -up axis by the same angle.
							m_CheckCollider.transform.Rotate(-m_CheckCollider.transform.up, offset_angle, Space.Self);

							bt.gameObject.transform.position = m_CheckCollider.transform.position;
							bt.gameObject.transform.rotation = m_CheckCollider.transform.rotation;
						}
						else
						{
							bt.gameObject.transform.RotateAround(TheSelectedParentBaseTag.gameObject.transform.position, -TheSelectedParentBaseTag.gameObject.transform.up, offset_angle);
						}

						foreach (var i in bt.attached)
						{
							BaseTag childTag;
							childTag = i.GetComponent<BaseTag>();
							if (childTag != null) queue.Enqueue(childTag);
						}
					}
					break;
			}
		}
	}

	/// <summary>
	/// Clears the hit tracking so the next drag starts with a zero step, then calls AfterOpe.
	/// </summary>
	public void StopBoundsRay()
	{
		hitObject = null;
		m_OffsetInPlane = Vector3.zero;
		m_OldHitInPoint = Vector3.zero;

		m_EntityIllegal.AfterOpe();
	}


	/// <summary>
	/// Prepares a drag: rebuilds OnDesk links, records attached objects' offsets, sets the move
	/// flag and calls PrevOpe.
	/// </summary>
	public void StartBoundsRay()
	{
		TheSelectedParentBaseTag = parentObject.GetComponent<BaseTag>();
		if (null != TheSelectedParentBaseTag)
		{
			// An OnDesk entity leaves its attached objects behind: each one is moved onto the
			// entity's first support, or, if it has none, onto any Entity found within 1 unit of a
			// ray cast down from 0.05 above that object. attached is then cleared, so no offsets
			// are recorded.
			if (parentObject.tag == "OnDesk" && TheSelectedParentBaseTag.attached.Count != 0)
			{
				foreach (var attach in TheSelectedParentBaseTag.attached)
				{
					if (null == attach) continue;

					BaseTag attachBaseTag = attach.GetComponent<BaseTag>();
					if (null != attachBaseTag)
					{
						attachBaseTag.attach.Clear();
						if (TheSelectedParentBaseTag.attach.Count != 0)
						{
							attachBaseTag.attach.Add(TheSelectedParentBaseTag.attach[0]);
						}
						else
						{
							Ray select_mouse_ray = new Ray(attach.transform.position + new Vector3(0, 0.05f, 0), Vector3.down);
							RaycastHit hit;
							if (Physics.Raycast(select_mouse_ray, out hit, 1, 1 << LayerMask.NameToLayer("Entity")))
							{
								BaseTag attachParentBaseTag = hit.transform.GetComponentInParent<BaseTag>();
								if (null != attachParentBaseTag)
								{
									attachBaseTag.attach.Add(attachParentBaseTag.gameObject);
								}
							}
						}
					}
				}
				TheSelectedParentBaseTag.attached.Clear();
			}

			attacted_project.Clear();
			for (int i = 0; i < TheSelectedParentBaseTag.attached.Count; i++)
			{
				GameObject attached = TheSelectedParentBaseTag.attached[i];

				if (null != attached)
				{
					// Each offset is the signed length of toTarget along the parent's right, up
					// and forward axes. With the parent at the origin and no rotation, an object
					// at (1,-2,3) is stored as (1,-2,3). A zero projection gives 0.
					Vector3 toTarget = attached.transform.position - parentObject.transform.position;
					Vector3 direct_x = Vector3.Project(toTarget, parentObject.transform.right);
					float sign_x = Vector3.Dot(direct_x.normalized, parentObject.transform.right);
					sign_x = sign_x > 0 ? direct_x.magnitude : -direct_x.magnitude;

					Vector3 direct_z = Vector3.Project(toTarget, parentObject.transform.forward);
					float sign_z = Vector3.Dot(direct_z.normalized, parentObject.transform.forward);
					sign_z = sign_z > 0 ? direct_z.magnitude : -direct_z.magnitude;

					Vector3 direct_y = Vector3.Project(toTarget, parentObject.transform.up);
					float sign_y = Vector3.Dot(direct_y.normalized, parentObject.transform.up);
					sign_y = sign_y > 0 ? direct_y.magnitude : -direct_y.magnitude;

					// Dictionary.Add throws on a repeated key, so each object must appear only
					// once in attached.
					attacted_project.Add(attached, new Vector3(sign_x, sign_y, sign_z));
				}
			}
		}

		isSelectTwoGreapThemMove = true;
		m_EntityIllegal.PrevOpe();
	}

	public void UpdateRepairPosAndRot()
	{
	}
}
