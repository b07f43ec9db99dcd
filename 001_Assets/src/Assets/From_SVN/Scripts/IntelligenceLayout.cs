/*
 * Matches furniture product entities to placement markers, which are the ProductMarkerInfo
 * components under this GameObject. It moves each placed product onto its marker and turns the
 * player and camera toward it. Marker state lives in marker_list, grouped by space id. Products
 * that got no marker are kept per channel in unlayout_in_marker_products_list. ClearMarkerData
 * rebuilds both and must run before any matching; analysis_exist_layout guards it. Global events
 * drive the work: placing a new entity, running a one-key theme design (walls, then floors, then
 * products, chained by callbacks) and storing channel data in PlayerPrefs.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;
using Network;
using Oblavel;
using Oblavel.AssetBundleManager;
using com.welvilin;
using System.Linq;

/// <summary>
/// Attach this component to the GameObject whose children carry the ProductMarkerInfo markers.
/// ClearMarkerData collects them with GetComponentsInChildren on this.gameObject, inactive ones
/// included. Markers elsewhere in the scene are never seen.
/// </summary>
public class IntelligenceLayout : MonoBehaviour
{
    /// <summary>
    /// Key is ProductMarkerInfo.SpaceName. Lookups use
    /// UtilToolFunction.channel_to_spaceId(channel), so a channel finds its markers only when their
    /// SpaceName equals that mapped id. Each OneKeyLayoutSaveData pairs a marker with its own
    /// hadUsed flag and bound item_rep_obj. The placing methods set these together with
    /// marker_scripts.hadUsed and marker_scripts.itemId.
    /// </summary>
    Dictionary<int, List<OneKeyLayoutSaveData>> marker_list = new Dictionary<int, List<OneKeyLayoutSaveData>>();
    /// <summary>
    /// Key is a channel number: UtilParam.Me.channel, or P_Channel in
    /// LayoutAllProductsInChannelIntelligence. Values are products in the scene that are bound to
    /// no marker. HandlerKeyLaoutOverlapProduct offers them as replacement targets, and
    /// OnTriggerIntelligenceRemoveEntityEvent drops them when their object is removed.
    /// </summary>
    Dictionary<int, List<TbProduct_Rep_Obj>> unlayout_in_marker_products_list = new Dictionary<int, List<TbProduct_Rep_Obj>>();
    /// <summary>
    /// Filled by RetOneKeyLayoutData and searched by FindSelectType; it stays empty until
    /// RetOneKeyLayoutData runs.
    /// </summary>
    List<OneKeyLayoutNetworkData> data = new List<OneKeyLayoutNetworkData>();
    /// <summary>
    /// Largest SelectTypes.Count over all markers, recomputed by ClearMarkerData. Every priority
    /// loop runs k from 0 to max_index, so while it is 0 those loops do nothing and no marker can
    /// match by type.
    /// </summary>
    int max_index;
    ProductMarkerInfo[] all_markers;
    string showText = "o";

    bool canAutoLoad = false;
    static Dictionary<string, int> ss;
    /// <summary>
    /// Channel keys already written to PlayerPrefs by IntelliSpaceLayoutEntity, each kept once.
    /// </summary>
    public List<string> channel_Intelli_list = new List<string>();
    /// <summary>
    /// Clearing analysis_exist_layout makes the first entity event, or the first
    /// LayoutExistSceneEntity call, rebuild marker data. If UtilGlobalEvent.Me is null at this
    /// point, no handler is registered and this component reacts to none of the four events.
    /// </summary>
    void Awake()
    {
        analysis_exist_layout = false;
        if (UtilGlobalEvent.Me != null)
        {
            UtilGlobalEvent.Me.RegisterEvent((int)(EventCode.ERROR_WHILE_INSTANCE_ONE_ENTITY), OnCompleteInstaneEntityFromIntelligence);
            UtilGlobalEvent.Me.RegisterEvent((int)EventCode.ONE_KEY_LAYOUT_DESIGN_FINISH, OnCompleteOneKeyLayout);
            UtilGlobalEvent.Me.RegisterEvent((int)EventCode.LAYOUT_PRODUCT_INTELLIGENCE, OnLayoutProductIntelligence);
            UtilGlobalEvent.Me.RegisterEvent((int)EventCode.DESIGN_CHANNEL_INTELLI, IntelliSpaceLayoutEntity);
        }
    }
    /// <summary>
    /// Unregisters exactly the four event and handler pairs added in Awake. A handler added to
    /// Awake without its match here would stay registered after this component is destroyed.
    /// </summary>
    void OnDestroy()
    {
        if (UtilGlobalEvent.Me != null)
        {
            UtilGlobalEvent.Me.UnregisterEvent((int)(EventCode.ERROR_WHILE_INSTANCE_ONE_ENTITY), OnCompleteInstaneEntityFromIntelligence);
            UtilGlobalEvent.Me.UnregisterEvent((int)EventCode.ONE_KEY_LAYOUT_DESIGN_FINISH, OnCompleteOneKeyLayout);
            UtilGlobalEvent.Me.UnregisterEvent((int)EventCode.LAYOUT_PRODUCT_INTELLIGENCE, OnLayoutProductIntelligence);
            UtilGlobalEvent.Me.UnregisterEvent((int)EventCode.DESIGN_CHANNEL_INTELLI, IntelliSpaceLayoutEntity);
        }
    }
    /// <summary>
    /// The payload is cast to KeyValuePair22&lt;string, string[], string&gt;, so any other payload
    /// type throws InvalidCastException. Nothing is stored when Key is null or empty or when Value
    /// is null.
    /// </summary>
    void IntelliSpaceLayoutEntity(object data)
    {
        KeyValuePair22<string, string[], string> curenntCammerPos = (KeyValuePair22<string, string[], string>)data;
        if (!string.IsNullOrEmpty(curenntCammerPos.Key) && curenntCammerPos.Value != null)
        {
            JSONArray jsonStrList = new JSONArray();
            JSONArray areaId = new JSONArray();
            for (int i = 0; i < curenntCammerPos.Value.Length; i++)
            {
                // A null entry becomes an empty JSON string instead of being skipped, so array
                // positions line up with Value. For example ["a", null, "b"] is stored as ["a",
                // "", "b"].
                if(curenntCammerPos.Value[i] ==null)
                {
                    JSONData jsonstr = new JSONData(string.Empty);
                    jsonStrList.Add(jsonstr);
                    continue;
                }
                JSONData jsonstr1 = new JSONData(curenntCammerPos.Value[i]);
                jsonStrList.Add(jsonstr1);
            }
            // Value2 is parsed as a float with the current culture and truncated toward zero by
            // the int cast: "12.7" gives 12 and "-3.9" gives -3. Null or non-numeric text throws
            // here, before anything is written to PlayerPrefs.
            int   dangqianArea = (int)(float.Parse(curenntCammerPos.Value2));
            // Value2 is rewritten as integer text, so the area array holds "12" rather than
            // "12.7".
            curenntCammerPos.Value2 = (dangqianArea).ToString();
            Debug.LogErrorFormat("yesData.Key:{0}, value:{1}, value2:{2}", curenntCammerPos.Key, jsonStrList.ToString(), curenntCammerPos.Value2);
            areaId.Add(curenntCammerPos.Value2);
            // Two PlayerPrefs entries are kept per key: the JSON array under Key and the
            // one-element area array under Key + "area". A later call with the same Key overwrites
            // both.
            PlayerPrefs.SetString(curenntCammerPos.Key, jsonStrList.ToString());
            PlayerPrefs.SetString(curenntCammerPos.Key+"area", areaId.ToString());
            if (!channel_Intelli_list.Contains(curenntCammerPos.Key))
            {
                channel_Intelli_list.Add(curenntCammerPos.Key);
            }

        }
    }
    /// <summary>
    /// True once ClearMarkerData has rebuilt marker_list in this session. While it is true,
    /// LayoutExistSceneEntity returns at once and the entity handler skips its rebuild.
    /// ClearMarkerDataForLayouted sets it back to false.
    /// </summary>
    public bool analysis_exist_layout { get; set; }
    /// <summary>
    /// 设置相机焦点
    /// 根据查看点坐标确定查看点是处于哪个频道中
    /// 获取频道中地板 所在坐标
    /// 当相机看向这个世界某点会出现穿墙现象，这也目前正在做的处理方式
    /// </summary>
    /// <param name="look_at_camera">填充广告时，相机注视的世界坐标</param>
    public void OnSettingCameraFucus(Vector3 look_at_camera)
    {
        RaycastHit hit;
        // The player normally stays at PlayerRoot's current position. It moves to a floor centre
        // only when a Wall-layer collider lies between the camera and the target.
        Vector3 mainCameraPos = Util.MainCameraObj.transform.position;
        Vector3 playerPos = Util.PlayerRoot.transform.position;
        //到达目标点是否会穿墙
        float distance = Vector3.Distance(mainCameraPos, look_at_camera);
        // The ray is limited to the camera-to-target distance, so walls behind the target do not
        // count as blocking.
        if (Physics.Raycast(new Ray(mainCameraPos, look_at_camera - mainCameraPos), out hit, distance, 1 << LayerMask.NameToLayer("Wall")))
        {
            int channel = 0;
            // The camera's channel comes from the tag of the Floor collider within 3 units below
            // it. If no floor is hit, UtilParam.Me.channel is used.
            if (Physics.Raycast(new Ray(mainCameraPos, Vector3.down), out hit, 3.0f, 1 << LayerMask.NameToLayer("Floor")))
            {
                string floor_tag = string.Empty;
                try { floor_tag = hit.collider.gameObject.tag; }
                catch (System.Exception) { Debug.LogErrorFormat("hit.collider.gameObject.name:{0},tag throw exception", hit.collider.gameObject.name); }
                channel = UtilToolFunction.tag_to_channel(floor_tag);
            }
            else
            {
                channel = UtilParam.Me.channel;
            }
            // The candidate standing point is the MeshCollider bounds centre of the first entry
            // FloorGroupRenderList returns for that channel's floors. With no floor renders or no
            // MeshCollider, playerPos keeps its previous value.
            List<Transform> floor_list = FloorInChannelGameObjectList(channel);
            List<Transform> floor_render_list = SaveOneKeyLayout.FloorGroupRenderList(floor_list);
            if (null != floor_render_list && floor_render_list.Count != 0)
            {
                MeshCollider floorMeshCollider = floor_render_list[0].GetComponent<MeshCollider>();
                if (null != floorMeshCollider)
                {
                    playerPos = floorMeshCollider.bounds.center;
                }
            }
            distance = Vector3.Distance(playerPos, look_at_camera);
            // A second check runs from the new standing point. If a wall still blocks the target,
            // the channel is taken from the floor within 5 units below the target itself, moving
            // the player onto the target's floor centre instead.
            if (Physics.Raycast(new Ray(playerPos, look_at_camera - playerPos), out hit, distance, 1 << LayerMask.NameToLayer("Wall")))
            {
                if (Physics.Raycast(new Ray(look_at_camera, Vector3.down), out hit, 5.0f, 1 << LayerMask.NameToLayer("Floor")))
                {
                    string floor_tag = string.Empty;
                    try { floor_tag = hit.collider.gameObject.tag; }
                    catch (System.Exception) { Debug.LogErrorFormat("hit.collider.gameObject.name:{0},tag throw exception", hit.collider.gameObject.name); }
                    channel = UtilToolFunction.tag_to_channel(floor_tag);
                }
                else
                {
                    channel = UtilParam.Me.channel;
                }
                floor_list = FloorInChannelGameObjectList(channel);
                floor_render_list = SaveOneKeyLayout.FloorGroupRenderList(floor_list);
                if (null != floor_render_list && floor_render_list.Count != 0)
                {
                    MeshCollider floorMeshCollider = floor_render_list[0].GetComponent<MeshCollider>();
                    if (null != floorMeshCollider)
                    {
                        playerPos = floorMeshCollider.bounds.center;
                    }
                }
            }
            
        }
        // Far targets pull the player closer. Example: target (0,1,0) and playerPos (10,0,0) are
        // about 10.05 apart, more than 4.5. MoveTowards steps 2.8 toward the player, giving about
        // (2.79,0.72,0). A floor hit within 5 units below puts the player at (2.79,0,0). With no
        // floor hit, playerPos is unchanged.
        if (Vector3.Distance(playerPos, look_at_camera) > 4.5f)
        {
            Vector3 hight_point = Vector3.MoveTowards(look_at_camera, playerPos, 2.8f);
            if (Physics.Raycast(new Ray(hight_point, Vector3.down), out hit, 5.0f, 1 << LayerMask.NameToLayer("Floor")))
            {
                playerPos = hit.point;
            }
        }
        if (Util.PlayerRoot.transform.position != playerPos)
        {
            Util.PlayerRoot.transform.position = playerPos;
        }
        // LookAt sets both pitch and yaw on the camera. The yaw is then moved to PlayerRoot's
        // local rotation, and the camera keeps only the pitch as its local rotation, so any roll
        // is dropped. eulerAngles.x comes back in 0 to 360, so looking 10 degrees up reads 350,
        // which Quaternion.Euler treats the same.
        Util.MainCameraObj.transform.LookAt(look_at_camera);
        float camera_x = Util.MainCameraObj.transform.rotation.eulerAngles.x;
        float camera_y = Util.MainCameraObj.transform.rotation.eulerAngles.y;
        Util.PlayerRoot.transform.localRotation = Quaternion.Euler(new Vector3(0, camera_y, 0));
        Util.MainCameraObj.transform.localRotation = Quaternion.Euler(camera_x, 0, 0);

    }
    /// <summary>
    /// 获取地板 一面墙中心位置。
    /// </summary>
    /// <returns></returns>
    public Vector3 FloorCenterPosition()
    {
        // Vector3.zero is returned when there is no floor render, or the first render has no
        // MeshCollider. CeilingCenterPosition treats zero as "not found".
        Vector3 floorCenter = Vector3.zero;
        RaycastHit hit;
        Vector3 mainCameraPos = Util.MainCameraObj.transform.position;
        int channel = 0;
        // The channel is chosen as in OnSettingCameraFucus: from the tag of the floor within 3
        // units below the camera, else UtilParam.Me.channel.
        if (Physics.Raycast(new Ray(mainCameraPos, Vector3.down), out hit, 3.0f, 1 << LayerMask.NameToLayer("Floor")))
        {
            string floor_tag = string.Empty;
            try { floor_tag = hit.collider.gameObject.tag; }
            catch (System.Exception) { Debug.LogErrorFormat("hit.collider.gameObject.name:{0},tag throw exception", hit.collider.gameObject.name); }
            channel = UtilToolFunction.tag_to_channel(floor_tag);
        }
        else
        {
            channel = UtilParam.Me.channel;
        }
        List<Transform> floor_list = FloorInChannelGameObjectList(channel);
        List<Transform> floor_render_list = SaveOneKeyLayout.FloorGroupRenderList(floor_list);
        if (null != floor_render_list && floor_render_list.Count != 0)
        {
            MeshCollider floorMeshCollider = floor_render_list[0].GetComponent<MeshCollider>();
            if (null != floorMeshCollider)
            {
                floorCenter = floorMeshCollider.bounds.center;
            }
        }
        return floorCenter;
    }
    public Vector3 CeilingCenterPosition()
    {
        Vector3 ceilingcenternPos = Vector3.zero;
        RaycastHit hit;
        Vector3 floorCenter = this.FloorCenterPosition();
        // A floor centre lying exactly at the world origin looks the same as "no floor", so it
        // also returns zero.
        if (floorCenter == Vector3.zero) { return ceilingcenternPos; }
        // Looks up to 6 units above the floor centre for a Ceiling-layer hit; zero is returned
        // when nothing is hit.
        if (Physics.Raycast(new Ray(floorCenter, Vector3.up), out hit, 6.0f, 1 << LayerMask.NameToLayer("Ceiling")))
        {
            ceilingcenternPos = hit.point;
        }
        return ceilingcenternPos;
    }
    /// <summary>
    /// 这个频道中 已经放置，或者还没有放置的点位
    /// </summary>
    /// <param name="channel"></param>
    KeyValuePair<List<OneKeyLayoutSaveData>, List<OneKeyLayoutSaveData>> UseOrUnusedMarkerChannelList(int channel)
    {
        // The returned pair holds unused markers in Key and used ones in Value, split by
        // OneKeyLayoutSaveData.hadUsed rather than marker_scripts.hadUsed. The lists are new, but
        // their entries are the objects stored in marker_list, so changing an entry changes marker
        // state.
        List<OneKeyLayoutSaveData> unused_list = new List<OneKeyLayoutSaveData>();
        List<OneKeyLayoutSaveData> used_list = new List<OneKeyLayoutSaveData>();
        KeyValuePair<List<OneKeyLayoutSaveData>, List<OneKeyLayoutSaveData>> map = new KeyValuePair<List<OneKeyLayoutSaveData>, List<OneKeyLayoutSaveData>>(unused_list, used_list);
        List<OneKeyLayoutSaveData> marker_data;
        // Channels 0 and 1 are handled together: markers from the spaces of both
        // channel_to_spaceId(0) and channel_to_spaceId(1) are gathered. Any other channel uses
        // only its own space.
        if (channel == 0 || channel == 1)
        {
            for (int i = 0; i < 2; i++)
            {
                int scriptKey = UtilToolFunction.channel_to_spaceId(i);
                if (marker_list.TryGetValue(scriptKey, out marker_data))
                {
                    for (int j = 0; j < marker_data.Count; j++)
                    {
                        if (marker_data[j].hadUsed)
                        { used_list.Add(marker_data[j]); }
                        else
                        { unused_list.Add(marker_data[j]); }
                    }
                }
            }
        }
        else
        {
            int scriptKey = UtilToolFunction.channel_to_spaceId(channel);
            if (marker_list.TryGetValue(scriptKey, out marker_data))
            {
                for (int j = 0; j < marker_data.Count; j++)
                {
                    if (marker_data[j].hadUsed)
                    { used_list.Add(marker_data[j]); }
                    else
                    { unused_list.Add(marker_data[j]); }
                }
            }
        }
        return map;
    }
    /// <summary>
    /// 过滤频道中使用之后的坑位
    /// 查找有设置家具分类的坑位筛选出来
    /// </summary>
    /// <param name="channel"></param>
    /// <returns></returns>
    public List<OneKeyLayoutSaveData> UseOrUnusedMarkerChannelFromSelectTypeList(int channel, int select_type)
    {
        // hadUsed is not checked here. Every marker of the channel whose non-null SelectTypes
        // contains select_type is returned, used or not, with channels 0 and 1 merged as above.
        List<OneKeyLayoutSaveData> filter_list = new List<OneKeyLayoutSaveData>();
        List<OneKeyLayoutSaveData> marker_data;
        if (channel == 0 || channel == 1)
        {
            for (int i = 0; i < 2; i++)
            {
                int scriptKey = UtilToolFunction.channel_to_spaceId(i);
                if (marker_list.TryGetValue(scriptKey, out marker_data))
                {
                    for (int j = 0; j < marker_data.Count; j++)
                    {
                        if (marker_data[j].marker_scripts.SelectTypes != null && marker_data[j].marker_scripts.SelectTypes.Contains(select_type))
                        {
                            filter_list.Add(marker_data[j]);
                        }
                    }
                }
            }
        }
        else
        {
            int scriptKey = UtilToolFunction.channel_to_spaceId(channel);
            if (marker_list.TryGetValue(scriptKey, out marker_data))
            {
                for (int j = 0; j < marker_data.Count; j++)
                {
                    if (marker_data[j].marker_scripts.SelectTypes != null && marker_data[j].marker_scripts.SelectTypes.Contains(select_type))
                    {
                        filter_list.Add(marker_data[j]);
                    }
                }
            }
        }
        return filter_list;
    }
    /// <summary>
    /// 挑选出匹配的坑。该坑位，可以容纳场景中已经放置的家具。
    /// </summary>
    /// <param name="find_marker"></param>
    public void BindMarkerChannelFromSelectType(List<OneKeyLayoutSaveData> find_marker)
    {
        // Binds each unused marker in find_marker to the nearest product of the current
        // UtilParam.Me.channel that it accepts. Products with P_LayoutType 0, products without a
        // main object, and products already bound to another used marker in find_marker are
        // skipped. Markers outside find_marker are not checked for that last case.
        if (null == find_marker) { return; }
        for (int i = 0; i < find_marker.Count; i++)
        {
            if (!find_marker[i].hadUsed)
            {
                // The channel's product list is fetched again for every unused marker.
                List<TbProduct_Rep_Obj> productList = TbAssetsManager.Singleton.AskToGet_ProductLists_InChannl(UtilParam.Me.channel);
                OneKeyLayoutSaveData target_marker = null;
                float distance = -1.0f;
                for (int j = 0; j < productList.Count; j++)
                {
                    if (productList[j].P_LayoutType == 0) { continue; }
                    foreach (int itsType in find_marker[i].marker_scripts.SelectTypes)
                    {
                        if (itsType == productList[j].P_LayoutType)
                        {
                            bool hadMatched = false;
                            // Keeps one product from being bound to two markers of find_marker.
                            // Markers earlier in the list are already marked used, so their
                            // products are skipped for later markers.
                            for (int k = 0; k < find_marker.Count; k++)
                            {
                                if (find_marker[k].hadUsed && find_marker[k].item_rep_obj == productList[j])
                                {
                                    hadMatched = true;
                                    break;
                                }
                            }
                            // Leaves the SelectTypes loop and moves on to the next product,
                            // whether or not a binding was made.
                            if (hadMatched) { break; }
                            if (null != productList[j].P_MainAssetObject)
                            {
                                float curDis = Vector3.Distance(find_marker[i].marker_scripts.transform.position, productList[j].P_MainAssetObject.transform.position);
                                // A distance of -1 means "no candidate yet". Each nearer product
                                // rebinds the marker on the spot. Example: candidates at 3.0 and
                                // then 1.5 bind the marker first to the 3.0 product and finally to
                                // the 1.5 one; hadUsed stays true throughout.
                                if (distance < 0.0f || distance > curDis)
                                {
                                    distance = curDis;
                                    target_marker = find_marker[i];
                                    target_marker.item_rep_obj = productList[j];
                                    target_marker.hadUsed = true;
                                    target_marker.marker_scripts.hadUsed = true;
                                    // int.Parse throws FormatException when P_ID is not integer
                                    // text. Binding can then stop after hadUsed is already set.
                                    target_marker.marker_scripts.itemId = int.Parse( productList[j].P_ID);
                                }
                            }
                        }
                    }
                }

            }
        }
    }
    /// <summary>
    /// 可视视角范围内的坑位空间。
    /// </summary>
    /// <param name="p_marker_list"></param>
    KeyValuePair<List<OneKeyLayoutSaveData>, List<OneKeyLayoutSaveData>> VisualOrUnvisualFieldMarkerList(List<OneKeyLayoutSaveData> p_marker_list)
    {
        // Returns markers in view in Key and the rest in Value. When Util.MainCamera is null, both
        // lists come back empty, so callers see no markers at all.
        List<OneKeyLayoutSaveData> visual_list = new List<OneKeyLayoutSaveData>();
        List<OneKeyLayoutSaveData> unvisual_list = new List<OneKeyLayoutSaveData>();
        KeyValuePair<List<OneKeyLayoutSaveData>, List<OneKeyLayoutSaveData>> map = new KeyValuePair<List<OneKeyLayoutSaveData>, List<OneKeyLayoutSaveData>>(visual_list, unvisual_list);
        if (null == Util.MainCamera)
        {
            return map;
        }
        // The test is a cone around the camera's forward axis, using half the vertical
        // fieldOfView. It is not the rectangular frustum, and it ignores occlusion. Example:
        // fieldOfView 60 gives 30 degrees and cos 0.866. A marker 20 degrees off axis has dot 0.94
        // and is in view; one 45 degrees off axis has dot 0.71 and is not.
        float fovLimit = Util.MainCamera.fieldOfView / 2.0f;
        Vector3 targetdir = Util.MainCamera.transform.TransformDirection(Vector3.forward);
        for (int i = 0; i < p_marker_list.Count; i++)
        {
            Vector3 dirper = p_marker_list[i].marker_scripts.transform.position - Util.MainCamera.transform.position;
            // A marker exactly at the camera position normalizes to a zero vector, so its dot is 0
            // and it falls outside any cone under 180 degrees.
            float fieldAngle = Vector3.Dot(targetdir, dirper.normalized);
            if (fieldAngle >= Mathf.Cos(fovLimit * Mathf.Deg2Rad))
            {
                visual_list.Add(p_marker_list[i]);
            }
            else
            { unvisual_list.Add(p_marker_list[i]); }
        }
        return map;
    }
    /// <summary>
    /// Applies the same cone test to products, skipping those without P_MainAssetObject. When
    /// Util.MainCamera is null it returns null rather than an empty list.
    /// </summary>
    private List<TbProduct_Rep_Obj> VisualField_Rep_Obj(List<TbProduct_Rep_Obj> rep_obj_list)
    {
        List<TbProduct_Rep_Obj> filter_temp = new List<TbProduct_Rep_Obj>();
        if (null == Util.MainCamera)
        {
            return null;
        }
        float fovLimit = Util.MainCamera.fieldOfView / 2.0f;
        Vector3 targetdir = Util.MainCamera.transform.TransformDirection(Vector3.forward);
        for (int i = 0; i < rep_obj_list.Count; i++)
        {
            if (null == rep_obj_list[i].P_MainAssetObject) { continue; }
            Vector3 dirper = rep_obj_list[i].P_MainAssetObject.transform.position - Util.MainCamera.transform.position;
            float fieldAngle = Vector3.Dot(targetdir, dirper.normalized);
            if (fieldAngle >= Mathf.Cos(fovLimit * Mathf.Deg2Rad))
            {
                filter_temp.Add(rep_obj_list[i]);
            }
        }
        return filter_temp;
    }
    /// <summary>
    /// UseOrUnusedMarkerChannelList AND VisualOrUnvisualFieldMarkerList
    /// </summary>
    /// <param name="p_marker_list"></param>
    void LayoutSortMixDistance(List<OneKeyLayoutSaveData> p_marker_list)
    {
        // Sorts the list in place, nearest to the camera first, with a bubble sort. Distances are
        // computed once into marker_distance, keyed by list index, and swapped along with the
        // entries so index j always refers to the marker now at j. Example: distances [5,2,8]
        // become [2,5,8] after one pass.
        if (null == Util.MainCamera) { return; }
        Dictionary<int, float> marker_distance = new Dictionary<int, float>();
        for (int i = 0; i < p_marker_list.Count; i++)
        {
            marker_distance.Add(i, Vector3.Distance(p_marker_list[i].marker_scripts.transform.position, Util.MainCamera.transform.position));
        }
        for (int i = 0; i < p_marker_list.Count - 1; i++)
        {
            for (int j = 0; j < p_marker_list.Count - i - 1; j++)
            {
                if (marker_distance[j] > marker_distance[j + 1])
                {
                    var temp = p_marker_list[j];
                    p_marker_list[j] = p_marker_list[j + 1];
                    p_marker_list[j + 1] = temp;
                    float temp2 = marker_distance[j];
                    marker_distance[j] = marker_distance[j + 1];
                    marker_distance[j + 1] = temp2;
                }
            }
        }
    }
    /// <summary>
    /// TbProduct_Rep_Obj  AND OneKeyLayoutSaveData 
    /// </summary>
    /// <param name="want_sort_list"></param>
    List<KeyValuePair<TbProduct_Rep_Obj, OneKeyLayoutSaveData>> LayoutSortSelectType(List<KeyValuePair<TbProduct_Rep_Obj, OneKeyLayoutSaveData>> want_sort_list, int select_type)
    {
        // Builds a new list grouped by priority: for each position i below max_index, it appends
        // every pair whose marker's i-th SelectTypes entry equals select_type. Pairs with a null
        // marker are dropped. Example: A has [7,3], B has [3], select_type 3: i=0 adds B and i=1
        // adds A, giving [B, A]. A marker listing select_type twice appears twice.
        List<KeyValuePair<TbProduct_Rep_Obj, OneKeyLayoutSaveData>> new_sort_list = new List<KeyValuePair<TbProduct_Rep_Obj, OneKeyLayoutSaveData>>();
        for (int i = 0; i < max_index; i++)
        {
            for (int j = 0; j < want_sort_list.Count; j++)
            {
                if (want_sort_list[j].Value != null)
                {
                    if (want_sort_list[j].Value.marker_scripts.SelectTypes.Count > i)
                    {
                        if (want_sort_list[j].Value.marker_scripts.SelectTypes[i] == select_type)
                        {
                            new_sort_list.Add(want_sort_list[j]);
                        }
                    }
                }


            }
        }
        return new_sort_list;
    }
    /// <summary>
    /// TbProduct_Rep_Obj  AND OneKeyLayoutSaveData 
    /// </summary>
    /// <param name="p_layout_list"></param>
    void LayoutSortMixDistance(List<KeyValuePair<TbProduct_Rep_Obj, OneKeyLayoutSaveData>> p_layout_list)
    {
        // Bubble-sorts the pairs in place, ascending by the distance between the camera's unit
        // forward vector and the camera-to-product offset vector. A step where either product has
        // no main object is logged and not swapped. Every Key must be non-null, since
        // Key.P_MainAssetObject is read without a check.
        if (null == Util.MainCamera)
        {
            return;
        }
        Vector3 targetdir = Util.MainCamera.transform.TransformDirection(Vector3.forward);
        for (int i = 0; i < p_layout_list.Count - 1; i++)
        {
            for (int j = 0; j < p_layout_list.Count - i - 1; j++)
            {
                if (null == p_layout_list[j].Key.P_MainAssetObject || null == p_layout_list[j + 1].Key.P_MainAssetObject)
                {
                    Debug.LogErrorFormat("屏幕上引用的家具[{0}]为空对象", null == p_layout_list[j].Key.P_MainAssetObject ? p_layout_list[j].Key.P_ID : p_layout_list[j + 1].Key.P_ID);
                    continue;
                }
                Vector3 dirper1 = p_layout_list[j].Key.P_MainAssetObject.transform.position - Util.MainCamera.transform.position;
                Vector3 dirper2 = p_layout_list[j + 1].Key.P_MainAssetObject.transform.position - Util.MainCamera.transform.position;
                if (Vector3.Distance(targetdir, dirper1) > Vector3.Distance(targetdir, dirper2))
                {
                    var temp = p_layout_list[j];
                    p_layout_list[j] = p_layout_list[j + 1];
                    p_layout_list[j + 1] = temp;
                }
            }
        }
    }
    /// <summary>
    /// 拿到 家具类型 能摆放家具，家具是在屏幕中的排序
    /// </summary>
    /// <param name="key_list"></param>
    /// <param name="rep_obj"></param>
    /// <returns></returns>
    List<OneKeyLayoutSaveData> FindExcellentKeyLayout(List<OneKeyLayoutSaveData> key_list, TbProduct_Rep_Obj rep_obj)
    {
        // Finds the lowest priority index k at which some marker's SelectTypes[k] equals the
        // product's P_LayoutType. It returns every marker matching at that k, in key_list order,
        // and stops there. Example: A has [5,9], B has [9], product type 9: k=0 matches B only, so
        // [B] is returned and A is left out. An empty list means no marker accepts the type.
        List<OneKeyLayoutSaveData> excellent_temp = new List<OneKeyLayoutSaveData>();
        bool foundOnce = false;
        for (int k = 0; k < max_index; k++)
        {
            if (foundOnce) { break; }
            for (int i = 0; i < key_list.Count; i++)
            {
                if (key_list[i].marker_scripts.SelectTypes.Count > k && rep_obj.P_LayoutType == key_list[i].marker_scripts.SelectTypes[k])
                {
                    excellent_temp.Add(key_list[i]);
                    foundOnce = true;
                }
            }
        }
        return excellent_temp;
    }
    /// <summary>
    /// 拿到最优距离摆放产品
    /// </summary>
    /// <param name="need_layout"></param>
    /// <param name="rep_obj_list"></param>
    /// <param name="rep_obj_and_layout_data"></param>
    /// <returns></returns>
    TbProduct_Rep_Obj FindBestDistanceLayout(OneKeyLayoutSaveData need_layout, List<TbProduct_Rep_Obj> rep_obj_list, Dictionary<TbProduct_Rep_Obj, KeyValuePair<OneKeyLayoutSaveData, float>> rep_obj_and_layout_data)
    {
        // Only products whose P_LayoutType appears anywhere in the marker's SelectTypes stay
        // candidates; priority order is ignored here.
        List<TbProduct_Rep_Obj> produc_filtr_temp = new List<TbProduct_Rep_Obj>();
        for (int i = 0; i < rep_obj_list.Count; i++)
        {
            if (need_layout.marker_scripts.SelectTypes.Contains(rep_obj_list[i].P_LayoutType))
            {
                produc_filtr_temp.Add(rep_obj_list[i]);
            }
        }
        // A single backward pass of adjacent swaps, by distance from the marker to P_Pos, carries
        // the nearest product to index 0; the rest of the list is not fully sorted. Example:
        // distances [4,1,3]: i=2 makes no swap, i=1 swaps to give [1,4,3].
        for (int i = produc_filtr_temp.Count - 1; i > 0; i--)
        {
            //当前家具产品要放在场景中
            if (Vector3.Distance(need_layout.marker_scripts.gameObject.transform.position, produc_filtr_temp[i - 1].P_Pos) > Vector3.Distance(need_layout.marker_scripts.gameObject.transform.position, produc_filtr_temp[i].P_Pos))
            {
                TbProduct_Rep_Obj p = produc_filtr_temp[i];
                produc_filtr_temp[i] = produc_filtr_temp[i - 1];
                produc_filtr_temp[i - 1] = p;
            }
        }
        if (produc_filtr_temp.Count > 0)
        {
            // A candidate within 0.5 units is returned for immediate binding. It is also removed
            // from rep_obj_and_layout_data, so a farther marker recorded earlier does not claim it
            // later. A farther nearest candidate only updates the pending map, when this marker is
            // closer than the one recorded, and null is returned.
            float dist = Vector3.Distance(need_layout.marker_scripts.gameObject.transform.position, produc_filtr_temp[0].P_Pos);
            if (dist <= 0.5f)//外面已经有一个家具，判断回来发现，坐标已经处于距离很近点。
            {
                if (rep_obj_and_layout_data.ContainsKey(produc_filtr_temp[0]))
                {
                    rep_obj_and_layout_data.Remove(produc_filtr_temp[0]);
                }
                return produc_filtr_temp[0];
            }
            else
            {
                if (rep_obj_and_layout_data.ContainsKey(produc_filtr_temp[0]))
                {
                    if (dist < rep_obj_and_layout_data[produc_filtr_temp[0]].Value)
                    {
                        KeyValuePair<OneKeyLayoutSaveData, float> pair = new KeyValuePair<OneKeyLayoutSaveData, float>(need_layout, dist);
                        rep_obj_and_layout_data[produc_filtr_temp[0]] = pair;
                    }
                }
                else
                {
                    KeyValuePair<OneKeyLayoutSaveData, float> pair = new KeyValuePair<OneKeyLayoutSaveData, float>(need_layout, dist);
                    rep_obj_and_layout_data.Add(produc_filtr_temp[0], pair);
                }
            }
        }
        return null;
    }
    /// <summary>
    /// 进来的 坑位。是否存在家具类型相匹配，是否存在家具分类 这一排序 优先布局
    /// </summary>
    /// <param name="key_list"></param>
    /// <param name="rep_obj"></param>
    /// <returns></returns>
    bool HandlerKeyLaoutThroughExcellent(List<OneKeyLayoutSaveData> key_list, TbProduct_Rep_Obj rep_obj)
    {
        // Places rep_obj on the first marker, at the best priority level, that does not already
        // hold a product with the same P_ID. It returns true after that one placement, and false
        // when key_list is empty or no marker accepts the type.
        if (key_list.Count != 0)
        {
            //是否存在家具分类
            List<OneKeyLayoutSaveData> markers = FindExcellentKeyLayout(key_list, rep_obj);
            if (markers.Count != 0)
            {
                if (markers.Count > 1)
                {
                    // With several equal-priority markers, the one nearest the camera is tried
                    // first.
                    LayoutSortMixDistance(markers);
                }
                for (int i = 0; i < markers.Count; i++)
                {
                    Vector3 prePosition = markers[i].marker_scripts.gameObject.transform.position;
                    Quaternion preRotation = markers[i].marker_scripts.gameObject.transform.rotation;
                    bool replace = false;
                    // A used marker hands its product's current pose to the new product and sets
                    // replace. Its old product is removed through AskToRemove_Product; the removal
                    // result is not checked.
                    if (markers[i].hadUsed && markers[i].item_rep_obj != null)
                    {
                        // Skipped so a product is never swapped for a product with the same id.
                        if (markers[i].item_rep_obj.P_ID == rep_obj.P_ID)
                        {
                            continue;
                        }
                        // The pose is read before AskToRemove_Product runs, so the new product
                        // takes the old product's exact position and rotation.
                        prePosition = markers[i].item_rep_obj.P_MainAssetObject.transform.position;
                        preRotation = markers[i].item_rep_obj.P_MainAssetObject.transform.rotation;
                        replace = true;
                        if (!TbAssetsManager.Singleton.AskToRemove_Product(markers[i].item_rep_obj))
                        {

                        }
                    }
                    // The save data and the ProductMarkerInfo are updated together, so hadUsed and
                    // itemId agree on both sides. itemId also goes through int.Parse of P_ID.
                    markers[i].hadUsed = true;
                    markers[i].marker_scripts.hadUsed = true;
                    markers[i].marker_scripts.itemId = int.Parse(rep_obj.P_ID);
                    markers[i].item_rep_obj = rep_obj;
                    //放置物体的位置
                    OnSettingWhere(rep_obj, prePosition, preRotation, replace);
                    //放置好之后设定相机的焦点
                    OnSettingCameraFucus(prePosition);
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// 进来的 坑位。置换掉已有的家具。
    /// </summary>
    /// <param name="key_list"></param>
    /// <param name="rep_obj"></param>
    /// <returns></returns>
    bool HandlerKeyLaoutOverlapProduct(List<OneKeyLayoutSaveData> key_list, TbProduct_Rep_Obj rep_obj)
    {
        // Replaces a visible product of the same kind with rep_obj. Candidates are unmarked
        // products of the current channel inside the view cone (paired with a null marker), plus
        // products bound to the markers in key_list. It returns true after the first replacement.
        List<Transform> curRenders = IOCcam.Instance.GetTransformsOnCamera();
        List<GameObject> gameObjectsWasRender = new List<GameObject>();
        foreach (Transform item in curRenders)
        {
            if (!gameObjectsWasRender.Contains(item.gameObject))
            {
                gameObjectsWasRender.Add(item.gameObject);
            }
        }
        List<KeyValuePair<TbProduct_Rep_Obj, OneKeyLayoutSaveData>> merge_list = new List<KeyValuePair<TbProduct_Rep_Obj, OneKeyLayoutSaveData>>();
        List<TbProduct_Rep_Obj> unmarkedwithproduct_filter = new List<TbProduct_Rep_Obj>();
        // For channels 0 and 1, unmarked products stored under keys 0 and 1 are both candidates.
        // Other channels use only their own key.
        if (UtilParam.Me.channel == 0 || UtilParam.Me.channel == 1)
        {
            if (unlayout_in_marker_products_list.ContainsKey(0))
            {
                unmarkedwithproduct_filter.AddRange(unlayout_in_marker_products_list[0]);
            }
            if (unlayout_in_marker_products_list.ContainsKey(1))
            {
                unmarkedwithproduct_filter.AddRange(unlayout_in_marker_products_list[1]);
            }
        }
        else if (unlayout_in_marker_products_list.ContainsKey(UtilParam.Me.channel))
        {
            unmarkedwithproduct_filter.AddRange(unlayout_in_marker_products_list[UtilParam.Me.channel]);
        }
        unmarkedwithproduct_filter = VisualField_Rep_Obj(unmarkedwithproduct_filter);
        for (int i = 0; i < unmarkedwithproduct_filter.Count; i++)
        {
            merge_list.Add(new KeyValuePair<TbProduct_Rep_Obj, OneKeyLayoutSaveData>(unmarkedwithproduct_filter[i], null));
        }
        for (int i = 0; i < key_list.Count; i++)
        {
            if (key_list[i].item_rep_obj != null)
                merge_list.Add(new KeyValuePair<TbProduct_Rep_Obj, OneKeyLayoutSaveData>(key_list[i].item_rep_obj, key_list[i]));
        }
        LayoutSortMixDistance(merge_list);
        var rendervaliableList = new List<KeyValuePair<TbProduct_Rep_Obj, OneKeyLayoutSaveData>>();
        // Only candidates with at least one child Renderer whose isVisible is true are kept.
        // Renderer.isVisible is true when any camera renders the object.
        for (var i = 0; i < merge_list.Count; i++)
        {
            if (null != merge_list[i].Key.P_MainAssetObject)
            {
                var r = merge_list[i].Key.P_MainAssetObject.GetComponentsInChildren<Renderer>();
                for (var j = 0; j < r.Length; j++)
                {
                    if (r[j].isVisible)
                    {
                        rendervaliableList.Add(merge_list[i]);
                        break;
                    }
                }
            }
        }
        for (int i = 0; i < rendervaliableList.Count; i++)
        {
            // An unmarked product is replaced only by one with the same P_LayoutType and a
            // different P_ID. rep_obj takes its place in unlayout_in_marker_products_list, so the
            // new product is also tracked as unmarked.
            if (rendervaliableList[i].Value == null) // unmarkedwithproduct_filter list 
            {
                if (rendervaliableList[i].Key.P_LayoutType == rep_obj.P_LayoutType)
                {
                    if (rendervaliableList[i].Key.P_ID != rep_obj.P_ID)
                    {
                        Vector3 preposition = rendervaliableList[i].Key.P_MainAssetObject.transform.position;
                        Quaternion prerotation = rendervaliableList[i].Key.P_MainAssetObject.transform.rotation;
                        if (unlayout_in_marker_products_list.ContainsKey(UtilParam.Me.channel))
                        {
                            if (unlayout_in_marker_products_list[UtilParam.Me.channel].Contains(rendervaliableList[i].Key))
                            {
                                unlayout_in_marker_products_list[UtilParam.Me.channel].Remove(rendervaliableList[i].Key);
                            }
                            unlayout_in_marker_products_list[UtilParam.Me.channel].Add(rep_obj);
                        }
                        else
                        {
                            // When the current channel has no list, the old product is removed
                            // from whichever channel list holds it. rep_obj is then stored under a
                            // new list for the current channel.
                            foreach (var item in unlayout_in_marker_products_list)
                            {
                                if (item.Value.Contains(rendervaliableList[i].Key))
                                {
                                    item.Value.Remove(rendervaliableList[i].Key);
                                }
                            }
                            unlayout_in_marker_products_list.Add(UtilParam.Me.channel, new List<TbProduct_Rep_Obj>());
                            unlayout_in_marker_products_list[UtilParam.Me.channel].Add(rep_obj);
                        }
                        if (!TbAssetsManager.Singleton.AskToRemove_Product(rendervaliableList[i].Key))
                        {

                        }
                        // replace is true, so OnSettingWhere copies the old pose without adding
                        // the floor or ceiling offset again.
                        OnSettingWhere(rep_obj, preposition, prerotation, true);
                        //放置好之后设定相机的焦点
                        OnSettingCameraFucus(preposition);
                        return true;
                    }
                }
            }
            else if (rendervaliableList[i].Value.marker_scripts.SelectTypes.Contains(rep_obj.P_LayoutType))
            {
                if (rendervaliableList[i].Key.P_ID != rep_obj.P_ID)
                {
                    bool replace = false;
                    Vector3 prePosition = rendervaliableList[i].Value.marker_scripts.gameObject.transform.position;
                    Quaternion preRotation = rendervaliableList[i].Value.marker_scripts.gameObject.transform.rotation;
                    // The pose comes from the product the marker holds, not from the marker,
                    // because a used marker's product may have been moved since it was placed.
                    if (rendervaliableList[i].Value.hadUsed)
                    {
                        if (rendervaliableList[i].Value.item_rep_obj != null)
                        {
                            if (rendervaliableList[i].Value.item_rep_obj.P_ID == rep_obj.P_ID)
                            {
                                continue;
                            }
                            prePosition = rendervaliableList[i].Value.item_rep_obj.P_MainAssetObject.transform.position;
                            preRotation = rendervaliableList[i].Value.item_rep_obj.P_MainAssetObject.transform.rotation;
                            replace = true;
                            if (!TbAssetsManager.Singleton.AskToRemove_Product(rendervaliableList[i].Key))
                            {

                            }
                        }
                    }
                    rendervaliableList[i].Value.hadUsed = true;
                    rendervaliableList[i].Value.marker_scripts.hadUsed = true;
                    rendervaliableList[i].Value.marker_scripts.itemId = int.Parse(rep_obj.P_ID);
                    rendervaliableList[i].Value.item_rep_obj = rep_obj;
                    //放置物体的位置
                    OnSettingWhere(rep_obj, prePosition, preRotation, replace);
                    //放置好之后设定相机的焦点
                    OnSettingCameraFucus(prePosition);
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Handles the ERROR_WHILE_INSTANCE_ONE_ENTITY payload, a TbProduct_Rep_Obj. Marker data is
    /// rebuilt the first time this runs. Unused markers in view are tried, then unused markers out
    /// of view, then used markers in view by replacement. If all fail, the product is recorded as
    /// unplaced and a message event and ABORT_ONE_KEY_DESIGN with false are raised.
    /// </summary>
    private void OnCompleteInstaneEntityFromIntelligence(object obj)
    {
        if (!analysis_exist_layout)
        {
            ClearMarkerData();
            analysis_exist_layout = true;
        }
        TbProduct_Rep_Obj rep_obj = (TbProduct_Rep_Obj)obj;
        bool find = false;
        // Markers are chosen by the current UtilParam.Me.channel, not by the product's P_Channel.
        KeyValuePair<List<OneKeyLayoutSaveData>, List<OneKeyLayoutSaveData>> marker_map = UseOrUnusedMarkerChannelList(UtilParam.Me.channel);
        if (marker_map.Key.Count != 0)
        {
            KeyValuePair<List<OneKeyLayoutSaveData>, List<OneKeyLayoutSaveData>> visual_unvisual = VisualOrUnvisualFieldMarkerList(marker_map.Key);
            List<OneKeyLayoutSaveData> visual_key_list = visual_unvisual.Key;
            List<OneKeyLayoutSaveData> unvisual_key_list = visual_unvisual.Value;
            find = HandlerKeyLaoutThroughExcellent(visual_key_list, rep_obj);
            if (!find)
            {
                find = HandlerKeyLaoutThroughExcellent(unvisual_key_list, rep_obj);
            }
        }
        if (!find)
        {
            if (marker_map.Value.Count != 0)
            {
                KeyValuePair<List<OneKeyLayoutSaveData>, List<OneKeyLayoutSaveData>> visual_unvisual = VisualOrUnvisualFieldMarkerList(marker_map.Value);
                List<OneKeyLayoutSaveData> visual_key_list = visual_unvisual.Key;
                List<OneKeyLayoutSaveData> unvisual_key_list = visual_unvisual.Value;
                // Only the in-view used markers are passed, so out-of-view used products are never
                // replaced.
                find = HandlerKeyLaoutOverlapProduct(visual_key_list, rep_obj);
            }
        }
        if (!find)
        {
            // An unplaced product is recorded under the current channel, so
            // OnTriggerIntelligenceRemoveEntityEvent and HandlerKeyLaoutOverlapProduct can find it
            // later.
            if (unlayout_in_marker_products_list.ContainsKey(UtilParam.Me.channel))
            {
                unlayout_in_marker_products_list[UtilParam.Me.channel].Add(rep_obj);
            }
            else
            {
                unlayout_in_marker_products_list.Add(UtilParam.Me.channel, new List<TbProduct_Rep_Obj>());
                unlayout_in_marker_products_list[UtilParam.Me.channel].Add(rep_obj);
            }
            if (UtilGlobalEvent.Me != null)
            { UtilGlobalEvent.Me.TriggerEvent((int)EventCode.NETWORK_ERROR_FAILER, string.Format("智能模式找不到这个模型放置的点,请自行摆放", rep_obj.P_ID)); }
            if (UtilGlobalEvent.Me != null)
            { UtilGlobalEvent.Me.TriggerEvent((int)EventCode.ABORT_ONE_KEY_DESIGN, false); }
        }
    }
    /// <summary>
    /// Frees the marker state held for a removed scene object. The first used marker whose
    /// product's main object is entity_object loses hadUsed, itemId (set to -1) and item_rep_obj,
    /// and the method returns. Otherwise the product is removed from the unmarked lists. A null
    /// entity_object changes nothing.
    /// </summary>
    public void OnTriggerIntelligenceRemoveEntityEvent(GameObject entity_object)
    {
        List<OneKeyLayoutSaveData> marker_data;
        if (null != entity_object)
        {
            if (UtilParam.Me.channel == 1 || UtilParam.Me.channel == 0)
            {
                for (int i = 0; i < 2; i++)
                {
                    int scriptKey = UtilToolFunction.channel_to_spaceId(i);
                    if (marker_list.TryGetValue(scriptKey, out marker_data))
                    {
                        for (int j = 0; j < marker_data.Count; j++)
                        {
                            // Relies on every entry with hadUsed true having a non-null
                            // item_rep_obj.
                            if (marker_data[j].hadUsed && marker_data[j].item_rep_obj.P_MainAssetObject == entity_object)
                            {
                                marker_data[j].hadUsed = false;
                                marker_data[j].marker_scripts.itemId = -1;
                                marker_data[j].item_rep_obj = null;
                                return;
                            }
                        }
                    }
                }
            }
            else
            {
                int scriptKey = UtilToolFunction.channel_to_spaceId(UtilParam.Me.channel);
                if (marker_list.TryGetValue(scriptKey, out marker_data))
                {
                    for (int j = 0; j < marker_data.Count; j++)
                    {
                        if (marker_data[j].hadUsed && marker_data[j].item_rep_obj.P_MainAssetObject == entity_object)
                        {
                            marker_data[j].hadUsed = false;
                            marker_data[j].marker_scripts.itemId = -1;
                            marker_data[j].item_rep_obj = null;
                            return;
                        }
                    }
                }
            }
            // When the current channel has its own list, only that list is searched. Otherwise
            // every channel's list is searched.
            if (unlayout_in_marker_products_list.ContainsKey(UtilParam.Me.channel))
            {
                foreach (var item in unlayout_in_marker_products_list[UtilParam.Me.channel])
                {
                    if (item.P_MainAssetObject == entity_object)
                    {
                        // Removing from the list being enumerated is allowed here only because the
                        // method returns before the enumerator moves on.
                        unlayout_in_marker_products_list[UtilParam.Me.channel].Remove(item);
                        return;
                    }
                }
            }
            else
            {
                foreach (var kv in unlayout_in_marker_products_list)
                {
                    foreach (var item in kv.Value)
                    {
                        if (item.P_MainAssetObject == entity_object)
                        {
                            kv.Value.Remove(item);
                            return;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sets the pose by the main object's tag. InFloor and untagged or other tags take the pose
    /// exactly. OnFloor is raised and OnCeiling lowered by UtilParam.Me.onFloorHigh, unless replace
    /// is set, because a replaced product's pose already includes that offset. Example: marker y 0
    /// and offset (0,0.1,0) give OnFloor y 0.1. Does nothing when P_MainAssetObject is null.
    /// </summary>
    void OnSettingWhere(TbProduct_Rep_Obj rep_obj, Vector3 prePosition, Quaternion preRotation, bool replace = false)
    {
        if (null != rep_obj.P_MainAssetObject)
        {
            switch (rep_obj.P_MainAssetObject.tag)
            {
                case "InFloor":
                    rep_obj.P_MainAssetObject.transform.position = prePosition;
                    rep_obj.P_MainAssetObject.transform.rotation = preRotation;
                    break;
                case "OnFloor":
                    if (replace)
                    {
                        rep_obj.P_MainAssetObject.transform.position = prePosition;
                    }
                    else
                    {
                        rep_obj.P_MainAssetObject.transform.position = prePosition + (UtilParam.Me.onFloorHigh);
                    }
                    rep_obj.P_MainAssetObject.transform.rotation = preRotation;
                    break;
                case "OnCeiling":
                    if (replace)
                    {
                        rep_obj.P_MainAssetObject.transform.position = prePosition;
                    }
                    else
                    {
                        rep_obj.P_MainAssetObject.transform.position = prePosition - (UtilParam.Me.onFloorHigh);
                    }
                    rep_obj.P_MainAssetObject.transform.rotation = preRotation;
                    break;
                default:
                    rep_obj.P_MainAssetObject.transform.position = prePosition;
                    rep_obj.P_MainAssetObject.transform.rotation = preRotation;
                    break;
            }
        }
    }
    /// <summary>
    /// 智能布局 已经存在的 场景实体
    /// </summary>
    public void LayoutExistSceneEntity()
    {
        // Binds all products already in the scene to markers, once per rebuild: it returns at once
        // while analysis_exist_layout is true. Each channel's products from
        // AskToGet_AllChannelProductsDictionary are matched by distance.
        if (analysis_exist_layout) { return; }
        //之前所有的需要清理掉
        ClearMarkerData();
        analysis_exist_layout = true;
        Dictionary<int, List<TbProduct_Rep_Obj>> allProductList = TbAssetsManager.Singleton.AskToGet_AllChannelProductsDictionary();
        foreach (KeyValuePair<int, List<TbProduct_Rep_Obj>> channelProduct in allProductList)
        {
            // Channels 0 and 1 share one marker pool. Markers taken while processing one of them
            // are no longer unused when the other is processed, because each call filters unused
            // markers again.
            LayoutAllProductsInChannelIntelligence(channelProduct.Value, channelProduct.Key);
        }
    }
    /// <summary>
    /// Binds rep_obj only when no marker of that channel already holds it, so a repeated
    /// LAYOUT_PRODUCT_INTELLIGENCE event does not bind one product twice.
    /// </summary>
    private void LayoutProductIntelligence(TbProduct_Rep_Obj rep_obj, int which_channel)
    {
        if (!IsLayoutedProductIntelligence(rep_obj, which_channel))
        {
            LayoutedProductIntelligence(rep_obj, which_channel, rep_obj.P_LayoutType);
        }
    }
    private void OnLayoutProductIntelligence(object obj)
    {
        TbProduct_Rep_Obj rep_object = (TbProduct_Rep_Obj)obj;
        if (rep_object != null)
        {
            LayoutProductIntelligence(rep_object, UtilParam.Me.channel);
        }
    }
    /// <summary>
    /// Compares item_rep_obj by reference, so a different object with the same P_ID does not count
    /// as laid out.
    /// </summary>
    bool IsLayoutedProductIntelligence(TbProduct_Rep_Obj rep_obj, int which_channel)
    {
        List<OneKeyLayoutSaveData> marker_data;
        if (which_channel == 0 || which_channel == 1)
        {
            for (int i = 0; i < 2; i++)
            {
                int scriptKey = UtilToolFunction.channel_to_spaceId(i);
                if (marker_list.TryGetValue(scriptKey, out marker_data))
                {
                    for (int j = 0; j < marker_data.Count; j++)
                    {
                        if (marker_data[j].item_rep_obj == rep_obj)
                        {
                            return true;
                        }
                    }
                }
            }
        }
        else
        {
            int scriptKey = UtilToolFunction.channel_to_spaceId(which_channel);
            if (marker_list.TryGetValue(scriptKey, out marker_data))
            {
                for (int j = 0; j < marker_data.Count; j++)
                {
                    if (marker_data[j].item_rep_obj == rep_obj)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }
    public void ReplaceMarkerLayoutRepObj(TbProduct_Rep_Obj replace_rep_obj, TbProduct_Rep_Obj new_rep_obj)
    {
        // Searches only the used markers of the current channel and rebinds the first one holding
        // replace_rep_obj. Only item_rep_obj changes; hadUsed and marker_scripts.itemId keep their
        // values.
        KeyValuePair<List<OneKeyLayoutSaveData>, List<OneKeyLayoutSaveData>> marker_map = UseOrUnusedMarkerChannelList(UtilParam.Me.channel);
        foreach (OneKeyLayoutSaveData item in marker_map.Value)
        {
            if (item.item_rep_obj == replace_rep_obj)
            {
                item.item_rep_obj = new_rep_obj;
                break;
            }
        }
    }
    List<OneKeyLayoutSaveData> Get_Unused_Marker_List(List<OneKeyLayoutSaveData> all_list)
    {
        // The list is new, but its entries are the shared OneKeyLayoutSaveData objects, so setting
        // fields on them updates marker_list.
        List<OneKeyLayoutSaveData> unused_list = new List<OneKeyLayoutSaveData>();
        for (int i = 0; i < all_list.Count; i++)
        {
            if (!all_list[i].hadUsed)
            {
                unused_list.Add(all_list[i]);
            }
        }

        return unused_list;
    }
    private void LayoutAllProductsInChannelIntelligence(List<TbProduct_Rep_Obj> temp, int which_channel)
    {
        // Matches in two phases. Each unused marker either binds at once to a product within 0.5
        // units or records itself as that product's nearest marker so far. The recorded pairs are
        // then committed. Example: M records P2 at 2.0, later N at 1.0 replaces it, and N is bound
        // to P2 after the loop.
        List<TbProduct_Rep_Obj> unlayout_temp = new List<TbProduct_Rep_Obj>();
        List<OneKeyLayoutSaveData> in_channel_marker = new List<OneKeyLayoutSaveData>();
        Dictionary<TbProduct_Rep_Obj, KeyValuePair<OneKeyLayoutSaveData, float>> rep_obj_and_layout_data = new Dictionary<TbProduct_Rep_Obj, KeyValuePair<OneKeyLayoutSaveData, float>>();
        // Works on a copy, so removing matched products does not change the list owned by the
        // caller.
        unlayout_temp.AddRange(temp);
        if (which_channel == 0 || which_channel == 1)
        {
            int scriptKey = UtilToolFunction.channel_to_spaceId(0);
            if (marker_list.ContainsKey(scriptKey))
            {
                in_channel_marker.AddRange(marker_list[scriptKey]);
            }
            scriptKey = UtilToolFunction.channel_to_spaceId(1);
            if (marker_list.ContainsKey(scriptKey))
            {
                in_channel_marker.AddRange(marker_list[scriptKey]);
            }
            List<OneKeyLayoutSaveData> unused_list = Get_Unused_Marker_List(in_channel_marker);
            for (int i = 0; i < unused_list.Count; i++)
            {
                TbProduct_Rep_Obj good_match = FindBestDistanceLayout(unused_list[i], unlayout_temp, rep_obj_and_layout_data);
                if (good_match != null)
                {
                    unused_list[i].hadUsed = true;
                    unused_list[i].marker_scripts.hadUsed = true;
                    unused_list[i].marker_scripts.itemId = int.Parse(good_match.P_ID);
                    unused_list[i].item_rep_obj = good_match;
                    unlayout_temp.Remove(good_match);
                }
                else
                { }
            }
            // Commits each pending product to the marker recorded as closest to it and drops it
            // from the leftovers.
            foreach (KeyValuePair<TbProduct_Rep_Obj, KeyValuePair<OneKeyLayoutSaveData, float>> item in rep_obj_and_layout_data)
            {
                item.Value.Key.hadUsed = true;
                item.Value.Key.marker_scripts.hadUsed = true;
                item.Value.Key.marker_scripts.itemId = int.Parse(item.Key.P_ID);
                item.Value.Key.item_rep_obj = item.Key;
                unlayout_temp.Remove(item.Key);
            }
        }
        else
        {
            int scriptKey = UtilToolFunction.channel_to_spaceId(which_channel);
            if (marker_list.ContainsKey(scriptKey))
            {
                in_channel_marker.AddRange(marker_list[scriptKey]);
            }
            List<OneKeyLayoutSaveData> unused_list = Get_Unused_Marker_List(in_channel_marker);
            for (int i = 0; i < unused_list.Count; i++)
            {
                TbProduct_Rep_Obj good_match = FindBestDistanceLayout(unused_list[i], unlayout_temp, rep_obj_and_layout_data);
                if (good_match != null)
                {
                    unused_list[i].hadUsed = true;
                    unused_list[i].marker_scripts.hadUsed = true;
                    unused_list[i].marker_scripts.itemId = int.Parse(good_match.P_ID);
                    unused_list[i].item_rep_obj = good_match;
                    unlayout_temp.Remove(good_match);
                }
                else
                { }
            }
            foreach (KeyValuePair<TbProduct_Rep_Obj, KeyValuePair<OneKeyLayoutSaveData, float>> item in rep_obj_and_layout_data)
            {
                item.Value.Key.hadUsed = true;
                item.Value.Key.marker_scripts.hadUsed = true;
                item.Value.Key.marker_scripts.itemId = int.Parse(item.Key.P_ID);
                item.Value.Key.item_rep_obj = item.Key;
                unlayout_temp.Remove(item.Key);
            }
        }
        // Leftover products are filed under their own P_Channel rather than which_channel, so for
        // channels 0 and 1 they stay split by channel.
        if (unlayout_temp.Count != 0)
        {
            for (int i = 0; i < unlayout_temp.Count; i++)
            {
                if (unlayout_in_marker_products_list.ContainsKey(unlayout_temp[i].P_Channel))
                {
                    unlayout_in_marker_products_list[unlayout_temp[i].P_Channel].Add(unlayout_temp[i]);
                }
                else
                {
                    List<TbProduct_Rep_Obj> product_list = new List<TbProduct_Rep_Obj>();
                    unlayout_in_marker_products_list.Add(unlayout_temp[i].P_Channel, product_list);
                    unlayout_in_marker_products_list[unlayout_temp[i].P_Channel].Add(unlayout_temp[i]);
                }
            }
        }
    }
    /// <summary>
    /// For channels 0 and 1, each space is scanned in order by priority k and then by marker, so
    /// the best-priority unused match in the first space wins. Other channels take the first unused
    /// marker in list order listing layout_type at any position. Example: A has [2,4], B has [4],
    /// type 4: the first path picks B, the second picks A.
    /// </summary>
    private void LayoutedProductIntelligence(TbProduct_Rep_Obj rep_obj, int which_channel, int layout_type)
    {
        List<OneKeyLayoutSaveData> marker_data;
        if (which_channel == 0 || which_channel == 1)
        {
            for (int i = 0; i < 2; i++)
            {
                int scriptKey = UtilToolFunction.channel_to_spaceId(i);
                if (marker_list.TryGetValue(scriptKey, out marker_data))
                {
                    List<OneKeyLayoutSaveData> unused_list = Get_Unused_Marker_List(marker_data);
                    for (int k = 0; k < max_index; k++)
                    {
                        for (int j = 0; j < unused_list.Count; j++)
                        {
                            if (unused_list[j].marker_scripts.SelectTypes.Count > k && unused_list[j].marker_scripts.SelectTypes[k] == layout_type)
                            {
                                unused_list[j].hadUsed = true;
                                unused_list[j].marker_scripts.hadUsed = true;
                                unused_list[j].marker_scripts.itemId = int.Parse(rep_obj.P_ID);
                                unused_list[j].item_rep_obj = rep_obj;
                                return;
                            }
                        }
                    }
                }
            }
        }
        else
        {
            int scriptKey = UtilToolFunction.channel_to_spaceId(which_channel);
            if (marker_list.TryGetValue(scriptKey, out marker_data))
            {
                for (int n = 0; n < marker_data.Count; n++)
                {
                    if (!marker_data[n].hadUsed)
                    {
                        for (int q = 0; q < marker_data[n].marker_scripts.SelectTypes.Count; q++)
                        {
                            if (marker_data[n].marker_scripts.SelectTypes[q] == layout_type)
                            {
                                marker_data[n].hadUsed = true;
                                marker_data[n].marker_scripts.hadUsed = true;
                                marker_data[n].marker_scripts.itemId = int.Parse(rep_obj.P_ID);
                                marker_data[n].item_rep_obj = rep_obj;
                                return;
                            }
                        }
                    }
                }
            }
        }

    }
    /// <summary>
    /// Resets every ProductMarkerInfo under this GameObject, including inactive ones, to hadUsed
    /// false and itemId -1. It regroups them by SpaceName in new OneKeyLayoutSaveData objects and
    /// recomputes max_index. Products in the scene are not touched, and references to old save data
    /// held elsewhere no longer reflect marker_list.
    /// </summary>
    void ClearMarkerData()
    {
        unlayout_in_marker_products_list.Clear();
        marker_list.Clear();
        max_index = 0;
        ProductMarkerInfo[] researchAll = this.gameObject.GetComponentsInChildren<ProductMarkerInfo>(true);
        for (int i = 0; i < researchAll.Length; i++)
        {
            researchAll[i].hadUsed = false;
            researchAll[i].itemId = -1;
            if (researchAll[i].SelectTypes.Count > max_index)
            {
                max_index = researchAll[i].SelectTypes.Count;
            }
            if (marker_list.ContainsKey(researchAll[i].SpaceName))
            {
                OneKeyLayoutSaveData key_data = new OneKeyLayoutSaveData();
                key_data.hadUsed = false;
                key_data.marker_scripts = researchAll[i];
                key_data.item_rep_obj = null;
                marker_list[researchAll[i].SpaceName].Add(key_data);
            }
            else
            {
                marker_list.Add(researchAll[i].SpaceName, new List<OneKeyLayoutSaveData>());
                OneKeyLayoutSaveData key_data = new OneKeyLayoutSaveData();
                key_data.hadUsed = false;
                key_data.marker_scripts = researchAll[i];
                key_data.item_rep_obj = null;
                marker_list[researchAll[i].SpaceName].Add(key_data);
            }
        }
    }
    /// <summary>
    /// Also removes the current channel's products from TbAssetsManager. Clearing
    /// analysis_exist_layout makes the next entity event or LayoutExistSceneEntity call rebuild
    /// markers again.
    /// </summary>
    void ClearMarkerDataForLayouted()
    {
        ClearMarkerData();
        TbAssetsManager.Singleton.AskToRemove_ChannelProduct(UtilParam.Me.channel);
        analysis_exist_layout = false;
    }
    /// <summary>
    /// A default placement record: a main product with its own channel and space, plus attached
    /// products. DefaultChannelDesignPros filters these by channel.
    /// </summary>
    public class Default_Prod
    {
        public string AB_id;
        public int cat_id;
        public string local_id;
        public int space_name;
        public int channel;
        public List<Attach_Prod> attach_list;
    }
    /// <summary>
    /// An attached product given by an offset and rotation relative to its main product.
    /// </summary>
    public class Attach_Prod
    {
        public string AB_id;
        public int cat_id;
        public Vector3 local_pos;
        public Vector3 local_rot;
    }
    /// <summary>
    /// 筛选指定频道中 家具的默认摆放
    /// </summary>
    /// <param name="all_default_prod"></param>
    /// <param name="channel"></param>
    /// <returns></returns>
    List<Default_Prod> DefaultChannelDesignPros(List<Default_Prod> all_default_prod, int channel)
    {
        // Keeps entries whose channel equals channel exactly; unlike the marker lookups, channels
        // 0 and 1 are not merged here.
        List<Default_Prod> def_prod = new List<Default_Prod>();
        for (int i = 0; i < all_default_prod.Count; i++)
        {
            if (channel == all_default_prod[i].channel)
            {
                def_prod.Add(all_default_prod[i]);
            }
        }
        return def_prod;
    }
    /// <summary>
    /// The door logic is disabled only when LoadingPanel.Me exists. Products are removed from the
    /// stage first, and the theme is fetched only in the DisposeChannel callback, so the new design
    /// starts from a cleared channel.
    /// </summary>
    void OnCompleteOneKeyLayout(object obj)
    {

        if (LoadingPanel.Me != null)
        {
            LoadingPanel.Me.showDesignReady();
            if (DoorDenoterLogic.Me != null) { DoorDenoterLogic.Me.enabled = false; }
        }
        //清除舞台上放置的物品
        TbAssetsManager.Instance.AskToRemoveGameObjectProduct();
        WWWHelp.Instance.DisposeChannel(() => { _OnCompleteOneKeyLayout(obj); });
    }
    void _OnCompleteOneKeyLayout(object obj)
    {
        // The payload must be a non-empty string theme id; anything else ends here with no request
        // and no event.
        string theme_id = obj as string;
        if (!string.IsNullOrEmpty(theme_id))
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("theme_id", theme_id);
            // The response is cast to SaveOneKeyLayout.ThemeStruct, so a response of another type
            // throws InvalidCastException in the callback.
            TSingleton<Message>.Me.SendCommand("theme_json", HttpSendType.Get, param, (data) =>
                {
                    SaveOneKeyLayout.ThemeStruct theme_item = (SaveOneKeyLayout.ThemeStruct)data;
                    if (theme_item != null)
                    {
                        // A theme with intelli entries is not laid out here. A designconvert
                        // component is made sure to exist on the UI root, and
                        // DESIGN_CONVERT_INTELLI is raised with the theme.
                        if (theme_item.intelli != null && theme_item.intelli.Length != 0)
                        {
                            if (UtilGlobalEvent.Me != null)
                            {
                                designconvert dc = Util.UIRootObject.GetComponent<designconvert>();
                                if (null == dc)
                                {
                                    dc = Util.UIRootObject.AddComponent<designconvert>();
                                }
                                UtilGlobalEvent.Me.TriggerEvent((int)EventCode.DESIGN_CONVERT_INTELLI, data);
                            }
                        }
                        else
                        {
                            // Before the theme is applied: markers and the channel's products are
                            // cleared, the Scene3D panel is closed and EasyTouch is disabled.
                            // LayoutThemeProduct turns them back on only when no product matches.
                            TSingleton<UtilParam>.Me.opeAddEntity = AddEntityPattern.StardardOpe;
                            ClearMarkerDataForLayouted();
                            if (null != UIManagerController.Me)
                            {
                                UIManagerController.Me.ClosePanel("Scene3D");
                            }
                            Util.EasyTouch.SetActive(false);
                            // Each stage calls the next only from its completion callback, so
                            // floors start after the wall materials finish and products after the
                            // floor materials finish.
                            LayoutThemeWall(theme_item.wall, () =>
                            {
                                LayoutThemeFloor(theme_item.floor, () =>
                                {
                                    LayoutThemeProduct(theme_item.product);
                                });
                            });
                        }
                    }
                    else
                    {
                        UtilGlobalEvent.Me.TriggerEvent((int)EventCode.NETWORK_ERROR_FAILER, string.Format("解析返回数据有误:{0}", data == null ? null : data.ToString()));
                    }
                });
        }
    }
    /// <summary>
    /// Searches FloorTapMe components under SceneRoot; GetComponentsInChildren without true skips
    /// inactive ones. For channels 0 and 1, 1 - channel gives the other one, so channel 0 collects
    /// floors tagged for channels 0 and 1.
    /// </summary>
    List<Transform> FloorInChannelGameObjectList(int channel)
    {
        List<Transform> trans_list = new List<Transform>();
        FloorTapMe[] floor_ = Util.SceneRoot.GetComponentsInChildren<FloorTapMe>();
        if (channel == 0 || channel == 1)
        {
            string to_tag = UtilToolFunction.channel_to_tag(channel);
            string from_tag = UtilToolFunction.channel_to_tag(1 - channel);
            foreach (FloorTapMe item in floor_)
            {
                try
                {
                    if (to_tag == item.tag || from_tag == item.tag)
                    {
                        trans_list.Add(item.transform);
                    }
                }
                catch (System.Exception) { }
            }
        }
        else
        {
            string to_tag = UtilToolFunction.channel_to_tag(channel);
            foreach (FloorTapMe item in floor_)
            {
                try
                {
                    if (to_tag == item.tag)
                    {
                        trans_list.Add(item.transform);
                    }
                }
                catch (System.Exception) { }
            }
        }

        return trans_list;

    }
    /// <summary>
    /// Same tag matching as FloorInChannelGameObjectList, applied to WallTapMe components.
    /// </summary>
    List<Transform> WallInChannelGameObjectList(int channel)
    {
        List<Transform> trans_list = new List<Transform>();
        WallTapMe[] wall_ = Util.SceneRoot.GetComponentsInChildren<WallTapMe>();
        if (channel == 0 || channel == 1)
        {
            string to_tag = UtilToolFunction.channel_to_tag(channel);
            string from_tag = UtilToolFunction.channel_to_tag(1 - channel);
            foreach (WallTapMe item in wall_)
            {
                try
                {
                    if (to_tag == item.tag || from_tag == item.tag)
                    {
                        trans_list.Add(item.transform);
                    }
                }
                catch (System.Exception) { }
            }
        }
        else
        {
            string to_tag = UtilToolFunction.channel_to_tag(channel);
            foreach (WallTapMe item in wall_)
            {
                try
                {
                    if (to_tag == item.tag)
                    {
                        trans_list.Add(item.transform);
                    }
                }
                catch (System.Exception) { }
            }
        }

        return trans_list;

    }
    /// <summary>
    /// Entries are matched against UtilParam.Me.channel; the channel argument is not read. Both
    /// callers pass UtilParam.Me.channel, so the result is the same. It serves floor entries as
    /// well as walls.
    /// </summary>
    List<SaveOneKeyLayout.usdBund> InChannelThemeWallStructList(SaveOneKeyLayout.usdBund[] wall_list, int channel)
    {
        List<SaveOneKeyLayout.usdBund> trans_list = new List<SaveOneKeyLayout.usdBund>();
        for (int i = 0; i < wall_list.Length; i++)
        {
            if (UtilParam.Me.channel == wall_list[i].channel)
            {
                trans_list.Add(wall_list[i]);
            }
        }

        return trans_list;

    }
    /// <summary>
    /// Sorts in place by render_size.x * render_size.y, largest first, swapping whenever a later
    /// entry is larger. Example: areas [6,16,1]: i=0 swaps with 16 to give [16,6,1], and no later
    /// swap happens.
    /// </summary>
    public void FloorMaxToMinSortRenderSize(List<SaveOneKeyLayout.usdBund> usdBund_list)
    {

        if (usdBund_list == null)
        {
            return;
        }

        for (int i = 0; i < usdBund_list.Count - 1; i++)
        {
            for (int j = i + 1; j < usdBund_list.Count; j++)
            {
                Vector3 iRenderSize = usdBund_list[i].render_size;
                Vector3 jRenderSize = usdBund_list[j].render_size;
                if (iRenderSize.x * iRenderSize.y < jRenderSize.x * jRenderSize.y)
                {
                    SaveOneKeyLayout.usdBund tran = usdBund_list[i];
                    usdBund_list[i] = usdBund_list[j];
                    usdBund_list[j] = tran;
                }
            }
        }
    }
    /*
    * call 涉及到有些频道没有设计
    */
    void LayoutThemeWall(SaveOneKeyLayout.usdBund[] wall_list, RetLoadResourceMessageCallback callback)
    {
        // Each early return still invokes callback, so the wall, floor, product chain goes on when
        // a channel has no wall design.
        if (wall_list == null)
        {

            if (callback != null) { callback(); }
            return;
        }
        //排序墙体
        List<Transform> wall_group_list = WallInChannelGameObjectList(UtilParam.Me.channel);
        SaveOneKeyLayout.WallMaxSortRenderSize(wall_group_list);
        List<SaveOneKeyLayout.usdBund> in_channel_theme_wall = InChannelThemeWallStructList(wall_list, UtilParam.Me.channel);
        if (wall_group_list.Count == 0 || in_channel_theme_wall.Count == 0)
        {
            if (callback != null) { callback(); }
            return;
        }
        List<KeyValuePair<GameObject, string>> map_material = new List<KeyValuePair<GameObject, string>>();
        // The i-th sorted wall gets the i-th theme wall bundle. Example: 5 walls and 3 entries
        // restyle the first 3 walls and leave 2 unchanged.
        for (int i = 0; i < in_channel_theme_wall.Count; i++)
        {
            if (wall_group_list.Count > i)
            {
                map_material.Add(new KeyValuePair<GameObject, string>(wall_group_list[i].gameObject, in_channel_theme_wall[i].Dep_Bundle_Id));
            }
        }
        // ChangeMaterialList receives callback, so the chain continues after the materials are
        // applied.
        WallSelectController.Singleton.ChangeMaterialList(map_material, callback);

    }
    /*
     * call 涉及到有些频道没有设计
     */
    void LayoutThemeFloor(SaveOneKeyLayout.usdBund[] floor_list, RetLoadResourceMessageCallback callback)
    {
        // Like LayoutThemeWall, each early return invokes callback so the product stage still
        // runs.
        if (floor_list == null)
        {

            if (callback != null) { callback(); }
            return;
        }
        List<Transform> floor_list_ = FloorInChannelGameObjectList(UtilParam.Me.channel);
        List<Transform> floor_render_list = SaveOneKeyLayout.FloorGroupRenderList(floor_list_);
        if (null == floor_render_list || floor_render_list.Count == 0)
        {
            if (callback != null) { callback(); }
            return;
        }
        List<SaveOneKeyLayout.usdBund> in_channel_theme_floor = InChannelThemeWallStructList(floor_list, UtilParam.Me.channel);
        if (in_channel_theme_floor.Count == 0)
        {
            if (callback != null) { callback(); }
            return;
        }
        FloorMaxToMinSortRenderSize(in_channel_theme_floor);
        //地砖配置不足时，剩余的用第一个地砖
        if (in_channel_theme_floor.Count == 0) { return; }
        List<KeyValuePair<GameObject, string>> map_material = new List<KeyValuePair<GameObject, string>>();
        // Theme floors are sorted largest render_size area first. Example: 3 floor renders and
        // entries [A (16), B (6)] give the renders A, B and A.
        for (int i = 0; i < floor_render_list.Count; i++)
        {
            if (in_channel_theme_floor.Count > i)
                map_material.Add(new KeyValuePair<GameObject, string>(floor_render_list[i].gameObject, in_channel_theme_floor[i].Dep_Bundle_Id));
            else
                map_material.Add(new KeyValuePair<GameObject, string>(floor_render_list[i].gameObject, in_channel_theme_floor[0].Dep_Bundle_Id));
        }
        WallSelectController.Singleton.ChangeMaterialList(map_material, callback);
    }
    /// <summary>
    /// With no product matches the design ends here, and Scene3D and EasyTouch are restored.
    /// Otherwise the matched products are handed on for loading.
    /// </summary>
    void LayoutThemeProduct(SaveOneKeyLayout.SaveMainProduct[] product_list)
    {
        List<KeyValuePair<SaveOneKeyLayout.SaveMainProduct, OneKeyLayoutSaveData>> matchProducts = SearchThemeProduct(product_list);
        if (matchProducts.Count == 0)
        {
            if (null != UIManagerController.Me)
            {
                UIManagerController.Me.ShowPanel("Scene3D");
                Util.EasyTouch.SetActive(true);
            }
            return;
        }
        NewProductInMarker(matchProducts);
    }
    /// <summary>
    /// Marks each matched marker used, with itemId from int.Parse(AB_id), but sets no item_rep_obj.
    /// It builds one request for the main product at the marker pose and one per attached product.
    /// Attached offsets and Euler angles are added per component, not rotated by the marker: marker
    /// (1,0,2) rot (0,90,0) with (0.5,0,0) and (0,10,0) gives (1.5,0,2) and (0,100,0).
    /// </summary>
    void NewProductInMarker(List<KeyValuePair<SaveOneKeyLayout.SaveMainProduct, OneKeyLayoutSaveData>> match_keypair_list)
    {
        if (null != match_keypair_list)
        {
            List<Add_NewProduct_Struct> struct_data = new List<Add_NewProduct_Struct>();
            foreach (KeyValuePair<SaveOneKeyLayout.SaveMainProduct, OneKeyLayoutSaveData> item in match_keypair_list)
            {
                item.Value.hadUsed = true;
                item.Value.marker_scripts.hadUsed = true;
                item.Value.marker_scripts.itemId = int.Parse(item.Key.AB_id);
                Add_NewProduct_Struct data = new Add_NewProduct_Struct();
                data.productId = item.Key.AB_id;
                data.spaceName = item.Key.SpaceName;
                data.channel = UtilParam.Me.channel;
                data.LayoutType = item.Key.cat_id;
                data.pos = item.Value.marker_scripts.gameObject.transform.position;
                data.rot = item.Value.marker_scripts.gameObject.transform.rotation.eulerAngles;
                struct_data.Add(data);
                if (item.Key.attach != null)
                {
                    foreach (SaveOneKeyLayout.SaveAttachProduct attach in item.Key.attach)
                    {
                        data = new Add_NewProduct_Struct();
                        data.productId = attach.AB_id;
                        data.spaceName = item.Key.SpaceName;
                        data.channel = UtilParam.Me.channel;
                        data.LayoutType = attach.cat_id;
                        data.pos = item.Value.marker_scripts.gameObject.transform.position + attach.local_pos;
                        data.rot = item.Value.marker_scripts.gameObject.transform.rotation.eulerAngles + attach.local_rot;
                        struct_data.Add(data);
                    }
                }
            }
            // The requests are sent only when LoadingPanel.Me exists; otherwise markers stay
            // marked but nothing loads.
            if (null != LoadingPanel.Me)
            {
                LoadingPanel.Me.AskToAdd_NewProduct(struct_data);
            }
        }
    }
    /// <summary>
    /// Channels 0 and 1 collect matches from both their spaces. A space id of 0 from
    /// channel_to_spaceId is skipped.
    /// </summary>
    List<KeyValuePair<SaveOneKeyLayout.SaveMainProduct, OneKeyLayoutSaveData>> SearchThemeProduct(SaveOneKeyLayout.SaveMainProduct[] arr_theme_products)
    {
        List<KeyValuePair<SaveOneKeyLayout.SaveMainProduct, OneKeyLayoutSaveData>> match_list = new List<KeyValuePair<SaveOneKeyLayout.SaveMainProduct, OneKeyLayoutSaveData>>();
        if (UtilParam.Me.channel == 0 || UtilParam.Me.channel == 1)
        {
            int scriptKey = UtilToolFunction.channel_to_spaceId(0);
            int scriptKey1 = UtilToolFunction.channel_to_spaceId(1);
            if (scriptKey != 0)
            {
                List<KeyValuePair<SaveOneKeyLayout.SaveMainProduct, OneKeyLayoutSaveData>> match = SpaceNameMatchProductToMarker(arr_theme_products, scriptKey);
                match_list.AddRange(match);
            }
            if (scriptKey1 != 0)
            {
                List<KeyValuePair<SaveOneKeyLayout.SaveMainProduct, OneKeyLayoutSaveData>> match = SpaceNameMatchProductToMarker(arr_theme_products, scriptKey1);
                match_list.AddRange(match);
            }
        }
        else
        {
            int scriptKey = UtilToolFunction.channel_to_spaceId(UtilParam.Me.channel);
            if (scriptKey != 0)
            {
                List<KeyValuePair<SaveOneKeyLayout.SaveMainProduct, OneKeyLayoutSaveData>> match = SpaceNameMatchProductToMarker(arr_theme_products, scriptKey);
                match_list.AddRange(match);
            }
        }
        return match_list;
    }
    /// <summary>
    /// Pairs markers with theme products by priority position i, then by marker. The first product
    /// whose cat_id equals the marker's i-th type is paired and removed from the caller's list. The
    /// marker's save-data hadUsed is set here; marker_scripts is updated later by
    /// NewProductInMarker. It returns null when either list is null or empty.
    /// </summary>
    List<KeyValuePair<SaveOneKeyLayout.SaveMainProduct, OneKeyLayoutSaveData>> UnusedMarker2UnusedProduct(List<OneKeyLayoutSaveData> unused_marker_list, List<SaveOneKeyLayout.SaveMainProduct> unused_spaceid_product_list)
    {
        if (unused_marker_list == null || unused_spaceid_product_list == null || unused_spaceid_product_list.Count == 0 || unused_marker_list.Count == 0)
        {
            return null;
        }
        List<KeyValuePair<SaveOneKeyLayout.SaveMainProduct, OneKeyLayoutSaveData>> unused_marker_unused_product = new List<KeyValuePair<SaveOneKeyLayout.SaveMainProduct, OneKeyLayoutSaveData>>();
        for (int i = 0; i < max_index; i++)
        {
            for (int z = 0; z < unused_marker_list.Count; z++)
            {
                //坑位为浮空类型，不能被摆放家具
                if (unused_marker_list[z].marker_scripts.TypeName == 3) { continue; }
                if (unused_marker_list[z].marker_scripts.SelectTypes.Count > i && !unused_marker_list[z].hadUsed)
                {
                    bool istypefind = false;
                    for (int j = 0; j < unused_spaceid_product_list.Count; j++)
                    {
                        // Products with cat_id 0 are never paired here;
                        // SpaceNameMatchProductToMarker reports them.
                        if (unused_spaceid_product_list[j].cat_id == 0) { continue; }
                        if (unused_marker_list[z].marker_scripts.SelectTypes[i] == unused_spaceid_product_list[j].cat_id)
                        {
                            unused_marker_unused_product.Add(new KeyValuePair<SaveOneKeyLayout.SaveMainProduct, OneKeyLayoutSaveData>(unused_spaceid_product_list[j], unused_marker_list[z]));
                            unused_spaceid_product_list.Remove(unused_spaceid_product_list[j]);
                            unused_marker_list[z].hadUsed = true;
                            istypefind = true;
                            break;
                        }
                    }
                    //产品中没有匹配的家具时，复用已匹配的同类型家具摆放到该坑位
                    if (!istypefind)
                    {
                        // With no free product of the type left, a product already paired with
                        // that cat_id is reused. Inserting at s places the new pair before the
                        // reused one. Example: markers A [4] and B [4] with one product P of cat 4
                        // give [(P,B), (P,A)].
                        for (int s = 0; s < unused_marker_unused_product.Count; s++)
                        {
                            if (unused_marker_unused_product[s].Key.cat_id == unused_marker_list[z].marker_scripts.SelectTypes[i])
                            {
                                istypefind = true;
                                unused_marker_list[z].hadUsed = true;
                                unused_marker_unused_product.Insert(s, new KeyValuePair<SaveOneKeyLayout.SaveMainProduct, OneKeyLayoutSaveData>(unused_marker_unused_product[s].Key, unused_marker_list[z]));
                                break;
                            }
                        }
                    }

                }
            }
        }

        return unused_marker_unused_product;
    }
    /// <summary>
    /// First matches the space's markers to products assigned to that space, reporting any with
    /// cat_id 0 by AB_id. It then offers markers still unused to products from other spaces.
    /// </summary>
    List<KeyValuePair<SaveOneKeyLayout.SaveMainProduct, OneKeyLayoutSaveData>> SpaceNameMatchProductToMarker(SaveOneKeyLayout.SaveMainProduct[] arr_theme_products, int space_id)
    {
        List<KeyValuePair<SaveOneKeyLayout.SaveMainProduct, OneKeyLayoutSaveData>> match_list = new List<KeyValuePair<SaveOneKeyLayout.SaveMainProduct, OneKeyLayoutSaveData>>();
        if (marker_list.ContainsKey(space_id))
        {
            List<OneKeyLayoutSaveData> list_result = marker_list[space_id];
            List<SaveOneKeyLayout.SaveMainProduct> unspacename = SearchWhichSpaceIDThemeProduct(arr_theme_products, space_id);
            string output = string.Empty;
            for (int i = 0; unspacename != null && i < unspacename.Count; i++)
            {
                if (unspacename[i].cat_id == 0)
                {
                    output = output + unspacename[i].AB_id + " ";
                }
            }
            if (!string.IsNullOrEmpty(output))
            {
                if (UtilGlobalEvent.Me != null)
                { UtilGlobalEvent.Me.TriggerEvent((int)EventCode.NETWORK_ERROR_FAILER, string.Format("以下模型ID[{0}]分类没有设置", output)); }
            }
            List<KeyValuePair<SaveOneKeyLayout.SaveMainProduct, OneKeyLayoutSaveData>> matchResult = UnusedMarker2UnusedProduct(list_result, unspacename);
            if (null != matchResult)
            {
                match_list.AddRange(matchResult);
            }
            if (list_result.Count != 0)
            {
                // A new list is built for this pass, so products of other spaces can be offered
                // here even if another space's call already matched them.
                List<SaveOneKeyLayout.SaveMainProduct> unspacename_lost = SearchNoWhichSpaceIDThemeProduct(arr_theme_products, space_id);
                List<KeyValuePair<SaveOneKeyLayout.SaveMainProduct, OneKeyLayoutSaveData>> matchResultLast = UnusedMarker2UnusedProduct(list_result, unspacename_lost);
                if (null != matchResultLast)
                {
                    match_list.AddRange(matchResultLast);
                }
            }
        }
        return match_list;
    }
    /// <summary>
    /// Alters the passed array: each product with SpaceName 0 gets the space id of its channel,
    /// unless the mapping gives 0 or -1. Products left at 0 match only a space_id of 0.
    /// </summary>
    List<SaveOneKeyLayout.SaveMainProduct> SearchWhichSpaceIDThemeProduct(SaveOneKeyLayout.SaveMainProduct[] arr_theme_products, int space_id)
    {
        if (arr_theme_products == null)
        {
            return null;
        }
        List<SaveOneKeyLayout.SaveMainProduct> trans_list = new List<SaveOneKeyLayout.SaveMainProduct>();
        for (int i = 0; i < arr_theme_products.Length; i++)
        {
            if (arr_theme_products[i].SpaceName == 0)
            {
                //未给定空间id,默认给空间，未来类型有变 也必须修正
                int spaceId = UtilToolFunction.channel_to_spaceId(arr_theme_products[i].channel);
                if (spaceId != 0 && spaceId != -1)
                {
                    arr_theme_products[i].SpaceName = spaceId;
                }
            }
            //找到对应空间的数据之后
            if (space_id == arr_theme_products[i].SpaceName)
            {
                trans_list.Add(arr_theme_products[i]);
            }
        }
        return trans_list;

    }
    /// <summary>
    /// Returns the complement of SearchWhichSpaceIDThemeProduct and fills SpaceName 0 entries the
    /// same way.
    /// </summary>
    List<SaveOneKeyLayout.SaveMainProduct> SearchNoWhichSpaceIDThemeProduct(SaveOneKeyLayout.SaveMainProduct[] arr_theme_products, int space_id)
    {
        if (arr_theme_products == null)
        {
            return null;
        }
        List<SaveOneKeyLayout.SaveMainProduct> trans_list = new List<SaveOneKeyLayout.SaveMainProduct>();
        for (int i = 0; i < arr_theme_products.Length; i++)
        {
            if (arr_theme_products[i].SpaceName == 0)
            {
                //未给定空间id,默认给空间，未来类型有变 也必须修正
                int spaceId = UtilToolFunction.channel_to_spaceId(arr_theme_products[i].channel);
                if (spaceId != 0 && spaceId != -1)
                {
                    arr_theme_products[i].SpaceName = spaceId;
                }
            }
            //找到对应空间的数据之后
            if (space_id != arr_theme_products[i].SpaceName)
            {
                trans_list.Add(arr_theme_products[i]);
            }
        }
        return trans_list;

    }
    /// <summary>
    /// Filters by the product's channel field only; SpaceName is not considered.
    /// </summary>
    List<SaveOneKeyLayout.SaveMainProduct> SearchWhichChannelThemeProduct(SaveOneKeyLayout.SaveMainProduct[] arr_theme_products, int channel)
    {
        if (arr_theme_products == null)
        {
            return null;
        }
        List<SaveOneKeyLayout.SaveMainProduct> trans_list = new List<SaveOneKeyLayout.SaveMainProduct>();
        for (int i = 0; i < arr_theme_products.Length; i++)
        {
            //找到对应空间的数据之后
            if (channel == arr_theme_products[i].channel)
            {
                trans_list.Add(arr_theme_products[i]);
            }
        }
        return trans_list;

    }
    /// <summary>
    /// Returns the first entry in data with that select type, or null, so when a select type occurs
    /// more than once the earliest entry wins.
    /// </summary>
    OneKeyLayoutNetworkData FindSelectType(int select_type)
    {
        for (int i = 0; i < data.Count; i++)
        {
            if (select_type == data[i].layout_select_type)
            {
                return data[i];
            }
        }
        return null;
    }
    /// <summary>
    /// Appends the fixed list to data on every call, so calling it twice duplicates every entry.
    /// FindSelectType still returns the first match.
    /// </summary>
    void RetOneKeyLayoutData()
    {
        OneKeyLayoutNetworkData data1 = new OneKeyLayoutNetworkData();
        data1.layout_id = "644"; data1.layout_select_type = 76;
        this.data.Add(data1);//外贸大厅
        data1 = new OneKeyLayoutNetworkData();
        data1.layout_id = "915"; data1.layout_select_type = 78;//起居室
        this.data.Add(data1);
        data1 = new OneKeyLayoutNetworkData();
        data1.layout_id = "617"; data1.layout_select_type = 74;//开放式员工厨房
        this.data.Add(data1);
        data1 = new OneKeyLayoutNetworkData();
        data1.layout_id = "948"; data1.layout_select_type = 55;//A5非密会议室
        this.data.Add(data1);
        data1 = new OneKeyLayoutNetworkData();
        data1.layout_id = "673"; data1.layout_select_type = 56;//二人讨论区
        this.data.Add(data1);
        data1 = new OneKeyLayoutNetworkData();
        data1.layout_id = "267"; data1.layout_select_type = 29;//服务大厅
        this.data.Add(data1);
        data1 = new OneKeyLayoutNetworkData();
        data1.layout_id = "248"; data1.layout_select_type = 30;//会议室2
        this.data.Add(data1);
        data1 = new OneKeyLayoutNetworkData();
        data1.layout_id = "717"; data1.layout_select_type = 42;//会议室03
        this.data.Add(data1);
        data1 = new OneKeyLayoutNetworkData();
        data1.layout_id = "553"; data1.layout_select_type = 43;//会议室04
        this.data.Add(data1);
        data1 = new OneKeyLayoutNetworkData();
        data1.layout_id = "268"; data1.layout_select_type = 45;//会议室06
        this.data.Add(data1);
        data1 = new OneKeyLayoutNetworkData();
        data1.layout_id = "561"; data1.layout_select_type = 46;//会议室07
        this.data.Add(data1);
        data1 = new OneKeyLayoutNetworkData();
        data1.layout_id = "869"; data1.layout_select_type = 80;//用户头像展示
        this.data.Add(data1);
        data1 = new OneKeyLayoutNetworkData();
        data1.layout_id = "243"; data1.layout_select_type = 63;
        this.data.Add(data1);
        data1 = new OneKeyLayoutNetworkData();
        data1.layout_id = "989"; data1.layout_select_type = 84;//VR体验馆
        this.data.Add(data1);
        data1 = new OneKeyLayoutNetworkData();
        data1.layout_id = "246"; data1.layout_select_type = 85;
        this.data.Add(data1);

        data1 = new OneKeyLayoutNetworkData();
        data1.layout_id = "1007"; data1.layout_select_type = 15;//洽谈接待
        this.data.Add(data1);
        data1 = new OneKeyLayoutNetworkData();
        data1.layout_id = "977"; data1.layout_select_type = 18;
        this.data.Add(data1);
        data1 = new OneKeyLayoutNetworkData();
        data1.layout_id = "697"; data1.layout_select_type = 19;
        this.data.Add(data1);
        data1 = new OneKeyLayoutNetworkData();
        data1.layout_id = "972"; data1.layout_select_type = 36;//B1
        this.data.Add(data1);
        data1 = new OneKeyLayoutNetworkData();
        data1.layout_id = "911"; data1.layout_select_type = 79;//B2
        this.data.Add(data1);
        data1 = new OneKeyLayoutNetworkData();
        data1.layout_id = "625"; data1.layout_select_type = 21;//C2
        this.data.Add(data1);
        data1 = new OneKeyLayoutNetworkData();
        data1.layout_id = "628"; data1.layout_select_type = 22;//C3
        this.data.Add(data1);
        data1 = new OneKeyLayoutNetworkData();
        data1.layout_id = "967"; data1.layout_select_type = 90;
        this.data.Add(data1);
        data1 = new OneKeyLayoutNetworkData();
        data1.layout_id = "688"; data1.layout_select_type = 28;
        this.data.Add(data1);
        data1 = new OneKeyLayoutNetworkData();
        data1.layout_id = "619"; data1.layout_select_type = 70;
        this.data.Add(data1);
        data1 = new OneKeyLayoutNetworkData();
        data1.layout_id = "615"; data1.layout_select_type = 71;
        this.data.Add(data1);
        data1 = new OneKeyLayoutNetworkData();
        data1.layout_id = "881"; data1.layout_select_type = 72;
        this.data.Add(data1);
        data1 = new OneKeyLayoutNetworkData();
        data1.layout_id = "960"; data1.layout_select_type = 95;
        this.data.Add(data1);
        data1 = new OneKeyLayoutNetworkData();
        data1.layout_id = "632"; data1.layout_select_type = 96;
        this.data.Add(data1);
        data1 = new OneKeyLayoutNetworkData();
        data1.layout_id = "621"; data1.layout_select_type = 37;
        this.data.Add(data1);
        data1 = new OneKeyLayoutNetworkData();
        data1.layout_id = "900"; data1.layout_select_type = 38;
        this.data.Add(data1);
        data1 = new OneKeyLayoutNetworkData();
        data1.layout_id = "629"; data1.layout_select_type = 39;
        this.data.Add(data1);
        data1 = new OneKeyLayoutNetworkData();
        data1.layout_id = "874"; data1.layout_select_type = 92;
        this.data.Add(data1);
        data1 = new OneKeyLayoutNetworkData();
        data1.layout_id = "612"; data1.layout_select_type = 4;
        this.data.Add(data1);
        data1 = new OneKeyLayoutNetworkData();
        data1.layout_id = "619"; data1.layout_select_type = 70;
        this.data.Add(data1);
        data1 = new OneKeyLayoutNetworkData();
        data1.layout_id = "891"; data1.layout_select_type = 5;
        this.data.Add(data1);
        data1 = new OneKeyLayoutNetworkData();
        data1.layout_id = "613"; data1.layout_select_type = 25;
        this.data.Add(data1);
        data1 = new OneKeyLayoutNetworkData();
        data1.layout_id = "954"; data1.layout_select_type = 40;
        this.data.Add(data1);
        data1 = new OneKeyLayoutNetworkData();
        data1.layout_id = "624"; data1.layout_select_type = 6;
        this.data.Add(data1);
        data1 = new OneKeyLayoutNetworkData();
        data1.layout_id = "816"; data1.layout_select_type = 23;
        this.data.Add(data1);
        data1 = new OneKeyLayoutNetworkData();
        data1.layout_id = "618"; data1.layout_select_type = 24;
        this.data.Add(data1);
        data1 = new OneKeyLayoutNetworkData();
        data1.layout_id = "790"; data1.layout_select_type = 31;
        this.data.Add(data1);
        data1 = new OneKeyLayoutNetworkData();
        data1.layout_id = "300"; data1.layout_select_type = 32;
        this.data.Add(data1);
        data1 = new OneKeyLayoutNetworkData();
        data1.layout_id = "623"; data1.layout_select_type = 54;
        this.data.Add(data1);
        data1 = new OneKeyLayoutNetworkData();
        data1.layout_id = "1048"; data1.layout_select_type = 64;
        this.data.Add(data1);
        data1 = new OneKeyLayoutNetworkData();
        data1.layout_id = "405"; data1.layout_select_type = 66;//会议室01
        this.data.Add(data1);
        data1 = new OneKeyLayoutNetworkData();
        data1.layout_id = "1044"; data1.layout_select_type = 33;
        this.data.Add(data1);
        data1 = new OneKeyLayoutNetworkData();
        data1.layout_id = "614"; data1.layout_select_type = 34;
        this.data.Add(data1);
        data1 = new OneKeyLayoutNetworkData();
        data1.layout_id = "616"; data1.layout_select_type = 35;
        this.data.Add(data1);
    }

}
