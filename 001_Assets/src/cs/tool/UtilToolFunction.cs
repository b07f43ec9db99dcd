/*
 * Static helpers that select and deselect scene entities, rebind shaders after loading, open the
 * single-product view, keep attach links between BaseTag objects, and measure meshes, renderers,
 * walls and doors. Selection state lives in Util.SpecialEntity, Util.SpecialSubObj and
 * EntityTapMe.lastSelect. ShowExtent fills this state. CloseExtent clears it, and ShowSinglePanel
 * clears it and then sets it again from the touched object. The size and offset helpers read a
 * parent and sub-object pair such as the one FindSubGameObject returns. AttachGameObject writes
 * attach links, and DestroyEntity and CloseExtent walk them breadth first. The door checks and
 * wall helpers work on the hierarchy under Util.SceneRoot and on the physics layers named in the
 * code.
 */
using Oblavel;
using Oblavel.AssetBundleManager;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using com.welvilin;

/// <summary>
/// All members are static, and FindSubGameObject, MeshBoundCenter and MeshBoundExtentsSize are
/// extension methods, so they can also be called as go.FindSubGameObject().
/// </summary>
public static class UtilToolFunction
{
	/// <summary>
	/// Anchor choices for MeshBoundOffsetPosition and MeshBoundOffsetList. Numbering starts at 1,
	/// so TopCenter is 2, TopLeft 3, TopRight 4 and ButtomRotationPosition 5, and no member has the
	/// value 0.
	/// </summary>
	public enum OffsetEntity
	{
		Center=1,
		TopCenter,
		TopLeft,
		TopRight,
		ButtomRotationPosition
	}

    private static Camera singleCam;

    /// <summary>
    /// Setting New Render Material Param and Sahder
    /// </summary>
    public static void CompleteRenderMaterialShader(GameObject go, string resName,ShadowCastingMode castShadow = ShadowCastingMode.On,bool receiveShadow = true)
    {
        // The true argument includes inactive children, so hidden parts of a loaded model are set
        // up as well.
        Renderer[] rens = go.GetComponentsInChildren<Renderer>(true);
        foreach (Renderer ren in rens)
        {
            // Shadow settings are applied before the material checks, so they take effect even on
            // renderers whose material or shader is missing and logged.
            ren.shadowCastingMode = castShadow;
            ren.receiveShadows = receiveShadow;
            if (null == ren.sharedMaterial)
            {
                // A renderer with no material is only logged; the loop still goes on to the
                // material slots below.
                Debug.LogError(resName + "  Lost Material   and Renderer name:  " + ren.name);
            }
            else if (null == ren.sharedMaterial.shader)
            {
                Debug.LogError(resName + " --> " + ren.material.name + "  Lost Shader [" + ren.name + "]");
            }
            else
            {
                // Looking the shader up again by its own name rebinds the material to the shader
                // that Shader.Find resolves in the running player. If the lookup returns null, the
                // material keeps the shader it had and only an error is logged.
                Shader newShader = Shader.Find(ren.sharedMaterial.shader.name);
                if (null != newShader)
                {
                    ren.sharedMaterial.shader = newShader;
                }
                else
                {
                    Debug.LogError(ren.sharedMaterial.shader.name + " Can Not Found Shader [" + ren.name + "]");
                }
            }
            // The first pass only touched sharedMaterial, while this loop covers every slot. The
            // first material is therefore visited a second time and gets the same lookup.
            if (ren.sharedMaterials == null || ren.sharedMaterials.Length <= 0)
            {
                continue;
            }
            // Each null slot, or material without a shader, is logged and skipped, so one broken
            // slot does not stop the remaining slots from being rebound.
            foreach (Material m in ren.sharedMaterials)
            {
                //  RenderSetting  in  ShareMaterials
                if (null == m)
                {
                    Debug.LogError(resName + " Lost Material :" + ren.name + "   in ren.shareMaterials");
                    continue;
                }
                if (null == m.shader)
                {
                    Debug.LogError(resName + " --> " + ren.material.name + " Lost Shader [" + ren.name + "]");
                    continue;
                }
                Shader newShader = Shader.Find(m.shader.name);
                if (null != newShader)
                {
                    m.shader = newShader;
                }
                else
                {
                    Debug.LogError(ren.sharedMaterial.shader.name + " Can Not Found Shader [" + ren.name + "]");
                }
            }

        }
    }

    /// <summary>
    /// Applies the same rebind by name to the material in RenderSettings.skybox. A missing skybox
    /// or an unresolved shader name leaves everything unchanged and logs nothing.
    /// </summary>
    public static void OnCompleteSkybox()
    {
        if (RenderSettings.skybox != null)
        {
            Shader newShader = Shader.Find(RenderSettings.skybox.shader.name);
            if (newShader != null)
            {
                RenderSettings.skybox.shader = newShader;
            }
        }
    }


    /// <summary>
    /// Show Child CoordinateAxes 
    /// </summary>
    /// <param name="parentObject"></param> root object
    /// <param name="subObject"></param> active Mesh Object
    public static void ShowExtent(GameObject parentObject, GameObject subObject)
    {
        // Destroy old move component
        if (null != Util.SpecialSubObj)
        {
            // old parent object collider component destroy
            if (!TSingleton<UtilParam>.Me.isHall)
            {
                // Tear-down of the previous selection runs before the argument check, so even a
                // call with null arguments strips the old sub-object's editing components.
                // EntityTouchMe is removed only outside hall mode.
                EntityTouchMe removeTouchMe = Util.SpecialSubObj.GetComponent<EntityTouchMe>();
                if (null != removeTouchMe)
                {
                    UnityEngine.Object.DestroyImmediate(removeTouchMe);
                }
            }
            // Draw3DLine is always removed from the previous sub-object, even when the same object
            // is selected again; it is added back further down.
            Draw3DLine removeDrawLine = Util.SpecialSubObj.GetComponent<Draw3DLine>();
            if (null != removeDrawLine)
            {
                UnityEngine.Object.DestroyImmediate(removeDrawLine);
            }
            // DrawVerticalLine is kept when the same sub-object is selected again, so re-selecting
            // a 吊灯 entity does not drop and rebuild its vertical line.
            if (subObject != Util.SpecialSubObj)
            {
                DrawVerticalLine removeVerLine = Util.SpecialSubObj.GetComponent<DrawVerticalLine>();
                if (null != removeVerLine)
                {
                    UnityEngine.Object.DestroyImmediate(removeVerLine);
                }
            }
        }
        // From here on both objects are required. Returning here leaves Util.SpecialEntity and
        // Util.SpecialSubObj pointing at the old selection, even though its components were
        // removed above.
        if (null == parentObject || null == subObject)
        {
            return;
        }

        // These statics are the shared selection that CloseExtent and HideUI read later. They must
        // be set before the component adds below, because those adds go through
        // Util.SpecialSubObj.
        Util.SpecialEntity = parentObject;
        Util.SpecialSubObj = subObject;

        // Record MoveObject
        EntityTapMe.lastSelect = subObject;
        
        // change layer
        if (null != Util.SpecialEntity)
        {
            // Moves the whole entity hierarchy to the SelectedEntity layer. CloseExtent moves it
            // back to the Entity layer, and both calls pass "Shadow" to
            // CoreUtility.setGameObject_layer.
            CoreUtility.setGameObject_layer(Util.SpecialEntity.gameObject.transform, LayerMask.NameToLayer("SelectedEntity"),"Shadow");
            BaseTag tag = Util.SpecialEntity.gameObject.GetComponent<BaseTag>();
            // Only entities whose BaseTag type is 吊灯 get a DrawVerticalLine, and it is added to
            // the sub-object only once.
            if (null != tag && tag.typeName == BaseTag.typeNameTag.吊灯)
            {
                DrawVerticalLine removeVerLine = Util.SpecialSubObj.GetComponent<DrawVerticalLine>();
                if (null == removeVerLine)
                {
                    Util.SpecialSubObj.AddComponent<DrawVerticalLine>();
                }
            }
        }
        // Publishes the entity's current angle before the editing components are attached.
        SendMessageRotationObject(parentObject);
        // Components are added only when missing, so a repeated call on the same selection does
        // not stack duplicates of Draw3DLine or EntityTouchMe.
        Draw3DLine lineComponent = Util.SpecialSubObj.GetComponent<Draw3DLine>();
        if (null == lineComponent)
        {
            Util.SpecialSubObj.AddComponent<Draw3DLine>();
        }

        EntityTouchMe moveComponent = Util.SpecialSubObj.GetComponent<EntityTouchMe>();
        if (null == moveComponent)
        {
            Util.SpecialSubObj.AddComponent<EntityTouchMe>();
        }
        // If a 3D privilege object is already present, the change is broadcast as ChangeSceneParam
        // with the ShowExtent state. Otherwise UIManagerController is asked to fetch it for the
        // current scene with the same state. Nothing happens when Scene3D.Me is null.
        if (null != Scene3D.Me)
        {
            if (null != TSingleton<UtilParam>.Me.current_3d_priv)
            {
                if (null != TSingletonX<UtilGlobalEvent>.Me)
            {
                    TSingletonX<UtilGlobalEvent>.Me.TriggerEvent((int)XEventID.ChangeSceneParam,Scene3D._3dPriv_OpenStates.ShowExtent);
            }
        }
            else if (null != UIManagerController.Me)
        {
                UIManagerController.Me.get_3d_priv(TSingleton<UtilParam>.Me.currentScene, Scene3D._3dPriv_OpenStates.ShowExtent);
            }
        }
    }

    /// <summary>
    /// Picks the collider object of a model that other helpers treat as its sub-object. The box
    /// loop keeps the last box collider it sees. If any box collider sits on an object without
    /// BaseTag, the mesh colliders are skipped. Otherwise the last mesh collider, if there is one,
    /// overwrites the box result. Example: boxes [root with BaseTag] and meshes [legs, top] give
    /// top, while boxes [root with BaseTag, seat] give seat. A null parent, or a model with no
    /// collider, gives null.
    /// </summary>
    public static GameObject FindSubGameObject(this GameObject parentObject)
    {
        if (null == parentObject)
        {
            return null;
        }
        // GetComponentsInChildren without includeInactive finds only active colliders, including
        // any on the parent itself.
        BoxCollider[] boxCs = parentObject.transform.GetComponentsInChildren<BoxCollider>();
        MeshCollider[] meshCs = parentObject.transform.GetComponentsInChildren<MeshCollider>();

        GameObject subGameObject = null;
        bool containMesh = false;
        for (int index = 0; index < boxCs.Length; ++index)
        {
            if (null != boxCs[index].GetComponent<BaseTag>())
            {
                subGameObject = boxCs[index].gameObject;
            }
            else
            {
                containMesh = true;
                subGameObject = boxCs[index].gameObject;
            }
        }
        if (!containMesh)
        {
            for (int index = 0; index < meshCs.Length; ++index)
            {
                if (null != meshCs[index].GetComponent<BaseTag>())
                {
                    subGameObject = meshCs[index].gameObject;
                }
                else
                {
                    containMesh = true;
                    subGameObject = meshCs[index].gameObject;
                }
            }
        }
        return subGameObject;
    }

