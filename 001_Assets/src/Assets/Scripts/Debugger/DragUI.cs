/*
 * Lets a list item be dragged out as a floating icon, and dropping it starts a product
 * replacement. Once the pointer has moved off this object during a drag, InstanceIcon builds an
 * Image copy of the static go_index item. OnDrag then moves that copy with the pointer. OnEndDrag
 * asks the parent ReplaceUIScrollView to replace the product at go_index's warp-list index, then
 * destroys the icon.
 */
using static Network.MessageReceive.ret_goods_list_struct;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UIWidgets;
using Effect;
public class DragUI : MonoBehaviour, IDragHandler, IEndDragHandler, IBeginDragHandler
{
    /// <summary>
    /// Static, so one drag icon is shared by every DragUI; it is non-null only between icon
    /// creation and the end of the drag.
    /// </summary>
    public static GameObject inst_index { get; set; }
    public goods_list_struct goods_struct;
    /// <summary>
    /// False until the pointer first leaves this object during a drag; reset at both drag start and
    /// drag end.
    /// </summary>
    private bool startingDrag;
    private EventSystem uiEventSystem;
    private GameObject contentParent;
    private List<RaycastResult> uiRaycastResultCache = new List<RaycastResult>();
    public static GameObject go_index { get; set; }
    public void OnBeginDrag(PointerEventData data)
    {

        startingDrag = false;
    }
    public void OnDrag(PointerEventData data)
    {
        if (startingDrag == false)
        {
            // The helper returns true while the raycast still hits this object, so no icon appears
            // until the pointer has moved off it.
            if (IsAddEntityOverUI(data) == false)
            {
                startingDrag = true;
                if (null != go_index)
                {
                    InstanceIcon(go_index);
                }
                
            }
        }
        else
        {
            if (null != inst_index)
            {
                Canvas canvas = Scene3D.Me.gameObject.GetComponent<Canvas>();
                // Overlay canvases use screen coordinates directly; other render modes convert the
                // mouse position into this object's local space through the canvas camera.
                if (canvas.renderMode == RenderMode.ScreenSpaceOverlay)
                {
                    inst_index.transform.position = data.position;
                }
                else
                {
                    // Drag the instanced card around as the user drags the mouse
                    Vector2 localPoint;
                    if (RectTransformUtility.ScreenPointToLocalPointInRectangle(gameObject.GetComponent<RectTransform>(),
                        Input.mousePosition, Scene3D.Me.GetComponent<Canvas>().worldCamera, out localPoint))
                    {
                        inst_index.transform.localPosition = localPoint;
                    }
                }
            }
            
        }
    }
    public void OnEndDrag(PointerEventData data)
    {
        // Indicate we are no longer dragging
        startingDrag = false;
        
        // With no icon, as in a drag that never left this object, ending the drag replaces
        // nothing.
        if (null != inst_index)
        {
            ReplaceUIScrollView ruiscrollview = gameObject.transform.parent.GetComponent<ReplaceUIScrollView>();
            if (null != ruiscrollview && null != go_index)
            {
                UIWarpContentItem wc = go_index.GetComponent<UIWarpContentItem>();
                if (null != wc)
                {

                    ruiscrollview.ReplaceProduct(wc.Index);
                }
            }
            // Destroyed at once and nulled so the next drag starts with no leftover icon.
            UnityEngine.Object.DestroyImmediate(inst_index);
            inst_index = null;
        }
    }

    private bool IsAddEntityOverUI(PointerEventData uiPointerEventData)
    {
        uiEventSystem = EventSystem.current;
        if (uiEventSystem != null)
        {
            // RaycastAll refills the reused cache list, so only hits from this call are checked.
            uiEventSystem.RaycastAll(uiPointerEventData, uiRaycastResultCache);
            foreach (var curRaycastResult in uiRaycastResultCache)
            {
                if (curRaycastResult.gameObject == this.gameObject)
                {
                    return true;
                }
            }
            return false;
        }
        return false;
    }
    private void InstanceIcon(GameObject go_prefab)
    {
        inst_index = new GameObject();
        inst_index.transform.SetParent(gameObject.transform);
        inst_index.name = "inst_index";
        // Adding an Image also gives the new object a RectTransform, which the lines below rely
        // on.
        Image image_index = inst_index.AddComponent<Image>();
        Image image = CoreUtility.findGameObjectComponent<Image>(go_prefab, "Image");
        if (null != image)
        {
            image_index.sprite = image.sprite;
        }
        inst_index.GetComponent<RectTransform>().position = go_prefab.GetComponent<RectTransform>().position;
        inst_index.GetComponent<RectTransform>().sizeDelta = go_prefab.GetComponent<RectTransform>().sizeDelta;
        // Position is copied in world space, while scale is reset to one under the new parent.
        inst_index.transform.localScale = Vector3.one;
    }
}
