/*
 * Runs the 3D room editor's toolbar and the product comment panel from one scene-wide component.
 * Awake publishes the instance as Me and hooks two server callbacks, which OnDestroy unhooks;
 * Start looks up the Tree, MsgBox and its grid, and later handlers use these without null checks.
 * InitCommentData clears the list and requests a page, and onGetCommentListFromSupplier appends
 * the results. Comment and OnInitializeItem then feed the recycling grid and load avatars through
 * LoadUserHead. Adding furniture goes through AddBtn, which picks a side-menu state, then yanshi,
 * which finds the current room from the channel or a floor raycast and opens the tree and menus.
 */
using Effect;
using Network;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Oblavel;
using Oblavel.HomeBarNative;
using UnityEngine;
using UnityEngine.UI;
using ICSharpCode.SharpZipLib.Zip;
public class EditorTool : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so other components can reach it from their own Start; Instance refers to the
    /// same object but is assigned only in Start.
    /// </summary>
    public static EditorTool Me;
    private TbServerBridge _sb;
    public static EditorTool Instance;
    private GameObject tree;
    public TreeAnimator treeAnimator;
    public GameObject msgBox;
    public GameObject msgBoxGrid;
    /// <summary>
    /// Total comment count reported by the server, shown in the button and panel headers;
    /// AddComment raises it locally by one.
    /// </summary>
    private int CommentCount = 0;
    /// <summary>
    /// Becomes true after the first successful comment reply and is never reset; Comment binds the
    /// grid only once it is set.
    /// </summary>
    private bool GetCommentList = false;
    public List<TbProductInfoComment> CommentList = new List<TbProductInfoComment>();
    /// <summary>
    /// When true, every successful comment reply also copies the list length into
    /// GridAndLoopOnMsgBox.Instance.maxIndex.
    /// </summary>
    public bool DragCommentList = false;
    public string ClickGoodsId;
    public TbUserInfo MyInfo;
    /// <summary>
    /// Integer value of the last space for which the guided add flow expanded the tree; yanshi and
    /// LoadNewStart compare against it to skip work for the same space.
    /// </summary>
    public int spaceIndex;
    private string s_relationId = string.Empty;
    /// <summary>
    /// Relation id last sent to CallRelationToABCat in the Finish case; sending the same id again
    /// only re-shows the panel and does not request again.
    /// </summary>
    public string oldrelationId = string.Empty;
    public BaseTag.spaceNameTag spaceName;
    void Awake()
    {
        Me = this;
        _sb = TbServerBridge.Singleton;
        // Handlers are added as new delegate instances; removal in OnDestroy still matches them
        // because delegate equality compares target and method.
        TbServerBridge._onGetCommentListFromSupplier += new OnGetCommentListFromSupplier(onGetCommentListFromSupplier);
        TbServerBridge.Singleton.Tb_GetUserInfo();
        TbServerBridge._onGetUserInfoReturn += new OnGetUserInfoReturn(TbServerBridge__onGetUserInfoReturn);
    }
    void Start()
    {
        Instance = this;
        tree = CoreUtility.findGameObject(AddEntity.Me.gameObject, "Tree");
        treeAnimator = tree.GetComponent<TreeAnimator>();
        msgBox = CoreUtility.findGameObject(Scene3D.Me.gameObject, "MsgBox");
        msgBoxGrid = CoreUtility.findGameObjectX(msgBox, "Scroller/Grid");
        if (TSingletonX<UtilGlobalEvent>.Me != null)
        {
            // Event 108 is registered only when the global event hub exists, and OnDestroy repeats
            // the same null check before unregistering.
            TSingletonX<UtilGlobalEvent>.Me.RegisterEvent(108, ReplaceEvent);
        }
    }
    /// <summary>
    /// 智能模式
    /// </summary>
    public void IntelligencePatternBtn()
    {
        // Switches the add-entity mode, closes the selection extent, then raises global event 200
        // with a status message.
        TSingleton<UtilParam>.Me.opeAddEntity = AddEntityPattern.IntelligenceOpe;
        UtilToolFunction.CloseExtent();
        TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(200, string.Format("拖动家具切换到了智能模式"));
    }
    /// <summary>
    /// 高级模式
    /// </summary>
    public void StardardPatternBtn()
    {
        TSingleton<UtilParam>.Me.opeAddEntity = AddEntityPattern.StardardOpe;
        UtilToolFunction.CloseExtent();
        TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(200, string.Format("拖动家具切换到了标准模式"));
    }

    void OnDestroy()
    {
        TbServerBridge._onGetCommentListFromSupplier -= new OnGetCommentListFromSupplier(onGetCommentListFromSupplier);
        TbServerBridge._onGetUserInfoReturn -= new OnGetUserInfoReturn(TbServerBridge__onGetUserInfoReturn);
        if (TSingletonX<UtilGlobalEvent>.Me != null)
        {
            TSingletonX<UtilGlobalEvent>.Me.UnregisterEvent(108, ReplaceEvent);
        }
    }
    /// <summary>
    /// 删除家具
    /// </summary>
    public void RemoveBtn()
    {

        // The layout handler is looked up on the TbSceneMarkers child of the scene root, falling
        // back to the root itself when that child is absent.
        GameObject go_markers = CoreUtility.findGameObject(Util.SceneRoot, "TbSceneMarkers");
        if (null == go_markers)
        {
            go_markers = Util.SceneRoot;
        }
        if (null != go_markers)
        {
            IntelligenceLayout il = go_markers.GetComponent<IntelligenceLayout>();
            if (null != il)
            {
                // The layout is told about the removal while Util.SpecialEntity still exists;
                // DestroyEntity runs only after this.
                il.OnTriggerIntelligenceRemoveEntityEvent(Util.SpecialEntity);
            }
        }
        UtilToolFunction.DestroyEntity(Util.SpecialEntity);

        UtilToolFunction.CloseExtent();
    }
    /// <summary>
    /// 添加家具
    /// </summary>
    public void AddBtn()
    {
        // Puts the scene into fitment state before handing off to the four-argument AddBtn with
        // the tree's current Load flag.
        Scene3D.Me.OnClickState = Scene3D.OnState.Fitment;
        if (treeAnimator.Load)
        {
            AddBtn(SideBarMenuButtonController.Instance.ClickStateButton, treeAnimator.Load, "客厅");
        }
        else
        {
            AddBtn(SideBarMenuButtonController.Instance.ClickStateButton, treeAnimator.Load, "客厅");
        }
    }
    /// <summary>
    /// "替换
    /// </summary>
    public void ReplaceBtn()
    {

        if ((null != Scene3D.Me))
        {
            GameObject go = CoreUtility.findGameObject(Scene3D.Me.gameObject, "ReplaceUI");
            if (null != go)
            {
                if (go.activeSelf)
                {
                    // The replace panel toggles by position: at x -1334 it is moved to -716.25
                    // with y and z kept, while an active panel at any other x is hidden.
                    if (go.GetComponent<RectTransform>().anchoredPosition3D.x == -1334f)
                    {
                        go.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-716.25f, go.GetComponent<RectTransform>().anchoredPosition3D.y, go.GetComponent<RectTransform>().anchoredPosition3D.z);
                    }
                    else
                    {
                        go.SetActive(false);
                    }
                }
                else
                {
                    // An inactive panel is placed at x -716.25 before it is activated, so it
                    // appears there on its first shown frame.
                    go.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-716.25f, go.GetComponent<RectTransform>().anchoredPosition3D.y, go.GetComponent<RectTransform>().anchoredPosition3D.z);
                    go.SetActive(true);
                }
            }
        }
    }
    private void ReplaceEvent(System.Object replace_id)
    {
    }
    /// <summary>
    /// 重新加载评论数据
    /// </summary>
    public void InitCommentData(string GoodsId)
    {
        // Clearing first matters because the reply handler appends rather than replaces;
        // ClickGoodsId is kept so AddComment can post against it.
        CommentList.Clear();
        TbServerBridge.Singleton.Tb_GetCommentListFromSupplier(GoodsId);
        ClickGoodsId = GoodsId;


    }
    /// <summary>
    /// 刷新评论数据返回
    /// </summary>
    void onGetCommentListFromSupplier(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbProductInfoComment[] commentInfo, int count)
    {
        if (reqState == RequestState.REQ_SUCCESS && err == TbAbsoluteData.ErrType.Err_None)
        {
            // count is stored as the total shown in the labels, separately from the number of
            // entries actually appended to CommentList.
            CommentCount = count;
            int index = CommentList.Count;
            for (int i = 0; i < commentInfo.Length; i++)
            {
                CommentList.Add(commentInfo[i]);
            }
            // The button label embeds the count in rich-text colour markup; the failure branch
            // writes the same label with a literal zero.
            CoreUtility.findGameObjectComponentX<Text>(gameObject, "Comment/Text").text = string.Format("评论(<color=#FF0000FF>{0}</color>)", count);
            GetCommentList = true;
            if (DragCommentList)
            {
                GridAndLoopOnMsgBox.Instance.maxIndex = CommentList.Count;
            }
        }
        else
        {
            CommentCount = 0;
            CoreUtility.findGameObjectComponentX<Text>(gameObject, "Comment/Text").text = string.Format("评论(<color=#FF0000FF>{0}</color>)", @"0");
        }
    }
    /// <summary>
    /// 获取个人信息返回
    /// </summary>
    void TbServerBridge__onGetUserInfoReturn(RequestState reqState, TbAbsoluteData.ErrType err, string msg, TbUserInfo info)
    {
        if (reqState == RequestState.REQ_SUCCESS && err == TbAbsoluteData.ErrType.Err_None)
        {
            MyInfo = info;
        }
    }
    /// <summary>
    /// 进入评论界面
    /// </summary>
    public void Comment()
    {
        msgBox.SetActive(true);
        // The grid's position and size are reset on each open, and every pooled row is blanked so
        // text and avatars from an earlier product do not show before rebinding.
        msgBoxGrid.GetComponent<RectTransform>().anchoredPosition = new Vector2(-325, 444);
        foreach (Transform item in msgBoxGrid.transform)
        {
            item.GetComponent<MsgItemData>().UserComment.text = string.Empty;
            item.GetComponent<MsgItemData>().UserName.text = string.Empty;
            item.GetComponent<MsgItemData>().UserCommentTime.text = string.Empty;
            item.GetComponent<MsgItemData>().UserHead.sprite = null;

        }
        // An empty list hides the grid; binding below happens only when entries exist and at least
        // one reply has arrived.
        msgBoxGrid.SetActive(CommentList.Count > 0);
        msgBoxGrid.GetComponent<RectTransform>().sizeDelta = new Vector2(650, 0);
        if (CommentList.Count != 0)
        {
            if (GetCommentList)
            {
                msgBoxGrid.GetComponent<GridAndLoopOnMsgBox>().maxIndex = CommentList.Count;
                // Removing before adding keeps exactly one OnInitializeItem subscription, however
                // often the panel is opened.
                msgBoxGrid.GetComponent<GridAndLoopOnMsgBox>().onInitializeItem -= OnInitializeItem;
                msgBoxGrid.GetComponent<GridAndLoopOnMsgBox>().onInitializeItem += OnInitializeItem;
                msgBoxGrid.GetComponent<GridAndLoopOnMsgBox>().enabled = true;
            }
        }
        CoreUtility.findGameObjectComponentX<Text>(gameObject, "Comment/Text").text = string.Format("评论(<color=#FF0000FF>{0}</color>)", CommentCount);
        CoreUtility.findGameObjectComponentX<Text>(msgBox, "UpText").text = string.Format("用户评论 (<color=#FF0000FF>{0}</color>)", CommentCount);
    }
    void OnInitializeItem(GameObject item, int wrapIndex, int realIndex)
    {
        // Rows past the loaded entries are left alone; with 5 comments, realIndex 5 fails 4 >= 5
        // and the row keeps the blank text set in Comment.
        if (CommentList.Count - 1 >= realIndex)
        {
            item.GetComponent<MsgItemData>().UserComment.text = CommentList[realIndex].CommentContent;
            item.GetComponent<MsgItemData>().UserName.text = CommentList[realIndex].CommentUserName;
            item.GetComponent<MsgItemData>().UserCommentTime.text = CommentList[realIndex].CommentAddTime;
            // Each row starts its own avatar coroutine on this component, so the load stops if
            // this object is deactivated or destroyed.
            StartCoroutine(LoadUserHead(CommentList[realIndex].CommentUserThumb, item.GetComponent<MsgItemData>().UserHead, item.GetComponent<MsgItemData>().defaultSprite));
        }
    }
    /// <summary>
    /// 添加评论
    /// </summary>
    public void AddComment()
    {
        // A logged-out user gets a toast, and when the native UI is in use the native login view
        // is also requested; nothing is posted.
        if (!TbServerBridge.Singleton.P_IsUserLogIn)
        {
            TbHomeBarNativeObj.Singleton.TbHomeBarNative_Toast_Short("你还没有登录");
            if (TbServerBridge.Singleton.P_UsingUIType == AppUIType.NativeUI)
            {
                TbHomeBarNativeObj.Singleton.Tb_U2A_UnityNeedLogInView();
            }
            return;
        }
        // Empty input does nothing; otherwise the text is read into s and reused for both the
        // local entry and the server request.
        if (CoreUtility.findGameObjectComponentX<InputField>(Scene3D.Me.gameObject, "MsgBox/DownInputField/InputField").text != string.Empty)
        {
            string s = CoreUtility.findGameObjectComponentX<InputField>(Scene3D.Me.gameObject, "MsgBox/DownInputField/InputField").text;
            string time = System.DateTime.Now.ToString("yyyy-MM-dd");
            // With no cached user info, a fresh request is sent and the method returns early,
            // leaving the typed text in place so the user can send again once the reply sets
            // MyInfo.
            if (null == EditorTool.Me.MyInfo)
            {
                TbServerBridge.Singleton.Tb_GetUserInfo();
                return;
            }
            string head = EditorTool.Me.MyInfo.ThumbUrl;
            string name = EditorTool.Me.MyInfo.Name;
            Vector2 vt = new Vector2(200, 200);
            CoreUtility.findGameObjectComponentX<InputField>(Scene3D.Me.gameObject, "MsgBox/DownInputField/InputField").text = string.Empty;
            // The new comment gets an empty first field and today's date, then goes in at index 0
            // so it is shown first.
            TbProductInfoComment c = new TbProductInfoComment(string.Empty, s, name, EditorTool.Me.MyInfo.Designer_ID, head, time);
            CommentList.Insert(0, c);
            msgBoxGrid.SetActive(CommentList.Count > 0);
            // The grid is rebound and resized the same way as in Comment, since this path can run
            // before Comment has bound it.
            msgBoxGrid.GetComponent<GridAndLoopOnMsgBox>().maxIndex = CommentList.Count;
            msgBoxGrid.GetComponent<GridAndLoopOnMsgBox>().enabled = true;
            msgBoxGrid.GetComponent<GridAndLoopOnMsgBox>().onInitializeItem -= OnInitializeItem;
            msgBoxGrid.GetComponent<GridAndLoopOnMsgBox>().onInitializeItem += OnInitializeItem;
            msgBoxGrid.GetComponent<RectTransform>().anchoredPosition = new Vector2(-325, 444);
            msgBoxGrid.GetComponent<RectTransform>().sizeDelta = new Vector2(650, 0);
            // The count and headers are raised locally and the success toast is shown before
            // Tb_AddGoodsComment is called with ClickGoodsId from the last InitCommentData.
            CommentCount++;
            CoreUtility.findGameObjectComponentX<Text>(gameObject, "Comment/Text").text = string.Format("评论(<color=#FF0000FF>{0}</color>)", CommentCount);
            CoreUtility.findGameObjectComponentX<Text>(msgBox, "UpText").text = string.Format("用户评论 (<color=#FF0000FF>{0}</color>)", CommentCount);
            TbHomeBarNativeObj.Singleton.TbHomeBarNative_Toast_Short("评论成功！");
            TbServerBridge.Singleton.Tb_AddGoodsComment(EditorTool.Me.ClickGoodsId, s);
        }
    }
    /// <summary>
    /// 获取用户头像
    /// </summary>
    IEnumerator LoadUserHead(string url, Image picture, Sprite defaultSprite)
    {
        if (!string.IsNullOrEmpty(url))
        {
            // Images are cached under the data path with the URL's hash code appended as the file
            // name; an existing file is read through a file URL instead of being downloaded.
            if (!File.Exists(Application.dataPath + url.GetHashCode()))
            {
                // error_count 3 allows four tries: failures take it from 3 to 2, 1 and 0, and the
                // fourth failure reaches the break.
                int error_count = 3;
                while (true)
                {
                    // Each try builds a fresh WWW, which is disposed at the end of its using block
                    // after the yield has waited for the request.
                    using (WWW www = new WWW(url))
                    {
                        yield return www;
                        if (www.error == null)
                        {
                            // A successful download becomes the row's sprite with its pivot at the
                            // lower-left corner, and is re-encoded as JPEG and written to the
                            // cache path before the coroutine ends.
                            picture.sprite = Sprite.Create(www.texture, new Rect(0f, 0f, (float)www.texture.width, (float)www.texture.height), new Vector2(0f, 0f));
                            byte[] imgByte = www.texture.EncodeToJPG();
                            System.IO.File.WriteAllBytes(Application.dataPath + url.GetHashCode(), imgByte);
                            yield break;
                        }
                    }
                    if (error_count > 0)
                    {
                        error_count--;
                    }
                    else
                    {
                        break;
                    }
                }
            }
            else
            {
                int error_count = 3;
                while (true)
                {
                    // The cached copy is loaded with the same retry pattern and is not written
                    // again.
                    using (WWW www = new WWW(@"file:///" + Application.dataPath + url.GetHashCode()))
                    {
                        yield return www;
                        if (www.error == null)
                        {
                            picture.sprite = Sprite.Create(www.texture, new Rect(0f, 0f, (float)www.texture.width, (float)www.texture.height), new Vector2(0f, 0f));
                            yield break;
                        }
                    }
                    if (error_count > 0)
                    {
                        error_count--;
                    }
                    else
                    {
                        break;
                    }
                }
            }
            // Reached only after all tries fail; a null or empty url takes the else branch
            // straight to the default sprite.
            picture.sprite = defaultSprite;
        }
        else
        {
            picture.sprite = defaultSprite;
        }
    }
    /// <summary>
    /// 点击“添加”触发
    /// </summary>
    /// <param name="stateButton"></param>
    /// <param name="load"></param>
    /// <param name="Name"></param>
    /// <param name="relationId"></param>
    public void AddBtn(SideBarMenuButtonController.StateButton stateButton, bool load, string Name = null, string relationId = null)
    {
        // A relation id keeps the caller's state button; without one, a set VIP id forces the
        // Brand state, and with neither the caller's state is used.
        if (!string.IsNullOrEmpty(relationId))
            {
              yanshi(stateButton, load, treeAnimator, Name, relationId);
            }
            else if(!string.IsNullOrEmpty(MainLogic.Instance.vipId))
            {
               yanshi(SideBarMenuButtonController.StateButton.Brand, load, treeAnimator, Name, relationId);
            }
            else
            {
                yanshi(stateButton,load, treeAnimator, Name, relationId);
            }
    }
    
    private void yanshi(SideBarMenuButtonController.StateButton stateButton, bool load, TreeAnimator treeAnimator, string Name = null, string relationId = null)
    {
        // The space name first comes from the channel byte, cast to channelTag and parsed by name,
        // case-insensitively, as a spaceNameTag; Enum.Parse throws if no matching name exists.
        spaceName = BaseTag.spaceNameTag.Untagged;
        BaseTag.channelTag channelname = (BaseTag.channelTag)TSingleton<UtilParam>.Me.channel;
        spaceName = (BaseTag.spaceNameTag)Enum.Parse(typeof(BaseTag.spaceNameTag), channelname.ToString(), true);
        Ray ray = new Ray(Util.MainCameraObj.transform.position, Vector3.down);
        RaycastHit hit;
        // A ray cast 2.5 units straight down from the main camera against the Floor layer replaces
        // this with the space mapped from the hit floor's tag, when that tag is set.
        if (Physics.Raycast(ray, out hit, 2.5f, 1 << LayerMask.NameToLayer("Floor")))
        {
            if ("Untagged" != hit.collider.gameObject.tag)
            {
                TSingleton<UtilParam>.Me.spaceName = UtilToolFunction.tag_to_spaceName(hit.collider.gameObject.tag);
                spaceName = (BaseTag.spaceNameTag)TSingleton<UtilParam>.Me.spaceName;
                // The channel is then rebuilt from the space name by the reverse name parse, and a
                // resulting channel 1 is stored as 0.
                TSingleton<UtilParam>.Me.channel = (byte)(int)Enum.Parse(typeof(BaseTag.channelTag), spaceName.ToString(), true);
                if (TSingleton<UtilParam>.Me.channel == 1)
                {
                    TSingleton<UtilParam>.Me.channel = 0;
                }
            }
        }
        tree.transform.FindChild("SpaceName/Text").GetComponent<Text>().text = spaceName.ToString();
        // While the 3D-scene guidance is unfinished, the tree is expanded and the Furniture menu
        // clicked only when load is true and the space differs from spaceIndex; otherwise only the
        // guidance hide at the end runs.
        if (!GuidancePanel.Me.IsGuidanceFinishBy3DScene)
        {
            if (load && (int)spaceName != spaceIndex)
            {
                tree.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                treeAnimator.Load = true;
                treeAnimator.ExpandTree();
                // Recording the space means a second call in the same space skips this block.
                spaceIndex = (int)spaceName;
                SideBarMenuButtonController.Instance.M_MenuButton.SetActive(true);
                Debug.LogErrorFormat("----------yanshi，{0}------------", GuidancePanel.Me.IsGuidanceFinishBy3DScene);
                SideBarMenuButtonController.Instance.ClickButton(SideBarMenuButtonController.Instance.M_MenuButton.transform.FindChild("Furniture"));
            }
        }
        else
        {
            // With guidance finished, the tree's scale is always restored and it is expanded if
            // collapsed; then the AddEntity panel is shown and the tree is expanded again with the
            // caller's load flag.
            tree.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
            if (!treeAnimator.Load)
            {
                treeAnimator.ExpandTree();
            }

            PanelBase password = UIManagerController.Me.GetPanel("AddEntity");
            if (null != password)
            {
                if (!password.visible)
                {
                    password.visible = true;
                }

                if (null != tree && null != treeAnimator)
                {
                    treeAnimator.Load = load;
                    treeAnimator.ExpandTree();
                    switch (stateButton)
                    {
                        case SideBarMenuButtonController.StateButton.Furniture:

                            SideBarMenuButtonController.Instance.M_MenuButton.SetActive(true);
                            SideBarMenuButtonController.Instance.ClickButton(SideBarMenuButtonController.Instance.M_MenuButton.transform.FindChild("Furniture"));
                            break;
                        case SideBarMenuButtonController.StateButton.Brand:

                            SideBarMenuButtonController.Instance.M_MenuButton.SetActive(true);
                            SideBarMenuButtonController.Instance.ClickButton(SideBarMenuButtonController.Instance.M_MenuButton.transform.FindChild("Brand"));
                            break;
                        case SideBarMenuButtonController.StateButton.Collect:

                            SideBarMenuButtonController.Instance.M_MenuButton.SetActive(true);
                            SideBarMenuButtonController.Instance.ClickButton(SideBarMenuButtonController.Instance.M_MenuButton.transform.FindChild("Collect"));
                            break;
                        // Finish hides the menu button. A new relation id with load set is
                        // recorded, the tree is relabelled with Name, the relation's categories
                        // are requested and the Finish element is moved. The same id only re-shows
                        // the panel according to MainLogic.Instance.IsShowOnAB.
                        case SideBarMenuButtonController.StateButton.Finish:

                            SideBarMenuButtonController.Instance.M_MenuButton.SetActive(false);
                            if (relationId != oldrelationId && load)
                            {
                                oldrelationId = relationId;
                                tree.transform.FindChild("SpaceName/Text").GetComponent<Text>().text = Name;
                                MainLogic.Instance.CallRelationToABCat(relationId);
                                MainLogic.Instance.NamePanelOnAB.transform.FindChild("Finish").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(350f, 199, 0f);
                                SideBarMenuButtonController.Instance.SetABPanelShow(false);
                            }
                            else if (relationId == oldrelationId && load)
                            {
                                SideBarMenuButtonController.Instance.SetABPanelShow(MainLogic.Instance.IsShowOnAB);
                            }
                            break;
                    }
                }
            }
        }

        // Guidance hint 2 is hidden on every path, whichever branch ran above.
        GuidancePanel.Me.HideGuidanceByIndex(2);

    }
    /// <summary>
    /// A reduced form of yanshi that checks the floor raycast only when the channel is 0 or 1,
    /// never rewrites the channel, and always opens the Brand menu.
    /// </summary>
    private void yanshi(bool load, TreeAnimator treeAnimator)
    {
        spaceName = BaseTag.spaceNameTag.Untagged;
        BaseTag.channelTag channelname = (BaseTag.channelTag)TSingleton<UtilParam>.Me.channel;
        spaceName = (BaseTag.spaceNameTag)Enum.Parse(typeof(BaseTag.spaceNameTag), channelname.ToString(), true);
        if (TSingleton<UtilParam>.Me.channel == 0 || TSingleton<UtilParam>.Me.channel == 1)
        {
            Ray ray = new Ray(Util.MainCameraObj.transform.position, Vector3.down);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, 2.5f, 1 << LayerMask.NameToLayer("Floor")))
            {
                if ("Untagged" != hit.collider.gameObject.tag)
                {
                    TSingleton<UtilParam>.Me.spaceName = UtilToolFunction.tag_to_spaceName(hit.collider.gameObject.tag);
                    spaceName = (BaseTag.spaceNameTag)TSingleton<UtilParam>.Me.spaceName;
                }
            }

        }
        tree.transform.FindChild("SpaceName/Text").GetComponent<Text>().text = spaceName.ToString();
        tree.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
        if (!treeAnimator.Load)
        {
            treeAnimator.ExpandTree();
        }
        PanelBase password = UIManagerController.Me.GetPanel("AddEntity");
        if (null != password)
        {
            if (!password.visible)
            {
                password.visible = true;
            }
            if (null != tree && null != treeAnimator)
            {
                treeAnimator.Load = load;
                treeAnimator.ExpandTree();
                SideBarMenuButtonController.Instance.M_MenuButton.SetActive(true);
                SideBarMenuButtonController.Instance.ClickButton(SideBarMenuButtonController.Instance.M_MenuButton.transform.FindChild("Brand"));
            }
        }
    }
    public void LoadNewStart(SideBarMenuButtonController.StateButton stateButton, bool load, TreeAnimator treeAnimator, string Name = null, string relationId = null)
    {
        // The tree is collapsed horizontally with a zero x scale, while yanshi restores it to one.
        tree.GetComponent<RectTransform>().localScale = new Vector3(0, 1, 1);
        spaceName = BaseTag.spaceNameTag.Untagged;
        BaseTag.channelTag channelname = (BaseTag.channelTag)TSingleton<UtilParam>.Me.channel;
        spaceName = (BaseTag.spaceNameTag)Enum.Parse(typeof(BaseTag.spaceNameTag), channelname.ToString(), true);
        tree.transform.FindChild("SpaceName/Text").GetComponent<Text>().text = spaceName.ToString();
        // For a new space with load set, the goods categories of that space are requested, passing
        // its integer value as a string.
        if (load && (int)spaceName != spaceIndex)
        {
            Debug.LogErrorFormat("------------------------------spaceName:{0}--------------------------", spaceName);
            MainLogic.Instance.CallSpaceToGoodsCat(((int)spaceName).ToString());
            SideBarMenuButtonController.Instance.M_MenuButton.SetActive(true);
        }
    }
    /// <summary>
    /// 把tree缩小到0
    /// </summary>
    public void ScaleTree()
    {
        GameObject go = CoreUtility.findGameObject(AddEntity.Me.gameObject, "Tree");
        if (null != go)
        {
            TreeAnimator ta = go.GetComponent<TreeAnimator>();
            if (null != ta)
            {
                // Load is cleared before ExpandTree is called, the same pairing yanshi uses with
                // its load flag; a missing Tree or TreeAnimator makes this do nothing.
                ta.Load = false;
                ta.ExpandTree();
            }
        }
    }
    /// <summary>
    /// 图纸
    /// </summary>
    public void ImgBtn()
    {

    }
    /// <summary>
    /// 复制
    /// </summary>
    public void CopyBtn()
    {
    }
    /// <summary>
    /// 打开详情界面
    /// </summary>
    public void DetailBtn()
    {
        // The detail panel opens only when a sub-object is selected; with none selected the button
        // does nothing.
        if (null != Util.SpecialSubObj)
        {
            UtilToolFunction.ShowSinglePanel(Util.SpecialSubObj);
        }

    }
    /// <summary>
    /// 一键排列
    /// </summary>
    public void OneKeyLayout()
    {
    }
    /// <summary>
    /// 组合
    /// </summary>
    public void JoinCombine()
    {
        TSingleton<CombineUtil>.Me.Join_to_Combine(Util.SpecialEntity);
    }
    /// <summary>
    /// 取消组合
    /// </summary>
    public void UnCombine()
    {
        TSingleton<CombineUtil>.Me.UnCombine(Util.SpecialEntity);
    }
    /// <summary>
    /// 大小与材质
    /// </summary>
    public void SizeBtnClick()
    {
        if (null != Util.SpecialEntity)
        {
            BaseTag baseTag = Util.SpecialEntity.GetComponent<BaseTag>();
            // The size and material panel opens only for a selected entity whose BaseTag has a
            // non-empty ID, and only while Scene3D and the chooser instance both exist.
            if (null != baseTag && baseTag.ID != string.Empty)
            {
                if (null != Scene3D.Me)
                {
                    if (null != SizeAndMaterialChoose.Instance)
                    {
                        SizeAndMaterialChoose.Instance.show_size_select_panel(baseTag.ID);
                    }
                }
            }
        }
    }
}