    /// <summary>
    /// Show Child CoordinateAxes 
    /// </summary>
    /// <param name="parentObject"></param> root object
    /// <param name="subObject"></param> active Mesh Object
    public static void ShowExtentInVrMode(GameObject parentObject, GameObject subObject)
    {
        // Unlike ShowExtent, this sets the selection without removing the previous selection's
        // components and without a null check. Outside hall mode, subObject must not be null, or
        // the GetComponent call below throws.
        Util.SpecialEntity = parentObject;
        Util.SpecialSubObj = subObject;

        // change layer
        if (null != Util.SpecialEntity)
        {
            // No "Shadow" argument is passed here, unlike the layer call in ShowExtent.
            CoreUtility.setGameObject_layer(Util.SpecialEntity.gameObject.transform, LayerMask.NameToLayer("SelectedEntity"));
        }

        // Record MoveObject
        if (!TSingleton<UtilParam>.Me.isHall)
        {
            VrOperationMe vrOpeMove = Util.SpecialSubObj.GetComponent<VrOperationMe>();
            if (null == vrOpeMove)
            {
                Util.SpecialSubObj.AddComponent<VrOperationMe>();
            }
        }
    }

    /// <summary>
    /// Broadcasts EntitySelected with one Euler angle of the entity: z for objects tagged OnWindow
    /// or OnWall, y for every other tag. The value is a localEulerAngles component, so it lies in 0
    /// to 360 degrees relative to the parent. parentObject must not be null, because its tag is
    /// read first.
    /// </summary>
    public static void SendMessageRotationObject(GameObject parentObject)
    {
        switch (parentObject.tag)
        {
            case "OnWindow":
            case "OnWall":
                if (null != TSingletonX<UtilGlobalEvent>.Me)
                {
                    TSingletonX<UtilGlobalEvent>.Me.TriggerEvent((int)XEventID.EntitySelected, parentObject.transform.localEulerAngles.z);
                }
                break;
            default:
                if (null != TSingletonX<UtilGlobalEvent>.Me)
                {
                    TSingletonX<UtilGlobalEvent>.Me.TriggerEvent((int)XEventID.EntitySelected, parentObject.transform.localEulerAngles.y);
                }
                break;
        }
    }

