// Host verbs for the editing jobs (area E): the scene objects the 3D scene and its HUD hold (world roots, the rooms of house
// 501 built into its loaded scene, what a product's bundle holds), and the devices (touch, mouse, UI pointer).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Oblavel;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static partial class Program
{
    static readonly Dictionary<string, string[]> s_EdModels = new Dictionary<string, string[]>();

    static float[] EdNumbers(string args)
    {
        return args.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries)
            .Select(a => float.Parse(a, CultureInfo.InvariantCulture)).ToArray();
    }

    // A screen point from "sx sy" or from a world point "x y z" (where the main camera sees it).
    static Vector2 EdScreen(float[] n, int at)
    {
        return n.Length - at >= 3 ? (Vector2)Util.MainCamera.WorldToScreenPoint(new Vector3(n[at], n[at + 1], n[at + 2])) : new Vector2(n[at], n[at + 1]);
    }

    static GameObject EdNode(GameObject parent, string path)
    {
        Transform t = parent == null ? null : parent.transform;
        GameObject go = null;
        foreach (string name in path.Split('/'))
        {
            Transform next = t == null ? (GameObject.Find(name) != null ? GameObject.Find(name).transform : null) : t.Find(name);
            go = next != null ? next.gameObject : new GameObject(name);
            if (next == null && t != null)
            {
                go.transform.SetParent(t, false);
            }
            t = go.transform;
        }
        return go;
    }

    // An object by name or path from a scene root (inactive objects below the root included).
    static GameObject EdFind(string path)
    {
        int slash = path.IndexOf('/');
        GameObject root = GameObject.Find(slash < 0 ? path : path.Substring(0, slash));
        Transform found = root == null ? null : slash < 0 ? root.transform : root.transform.Find(path.Substring(slash + 1));
        return found != null ? found.gameObject : Find(path);
    }

    static T EdPart<T>(GameObject go) where T : Component
    {
        T c = go.GetComponent<T>();
        return c != null ? c : go.AddComponent<T>();
    }

    static GameObject EdBox(GameObject parent, string path, Vector3 position, Quaternion rotation, Vector3 scale, string layer)
    {
        GameObject go = EdNode(parent, path);
        GameObject cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
        EdPart<MeshFilter>(go).sharedMesh = cube.GetComponent<MeshFilter>().sharedMesh;
        EdPart<MeshRenderer>(go).sharedMaterial = new Material(Shader.Find("Standard"));
        EdPart<BoxCollider>(go);
        Object.DestroyImmediate(cube);
        go.transform.position = position;
        go.transform.rotation = rotation;
        go.transform.localScale = scale;
        go.layer = LayerMask.NameToLayer(layer);
        return go;
    }

    // world: the 3D scene's roots as Util finds them: WorldRoot/Player (CharacterController, tag Player) with its Camera
    // (MainCamera, occlusion and colour effect, 1.6 m up), WorldRoot/EasyTouch, the gizmos TranController and
    // RotationController (handles on layer MoveController), WorldRoot/EntityRoot/Product, UIRoot/UICamera; the screen
    // turned landscape as the 3D scene is.
    static void Verb_world(string args)
    {
        Screen.SetResolution(1920, 1080, true);
        GameObject world = EdNode(null, "WorldRoot");
        GameObject player = EdNode(world, "Player");
        player.tag = "Player";
        EdPart<CharacterController>(player);
        player.transform.position = new Vector3(0f, 0f, -2f);
        GameObject camera = EdNode(player, "Camera");
        camera.tag = "MainCamera";
        EdPart<Camera>(camera);
        EdPart<IOCcam>(camera);
        EdPart<AmplifyColorEffect>(camera);
        camera.transform.localPosition = new Vector3(0f, 1.6f, 0f);
        EdPart<EasyTouch>(EdNode(world, "EasyTouch"));
        foreach (string handle in new[] { "Move", "X", "Y", "Z", "Rotation" })
        {
            GameObject h = EdBox(world, "TranController/" + handle, Vector3.zero, Quaternion.identity, Vector3.one * 0.1f, "MoveController");
            EdPart<MeshRenderer>(EdNode(h, "render")).sharedMaterial = new Material(Shader.Find("Standard"));
        }
        foreach (string handle in new[] { "Forward", "Left", "Right" })
        {
            EdBox(world, "RotationController/" + handle, Vector3.zero, Quaternion.identity, new Vector3(0.2f, 0.05f, 0.2f), "MoveController");
        }
        EdNode(world, "EntityRoot/Product");
        EdPart<Camera>(EdNode(null, "UIRoot/UICamera"));
        Console.WriteLine("[player] world built");
    }

    // house: house 501's scene content, built into the scene root when its load completes: living room (6 x 6 m at the
    // origin, tag 客厅), dining room (west, 餐厅), bedroom (east, 主卧), walls 0.1 m thick with their up axis into the room,
    // ceiling, the curtain, the door between living room and bedroom with a stand zone on each side, the layout markers;
    // then what LoadingPanel does once the scene is in: Util.SceneRoot, tap components by layer, IntelligenceLayout.
    static void Verb_house(string args)
    {
        TbEmptyScene_Rep_Obj._on_TbEmptyScene_Rep_Obj_LoadScene_Completed -= EdHouseLoaded;
        TbEmptyScene_Rep_Obj._on_TbEmptyScene_Rep_Obj_LoadScene_Completed += EdHouseLoaded;
        Console.WriteLine("[player] house content waits for the scene load");
    }

    static void EdHouseLoaded(TbEmptyScene_Rep_Obj scene, bool downloadOnly, bool loaded)
    {
        TbEmptyScene_Rep_Obj._on_TbEmptyScene_Rep_Obj_LoadScene_Completed -= EdHouseLoaded;
        EdRooms(scene.P_MainAssetObject);
    }

    static void EdRooms(GameObject house)
    {
        Quaternion flat = Quaternion.LookRotation(Vector3.up, Vector3.back);
        EdBox(house, "Rooms/Living/Floor", new Vector3(0f, -0.05f, 0f), flat, new Vector3(6f, 6f, 0.1f), "Floor").tag = "客厅";
        EdBox(house, "Rooms/Dining/Floor", new Vector3(-4.5f, -0.05f, 0f), flat, new Vector3(3f, 6f, 0.1f), "Floor").tag = "餐厅";
        EdBox(house, "Rooms/Bedroom/Floor", new Vector3(6f, -0.05f, 0f), flat, new Vector3(6f, 6f, 0.1f), "Floor").tag = "主卧";
        EdWall(house, "Rooms/Living/Wall", new Vector3(-1.5f, 1.4f, 3f), Vector3.back, 9f, "客厅");
        EdWall(house, "Rooms/Living/WallSouth", new Vector3(0f, 1.4f, -3f), Vector3.forward, 6f, "客厅");
        EdWall(house, "Rooms/Living/WallEast", new Vector3(3f, 1.4f, 0f), Vector3.left, 6f, "客厅");
        EdWall(house, "Rooms/Dining/WallSouth", new Vector3(-4.5f, 1.4f, -3f), Vector3.forward, 3f, "餐厅");
        EdWall(house, "Rooms/Dining/WallWest", new Vector3(-6f, 1.4f, 0f), Vector3.right, 6f, "餐厅");
        EdWall(house, "Rooms/Bedroom/WallNorth", new Vector3(6f, 1.4f, 3f), Vector3.back, 6f, "主卧");
        EdWall(house, "Rooms/Bedroom/WallSouth", new Vector3(6f, 1.4f, -3f), Vector3.forward, 6f, "主卧");
        EdWall(house, "Rooms/Bedroom/WallEast", new Vector3(9f, 1.4f, 0f), Vector3.left, 6f, "主卧");
        EdBox(house, "Rooms/Living/Ceiling", new Vector3(1.5f, 2.85f, 0f), flat, new Vector3(15f, 6f, 0.1f), "Ceiling");
        EdBox(house, "Rooms/Living/Curtain", new Vector3(0f, 1.4f, -2.9f), Quaternion.LookRotation(Vector3.up, Vector3.forward), new Vector3(2f, 0.05f, 2.6f), "Curtain");
        GameObject door = EdBox(house, "men/door-0", new Vector3(3f, 1f, -2f), Quaternion.identity, new Vector3(0.1f, 2f, 1f), "DoorController");
        GameObject living = EdZone(house, "men/zhandian-0", new Vector3(2.4f, 0f, -2f), 270f);
        GameObject bedroom = EdZone(house, "men/zhandian-2", new Vector3(3.6f, 0f, -2f), 90f);
        Button link = EdPart<Button>(door);
        link.onClick.AddPersistentListener(living, "SetActive", true);
        link.onClick.AddPersistentListener(bedroom, "SetActive", true);
        EdPart<Button>(living).onClick.AddPersistentListener(door, "SetActive", true);
        EdPart<Button>(bedroom).onClick.AddPersistentListener(door, "SetActive", true);
        EdMarker(house, "sofa", new Vector3(0f, 0f, 2.2f), 180f, 9, 11);
        EdMarker(house, "table", new Vector3(0f, 0f, 0.8f), 180f, 9, 12);
        EdMarker(house, "tv", new Vector3(0f, 0f, -2.6f), 0f, 9, 13);
        EdMarker(house, "lamp", new Vector3(0f, 2.8f, 0.5f), 0f, 9, 15);
        EdMarker(house, "bed", new Vector3(6f, 0f, 2f), 180f, 15, 21);
        Util.SceneRoot = house;
        foreach (BoxCollider c in house.GetComponentsInChildren<BoxCollider>())
        {
            string layer = LayerMask.LayerToName(c.gameObject.layer);
            if (layer == "Wall")
            {
                c.gameObject.AddComponent<WallTapMe>();
            }
            else if (layer == "Floor")
            {
                c.gameObject.AddComponent<FloorTapMe>();
            }
            else if (layer == "Ceiling")
            {
                c.gameObject.AddComponent<CeilingTapMe>();
            }
            else if (layer == "DoorTrigger")
            {
                c.gameObject.AddComponent<DoorTrigger>();
            }
            else if (layer == "Curtain")
            {
                c.gameObject.AddComponent<CurtainTapMe>();
            }
        }
        house.transform.Find("TbSceneMarkers").gameObject.AddComponent<IntelligenceLayout>();
        Console.WriteLine("[player] house rooms built in " + house.name);
    }

    static void EdWall(GameObject house, string path, Vector3 center, Vector3 inward, float length, string room)
    {
        EdBox(house, path, center, Quaternion.LookRotation(Vector3.up, inward), new Vector3(length, 0.1f, 2.8f), "Wall").tag = room;
    }

    static GameObject EdZone(GameObject house, string path, Vector3 position, float rotY)
    {
        GameObject zone = EdBox(house, path, position, Quaternion.Euler(0f, rotY, 0f), new Vector3(1.2f, 2f, 1f), "DoorTrigger");
        BoxCollider box = zone.GetComponent<BoxCollider>();
        box.center = new Vector3(0f, 0.5f, 0f);
        box.isTrigger = true;
        return zone;
    }

    static void EdMarker(GameObject house, string name, Vector3 position, float rotY, int spaceName, int category)
    {
        GameObject marker = EdNode(house, "TbSceneMarkers/" + name);
        marker.transform.position = position;
        marker.transform.rotation = Quaternion.Euler(0f, rotY, 0f);
        marker.AddComponent<ProductMarkerInfo>().SetUpSelf(1, spaceName, UtilToolFunction.tag_to_channel(((BaseTag.spaceNameTag)spaceName).ToString()), 0, new List<int> { category });
    }

    // model <id> <tag> <sx> <sy> <sz> [typeName] [part ...]: what product <id>'s bundle holds: a box of that size with its pivot
    // at the bottom, the placement tag, the type and the parts whose material can change; once such a product is loaded it
    // also gets what LoadingPanel's load handler gives (BaseTag, layer Entity, tap components).
    static void Verb_model(string args)
    {
        string[] a = args.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (s_EdModels.Count == 0)
        {
            TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_LoadAsset_Completed += EdModelLoaded;
        }
        s_EdModels[a[0]] = a;
        Console.WriteLine("[player] model " + a[0] + " " + a[1]);
    }

    static void EdModelLoaded(TbProduct_Rep_Obj rep, bool downloadOnly, bool loaded)
    {
        string[] a;
        GameObject model = rep.P_MainAssetObject;
        if (model == null || !s_EdModels.TryGetValue(rep.P_ID, out a))
        {
            return;
        }
        model.tag = a[1];
        Mesh mesh = new Mesh();
        Vector3[] corners = new Vector3[8];
        for (int i = 0; i < 8; i++)
        {
            corners[i] = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? 0f : 1f, (i & 4) == 0 ? -0.5f : 0.5f);
        }
        mesh.vertices = corners;
        model.GetComponent<MeshFilter>().sharedMesh = mesh;
        model.GetComponent<BoxCollider>().center = new Vector3(0f, 0.5f, 0f);
        model.GetComponent<BoxCollider>().size = Vector3.one;
        model.transform.localScale = new Vector3(float.Parse(a[2], CultureInfo.InvariantCulture), float.Parse(a[3], CultureInfo.InvariantCulture), float.Parse(a[4], CultureInfo.InvariantCulture));
        for (int i = 6; i < a.Length; i++)
        {
            GameObject part = EdBox(model, a[i], model.transform.position, model.transform.rotation, Vector3.one, "Entity");
            part.transform.localScale = Vector3.one;
            Object.DestroyImmediate(part.GetComponent<BoxCollider>());
        }
        BaseTag bt = EdPart<BaseTag>(model);
        bt.ID = rep.P_ID;
        bt.typeName = a.Length > 5 ? (BaseTag.typeNameTag)Enum.Parse(typeof(BaseTag.typeNameTag), a[5]) : BaseTag.typeNameTag.Untagged;
        bt.channel = (byte)rep.P_Channel;
        bt.spaceName = (BaseTag.spaceNameTag)rep.P_SpaceName;
        CoreUtility.setGameObject_layer(model.transform, LayerMask.NameToLayer("Entity"));
        UtilToolFunction.AddFingerEvent(model);
        Console.WriteLine("[player] product " + rep.P_ID + " loaded as " + model.name + " at " + model.transform.position);
    }

    // hud: the 3D scene's HUD as its scene holds it (built in ScreensVerbs.cs).
    static void Verb_hud(string args)
    {
        ScHud(args);
    }

    // catalogue <id[:category]> ...: the goods grid of the add-furniture panel (Furniture tab) shown with one draggable cell
    // per product and the catalogue's data for it, as the goods list request leaves them (job F14).
    static void Verb_catalogue(string args)
    {
        GameObject add = AddEntity.Me.gameObject;
        GameObject panel = EdNode(add, "Tree/TexturePanel_Goods");
        panel.SetActive(true);
        EdPart<RectTransform>(panel);
        EdPart<ScrollRect>(panel);
        GameObject grid = EdNode(panel, "TextureBG");
        grid.SetActive(true);
        EdPart<RectTransform>(grid);
        EdPart<GridAndLoopOnGoods>(grid);
        string[] items = args.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < items.Length; i++)
        {
            string[] idAndCategory = items[i].Split(':');
            FBXData data = new FBXData();
            data.info = new TbProductInfoBase(idAndCategory[0], "goods " + idAndCategory[0], string.Empty, "0", i);
            data.ChildID = idAndCategory.Length > 1 ? idAndCategory[1] : "0";
            MainLogic.Instance.FBX_DataGoods.Add(data);
            GameObject cell = EdNode(grid, i.ToString());
            EdPart<RectTransform>(cell);
            cell.transform.localPosition = new Vector3(50f + 100f * i, -50f, 0f);
            EdPart<Button>(cell);
            EdPart<Image>(EdNode(cell, "Image"));
            EdPart<DragInstanceButton>(cell);
        }
        EdPart<ScrollViewDrag>(panel);
        Console.WriteLine("[player] catalogue cells " + items.Length);
    }

    // swatches <abId> ...: the wall/curtain material grid with one swatch cell per material bundle (MainLogic.Mat_Data).
    static void Verb_swatches(string args)
    {
        GameObject grid = EdNode(AddEntity.Me.gameObject, "Tree/TexturePanel_AB/TextureBG");
        grid.transform.parent.gameObject.SetActive(true);
        grid.SetActive(true);
        EdPart<GridAndLoopOnAB>(grid).enabled = false;
        string[] ids = args.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < ids.Length; i++)
        {
            MatData data = new MatData();
            data.info = new TbMattOrTexABBasicInfo(ids[i], "material " + ids[i], string.Empty);
            MainLogic.Instance.Mat_Data.Add(data);
            int index = MainLogic.Instance.Mat_Data.Count - 1;
            GameObject cell = EdNode(grid, "mat" + index);
            cell.transform.localPosition = new Vector3(50f + 100f * index, -50f, 0f);
            EdPart<Image>(cell);
            EdPart<ShowColorMatButton>(cell);
        }
        Console.WriteLine("[player] swatches " + ids.Length);
    }

    // sizepanel: the NGUI size/material panel (SizeAndMaterialChoose) with the widgets its fields name.
    static void Verb_sizepanel(string args)
    {
        GameObject panel = new GameObject("SizeAndMaterialChoose");
        panel.SetActive(false);
        SizeAndMaterialChoose choose = panel.AddComponent<SizeAndMaterialChoose>();
        choose.ItemName = EdPart<UILabel>(EdNode(panel, "Name"));
        choose.ItemPrice = EdPart<UILabel>(EdNode(panel, "Price"));
        choose.ItemSizes = EdPart<UIPopupList>(EdNode(panel, "Sizes"));
        choose.ItemMaterialType_1 = EdPart<UIButton>(EdNode(panel, "Type_0"));
        EdPart<UILabel>(EdNode(panel, "Type_0/Label"));
        choose.ItemMaterialType_2 = EdPart<UIButton>(EdNode(panel, "Type_1"));
        EdPart<UILabel>(EdNode(panel, "Type_1/Label"));
        choose.ItemBackGround = EdPart<UISprite>(EdNode(panel, "Bg"));
        choose.ItemHeightBackGround = EdPart<UISprite>(EdNode(panel, "HeightBg"));
        choose.MaterialName = EdPart<UILabel>(EdNode(panel, "MaterialName"));
        choose.MaterialTypeTable = EdPart<UITable>(EdNode(panel, "Types"));
        choose.MaterialListTable = EdPart<UITable>(EdNode(panel, "Swatches"));
        for (int i = 0; i < 3; i++)
        {
            EdPart<UILabel>(EdNode(panel, "Types/ItemType_" + i + "/Label"));
            EdPart<UITexture>(EdNode(panel, "Swatches/Texture_" + i));
        }
        choose.LoadingSprite = EdPart<UISprite>(EdNode(panel, "Loading"));
        choose.LoadingSprite2 = EdPart<UISprite>(EdNode(panel, "Loading2"));
        EdPart<LoadingCircle>(choose.LoadingSprite2.gameObject);
        panel.SetActive(true);
        Console.WriteLine("[player] size panel built");
    }

    // gizmo: the move gizmo (ObjectTranController on WorldRoot/TranController, scene-attached) put on the selection.
    static void Verb_gizmo(string args)
    {
        Util.TranController.transform.position = Util.SpecialEntity.transform.position;
        EdPart<ObjectTranController>(Util.TranController);
        Console.WriteLine("[player] gizmo at " + Util.TranController.transform.position);
    }

    // plane: the safety plane under the house as LoadingPanel.NewPlaneForPlayer means it (a trigger box with NewPlaneForResetPlayer).
    static void Verb_plane(string args)
    {
        GameObject plane = EdNode(null, "NewPlaneForPlayer");
        BoxCollider box = EdPart<BoxCollider>(plane);
        box.size = new Vector3(200f, 1f, 200f);
        box.center = new Vector3(0f, -0.5f, 0f);
        box.isTrigger = true;
        EdPart<Rigidbody>(plane).isKinematic = true;
        plane.transform.position = new Vector3(0f, -0.01f, 0f);
        EdPart<NewPlaneForResetPlayer>(plane);
        Console.WriteLine("[player] safety plane at " + plane.transform.position);
    }

    // player <x> <y> <z> [rotY]: the player walks (is moved) there, facing rotY.
    static void Verb_player(string args)
    {
        float[] n = EdNumbers(args);
        Util.PlayerRoot.transform.position = new Vector3(n[0], n[1], n[2]);
        if (n.Length > 3)
        {
            Util.PlayerRoot.transform.rotation = Quaternion.Euler(0f, n[3], 0f);
        }
    }

    // tap <x y z | sx sy>: a finger taps the screen (EasyTouch picks through the main camera).
    static void Verb_tap(string args)
    {
        Gesture g = EasyTouch.RaiseSimpleTap(EdScreen(EdNumbers(args), 0));
        Console.WriteLine("[player] tap picked " + (g.pickedObject == null ? "nothing" : g.pickedObject.name));
    }

    // mouse <down|held|up> <x y z | sx sy>: the mouse at a point with its left button pressed, held or released.
    static void Verb_mouse(string args)
    {
        string[] a = args.Split(new[] { ' ' }, 2);
        Input.SetMouse(EdScreen(EdNumbers(a[1]), 0), a[0] != "up");
    }

    // touch <sx sy> [<sx sy>]: fingers on the screen (none: lifted).
    static void Verb_touch(string args)
    {
        float[] n = EdNumbers(args);
        List<Touch> touches = new List<Touch>();
        for (int i = 0; i + 1 < n.Length; i += 2)
        {
            Touch t = new Touch();
            t.position = new Vector2(n[i], n[i + 1]);
            t.phase = TouchPhase.Moved;
            touches.Add(t);
        }
        Input.SetTouches(touches.ToArray());
    }

    // pointer <object path> <down|drag|up|begin|end|click> <x y z | sx sy>: the event system sends a pointer event at that
    // point to the object's handlers; the mouse is there too (pressed until up/end/click).
    static void Verb_pointer(string args)
    {
        string[] a = args.Split(new[] { ' ' }, 3);
        GameObject go = EdFind(a[0]);
        Vector2 position = EdScreen(EdNumbers(a[2]), 0);
        Input.SetMouse(position, a[1] != "up" && a[1] != "end" && a[1] != "click");
        PointerEventData data = new PointerEventData(EventSystem.current);
        data.position = position;
        data.pressPosition = position;
        foreach (Component c in go.GetComponents<Component>())
        {
            switch (a[1])
            {
                case "down": (c as IPointerDownHandler)?.OnPointerDown(data); break;
                case "up": (c as IPointerUpHandler)?.OnPointerUp(data); break;
                case "drag": (c as IDragHandler)?.OnDrag(data); break;
                case "begin": (c as IBeginDragHandler)?.OnBeginDrag(data); break;
                case "end": (c as IEndDragHandler)?.OnEndDrag(data); break;
                case "click": (c as IPointerClickHandler)?.OnPointerClick(data); break;
            }
        }
    }

    // slide <object path> <value>: the user moves a UI slider to that value.
    static void Verb_slide(string args)
    {
        string[] a = args.Split(new[] { ' ' }, 2);
        EdFind(a[0]).GetComponent<Slider>().value = float.Parse(a[1], CultureInfo.InvariantCulture);
    }

    // popup <object path> <item>: the user picks an item of an NGUI popup list.
    static void Verb_popup(string args)
    {
        string[] a = args.Split(new[] { ' ' }, 2);
        EdFind(a[0]).GetComponent<UIPopupList>().value = a[1].Trim();
    }

    // onekey <themeId>: the one-key design of the theme finished (the app's global event whose trigger is not in the repo).
    static void Verb_onekey(string args)
    {
        UtilGlobalEvent.Me.TriggerEvent((int)EventCode.ONE_KEY_LAYOUT_DESIGN_FINISH, args.Trim());
    }

    // show <object path>: prints where an object is (position, rotation, layer, tag, active, material, text, slider value).
    static void Verb_show(string args)
    {
        GameObject go = EdFind(args.Trim());
        Renderer r = go.GetComponent<Renderer>();
        Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "[player] {0} at ({1:F3}, {2:F3}, {3:F3}) rot ({4:F1}, {5:F1}, {6:F1}) layer {7} tag {8} active {9}{10}",
            go.name, go.transform.position.x, go.transform.position.y, go.transform.position.z, go.transform.eulerAngles.x,
            go.transform.eulerAngles.y, go.transform.eulerAngles.z, LayerMask.LayerToName(go.layer), go.tag, go.activeInHierarchy,
            r != null && r.sharedMaterial != null ? " material " + r.sharedMaterial.name : string.Empty)
            + (go.GetComponent<Text>() != null ? " text \"" + go.GetComponent<Text>().text + "\"" : string.Empty)
            + (go.GetComponent<TextMesh>() != null ? " text \"" + go.GetComponent<TextMesh>().text + "\"" : string.Empty)
            + (go.GetComponent<UILabel>() != null ? " text \"" + go.GetComponent<UILabel>().text + "\"" : string.Empty)
            + (go.GetComponent<Slider>() != null ? " value " + go.GetComponent<Slider>().value.ToString(CultureInfo.InvariantCulture) : string.Empty));
    }
}
