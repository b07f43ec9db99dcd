/*
 * Copies the selected product by dragging from this button. Pointer down creates a floating copy
 * of the button image and asks the asset manager for a new instance of the selected entity's
 * product. When that load completes, the copy is placed beside the original and becomes the shared
 * selected entity. Dragging moves the image and snaps the copy onto surfaces allowed by its
 * placement tag. Release removes the copy when the drop surface is invalid, then destroys the
 * image.
 */
using System;
using System.Collections.Generic;
using Oblavel.AssetBundleManager;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/******************************
 * （显示（使用拖动模型））功能——复制
 * ***************************/
public class DragCopyButton : MonoBehaviour,IPointerDownHandler,IDragHandler,IPointerUpHandler
{

	//复制图片——显示的是图片
	private GameObject instImg = null;

	/// <summary>
	/// Copy requested on the last pointer down; set to null once a loaded copy is released or
	/// removed.
	/// </summary>
	private TbProduct_Rep_Obj rep_obj = null;

	//碰撞检测的模型以这个为准
	private GameObject subObj = null;

	/// <summary>
	/// Half-extent of the tapped part's mesh along one local axis, times its local x scale; it
	/// offsets the copy beside the original and away from walls.
	/// </summary>
	private float centerDistance;

	private RaycastHit hit;
	private Ray ray;
	//复制的模型的原始layer
	private int OriginLayer;
	/// <summary>
	/// The load events are static, so every button instance receives every product's events; the
	/// completion handler filters by rep_obj.
	/// </summary>
	void Start()
	{
		
		TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_LoadAsset_Completed += OnTbProductRepObjLoadAssetCompleted;
		TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_Download_Failed += TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_Download_Failed;
		TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_LoadAsset_PreLoad += TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_LoadAsset_PreLoad;
	}

	/// <summary>
	/// Removing the static subscriptions stops the events from holding and calling this destroyed
	/// component.
	/// </summary>
	void OnDestroy()
	{

		TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_LoadAsset_Completed -= OnTbProductRepObjLoadAssetCompleted;
		TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_Download_Failed -= TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_Download_Failed;
		TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_LoadAsset_PreLoad -= TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_LoadAsset_PreLoad;
	}

	/**********************************
	 *	载入模型初始化
	 * ********************************/
	private void OnTbProductRepObjLoadAssetCompleted(TbProduct_Rep_Obj whichProductObj, bool wasDownloadOnly, bool isLoaded)
	{
		if(rep_obj == whichProductObj)
		{
			// The original's layer is saved for release, while the copy goes to Default, a layer
			// that none of the drag raycast masks include, so rays pass through it.
			OriginLayer = Util.SpecialEntity.layer;
			CoreUtility.setGameObject_layer(rep_obj.P_MainAssetObject.transform, LayerMask.NameToLayer("Default"));
			rep_obj.P_MainAssetObject.name = Util.SpecialEntity.name;
			BaseTag tag = rep_obj.P_MainAssetObject.GetComponent<BaseTag>();
			if(null != tag)
			{
				// The copy starts with empty attach and attached lists, so it carries no links to
				// the original's neighbours.
				tag.attach.Clear();

				tag.attached.Clear();
			}
			if (null != Util.SpecialSubObj)
			{
				// The matching part is found by the name of the part tapped on the original.
				subObj = CoreUtility.findGameObject(rep_obj.P_MainAssetObject, Util.SpecialSubObj.name);
				if (null != subObj)
				{
					// The extent axis depends on which of the part's axes lies parallel to the
					// copy's forward: up picks y, forward picks z, otherwise x; the angles must be
					// exactly 0 or 180.
					float angle = Vector3.Angle(rep_obj.P_MainAssetObject.transform.forward, subObj.transform.up);
					if (angle == 0 || angle == 180)
					{
						centerDistance = subObj.GetComponent<MeshFilter>().mesh.bounds.extents.y * subObj.GetComponent<Transform>().localScale.x;
					}
					else
					{
						angle = Vector3.Angle(rep_obj.P_MainAssetObject.transform.forward, subObj.transform.forward);
						if (angle == 0 || angle == 180)
						{
							centerDistance = subObj.GetComponent<MeshFilter>().mesh.bounds.extents.z * subObj.GetComponent<Transform>().localScale.x;
						}
						else
						{
							centerDistance = subObj.GetComponent<MeshFilter>().mesh.bounds.extents.x * subObj.GetComponent<Transform>().localScale.x;
						}
					}
					rep_obj.P_MainAssetObject.transform.rotation = Util.SpecialEntity.transform.rotation;
					// Example: extents.y 0.5 and local x scale 2 give centerDistance 1, so the
					// copy appears 2 units along the original's right.
					rep_obj.P_MainAssetObject.transform.position = Util.SpecialEntity.transform.position + Util.SpecialEntity.transform.right * centerDistance * 2;
					// From here Util points at the copy, so OnDrag and OnPointerUp read the copy's
					// tag and part.
					Util.SpecialEntity = rep_obj.P_MainAssetObject;
					Util.SpecialSubObj = subObj;

					//控制转移
					if (Util.SpecialEntity.tag == "OnWall" || Util.SpecialEntity.tag == "OnWindow")
					{
						Util.TranController.transform.position = Util.SpecialEntity.transform.position;
						Util.TranController.transform.rotation = Util.SpecialEntity.transform.rotation;
						Util.TranController.transform.Rotate(Util.TranController.transform.right, 90f, Space.World);
					}
					else
					{
						Util.TranController.transform.position = rep_obj.P_MainAssetObject.transform.position;
						Util.TranController.transform.rotation = rep_obj.P_MainAssetObject.transform.rotation;
					}
				}
			}
			else
			{
				// With no recorded part there is nothing to measure, so a global event is raised
				// and the copy is released.
				UtilGlobalEvent.Me.TriggerEvent(200, string.Format("Util.SpecialSubObj == null"));
				TbAssetsManager.Singleton.AskToRemove_Product(rep_obj);
                rep_obj = null;
			}
		}
    
	}