    /// <summary>
    /// Hides the editing tool buttons under Scene3D and resets the message box; nothing runs when
    /// Scene3D.Me is null. Passing replace_ui as true leaves the ReplaceUI panel as it is.
    /// </summary>
    public static void HideUI(bool replace_ui)
    {
        if (null != Scene3D.Me)
        {
            GameObject destroyTool = CoreUtility.findGameObject(Scene3D.Me.gameObject, "EditorTool/Remove");
            if (null != destroyTool)
            {
                destroyTool.SetActive(false);
            }
            GameObject commentTool = CoreUtility.findGameObject(Scene3D.Me.gameObject, "EditorTool/Comment");
            if (null != commentTool)
            {
                commentTool.SetActive(false);
                // The message box grid is reset only when the Comment tool exists, and this path
                // relies on EditorTool.Me being set. The grid moves to (-325, 444) with width 650
                // and zero height.
                EditorTool.Me.msgBoxGrid.GetComponent<RectTransform>().anchoredPosition = new Vector2(-325, 444);
                EditorTool.Me.msgBoxGrid.GetComponent<RectTransform>().sizeDelta = new Vector2(650, 0);
                EditorTool.Me.msgBox.SetActive(false);
            }
            GameObject detailTool = CoreUtility.findGameObject(Scene3D.Me.gameObject, "EditorTool/Detail");
            if (null != detailTool)
            {
                detailTool.SetActive(false);
            }
            GameObject rotationTool = CoreUtility.findGameObject(Scene3D.Me.gameObject, "RotationUICircle");
            if (null != rotationTool)
            {
                rotationTool.SetActive(false);
            }
            GameObject replaceTool = CoreUtility.findGameObject(Scene3D.Me.gameObject, "EditorTool/Replace");
            if (null != replaceTool)
            {
                replaceTool.SetActive(false);
            }

            // 退出编辑模式隐藏替换面板
            if (!replace_ui)
            {
                GameObject replace_panel = CoreUtility.findGameObject(Scene3D.Me.gameObject, "ReplaceUI");
                if (null != replace_panel)
                {
                    replace_panel.SetActive(false);
                }
            }

            // The Add button is the one tool whose visibility depends on the scene: it is hidden
            // for brands_project and shown for every other scene.
            if (TSingleton<UtilParam>.Me.currentScene == SceneOpe.brands_project)
            {
                GameObject clearTool = CoreUtility.findGameObject(Scene3D.Me.gameObject, "EditorTool/Add");
                if (null != clearTool)
                {
                    clearTool.SetActive(false);
                }
            }
            else
            {
                GameObject clearTool = CoreUtility.findGameObject(Scene3D.Me.gameObject, "EditorTool/Add");
                if (null != clearTool)
                {
                    clearTool.SetActive(true);
                }
            }
            // Only Draw3DLine is removed here. EntityTouchMe and DrawVerticalLine are removed by
            // CloseExtent, which calls this method.
            if (null != Util.SpecialSubObj)
            {
                Draw3DLine line = Util.SpecialSubObj.GetComponent<Draw3DLine>();
                if (null != line)
                {
                    UnityEngine.Object.DestroyImmediate(line);
                }
            }

            GameObject combineTool = CoreUtility.findGameObject(Scene3D.Me.gameObject, "EditorTool/combine");
            if (null != combineTool)
            {
                combineTool.SetActive(false);
            }
            GameObject unCombineTool = CoreUtility.findGameObject(Scene3D.Me.gameObject, "EditorTool/un-combine");
            if (null != unCombineTool)
            {
                unCombineTool.SetActive(false);
            }
            GameObject sizeTool = CoreUtility.findGameObject(Scene3D.Me.gameObject, "EditorTool/size");
            if (null != sizeTool)
            {
                sizeTool.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Ends the current selection. It restores layers over the attach graph, strips the editing
    /// components, hides the tool UI and clears the three selection statics. replace_ui is passed
    /// on to HideUI.
    /// </summary>
    public static void CloseExtent(bool replace_ui=false)
    {
        // Set Layer Default
        if (null != Util.SpecialEntity)
        {
            // If the entity has no BaseTag, the whole method returns here, so components, UI and
            // selection statics are left untouched.
            BaseTag setEntityTag = Util.SpecialEntity.GetComponent<BaseTag>();
            if (null == setEntityTag)
            {
                return;
            }
            // Breadth-first walk over the attached lists. The selected entity and everything
            // attached to it, directly or through other attached objects, goes back to the Entity
            // layer. Null entries and objects without BaseTag are skipped and not descended into.
            Queue<BaseTag> setEntityQueue=new Queue<BaseTag>();
            setEntityQueue.Enqueue(setEntityTag);
            while(setEntityQueue.Count != 0)
            {
                setEntityTag = setEntityQueue.Dequeue();
                CoreUtility.setGameObject_layer(setEntityTag.gameObject.transform, LayerMask.NameToLayer("Entity"), "Shadow");

                foreach (GameObject item in setEntityTag.attached)
                {
                    if (null == item)
                    {
                        continue;
                    }
                    BaseTag enqueueTag = item.GetComponent<BaseTag>();
                    if (enqueueTag != null)
                    {
                        setEntityQueue.Enqueue(enqueueTag);
                    }
                }
            }
        }

        // Destroy Move Component
        if (null != Util.SpecialSubObj)
        {
            // Removes the three components ShowExtent may have added. DestroyImmediate takes
            // effect at once, so a ShowExtent later in the same frame does not find them.
            EntityTouchMe touchMe = Util.SpecialSubObj.GetComponent<EntityTouchMe>();
            if (null != touchMe)
            {
                UnityEngine.Object.DestroyImmediate(touchMe);
            }
            Draw3DLine lineComponent = Util.SpecialSubObj.GetComponent<Draw3DLine>();
            if (null != lineComponent)
            {
                UnityEngine.Object.DestroyImmediate(lineComponent);
            }
            DrawVerticalLine removeVerLine = Util.SpecialSubObj.GetComponent<DrawVerticalLine>();
            if (null != removeVerLine)
            {
                UnityEngine.Object.DestroyImmediate(removeVerLine);
            }
        }

        // HideUI still reads Util.SpecialSubObj, so the statics are cleared only after it returns.
        HideUI(replace_ui);
        Util.SpecialSubObj = null;
        Util.SpecialEntity = null;
        EntityTapMe.lastSelect = null;
    }

    /// <summary>
    /// 切换到单品显示
    /// </summary>
    public static void ShowSinglePanel(GameObject touchObject)
    {
        // While WWWHelp reports loading, the view is refused and a message is shown with a
        // duration argument of 5 (0.5f * 10). No state changes in that case.
        if (WWWHelp.Instance.isLoading)
        {
            Oblavel.HomeBarNative.TbHomeBarNativeObj.Singleton.ShowMessage("还有家具没有完成加载,稍后重试!!!", 0.5f * 10);
            return;
        }
        if (null != Scene3D.Me)
        {
            Scene3D.Me.ScaleAnimator();
        }
        // CloseExtent clears the current selection first; the selection is set again below from
        // the touched object.
        CloseExtent();
        Transform cs = UIManagerController.Me.transform.Find("UICamera/Cancvas_SingleShow");
        if (null != cs)
        {
            // singlePattern is set whenever the canvas exists, even if no BaseTag is found
            // afterwards and the panel is never filled.
            TSingleton<UtilParam>.Me.singlePattern = true;
            cs.gameObject.SetActive(true);
        }
        // Get entityRoot param
        BaseTag entityTag = CoreUtility.FindInParents<BaseTag>(touchObject);
        // FindInParents walks up from the touched object, so a touch on any child part resolves to
        // the entity root that carries BaseTag.
        if (null != entityTag)
        {
            // The entity root must carry EntityID. A non-empty ID selects the online branch: the
            // ID becomes Util.SpecialID, and server requests for goods detail and collect state
            // are sent. An empty ID falls back to the object's name.
            Util.SpecialEntity = entityTag.gameObject;
            Util.SpecialSubObj = touchObject;
            //在线模型
                if (Util.SpecialEntity.GetComponent<EntityID>().ID != string.Empty)
                {
                    Util.SpecialID = Util.SpecialEntity.GetComponent<EntityID>().ID;
                    // 查询商品详细信息 和收藏状态
                    TbServerBridge.Singleton.Tb_GetGoodsDetail(Util.SpecialID);
                    TbServerBridge.Singleton.Tb_GetCollectState(null, null, Util.SpecialID);

                }
                //本地模型
                else
                {
                    Util.SpecialID = Util.SpecialEntity.name;
                }

            UIManagerController.Me.ShowXPanelCloseOther("Cancvas_SingleShow");
            // With the single view shown, IOCcam.Instance is disabled and every world root except
            // "EasyTouch" is hidden. Util.EntityRoot is then enabled again so the product stays
            // visible.
            IOCcam.Instance.enabled = false;
            WorldRootController.Me.ExceptCurrentHideOther("EasyTouch");
            Util.EntityRoot.SetActive(true);
            JhShowProInfoManager.Me.ShowSingleProduce(entityTag);
        }

    }

    /// <summary>
    /// Opens the single-product canvas from a product ID instead of a scene object. It sets
    /// singlePattern and asks the server bridge to show the product and fetch its details. Nothing
    /// happens when the canvas is not found, and the selection statics are not touched.
    /// </summary>
    public static void ExtentToSinglePanel(string p_id)
    {
        	Transform cs = UIManagerController.Me.transform.Find("UICamera/Cancvas_SingleShow");
        if (null != cs)
        {
            TSingleton<UtilParam>.Me.singlePattern = true;
					cs.gameObject.SetActive(true);
					TbServerBridge.Singleton.
					TbCommand_To_IndieShowProduct(ProductShowOption.FromProductId, null, p_id);
					TbServerBridge.Singleton.Tb_GetGoodsDetail(p_id);
        }
    }

    /// <summary>
    /// Removes an entity and, breadth first, everything attached onto it. For each visited tag, its
    /// own entry is first removed from the attached list of every object it is attached to. The
    /// objects in its attached list are then queued, and the tag's object goes to
    /// DestroySingleEntity. Example: a vase attached to a table attached to a floor. Destroying the
    /// table unlinks it from the floor, then destroys the table and the vase.
    /// </summary>
    public static void DestroyEntity(GameObject destroyObject, bool removeAll = true)
    {
        if (null == destroyObject)
        {
            return;
        }
        BaseTag subTag = destroyObject.GetComponent<BaseTag>();
        if (null == subTag)
        {
            return;
        }
        Queue<BaseTag> removeAttachQueue = new Queue<BaseTag>();
        removeAttachQueue.Enqueue(subTag);
        while (removeAttachQueue.Count != 0)
        {
            subTag = removeAttachQueue.Dequeue();
            //remove target refernce
            foreach (GameObject item in subTag.attach)
            {
                if (null == item)
                {
                    continue;
                }
                BaseTag removeReferenceTag = item.GetComponent<BaseTag>();
                if (null != removeReferenceTag)
                {
                    removeReferenceTag.attached.Remove(subTag.gameObject);
                }
            }
            //Destroy attached
            foreach (GameObject item in subTag.attached)
            {
                if (null == item)
                {
                    continue;
                }
                BaseTag enqueueTag = item.GetComponent<BaseTag>();
                if (enqueueTag != null)
                {
                    removeAttachQueue.Enqueue(enqueueTag);
                }
            }
            DestroySingleEntity(subTag.gameObject);
        }
    }

    /// <summary>
    /// Looks up the product record for a scene object and asks the asset manager to remove it.
    /// GlobalCallBackFunction.preDestroyCB runs first, and it also runs with null when no record is
    /// found. Removal happens only for a found record.
    /// </summary>
    public static void DestroySingleEntity(GameObject p)
    {
        TbProduct_Rep_Obj tRepObj = TbAssetsManager.Singleton.AskToTry_GetProductsRepObj(p);

        if (GlobalCallBackFunction.preDestroyCB != null)
        {
            GlobalCallBackFunction.preDestroyCB(tRepObj);
        }

        if (tRepObj != null)
        {
            TbAssetsManager.Singleton.AskToRemove_Product(tRepObj);
        }
    }

    /// <summary>
    /// Auto Limit Extent In Force Way
    /// </summary>
    /// <param name="parentObject"></param>
    public static void AutoForceLimitExtent(GameObject parentObject)
    {
        // Prepares an entity for overlap checks. The sub-object's colliders become triggers, a
        // placement trigger matching the entity tag is attached, and a kinematic, gravity-free
        // Rigidbody is ensured. Unity reports trigger contacts only when a Rigidbody is involved,
        // and a MeshCollider must be convex to act as a trigger, hence convex is set together with
        // isTrigger.
        if (null != parentObject)
        {
            GameObject subObject = FindSubGameObject(parentObject);
            if (null == subObject)
            {
                return;
            }
            if (null != subObject)
            {
                // old parent object collider component destroy
                MeshCollider forceMeshCollider = subObject.GetComponent<MeshCollider>();
                BoxCollider forceBoxCollider = subObject.GetComponent<BoxCollider>();
                if (null != forceMeshCollider)
                {
                    forceMeshCollider.convex = true;
                    forceMeshCollider.isTrigger = true;
                }
                if (null != forceBoxCollider)
                {
                    forceBoxCollider.isTrigger = true;
                }
            }
            // InFloor, OnFloor and OnDesk share FloorTrigger, and OnWall gets WallTrigger. Both
            // get autoDestroy set, whether the component is new or already present. Any other tag
            // undoes the trigger setup and returns to solid, non-convex colliders, yet the
            // Rigidbody below is still added.
            switch (parentObject.tag)
            {
                case "InFloor":
                case "OnFloor":
                case "OnDesk":
                    FloorTrigger floorTriggerComponent = subObject.GetComponent<FloorTrigger>();
                    if (null == floorTriggerComponent)
                    {
                        floorTriggerComponent = subObject.AddComponent<FloorTrigger>();
                        floorTriggerComponent.autoDestroy = true;
                    }
                    else
                    {
                        floorTriggerComponent.autoDestroy = true;
                    }
                    break;
                case "OnWall":
                    WallTrigger wallTriggerComponent = subObject.GetComponent<WallTrigger>();
                    if (null == wallTriggerComponent)
                    {
                        wallTriggerComponent = subObject.AddComponent<WallTrigger>();
                        wallTriggerComponent.autoDestroy = true;
                    }
                    else
                    {
                        wallTriggerComponent.autoDestroy = true;
                    }
                    break;
                default:
                    if (null != subObject)
                    {
                        // old parent object collider component destroy
                        MeshCollider meshCollider = subObject.GetComponent<MeshCollider>();
                        BoxCollider boxCollider = subObject.GetComponent<BoxCollider>();
                        if (null != meshCollider)
                        {
                            meshCollider.convex = false;
                            meshCollider.isTrigger = false;
                        }
                        if (null != boxCollider)
                        {
                            boxCollider.isTrigger = false;
                        }
                    }
                    break;
            }

            // The body is kinematic with gravity off, so physics never moves the object by itself.
            Rigidbody fRigidBody = subObject.GetComponent<Rigidbody>();
            if (null == fRigidBody)
            {
                fRigidBody = subObject.AddComponent<Rigidbody>();
                fRigidBody.useGravity = false;
                fRigidBody.isKinematic = true;
            }
            else
            {
                fRigidBody.useGravity = false;
                fRigidBody.isKinematic = true;
            }
        }
    }

    /// <summary>
    /// Object In Door Direction
    /// </summary>
    /// <param name="DirectionObject"></param>
    /// <param name="TargetObject"></param>
    /// <returns></returns>
    public static Vector3 ObjectInDoorDirection(GameObject directionObject, GameObject targetObject)
    {
        // The door's wider local side decides the axis. If the box is wider in local x than in z,
        // the door faces along forward; otherwise it faces along right. An angle under 90 degrees
        // to the target means the target is on the positive side. Example: size (1.2, 2, 0.1) with
        // the target 2 units along forward gives forward, and 2 units behind gives -forward.
        // Without a BoxCollider the result is Vector3.zero.
        BoxCollider dirBoxCollider = directionObject.GetComponent<BoxCollider>();
        if (null != dirBoxCollider)
        {
            float angle = 0;
            Vector3 directionVec = targetObject.transform.position - directionObject.transform.position;
            if (dirBoxCollider.size.x > dirBoxCollider.size.z)
            {
                angle = Vector3.Angle(directionObject.transform.forward, directionVec);
                if (angle < 90)
                {
                    return directionObject.transform.forward;
                }
                else
                {
                    return -directionObject.transform.forward;
                }
            }
            else
            {
                angle = Vector3.Angle(directionObject.transform.right, directionVec);
                if (angle < 90)
                {
                    return directionObject.transform.right;
                }
                else
                {
                    return -directionObject.transform.right;
                }
            }
        }
        return Vector3.zero;
    }

    /// <summary>
    /// Stands an object upright. If its up is not exactly vertical, it is turned to look along the
    /// horizontal part of its old up, keeping world up. Example: up (0, 0.6, 0.8) gives a dot of
    /// 0.6 and a new forward of (0, 0, 0.8), so the object faces +z. A fully vertical up is left
    /// alone, since its projection would be zero.
    /// </summary>
    public static void ObjectUpForwardStardard(GameObject objectEntity)
    {
        float upWorldParam = Vector3.Dot(objectEntity.transform.up, Vector3.up);
        if (upWorldParam != 1 && upWorldParam != -1)
        {
            Vector3 forwardDirection = Vector3.ProjectOnPlane(objectEntity.transform.up, Vector3.up);
            objectEntity.transform.rotation = Quaternion.LookRotation(forwardDirection, Vector3.up);
        }
    }

    /// <summary>
    /// Converts a local position and Euler rotation under a parent into world values by placing a
    /// temporary object there. SetParent(null) keeps the world pose by default, so afterwards the
    /// object's position and parentless localRotation are the world pose. The key holds the world
    /// position and the value the world Euler angles. The helper object is destroyed before
    /// returning.
    /// </summary>
    public static KeyValuePair<Vector3, Vector3> WorldPositionFromParentAndLocalPosition(Transform parent, Vector3 local_position,Vector3 local_rotation)
    {
        GameObject self_object = new GameObject();
        self_object.transform.SetParent(parent);
        self_object.transform.localPosition = local_position;
        self_object.transform.localRotation = Quaternion.Euler(local_rotation);
        self_object.transform.SetParent(null);
        KeyValuePair<Vector3, Vector3> return_pos = new KeyValuePair<Vector3, Vector3>(self_object.transform.position, self_object.transform.localRotation.eulerAngles);
        UnityEngine.Object.DestroyImmediate(self_object);
        return return_pos;
    }


    /// <summary>
    /// Draws or updates a two-point world-space line on the object named line_name. When no object
    /// of that name exists, it is created with a LineRenderer and, if it loads, the Resources
    /// material Material/VrLine. Repeated calls with the same name move the same line. An existing
    /// object with that name must already have a LineRenderer, because the component is fetched
    /// without a check. Width is fixed at 0.01 at both ends.
    /// </summary>
    public static void DrawLine(Vector3 start_position,Vector3 end_position,string line_name,Color color)
    {
        GameObject lineOne = GameObject.Find(line_name);
        if (null == lineOne)
        {
            lineOne = new GameObject(line_name);
            Material de = Resources.Load("Material/VrLine", typeof(Material)) as Material;
            LineRenderer linerComponent = lineOne.AddComponent<LineRenderer>();
            if (null != de)
            {
                linerComponent.sharedMaterial = de;
            }
        }
        LineRenderer defaultLiner = lineOne.GetComponent<LineRenderer>();
        defaultLiner.SetWidth(0.01f, 0.01f);
        defaultLiner.SetColors(color, color);
        defaultLiner.useWorldSpace = true;
        defaultLiner.SetVertexCount(2);
        defaultLiner.SetPosition(0, start_position);
        defaultLiner.SetPosition(1, end_position);
    }

    /// <summary>
    /// Ray cast from direction
    /// </summary>
    /// <param name="rayCastPosition"></param>
    /// <param name="rayCastDirection"></param>
    /// <returns></returns>
    public static RaycastHit RayCastFromDirection(Vector3 rayCastPosition, Vector3 rayCastDirection)
    {
        // Casts up to 20 units against the Wall, Window, DoorController and Door layers, combined
        // with one bit per layer index; a layer at index 8 contributes 1 << 8 = 256. Both branches
        // return the hit struct, so a caller detects a miss by its collider being null.
        RaycastHit outHitMessage;
        Ray rayFortDirect = new Ray(rayCastPosition, rayCastDirection);
        if (Physics.Raycast(rayFortDirect, out outHitMessage, 20f, 1 << LayerMask.NameToLayer("Wall")
                                                                                 | 1 << LayerMask.NameToLayer("Window")
                                                                                 | 1 << LayerMask.NameToLayer("DoorController")
                                                                                 | 1 << LayerMask.NameToLayer("Door")))
        {
            return outHitMessage;
        }
        return outHitMessage;
    }

    /// <summary>
    /// 绑定建立
    /// </summary>
    /// <param name="attachObject"></param>
    /// <param name="attachedObject"></param>
    public static void AttachGameObject(GameObject attach_object,GameObject attached_object)
    {
        // The link is stored on both sides. attach_object lists attached_object in attach, and
        // attached_object lists attach_object in attached, which is the list DestroyEntity and
        // CloseExtent walk. Example: attaching a vase to a table puts the table in the vase's
        // attach list and the vase in the table's attached list.
        BaseTag attachTag = attach_object.GetComponent<BaseTag>();
        if (null != attachTag)
        {
            // If attached_object is already attached onto attach_object, nothing is written, so
            // two objects cannot be attached onto each other. The Contains checks keep both lists
            // free of duplicates.
            if (attachTag.attached.Contains(attached_object))
            {
                return;
            }
            if (!attachTag.attach.Contains(attached_object))
            {
                attachTag.attach.Add(attached_object);
            }
        }
        // The attached side is updated even when attach_object has no BaseTag.
        BaseTag attachedTag = attached_object.GetComponent<BaseTag>();
        if (null != attachedTag)
        {
            if (!attachedTag.attached.Contains(attach_object))
            {
                attachedTag.attached.Add(attach_object);
            }
        }
    }

    /// <summary>
    /// mesh center position. actual world position
    /// </summary>
    /// <param name="subObject"></param>
    /// <returns></returns>
    public static Vector3 MeshBoundCenter(this GameObject subObject, GameObject parentObject = null)
    {
        // Returns Vector3.zero for a null object or for one without a MeshFilter.
        if (null == subObject)
        {
            return Vector3.zero;
        }
        if (null == subObject.GetComponent<MeshFilter>())
        {
            return Vector3.zero;
        }
        // The mesh bounds center is local. Each component is scaled by localScale only and laid
        // along the object's world axes, so parent scale is not included. Example: position
        // (1,0,0), identity rotation, local center (0,0.5,0) and localScale.y of 2 give (1,1,0).
        Vector3 subCenter = subObject.GetComponent<MeshFilter>().mesh.bounds.center;
        if (null == parentObject)
        {
            var meshCenter = subObject.transform.position
                       + subObject.transform.forward * subCenter.z * subObject.transform.localScale.z
                       + subObject.transform.right * subCenter.x * subObject.transform.localScale.x
                       + subObject.transform.up * subCenter.y * subObject.transform.localScale.y;

            return meshCenter;
        }
        else
        {
            // When a parent is given, the origin is the sub-object's localPosition mapped through
            // the parent's transform instead of its own world position. The offsets are added the
            // same way.
            var meshCenter = parentObject.transform.TransformPoint(subObject.transform.localPosition)
                       + subObject.transform.forward * subCenter.z * subObject.transform.localScale.z
                       + subObject.transform.right * subCenter.x * subObject.transform.localScale.x
                       + subObject.transform.up * subCenter.y * subObject.transform.localScale.y;

            return meshCenter;

        }
    }


    /// <summary>
    /// Returns the world center of the first active MeshCollider found on the object or its
    /// children, else of the first BoxCollider, else Vector3.zero. Mesh colliders win even when a
    /// box collider sits nearer the root. A null parentObject throws.
    /// </summary>
    public static Vector3 ParentCenter(GameObject parentObject)
    {
        Vector3 parentCenter = Vector3.zero;
        MeshCollider sizeMeshCOllider = parentObject.GetComponentInChildren<MeshCollider>();
        if (null != sizeMeshCOllider)
        {
            return sizeMeshCOllider.bounds.center;
        }
        BoxCollider sizeBoxCollider = parentObject.GetComponentInChildren<BoxCollider>();
        if (null != sizeBoxCollider)
        {
            return sizeBoxCollider.bounds.center;
        }
        return parentCenter;
    }

    /// <summary>
    /// mesh size，squeeze parent child local scale to actual world scale
    /// </summary>
    /// <param name="subObject"></param>
    /// <returns></returns>
    public static Vector3 MeshBoundExtentsSize(this GameObject subObject, GameObject parentObject = null)
    {
        if (null == subObject)
        {
            return Vector3.zero;
        }

        if (null == subObject.GetComponent<MeshFilter>())
        {
            return Vector3.zero;
        }
        if (null == subObject.GetComponent<MeshFilter>())
        {
            return Vector3.zero;
        }
        // Extents are half sizes, so the result is half the width, height and depth. When the
        // render mesh has empty bounds, the MeshCollider's shared mesh is used instead.
        Vector3 mMeshSize = subObject.GetComponent<MeshFilter>().mesh.bounds.extents;
        if (mMeshSize == Vector3.zero && subObject.GetComponent<MeshCollider>())
        {
            mMeshSize = subObject.GetComponent<MeshCollider>().sharedMesh.bounds.extents;
        }
        // Only the object's own localScale is applied; parent scale is not.
        float sizeX = mMeshSize.x * subObject.GetComponent<Transform>().localScale.x;
        float sizeY = mMeshSize.y * subObject.GetComponent<Transform>().localScale.y;
        float sizeZ = mMeshSize.z * subObject.GetComponent<Transform>().localScale.z;
        float angle = 0;
        Vector3 finalSize = Vector3.zero;
        //parent object value defense
        if (null == parentObject)
        {
            // Without a parent, the result stays in the object's own axes.
            finalSize.x = sizeX;
            finalSize.y = sizeY;
            finalSize.z = sizeZ;
            return finalSize;
        }
        // Each parent axis takes the size of whichever sub-object axis is parallel to it, within 2
        // degrees either way. Vector3.Angle returns 0 to 180, so the test reduces to under 2 or
        // over 178. Example: scaled sizes (1, 1, 0.25) on an object turned 90 degrees about y give
        // x = 0.25, y = 1 and z = 1. A parent axis with no parallel sub axis, as with a 45-degree
        // turn, gets 0.
        angle = Vector3.Angle(parentObject.transform.right, subObject.transform.right);
        if ((angle < 2 && angle > -1) || (angle < 182 && angle > 178))
        {
            finalSize.x = sizeX;
        }
        else
        {
            angle = Vector3.Angle(parentObject.transform.right, subObject.transform.forward);
            if ((angle < 2 && angle > -1) || (angle < 182 && angle > 178))
            {
                finalSize.x = sizeZ;
            }
            else
            {
                angle = Vector3.Angle(parentObject.transform.right, subObject.transform.up);
                if ((angle < 2 && angle > -1) || (angle < 182 && angle > 178))
                {
                    finalSize.x = sizeY;
                }
            }
        }

        angle = Vector3.Angle(parentObject.transform.up, subObject.transform.up);
        if ((angle < 2 && angle > -1) || (angle < 182 && angle > 178))
        {
            finalSize.y = sizeY;
        }
        else
        {
            angle = Vector3.Angle(parentObject.transform.up, subObject.transform.forward);
            if ((angle < 2 && angle > -1) || (angle < 182 && angle > 178))
            {
                finalSize.y = sizeZ;
            }
            else
            {
                angle = Vector3.Angle(parentObject.transform.up, subObject.transform.right);
                if ((angle < 2 && angle > -1) || (angle < 182 && angle > 178))
                {
                    finalSize.y = sizeX;
                }
            }
        }

        angle = Vector3.Angle(parentObject.transform.forward, subObject.transform.forward);
        if ((angle < 2 && angle > -1) || (angle < 182 && angle > 178))
        {
            finalSize.z = sizeZ;
        }
        else
        {
            angle = Vector3.Angle(parentObject.transform.forward, subObject.transform.right);
            if ((angle < 2 && angle > -1) || (angle < 182 && angle > 178))
            {
                finalSize.z = sizeX;
            }
            else
            {
                angle = Vector3.Angle(parentObject.transform.forward, subObject.transform.up);
                if ((angle < 2 && angle > -1) || (angle < 182 && angle > 178))
                {
                    finalSize.z = sizeY;
                }
            }
        }
        return finalSize;
    }

    /// <summary>
    /// render bounds size, aligned to world axes
    /// </summary>
    /// <param name="renderTransform"></param>
    /// <returns></returns>
    public static Vector3 RenderBoundExtentsSize(Transform renderTransform)
    {
        if (null == renderTransform)
        {
            return Vector3.zero;
        }
        if (null == renderTransform.GetComponent<MeshRenderer>())
        {
            return Vector3.zero;
        }
        // Renderer bounds form a world-aligned box, and size is the full size, not half as in
        // MeshBoundExtentsSize.
        Vector3 meshSize = renderTransform.GetComponent<MeshRenderer>().bounds.size;
        float sizeX = meshSize.x;
        float sizeY = meshSize.y;
        float sizeZ = meshSize.z;
        float angle = 0;
        Vector3 finalSize = Vector3.zero;

        // Uses the same axis matching as MeshBoundExtentsSize but against world axes, so the world
        // box is re-expressed along the object's own axes. Example: a renderer turned 90 degrees
        // about y with world size (0.5, 2, 3) has right along world -z, giving x = 3, y = 2 and z
        // = 0.5.
        angle = Vector3.Angle(renderTransform.right, Vector3.right);
        if ((angle < 2 && angle > -1) || (angle < 182 && angle > 178))
        {
            finalSize.x = sizeX;
        }
        else
        {
            angle = Vector3.Angle(renderTransform.right, Vector3.forward);
            if ((angle < 2 && angle > -1) || (angle < 182 && angle > 178))
            {
                finalSize.x = sizeZ;
            }
            else
            {
                angle = Vector3.Angle(renderTransform.right, Vector3.up);
                if ((angle < 2 && angle > -1) || (angle < 182 && angle > 178))
                {
                    finalSize.x = sizeY;
                }
            }
        }

        angle = Vector3.Angle(renderTransform.up, Vector3.up);
        if ((angle < 2 && angle > -1) || (angle < 182 && angle > 178))
        {
            finalSize.y = sizeY;
        }
        else
        {
            angle = Vector3.Angle(renderTransform.up, Vector3.forward);
            if ((angle < 2 && angle > -1) || (angle < 182 && angle > 178))
            {
                finalSize.y = sizeZ;
            }
            else
            {
                angle = Vector3.Angle(renderTransform.up, Vector3.right);
                if ((angle < 2 && angle > -1) || (angle < 182 && angle > 178))
                {
                    finalSize.y = sizeX;
                }
            }
        }

        angle = Vector3.Angle(renderTransform.forward, Vector3.forward);
        if ((angle < 2 && angle > -1) || (angle < 182 && angle > 178))
        {
            finalSize.z = sizeZ;
        }
        else
        {
            angle = Vector3.Angle(renderTransform.forward, Vector3.right);
            if ((angle < 2 && angle > -1) || (angle < 182 && angle > 178))
            {
                finalSize.z = sizeX;
            }
            else
            {
                angle = Vector3.Angle(renderTransform.forward, Vector3.up);
                if ((angle < 2 && angle > -1) || (angle < 182 && angle > 178))
                {
                    finalSize.z = sizeY;
                }
            }
        }
        return finalSize;
    }

    /// <summary>
    /// Returns the world center of the object's MeshRenderer bounds, or Vector3.zero for a null
    /// transform or a missing MeshRenderer.
    /// </summary>
    public static Vector3 RenderBoundCenter(Transform renderTransform)
    {
        if (null == renderTransform)
        {
            return Vector3.zero;
        }
        MeshRenderer renderComponent = renderTransform.GetComponent<MeshRenderer>();
        if (null == renderComponent)
        {
            return Vector3.zero;
        }
        Vector3 renderCenter = renderComponent.bounds.center;
        return renderCenter;
    }

    /// <summary>
    /// Finds the normal of a thin collider as seen from forwardPos. It first picks the thinnest
    /// axis of the world bounds as a world direction. It then snaps that direction to one of the
    /// collider's local axes within 5 degrees. Finally it casts from forwardPos both ways along it
    /// and returns the direction pointing back toward forwardPos.
    /// </summary>
    public static Vector3 WallNormalDirector(Collider coll, Vector3 forwardPos)
    {
        float disZ = 0;
        Vector3 wallForward = coll.gameObject.transform.up;
        // Example of the thinnest-axis choice: size (4, 3, 0.2) takes the first branch with z
        // thinnest, giving disZ 0.2 and world forward. Size (0.2, 3, 4) falls to the last branch
        // and gives world right.
        if (coll.bounds.size.x > coll.bounds.size.y)
        {
            if (coll.bounds.size.y > coll.bounds.size.z)
            {
                disZ = coll.bounds.size.z;
                wallForward = Vector3.forward;
            }
            else
            {
                disZ = coll.bounds.size.y;
                wallForward = Vector3.up;
            }
        }
        else if (coll.bounds.size.x > coll.bounds.size.z)
        {
            disZ = coll.bounds.size.z;
            wallForward = Vector3.forward;
        }
        else
        {
            disZ = coll.bounds.size.x;
            wallForward = Vector3.right;
        }
        // A collider thicker than 1 unit, or one whose thin axis is vertical like a floor, gives
        // Vector3.zero.
        if (disZ > 1f)
        {
            return Vector3.zero;
        }
        if (wallForward == Vector3.up)
        {
            return Vector3.zero;
        }
        Ray rayFortDirect;
        RaycastHit outHitMessage;
        // The world axis is replaced by the collider's own up, right or forward when one of them
        // lies within 5 degrees of it in either direction, so a slightly rotated wall uses its
        // exact local direction. With no match, the world axis is kept.
        float selectAngle = Vector3.Angle(wallForward, coll.gameObject.transform.up);
        if ((selectAngle >= 0 && selectAngle <= 5) || (selectAngle >= 175 && selectAngle <= 185))
        {
            wallForward = coll.gameObject.transform.up;
        }
        else
        {
            selectAngle = Vector3.Angle(wallForward, coll.gameObject.transform.right);
            if ((selectAngle >= 0 && selectAngle <= 5) || (selectAngle >= 175 && selectAngle <= 185))
            {
                wallForward = coll.gameObject.transform.right;
            }
            else
            {
                selectAngle = Vector3.Angle(wallForward, coll.gameObject.transform.forward);
                if ((selectAngle >= 0 && selectAngle <= 5) || (selectAngle >= 175 && selectAngle <= 185))
                {
                    wallForward = coll.gameObject.transform.forward;
                }
            }
        }

        // A hit along wallForward within 5 units means forwardPos is on the -wallForward side, so
        // that direction is returned. A hit in the opposite direction gives wallForward.
        rayFortDirect = new Ray(forwardPos, wallForward);
        if (coll.Raycast(rayFortDirect, out outHitMessage, 5f))
        {
            return -wallForward;
        }

        rayFortDirect = new Ray(forwardPos, -wallForward);
        if (coll.Raycast(rayFortDirect, out outHitMessage, 5f))
        {
            return wallForward;
        }

        // When both rays miss, a point inside the bounds gives the collider's up. Otherwise, the
        // sign of the offset from the bounds center along wallForward picks the side.
        Vector3 closePoint = coll.bounds.ClosestPoint(forwardPos);

        Vector3 differencePos = forwardPos - closePoint;
        if (differencePos == Vector3.zero)
        {
            return coll.gameObject.transform.up;
        }
        float upAngle = Vector3.Dot(Vector3.Project(forwardPos - coll.bounds.center, wallForward).normalized, wallForward);
        if (upAngle < 0)
        {
            wallForward = -wallForward;
        }
        return wallForward;
    }

    /// <summary>
    /// Returns two bottom points of the entity, ordered by their side relative to the camera object
    /// found at the fixed path under Util.MainRootObj. The center comes from ParentCenter and the
    /// half sizes from MeshBoundExtentsSize. The result is null unless offset is
    /// ButtomRotationPosition and that camera object is found.
    /// </summary>
    public static Vector3[] MeshBoundOffsetList(GameObject subObject, GameObject parentObject, OffsetEntity offset = OffsetEntity.ButtomRotationPosition)
    {
        Vector3 parentCenter = ParentCenter(parentObject);
        Vector3 subExtentSize = MeshBoundExtentsSize(subObject, parentObject);
        GameObject rotationCenter = CoreUtility.findGameObject(Util.MainRootObj.gameObject, "MojingRoot/MojingMain/MojingVrHead/Main Camera");
        
        Vector3 centerPoint = Vector3.zero;
        if (offset == OffsetEntity.ButtomRotationPosition && null != rotationCenter)
        {
            // The four bottom corners lie one half-height below the center. Each adds plus or
            // minus the half width along parent right and the half depth along parent forward, and
            // their mean is the bottom face center.
            Vector3[] pointArray = new Vector3[4];
            pointArray[0] = parentCenter + parentObject.transform.right * subExtentSize.x
                - parentObject.transform.up * subExtentSize.y
                + parentObject.transform.forward * subExtentSize.z;
            pointArray[1] = parentCenter - parentObject.transform.right * subExtentSize.x
                - parentObject.transform.up * subExtentSize.y
                + parentObject.transform.forward * subExtentSize.z;
            pointArray[2] = parentCenter + parentObject.transform.right * subExtentSize.x
                - parentObject.transform.up * subExtentSize.y
                - parentObject.transform.forward * subExtentSize.z;
            pointArray[3] = parentCenter - parentObject.transform.right * subExtentSize.x
                - parentObject.transform.up * subExtentSize.y
                - parentObject.transform.forward * subExtentSize.z;
            centerPoint = (pointArray[0] + pointArray[1] + pointArray[2] + pointArray[3]) / 4;

            // Exchange sort by distance to the camera, ascending, which moves each corner together
            // with its distance. Afterwards pointArray[0] is the nearest corner, and [1] and [2]
            // are the next two.
            float[] forwardSide = new float[4];
            forwardSide[0] = Vector3.Distance(rotationCenter.transform.position, pointArray[0]);
            forwardSide[1] = Vector3.Distance(rotationCenter.transform.position, pointArray[1]);
            forwardSide[2] = Vector3.Distance(rotationCenter.transform.position, pointArray[2]);
            forwardSide[3] = Vector3.Distance(rotationCenter.transform.position, pointArray[3]);
            for (int forwardIndex = 0; forwardIndex < forwardSide.Length - 1; ++forwardIndex)
            {
                for (int forwardSubIndex = forwardIndex + 1; forwardSubIndex < forwardSide.Length; ++forwardSubIndex)
                {
                    if (forwardSide[forwardSubIndex] < forwardSide[forwardIndex])
                    {
                        float forceChange = forwardSide[forwardIndex];
                        forwardSide[forwardIndex] = forwardSide[forwardSubIndex];
                        forwardSide[forwardSubIndex] = forceChange;
                        Vector3 forceVecchange = pointArray[forwardIndex];
                        pointArray[forwardIndex] = pointArray[forwardSubIndex];
                        pointArray[forwardSubIndex] = forceVecchange;
                    }
                }
            }

            // These are the midpoints between the nearest corner and the second and third nearest.
            // The one farther from the bottom center is pulled in along its direction until both
            // are equally far; distances 0.5 and 0.8, for example, become 0.5 and 0.5.
            Vector3 forcePointOne = (pointArray[0] + pointArray[1]) / 2;
            Vector3 forcePointTwo = (pointArray[0] + pointArray[2]) / 2;
            float disPointOne = Vector3.Distance(forcePointOne, centerPoint);
            float disPointTwo = Vector3.Distance(forcePointTwo, centerPoint);
            if (disPointOne < disPointTwo)
            {
                forcePointTwo = centerPoint + (forcePointTwo - centerPoint).normalized * disPointOne;
            }
            else
            {
                forcePointOne = centerPoint + (forcePointOne - centerPoint).normalized * disPointTwo;
            }

            // The signs come from the y component of the cross product between the
            // camera-to-center direction and the camera-to-point direction, both flattened to the
            // ground plane. With Unity's x-right, z-forward layout seen from above, a negative
            // value means the point lies left of the line of sight.
            Vector3 disVecCenter = Vector3.ProjectOnPlane(centerPoint - rotationCenter.transform.position, Vector3.up);

            float dotSide1 = Vector3.Dot(Vector3.up
                 , Vector3.Cross(disVecCenter, Vector3.ProjectOnPlane(forcePointOne - rotationCenter.transform.position, Vector3.up)));
            float dotSide2 = Vector3.Dot(Vector3.up
                , Vector3.Cross(disVecCenter, Vector3.ProjectOnPlane(forcePointTwo - rotationCenter.transform.position, Vector3.up)));
            Debug.LogErrorFormat("dotSide1:{0}, dotSide2:{1}", dotSide1, dotSide2);
            // The returned pair therefore starts with forcePointOne when it lies to the left, and
            // with forcePointTwo otherwise.
            if (dotSide1 < 0)
            {
                return new Vector3[2] { forcePointOne, forcePointTwo };
            }
            else
            {
                return new Vector3[2] { forcePointTwo, forcePointOne };
            }
        }
        return null;
    }

    /// <summary>
    /// Returns one anchor point of the entity, selected by offset. Center returns ParentCenter
    /// without needing the camera. The other modes need the camera object and return Vector3.zero
    /// without it, as does any value not handled below.
    /// </summary>
    public static Vector3 MeshBoundOffsetPosition(GameObject subObject, GameObject parentObject, OffsetEntity offset = OffsetEntity.Center)
    {
        Vector3 parentCenter = ParentCenter(parentObject);
        Vector3 subExtentSize = MeshBoundExtentsSize(subObject, parentObject);
        GameObject rotationCenter = CoreUtility.findGameObject(Util.MainRootObj.gameObject, "MojingRoot/MojingMain/MojingVrHead/Main Camera");
        Vector3 centerPoint = Vector3.zero;
        if (offset == OffsetEntity.Center)
        {
            return parentCenter;
        }
        else if (offset == OffsetEntity.TopCenter)
        {
            // TopCenter is the mean of the four top corners, which is the center raised by the
            // half-height along parent up. Example: center (0,1,0) with world up and a half-height
            // of 0.5 gives (0,1.5,0).
            if (null != rotationCenter)
            {
                Vector3 forcePosOne = parentCenter + parentObject.transform.right * subExtentSize.x
                    + parentObject.transform.up * subExtentSize.y
                    + parentObject.transform.forward * subExtentSize.z;
                Vector3 forcePosTwo = parentCenter - parentObject.transform.right * subExtentSize.x
                    + parentObject.transform.up * subExtentSize.y
                    + parentObject.transform.forward * subExtentSize.z;
                Vector3 forcePosThree = parentCenter + parentObject.transform.right * subExtentSize.x
                    + parentObject.transform.up * subExtentSize.y
                    - parentObject.transform.forward * subExtentSize.z;
                Vector3 forcePosFour = parentCenter - parentObject.transform.right * subExtentSize.x
                    + parentObject.transform.up * subExtentSize.y
                    - parentObject.transform.forward * subExtentSize.z;
                centerPoint = (forcePosOne + forcePosTwo + forcePosThree + forcePosFour) / 4;
                return centerPoint;
            }
        }
        else if (offset == OffsetEntity.TopLeft)
        {
            if (null != rotationCenter)
            {
                Vector3[] pointArray = new Vector3[4];
                pointArray[0] = parentCenter + parentObject.transform.right * subExtentSize.x
                    + parentObject.transform.up * subExtentSize.y
                    + parentObject.transform.forward * subExtentSize.z;
                pointArray[1] = parentCenter - parentObject.transform.right * subExtentSize.x
                    + parentObject.transform.up * subExtentSize.y
                    + parentObject.transform.forward * subExtentSize.z;
                pointArray[2] = parentCenter + parentObject.transform.right * subExtentSize.x
                    + parentObject.transform.up * subExtentSize.y
                    - parentObject.transform.forward * subExtentSize.z;
                pointArray[3] = parentCenter - parentObject.transform.right * subExtentSize.x
                    + parentObject.transform.up * subExtentSize.y
                    - parentObject.transform.forward * subExtentSize.z;
                centerPoint = (pointArray[0] + pointArray[1] + pointArray[2] + pointArray[3]) / 4;

                Vector3 forceguidC = Vector3.ProjectOnPlane(centerPoint - rotationCenter.transform.position, Vector3.up);

                // Each top corner gets the same left/right sign value used in MeshBoundOffsetList.
                // The exchange sort puts the most negative value first, so TopLeft returns the
                // corner farthest to the left of the camera's line to the top center.
                float[] shellArr = new float[4];
                shellArr[0] = Vector3.Dot(Vector3.up
                    , Vector3.Cross(forceguidC, Vector3.ProjectOnPlane(pointArray[0] - rotationCenter.transform.position, Vector3.up)));
                shellArr[1] = Vector3.Dot(Vector3.up
                    , Vector3.Cross(forceguidC, Vector3.ProjectOnPlane(pointArray[1] - rotationCenter.transform.position, Vector3.up)));
                shellArr[2] = Vector3.Dot(Vector3.up
                    , Vector3.Cross(forceguidC, Vector3.ProjectOnPlane(pointArray[2] - rotationCenter.transform.position, Vector3.up)));
                shellArr[3] = Vector3.Dot(Vector3.up
                    , Vector3.Cross(forceguidC, Vector3.ProjectOnPlane(pointArray[3] - rotationCenter.transform.position, Vector3.up)));
                for (int forceGradIndex = 0; forceGradIndex < shellArr.Length - 1; ++forceGradIndex)
                {
                    for (int forceGradSubIndex = forceGradIndex + 1; forceGradSubIndex < shellArr.Length; ++forceGradSubIndex)
                    {
                        if (shellArr[forceGradSubIndex] < shellArr[forceGradIndex])
                        {
                            float forceChange = shellArr[forceGradIndex];
                            shellArr[forceGradIndex] = shellArr[forceGradSubIndex];
                            shellArr[forceGradSubIndex] = forceChange;
                            Vector3 forceVecchange = pointArray[forceGradIndex];
                            pointArray[forceGradIndex] = pointArray[forceGradSubIndex];
                            pointArray[forceGradSubIndex] = forceVecchange;
                        }
                    }
                }
                return pointArray[0];
            }
        }
        else if (offset == OffsetEntity.TopRight)
        {
            if (null != rotationCenter)
            {
                Vector3[] pointArray = new Vector3[4];
                pointArray[0] = parentCenter + parentObject.transform.right * subExtentSize.x
                    + parentObject.transform.up * subExtentSize.y
                    + parentObject.transform.forward * subExtentSize.z;
                pointArray[1] = parentCenter - parentObject.transform.right * subExtentSize.x
                    + parentObject.transform.up * subExtentSize.y
                    + parentObject.transform.forward * subExtentSize.z;
                pointArray[2] = parentCenter + parentObject.transform.right * subExtentSize.x
                    + parentObject.transform.up * subExtentSize.y
                    - parentObject.transform.forward * subExtentSize.z;
                pointArray[3] = parentCenter - parentObject.transform.right * subExtentSize.x
                    + parentObject.transform.up * subExtentSize.y
                    - parentObject.transform.forward * subExtentSize.z;
                centerPoint = (pointArray[0] + pointArray[1] + pointArray[2] + pointArray[3]) / 4;

                Vector3 forceguidC = Vector3.ProjectOnPlane(centerPoint - rotationCenter.transform.position, Vector3.up);

                float[] shellArr = new float[4];
                shellArr[0] = Vector3.Dot(Vector3.up
                    , Vector3.Cross(forceguidC, Vector3.ProjectOnPlane(pointArray[0] - rotationCenter.transform.position, Vector3.up)));
                shellArr[1] = Vector3.Dot(Vector3.up
                    , Vector3.Cross(forceguidC, Vector3.ProjectOnPlane(pointArray[1] - rotationCenter.transform.position, Vector3.up)));
                shellArr[2] = Vector3.Dot(Vector3.up
                    , Vector3.Cross(forceguidC, Vector3.ProjectOnPlane(pointArray[2] - rotationCenter.transform.position, Vector3.up)));
                shellArr[3] = Vector3.Dot(Vector3.up
                    , Vector3.Cross(forceguidC, Vector3.ProjectOnPlane(pointArray[3] - rotationCenter.transform.position, Vector3.up)));
                for (int forceGradIndex = 0; forceGradIndex < shellArr.Length - 1; ++forceGradIndex)
                {
                    for (int forceGradSubIndex = forceGradIndex + 1; forceGradSubIndex < shellArr.Length; ++forceGradSubIndex)
                    {
                        // The comparison is reversed here, sorting in descending order, so
                        // TopRight returns the corner with the largest value, the one farthest to
                        // the right.
                        if (shellArr[forceGradSubIndex] > shellArr[forceGradIndex])
                        {
                            float forceChange = shellArr[forceGradIndex];
                            shellArr[forceGradIndex] = shellArr[forceGradSubIndex];
                            shellArr[forceGradSubIndex] = forceChange;
                            Vector3 forceVecchange = pointArray[forceGradIndex];
                            pointArray[forceGradIndex] = pointArray[forceGradSubIndex];
                            pointArray[forceGradSubIndex] = forceVecchange;
                        }
                    }
                }
                return pointArray[0];
            }
        }
        else if (offset == OffsetEntity.ButtomRotationPosition)
        {
            if (null != rotationCenter)
            {
                Vector3[] pointArray = new Vector3[4];
                pointArray[0] = parentCenter + parentObject.transform.right * subExtentSize.x
                    - parentObject.transform.up * subExtentSize.y
                    + parentObject.transform.forward * subExtentSize.z;
                pointArray[1] = parentCenter - parentObject.transform.right * subExtentSize.x
                    - parentObject.transform.up * subExtentSize.y
                    + parentObject.transform.forward * subExtentSize.z;
                pointArray[2] = parentCenter + parentObject.transform.right * subExtentSize.x
                    - parentObject.transform.up * subExtentSize.y
                    - parentObject.transform.forward * subExtentSize.z;
                pointArray[3] = parentCenter - parentObject.transform.right * subExtentSize.x
                    - parentObject.transform.up * subExtentSize.y
                    - parentObject.transform.forward * subExtentSize.z;
                centerPoint = (pointArray[0] + pointArray[1] + pointArray[2] + pointArray[3]) / 4;

                // Same nearest-corner sort as in MeshBoundOffsetList; this mode returns the bottom
                // corner closest to the camera.
                float[] forwardSide = new float[4];
                forwardSide[0] = Vector3.Distance(rotationCenter.transform.position, pointArray[0]);
                forwardSide[1] = Vector3.Distance(rotationCenter.transform.position, pointArray[1]);
                forwardSide[2] = Vector3.Distance(rotationCenter.transform.position, pointArray[2]);
                forwardSide[3] = Vector3.Distance(rotationCenter.transform.position, pointArray[3]);
                for (int forwardIndex = 0; forwardIndex < forwardSide.Length - 1; ++forwardIndex)
                {
                    for (int forwardSubIndex = forwardIndex + 1; forwardSubIndex < forwardSide.Length; ++forwardSubIndex)
                    {
                        if (forwardSide[forwardSubIndex] < forwardSide[forwardIndex])
                        {
                            float forceChange = forwardSide[forwardIndex];
                            forwardSide[forwardIndex] = forwardSide[forwardSubIndex];
                            forwardSide[forwardSubIndex] = forceChange;
                            Vector3 forceVecchange = pointArray[forwardIndex];
                            pointArray[forwardIndex] = pointArray[forwardSubIndex];
                            pointArray[forwardSubIndex] = forceVecchange;
                        }
                    }
                }

                Vector3 forcePointOne = (pointArray[0] + pointArray[1]) / 2;
                Vector3 forcePointTwo = (pointArray[0] + pointArray[2]) / 2;
                float disPointOne = Vector3.Distance(forcePointOne, centerPoint);
                float disPointTwo = Vector3.Distance(forcePointTwo, centerPoint);
                if (disPointOne < disPointTwo)
                {
                    forcePointTwo = centerPoint + (forcePointTwo - centerPoint).normalized * disPointOne;
                }
                else
                {
                    forcePointOne = centerPoint + (forcePointOne - centerPoint).normalized * disPointTwo;
                }
                return pointArray[0];
            }
        }
        return Vector3.zero;
    }

    /// <summary>
    /// Returns the half sizes of a model's sub-object along the model's axes, using
    /// FindSubGameObject and then MeshBoundExtentsSize. Returns Vector3.zero when no collider
    /// object is found.
    /// </summary>
    public static Vector3 MeshSize(GameObject mesh_object)
    {
        GameObject subObject = null;
        Vector3 meshSize = Vector3.zero;
        subObject = UtilToolFunction.FindSubGameObject(mesh_object);
        if (null != subObject)
        {
            meshSize = MeshBoundExtentsSize(subObject, mesh_object);
        }

        return meshSize;
    }

    /// <summary>
    /// 添加点击及双击事件
    /// </summary>
    /// <param name="rootObject"></param>
    public static void AddFingerEvent(GameObject rootObject)
    {
        if (null == rootObject)
        {
            return;
        }

        // Records whether the first passes attached any handlers. Only colliders on the Entity,
        // Default or SelectedEntity layers qualify.
        bool exitMeshCollider = false;
        MeshCollider[] meshCollider = rootObject.transform.GetComponentsInChildren<MeshCollider>();
        foreach (var item in meshCollider)
        {
            if (item.gameObject.layer == LayerMask.NameToLayer("Entity")
                || item.gameObject.layer == LayerMask.NameToLayer("Default")
                || item.gameObject.layer == LayerMask.NameToLayer("SelectedEntity"))
            {
                // The first choice is qualifying colliders whose object has no BaseTag, that is,
                // the parts rather than the tagged root.
                if(null==item.GetComponent<BaseTag>())
                {
                    item.gameObject.AddComponent<EntityTapMe>();
                    item.gameObject.AddComponent<DoubleTapMe>();
                    exitMeshCollider = true;
                }
            }
        }

        BoxCollider[] boxColliders = rootObject.GetComponentsInChildren<BoxCollider>();
        foreach (var item in boxColliders)
        {
            if (item.gameObject.layer == LayerMask.NameToLayer("Entity")
                || item.gameObject.layer == LayerMask.NameToLayer("Default")
                || item.gameObject.layer == LayerMask.NameToLayer("SelectedEntity"))
            {
                if(null==item.GetComponent<BaseTag>())
                {
                    item.gameObject.AddComponent<EntityTapMe>();
                    item.gameObject.AddComponent<DoubleTapMe>();
                    exitMeshCollider = true;
                }
            }
        }

        // If no such part exists, every qualifying collider gets the handlers, including the
        // tagged root. Nothing checks for handlers already present, so a repeated call adds
        // another pair.
        if (!exitMeshCollider)
        {
            foreach (var item in meshCollider)
            {
                if (item.gameObject.layer == LayerMask.NameToLayer("Entity")
                    || item.gameObject.layer == LayerMask.NameToLayer("Default")
                    || item.gameObject.layer == LayerMask.NameToLayer("SelectedEntity"))
                {
                    item.gameObject.AddComponent<EntityTapMe>();
                    item.gameObject.AddComponent<DoubleTapMe>();
                }
            }

            foreach (var item in boxColliders)
            {
                if (item.gameObject.layer == LayerMask.NameToLayer("Entity")
                    || item.gameObject.layer == LayerMask.NameToLayer("SelectedEntity")
                    || item.gameObject.layer == LayerMask.NameToLayer("Default"))
                {
                    item.gameObject.AddComponent<EntityTapMe>();
                    item.gameObject.AddComponent<DoubleTapMe>();
                }
            }
        }
    }

    /// <summary>
    /// 删除点击及双击事件
    /// </summary>
    /// <param name="rootObject"></param>
    public static void DestroyFingerEvent(GameObject rootObject)
    {
        if (null == rootObject)
        {
            return;
        }
        // Visits every active box and mesh collider under the root, whatever its layer, and
        // removes one EntityTapMe and one DoubleTapMe from its object. An object with both
        // collider kinds is visited twice.
        BoxCollider[] boxColliders = rootObject.GetComponentsInChildren<BoxCollider>();
        EntityTapMe oneComponent = null;
        DoubleTapMe towComponent = null;
        foreach (var item in boxColliders)
        {

            oneComponent = item.gameObject.GetComponent<EntityTapMe>();
            towComponent = item.gameObject.GetComponent<DoubleTapMe>();
            if (null != oneComponent)
            {
                UnityEngine.Object.DestroyImmediate(oneComponent);
            }
            if (null != towComponent)
            {
                UnityEngine.Object.DestroyImmediate(towComponent);

            }
        }

        MeshCollider[] meshColliders = rootObject.transform.GetComponentsInChildren<MeshCollider>();
        foreach (var item in meshColliders)
        {
            oneComponent = item.gameObject.GetComponent<EntityTapMe>();
            towComponent = item.gameObject.GetComponent<DoubleTapMe>();
            if (null != oneComponent)
            {
                UnityEngine.Object.DestroyImmediate(oneComponent);
            }
            if (null != towComponent)
            {
                UnityEngine.Object.DestroyImmediate(towComponent);
            }
        }
    }
    /// <summary>
    /// 根据编辑器中的名称, 转化为枚举. -1表示失败.
    /// </summary>
    /// <param name="tag_name"></param>
    /// <returns></returns>
    public static int tag_to_spaceName(string tag_name)
    {
        // Enum.Parse throws for null, empty or unknown names, and those cases fall back to
        // Untagged, so a failure returns Untagged's integer value. A numeric string such as "7"
        // parses to 7 even when no member has that value.
        BaseTag.spaceNameTag spaceName = BaseTag.spaceNameTag.Untagged;
        try
        {
            spaceName = (BaseTag.spaceNameTag)Enum.Parse(typeof(BaseTag.spaceNameTag), tag_name);
        }
        catch (Exception)
        {
        }
        return (int)spaceName;
    }
    /// <summary>
    /// 根据编辑器中的名称, 转化为枚举. -1表示失败.
    /// </summary>
    /// <param name="tag_name"></param>
    /// <returns></returns>
    public static int tag_to_channel(string tag_name)
    {
        // On failure this method falls back to 客厅 rather than to Untagged.
        BaseTag.channelTag channel = BaseTag.channelTag.客厅;
        try
        {
            channel = (BaseTag.channelTag)Enum.Parse(typeof(BaseTag.channelTag), tag_name);
        }
        catch (Exception)
        {
        }
        return (int)channel;
    }

    /// <summary>
    /// 根据枚举转化为编辑器中tag. 没有失败
    /// </summary>
    /// <param name="channel"></param>
    /// <returns></returns>
    public static string channel_to_tag(int channel)
    {
        // A value with no named member makes ToString return its digits; 42, for example, gives
        // "42".
        BaseTag.channelTag channelName = BaseTag.channelTag.Untagged;
        try
        {
            channelName = (BaseTag.channelTag)channel;
        }
        catch (Exception)
        {
        }
        return channelName.ToString();
    }

    /// <summary>
    /// Maps a channel value to a space value through the member name: the channel's name is parsed
    /// as a space name. A name that spaceNameTag lacks gives Untagged, while an undefined channel
    /// such as 42 becomes "42" and parses back to 42.
    /// </summary>
    public static int channel_to_spaceId(int channel)
    {
        string tag_name = channel_to_tag(channel);
        return tag_to_spaceName(tag_name);
    }

    /// <summary>
    /// Json错误数据处理
    /// </summary>
    /// <param name="errType"></param>
    public static void JsonRequireError(TbAbsoluteData.ErrType errType)
    {
        // Every message goes out as a DisplayDebug event and is skipped when UtilGlobalEvent has
        // no instance. The two network errors share one message.
        switch (errType)
        {
            case TbAbsoluteData.ErrType.RetJsonNullOrEmpty:
			if (null != TSingletonX<UtilGlobalEvent>.Me)
			{
				TSingletonX<UtilGlobalEvent>.Me.TriggerEvent((int)XEventID.DisplayDebug,string.Format("请确保网络畅通，收不到网络事件Error:{0}",errType.ToString()));
			}
                break;
            case TbAbsoluteData.ErrType.RequestNotAvailable:
              if (null != TSingletonX<UtilGlobalEvent>.Me)
              {
                  TSingletonX<UtilGlobalEvent>.Me.TriggerEvent((int)XEventID.DisplayDebug, string.Format("请确保网络畅通，收不到网络事件Error:{0}", errType.ToString()));
              }
                break;
            case TbAbsoluteData.ErrType.RetJsonNextPageEmpty:
                if (null != TSingletonX<UtilGlobalEvent>.Me)
                {
                    TSingletonX<UtilGlobalEvent>.Me.TriggerEvent((int)XEventID.DisplayDebug, "已经到了终点，没有下一页数据了");
                }
                break;
            default:
                // For any other error type the server bridge is restarted, but only when the event
                // hub exists. The second event stamps the attempt with Time.realtimeSinceStartup.
                if (null != TSingletonX<UtilGlobalEvent>.Me)
                {
                    TSingletonX<UtilGlobalEvent>.Me.TriggerEvent((int)XEventID.DisplayDebug, string.Format("收到服务器异常数据，Error:{0}", errType.ToString()));
                TbServerBridge.Singleton.Tb_StartServerBridge();
                TSingletonX<UtilGlobalEvent>.Me.TriggerEvent((int)XEventID.DisplayDebug, "尝试重连！-" + Time.realtimeSinceStartup);
                }
                break;
        }

    }

    // error object will be remove
    public static TbAssetBundle_Depend_Obj[] CheckDepObject(TbAssetBundle_Depend_Obj[] all_depend_objects)
    {
        // Builds a cleaned copy of the input. Null input gives null; otherwise a new array is
        // returned that may be shorter than the input.
        if (null == all_depend_objects)
            return null;

        // idList spans the whole input, so a target path is kept only at its first occurrence
        // across all objects. Example: paths [p1, p2] then [p2, p3] keep p1 and p2 for the first
        // object and only p3 for the second.
        List<String> idList = new List<string>();

        String firstID = string.Empty;
        List<TbAssetBundle_Depend_Obj> ret = new List<TbAssetBundle_Depend_Obj>();
        List<TbAssetBundle_Data_Obj> dataList = new List<TbAssetBundle_Data_Obj>();
        List<TbAssetBundle_Depend_Target> tarList = new List<TbAssetBundle_Depend_Target>();

        for (int i = 0; i < all_depend_objects.Length; i++)
        {
            TbAssetBundle_Depend_Targets_Group p_t_group = all_depend_objects[i].P_TargetGroup_Obj;
            TbAssetBundle_Data_Obj_Group p_d_group = all_depend_objects[i].P_AssetBundleDataGroup_Obj;

            // The working lists are reused, so they are cleared for each object; ToArray below
            // copies them before the next clear.
            dataList.Clear();
            tarList.Clear();

            if (null != p_t_group.P_TargetGrp)
            {
                for (int j = 0; j < p_t_group.P_TargetGrp.Length; j++)
                {
                    // remove the same targets
                    if (!idList.Contains(p_t_group.P_TargetGrp[j].P_Struct_Path))
                    {
                        idList.Add(p_t_group.P_TargetGrp[j].P_Struct_Path);
                        tarList.Add(p_t_group.P_TargetGrp[j]);
                    }
                }
            }

            // Only the first bundle data entry is kept; any later ones are logged with their index
            // and dropped.
            if (null != p_d_group.P_AllBundleDatas)
            {
                for (int z = 0; z < p_d_group.P_AllBundleDatas.Length; z++)
                {
                    if (z == 0)
                    {
                        firstID = p_d_group.P_AllBundleDatas[0].P_ID;

                        dataList.Add(p_d_group.P_AllBundleDatas[0]);
                    }

                    if (z > 0)
                    {
                        Debug.LogErrorFormat("AB_Data_Object exist more number,index:{0}", z);
                    }
                }
            }

            // An object left with no new target or no data is dropped from the result.
            // P_TargetGroup_Obj and P_AssetBundleDataGroup_Obj are read without null checks.
            if (tarList.Count > 0 && dataList.Count > 0)
            {
                ret.Add(new TbAssetBundle_Depend_Obj(tarList.ToArray(), dataList.ToArray()));
            }

        }

        return ret.ToArray();
    }

    // if position and rotation is 0, remove it
    public static void RemoveTbProduct_Rep_ObjWhenEmpty()
    {
        // Scans every channel's product list for empty placements. With a scene object, that means
        // world x and z both 0 and a rotation exactly equal to identity, with height ignored.
        // Without a scene object, it means stored P_Pos and P_Rot both equal to zero.
        Dictionary<int, List<TbProduct_Rep_Obj>> allChannelProductsRepObjectDic = TbAssetsManager.Singleton.AskToGet_AllChannelProductsDictionary();
        List<TbProduct_Rep_Obj> removeTbProduct_Rep_ObjList = new List<TbProduct_Rep_Obj>();
        // remove
        foreach (KeyValuePair<int, List<TbProduct_Rep_Obj>> item in allChannelProductsRepObjectDic)
        {
            foreach (TbProduct_Rep_Obj p in item.Value)
            {
                if (null != p.P_MainAssetObject)
                {
                    if (p.P_MainAssetObject.transform.position.x == 0 && p.P_MainAssetObject.transform.position.z == 0)
                    {
                        if (Quaternion.identity == p.P_MainAssetObject.transform.rotation)
                        {
                            removeTbProduct_Rep_ObjList.Add(p);
                        }
                    }

                }
                else
                {
                    if (Vector3.zero == p.P_Pos && Vector3.zero == p.P_Rot)
                    {
                        removeTbProduct_Rep_ObjList.Add(p);
                    }
                }
            }
        }

        // Removal runs only after the scan, so no product is removed while the dictionary is still
        // being enumerated.
        for (int i = 0; i < removeTbProduct_Rep_ObjList.Count; i++)
        {
            TbAssetsManager.Singleton.AskToRemove_Product(removeTbProduct_Rep_ObjList[i]);
        }
    }
    /// <summary>
    /// Finds which side of a wall or window rayPos faces by casting only against that collider, up
    /// to 4 units, along the scene root's forward, -forward, right and -right in that order. The
    /// first hit wins and returns the opposite of its cast direction, which points from the surface
    /// back toward rayPos, together with the hit point. No scene root, or no hit, gives a pair of
    /// zero vectors.
    /// </summary>
    public static KeyValuePair<Vector3, Vector3> WallOrWindowForwardDirect(Collider wall_or_window, Vector3 rayPos)
    {

        // Get the forward direction
        if (null != Util.SceneRoot)
        {
            RaycastHit forwardHit;
            if (wall_or_window.Raycast(new Ray(rayPos, Util.SceneRoot.transform.forward), out forwardHit, 4f))
            {
                return new KeyValuePair<Vector3, Vector3>(-Util.SceneRoot.transform.forward, forwardHit.point);
            }
            if (wall_or_window.Raycast(new Ray(rayPos, -Util.SceneRoot.transform.forward), out forwardHit, 4f))
            {
                return new KeyValuePair<Vector3, Vector3>(Util.SceneRoot.transform.forward, forwardHit.point);
            }
            if (wall_or_window.Raycast(new Ray(rayPos, Util.SceneRoot.transform.right), out forwardHit, 4f))
            {
                return new KeyValuePair<Vector3, Vector3>(-Util.SceneRoot.transform.right, forwardHit.point);
            }
            if (wall_or_window.Raycast(new Ray(rayPos, -Util.SceneRoot.transform.right), out forwardHit, 4f))
            {
                return new KeyValuePair<Vector3, Vector3>(Util.SceneRoot.transform.right, forwardHit.point);
            }
        }

        return new KeyValuePair<Vector3, Vector3>(Vector3.zero, Vector3.zero);
    }

    /// <summary>
    /// Returns a 0.1-unit horizontal step from the hit point toward the camera. Example: camera
    /// (1,2,0) and hit (0,1,0) give (1,1,0), flattened to (1,0,0), with the result (0.1,0,0). A
    /// camera straight above the hit gives zero.
    /// </summary>
    public static Vector3 WallOrWindowForwardPosition(Vector3 hitRayPos, Vector3 cameraPosition)
    {
        Vector3 posY = Vector3.ProjectOnPlane(cameraPosition - hitRayPos, Vector3.up);
        return posY.normalized * 0.1f;
    }


    // Check Door When Active
    public static void CheckDoorRight()
    {
        // Works on the children of the "men" object under the scene root. Each door name carries a
        // channel number after its last '-', so "default-3" gives 3; a name without '-' is parsed
        // as a whole.
        GameObject menRoot = CoreUtility.findGameObject(Util.SceneRoot, "men");

        if (null != menRoot)
        {
            // door 不重复
            List<int> idSet = new List<int>();
            // 会变化
            List<int> idForceChange = new List<int>();
            // idForceChange and forceSetChange are parallel lists: index i holds a conflicting
            // channel number and its default door.
            List<Transform> forceSetChange = new List<Transform>();

            // First pass, over DoorTrigger doors whose name contains "default", once per channel
            // number. It casts 1.5 units down from 0.2 above the door onto the Floor layer and
            // reads the floor's tag as a channelTag. An Untagged floor, a tag that is no
            // channelTag name, or a value that differs from the door's number marks the door as a
            // conflict. The channel counts as seen even when the ray misses.
            for (int i = 0; i < menRoot.transform.childCount; i++)
            {
                Transform doorObject = menRoot.transform.GetChild(i);
                if (doorObject.gameObject.layer == LayerMask.NameToLayer("DoorTrigger"))
                {
                    int sep = doorObject.name.LastIndexOf('-');
                    string endStr = string.Empty;
                    if (sep == -1)
                    {
                        endStr = doorObject.name;
                    }
                    else
                    {
                        endStr = doorObject.name.Substring(sep + 1, doorObject.name.Length - sep - 1);
                    }
                    int channelId = -1;
                    // defulat emmpty channel
                    if (int.TryParse(endStr, out channelId) && !idSet.Contains(channelId)&& doorObject.name.Contains("default"))
                    {
                        Ray rayEntityBoom = new Ray(doorObject.position + new Vector3(0, 0.2f, 0), Vector3.down);
                        RaycastHit hitInfo;
                        if (Physics.Raycast(rayEntityBoom, out hitInfo, 1.5f, 1 << LayerMask.NameToLayer("Floor")))
                        {
                            try
                            {
                                BaseTag.channelTag floorTag = (BaseTag.channelTag)Enum.Parse(typeof(BaseTag.channelTag), hitInfo.collider.gameObject.tag);
                                // empty
                                if (floorTag == BaseTag.channelTag.Untagged)
                                {
                                    idForceChange.Add(channelId);
                                    forceSetChange.Add(doorObject);
                                }
                                else
                                {
                                    if (channelId != (int)floorTag)
                                    {
                                        idForceChange.Add(channelId);
                                        forceSetChange.Add(doorObject);
                                    }
                                }

                            }
                            catch (System.Exception)
                            {
                                idForceChange.Add(channelId);
                                forceSetChange.Add(doorObject);
                            }
                        }
                        else
                        {
                            Debug.LogErrorFormat("name:{0}", doorObject.name);
                        }
                        idSet.Add(channelId);
                    }
                }
            }

            // 把有冲突的地方拿来填充
            if (idForceChange.Count != 0)
            {
                // Second pass, over non-default DoorTrigger doors with a conflicting number. A
                // door standing on a floor tagged with that number becomes "default-N", and the
                // conflicting default door is renamed "zhandian-N". Both list entries are then
                // removed, so the swap happens once per channel.
                for (int i = 0; i < menRoot.transform.childCount; i++)
                {
                    Transform doorObject = menRoot.transform.GetChild(i);
                    if (doorObject.name.Contains("default"))
                    {
                        continue;
                    }

                    if (doorObject.gameObject.layer == LayerMask.NameToLayer("DoorTrigger"))
                    {
                        int sep = doorObject.name.LastIndexOf('-');
                        string endStr = string.Empty;
                        if (sep == -1)
                        {
                            endStr = doorObject.name;
                        }
                        else
                        {
                            endStr = doorObject.name.Substring(sep + 1, doorObject.name.Length - sep - 1);
                        }
                        int channelId = -1;
                        if (int.TryParse(endStr, out channelId) && idForceChange.Contains(channelId))
                        {
                            Ray rayEntityBoom = new Ray(doorObject.position + new Vector3(0, 0.2f, 0), Vector3.down);
                            RaycastHit hitInfo;
                            if (Physics.Raycast(rayEntityBoom, out hitInfo, 1.5f, 1 << LayerMask.NameToLayer("Floor")))
                            {
                                try
                                {
                                    BaseTag.channelTag floorTag = (BaseTag.channelTag)Enum.Parse(typeof(BaseTag.channelTag), hitInfo.collider.gameObject.tag);
                                    if (floorTag != BaseTag.channelTag.Untagged)
                                    {
                                        if (channelId == (int)floorTag)
                                        {
                                            doorObject.name = "default-" + channelId.ToString();
                                            // IndexOf finds the entry for the number, and the
                                            // first pass records each channel at most once.
                                            int force_index = idForceChange.IndexOf(channelId);
                                            if (force_index != -1 && forceSetChange.Count > force_index)
                                            {
                                                forceSetChange[force_index].name = "zhandian-" + channelId.ToString();
                                                forceSetChange.Remove(forceSetChange[force_index]);
                                                idForceChange.RemoveAt(force_index);
                                            }
                                        }
                                    }
                                }
                                catch (System.Exception)
                                {

                                }
                            }
                        }
                    }
                }
            }
        }
    }

    public static void CheckDoorHeight()
    {
        // -100 means no floor has been found yet. The value is not reset for each door, so a door
        // whose ray misses uses the last floor height found.
        float floorHeight = -100;

        GameObject menRoot = CoreUtility.findGameObject(Util.SceneRoot, "men");

        if (null != menRoot)
        {
            for (int i = 0; i < menRoot.transform.childCount; i++)
            {
                Transform doorObject = menRoot.transform.GetChild(i);

                // The ray starts 0.1 above the door's position and reaches 5 units down onto the
                // Floor layer.
                Ray rayEntityBoom = new Ray(doorObject.position + new Vector3(0, 0.1f, 0), Vector3.down);
                RaycastHit hitInfo;
                if (Physics.Raycast(rayEntityBoom, out hitInfo, 5f, 1 << LayerMask.NameToLayer("Floor")))
                {
                    floorHeight = hitInfo.point.y;
                }

                BoxCollider firstBox = doorObject.GetComponent<BoxCollider>();
                if (null != firstBox)
                {

                    float boxDant = 0;
                    if (floorHeight != -100)
                    {
                        // boxDant is the gap between the bottom of the door's world box and the
                        // floor. Example: center y 1.2, height 2 and floor 0.1 give 1.2 - 0.1 - 1
                        // = 0.1, so the door moves down by 0.1. A negative gap, where the box
                        // reaches below the floor, leaves the door unchanged.
                        boxDant = firstBox.bounds.center.y - floorHeight - firstBox.bounds.size.y / 2;


                        if (boxDant >= 0)
                        {
                            doorObject.position = doorObject.position + new Vector3(0, -boxDant, 0);
                        }
                    }
                }
            }
        }
    }
}