	private void TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_Download_Failed(TbProduct_Rep_Obj whichProductObj, TbAssetBundle_Data_Obj whichAssetDataObj, bool wasDownloadOnly)
	{
		
	}

	private void TbProduct_Rep_Obj__on_TbProduct_Rep_Obj_LoadAsset_PreLoad(TbProduct_Rep_Obj whichProductObj, bool wasDownloadOnly)
	{
		
	}

	/// <summary>
	/// 按下创建一个图片实例；一个模型实例
	/// </summary>
	public void OnPointerDown(PointerEventData data)
	{
		instImg = new GameObject();
		instImg.transform.SetParent(transform.parent);
		instImg.name = "copyInstance";
		// Adding the Image also adds the RectTransform read below; copying the sprite, anchored
		// position and size places this sibling image exactly over the button.
		Image image = instImg.AddComponent<Image>();
		image.sprite = transform.GetComponent<Image>().sprite;

		instImg.GetComponent<RectTransform>().anchoredPosition3D = transform.GetComponent<RectTransform>().anchoredPosition3D;
		instImg.GetComponent<RectTransform>().sizeDelta = transform.GetComponent<RectTransform>().sizeDelta;
		instImg.transform.localScale = Vector3.one;
		if (null != Util.SpecialEntity)
		{
			TbProduct_Rep_Obj originalRepObj = TbAssetsManager.Singleton.AskToTry_GetProductsRepObj(Util.SpecialEntity);
			// The copy reuses the original's product ID with the current space name and channel,
			// at zero position and rotation; placement waits for the load-completed event.
			rep_obj = TbAssetsManager.Singleton.AskToAdd_NewProduct(originalRepObj.P_ID, TSingleton<UtilParam>.Me.spaceName, (int)TSingleton<UtilParam>.Me.channel, Vector3.zero, Vector3.zero, true);

		}
		else
		{
			// With nothing selected, only a global event is raised; the image is still created and
			// follows the drag.
			UtilGlobalEvent.Me.TriggerEvent(200, string.Format("Select Copy Object"));
		}
	}

	
	/// <summary>
	/// 抬起，加载模型丢弃；销毁掉图片实例
	/// </summary>
	public void OnPointerUp(PointerEventData data)
	{
		// A loaded copy is checked against the surface under the pointer; the image is destroyed
		// in every case.
		if (rep_obj != null && null != rep_obj.P_MainAssetObject)
		{
			if(null == Util.SpecialSubObj || null == Util.SpecialEntity)
			{
				TbAssetsManager.Singleton.AskToRemove_Product(rep_obj);
				DestroyInstanceObject(null);
                rep_obj = null;
                return;
			}

			// The original's layer is restored now that dragging has ended.
			CoreUtility.setGameObject_layer(rep_obj.P_MainAssetObject.transform, OriginLayer);
			ray = Util.MainCamera.ScreenPointToRay(Input.mousePosition);
			// Floor items stay when a 10-unit pointer ray hits Floor. After a Wall or Window hit,
			// they drop straight down onto a floor within 10 units, or are removed if there is
			// none. With no hit at all, they are removed.
			if (rep_obj.P_MainAssetObject.tag == "OnFloor")
			{
				if (!Physics.Raycast(ray, out hit, 10f, 1 << LayerMask.NameToLayer("Floor")))
				{
					MeshFilter meshFilter = Util.SpecialSubObj.GetComponent<MeshFilter>();
					// Shift binds tighter than |, so the mask holds both layers.
					if (Physics.Raycast(ray, out hit, 10f, 1 << LayerMask.NameToLayer("Wall") | 1 << LayerMask.NameToLayer("Window")))
					{
                        if (null != meshFilter)
                        {
                            Vector3 olpos = rep_obj.P_MainAssetObject.transform.position;

                            Ray floorRay = new Ray(olpos, Vector3.down);

                            if (Physics.Raycast(floorRay, out hit, 10f, 1 << LayerMask.NameToLayer("Floor")))
                            {

                                rep_obj.P_MainAssetObject.transform.position = hit.point;

                            }
                            else
                            {
                                TbAssetsManager.Singleton.AskToRemove_Product(rep_obj);
                                rep_obj = null;
                            }
                        }

                    }
					else
					{
						TbAssetsManager.Singleton.AskToRemove_Product(rep_obj);
						rep_obj = null;
					}
				}
			}
			else if (rep_obj.P_MainAssetObject.tag == "OnWall")
			{
				if (!Physics.Raycast(ray, out hit, 10f, 1 << LayerMask.NameToLayer("Wall")))
				{
					TbAssetsManager.Singleton.AskToRemove_Product(rep_obj);
					rep_obj = null;
				}
			}
			else if (rep_obj.P_MainAssetObject.tag == "OnCeiling")
			{
				if (!Physics.Raycast(ray, out hit, 10f, 1 << LayerMask.NameToLayer("Ceiling")))
				{
					TbAssetsManager.Singleton.AskToRemove_Product(rep_obj);
					rep_obj = null;
				}
			}
            // Kept copies stay in the scene as the selected entity; this button stops tracking
            // them.
            rep_obj = null;
        }
		DestroyInstanceObject(null);
        
	}

	
	/// <summary>
	/// 拖动模型，可以改变模型个法线方向；和位置
	/// </summary>
	public void OnDrag(PointerEventData data)
	{
		Vector2 pos;

		if (RectTransformUtility.ScreenPointToLocalPointInRectangle(transform.parent.GetComponent<RectTransform>(), 
		                                                            Input.mousePosition,
		                                                            Scene3D.Me.GetComponent<Canvas>().worldCamera, 
		                                                            out pos))
		{
			instImg.transform.localPosition = pos;
		}
		// Before the load completes, only the image moves. Drag rays reach 100 units (20 for desk
		// items), while the release checks use 10.
		if (rep_obj != null && null != rep_obj.P_MainAssetObject)
		{
			ray = Util.MainCamera.ScreenPointToRay(Input.mousePosition);
			// Floor items that meet a wall or window are pushed off it by centerDistance along its
			// up and face that direction; on other surfaces they are offset along their own
			// forward.
			if(Util.SpecialEntity.tag=="OnFloor")
			{
				if (Physics.Raycast(ray, out hit, 100f, 1 << LayerMask.NameToLayer("Floor") |1 << LayerMask.NameToLayer("Window") | 1 << LayerMask.NameToLayer("Wall") | 1 << LayerMask.NameToLayer("Door") | 1 << LayerMask.NameToLayer("WindowFloor")))
				{
					if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Wall") || hit.collider.gameObject.layer == LayerMask.NameToLayer("Window"))
					{
						rep_obj.P_MainAssetObject.transform.position = hit.point + hit.collider.gameObject.transform.up * centerDistance;
						rep_obj.P_MainAssetObject.transform.rotation = Quaternion.LookRotation(hit.collider.gameObject.transform.up);
					}
					else
					{
						rep_obj.P_MainAssetObject.transform.position = hit.point + rep_obj.P_MainAssetObject.transform.forward * centerDistance;
					}
				}
			}
			else if(Util.SpecialEntity.tag == "OnWall")
			{
				// Wall, ceiling, window-floor and window items sit on the hit point facing the hit
				// object's up; only the accepted layers differ between them.
				if(Physics.Raycast(ray,out hit, 100f, 1 << LayerMask.NameToLayer("Window") | 1 << LayerMask.NameToLayer("Wall")))
				{
					rep_obj.P_MainAssetObject.transform.position = hit.point;
					rep_obj.P_MainAssetObject.transform.rotation = Quaternion.LookRotation(hit.collider.gameObject.transform.up);
				}
			}
			else if(Util.SpecialEntity.tag == "OnCeiling")
			{
				if(Physics.Raycast(ray,out hit, 100f, 1 << LayerMask.NameToLayer("Window") | 1 << LayerMask.NameToLayer("Wall") | 1 << LayerMask.NameToLayer("Ceiling")))
				{
					rep_obj.P_MainAssetObject.transform.position = hit.point;
					rep_obj.P_MainAssetObject.transform.rotation = Quaternion.LookRotation(hit.collider.gameObject.transform.up);
				}
			}
			else if(Util.SpecialEntity.tag == "OnWindowFloor")
			{
				if(Physics.Raycast(ray, out hit, 100f, 1 << LayerMask.NameToLayer("WindowFloor")|1 << LayerMask.NameToLayer("Window") | 1 << LayerMask.NameToLayer("Wall") | 1 << LayerMask.NameToLayer("Ceiling")))
				{
					rep_obj.P_MainAssetObject.transform.position = hit.point;
					rep_obj.P_MainAssetObject.transform.rotation = Quaternion.LookRotation(hit.collider.gameObject.transform.up);
				}
			}
			else if(Util.SpecialEntity.tag == "OnWindow")
			{
				if(Physics.Raycast(ray, out hit, 100f, 1 << LayerMask.NameToLayer("WindowFloor") | 1 << LayerMask.NameToLayer("Window") | 1 << LayerMask.NameToLayer("Wall") | 1 << LayerMask.NameToLayer("Ceiling")))
				{
					rep_obj.P_MainAssetObject.transform.position = hit.point;
					rep_obj.P_MainAssetObject.transform.rotation = Quaternion.LookRotation(hit.collider.gameObject.transform.up);
				}
			}
			else if (Util.SpecialEntity.tag == "OnDesk")
			{
                if(Physics.Raycast(ray, out hit, 20f, 1 << LayerMask.NameToLayer("Floor") | 1 << LayerMask.NameToLayer("Window") | 1 << LayerMask.NameToLayer("Wall") | 1 << LayerMask.NameToLayer("Door") | 1 << LayerMask.NameToLayer("WindowFloor") | 1 << LayerMask.NameToLayer("Ceiling") | 1 << LayerMask.NameToLayer("Entity")))
                {
                    // Desk items also accept Entity, so they can rest on other objects. They stand
                    // upright on Entity, Floor or WindowFloor. On a ceiling they face its up, with
                    // its negative forward as up. Elsewhere they take the surface's forward and
                    // up.
                    if(hit.collider.gameObject.layer == LayerMask.NameToLayer("Entity") || hit.collider.gameObject.layer == LayerMask.NameToLayer("WindowFloor") || hit.collider.gameObject.layer == LayerMask.NameToLayer("Floor"))
                    {
                        rep_obj.P_MainAssetObject.transform.position = hit.point;
                        rep_obj.P_MainAssetObject.transform.rotation = Quaternion.Euler(Vector3.zero);
                    }
                    else if(hit.collider.gameObject.layer == LayerMask.NameToLayer("Ceiling"))
                    {
                        rep_obj.P_MainAssetObject.transform.position = hit.point;
						rep_obj.P_MainAssetObject.transform.rotation = Quaternion.LookRotation(hit.collider.gameObject.transform.up, -hit.collider.gameObject.transform.forward);
                    }
                    else
                    {
                        rep_obj.P_MainAssetObject.transform.position = hit.point;
						rep_obj.P_MainAssetObject.transform.rotation = Quaternion.LookRotation(hit.collider.gameObject.transform.forward, hit.collider.gameObject.transform.up);
                    }
                }
			}
		}
	}

	/// <summary>
	/// Destroys the drag image. Then, for an instance with a BaseTag, it destroys that instance and
	/// every tag reachable through attached lists, breadth-first.
	/// </summary>
	private void DestroyInstanceObject(GameObject instance)
	{
		if (null != instImg)
		{
			DestroyImmediate(instImg);
		}
		if (null != instance)
		{
			BaseTag baseTag = instance.GetComponent<BaseTag>();
			if (null == baseTag)
			{
				return;
			}
			Queue<BaseTag> queue = new Queue<BaseTag>();
			queue.Enqueue(baseTag);
			while (queue.Count != 0)
			{
				baseTag = queue.Dequeue();
				DestroyImmediate(baseTag.gameObject);
				foreach (var temp in baseTag.attached)
				{
					BaseTag temp_tag = temp.GetComponent<BaseTag>();
					if (temp_tag != null)
					{
						queue.Enqueue(temp_tag);
					}
				}
			}
		}
	}

	public struct TreeStruct
	{
		public float angleFromForward;
		public float angleFromUp;
		public float distance;
		public float angle;
	}
}
