/*
 * Draws a 3D wireframe box with size labels around the mesh bounds of the object this component
 * sits on. Start finds the nearest BaseTag ancestor, measures the bounds and builds a separate
 * root object, ParentVex, with twelve children and three text labels. The first eight children are
 * placed at the box corners, and every child carries one LineRenderer. Each Update moves that root
 * to the bounds centre, turns it with the tagged parent and redraws the twelve edges from the
 * corner positions. It then picks which edges carry the width, height and depth labels from the
 * camera's horizontal angle around the parent.
 */
using UnityEngine;

/**
 * @note 在4户通中针对合适的可移动物件拉取3DUI的线。
 */
public class Draw3DLine : MonoBehaviour {

	/**
	 *@brief 六方体得父对象
	 **/
	private GameObject ParentVex;

	/**
	 * @1. 挂载该脚本的对象
	 **/
	private GameObject parentObject;

	/**
	 * @brief 挂载该脚本的对象的包围盒的尺寸（面上）
	 **/
	private Vector3 extents_size;

	/**
	 * @brief 六面体润宽
	 **/
	private float lineWidth;

	/**
	 * @brief 照相机对象
	 **/
	GameObject CameraObject;

	/**
	 * @1. 八个顶点
	 **/
	private Vector3[] vex = new Vector3[8];

	/**
	 * @1. 顶点的物体显示
	 **/
	private GameObject[] ObjectVex = new GameObject[12];

	/**
	 * @1. 3DText显示 长 宽 高
	 */
	private GameObject[] Object3DText = new GameObject[3];

	/**
	 * @1. 画线
	 **/
	private LineRenderer[] renderLine = new LineRenderer[12];

	/**
	 * @1.模式修改
	 */
	SceneLookPattern pattern = SceneLookPattern.HighFreeWall;

	/// <summary>
	/// Runs once and builds every helper object that Update relies on; if it returns early, Update
	/// does nothing.
	/// </summary>
	void Start ()
	{
		/* @1. 获取父对象*/
		BaseTag baseTag = CoreUtility.FindInParents<BaseTag> (gameObject);
		
		// Without a BaseTag ancestor, parentObject stays null and nothing is built, so Update's
		// guard skips every frame.
		if (null == baseTag) {
			parentObject = null;
			return;
		}
		
		CameraObject = Util.MainCameraObj;
		
		parentObject = baseTag.gameObject;
		
		// extents_size holds half sizes; the labels below double them to show full width, height
		// and depth.
		extents_size = UtilToolFunction.MeshBoundExtentsSize (gameObject, parentObject);

		// The full height is compared with playHigh to choose the layout. For example, extents y =
		// 1.2 gives a height of 2.4; if playHigh is below that, the HighFreeWall label layout is
		// used.
		if (2 * extents_size.y >  TSingleton<UtilParam>.Me.playHigh) {
						pattern = SceneLookPattern.HighFreeWall;
				} else {
						pattern = SceneLookPattern.SmallFreeWall;
				}

		// The root is created at the origin with no rotation, so corner positions assigned later
		// in world space become its local offsets.
		ParentVex = new GameObject();

		ParentVex.name = "vex";

		// Twelve children, one per box edge; only indices 0 to 7 are also used as corner points.
		for (int idx = 0; idx < 12; ++idx) {
			ObjectVex[idx] = new GameObject ();
			ObjectVex[idx].name = "vex" + idx.ToString();

			ObjectVex[idx].transform.SetParent(ParentVex.transform);
			
		}

		// Label 0 shows the x size, label 1 the y size and label 2 the z size; each is a TextMesh
		// child of the same root.
		for(int idx = 0; idx < 3; ++idx)
		{
			Object3DText[idx] = new GameObject();
			Object3DText[idx].name = "text" + idx.ToString();

			Object3DText[idx].transform.SetParent(ParentVex.transform);
			Object3DText[idx].AddComponent<MeshRenderer>();

			TextMesh text = Object3DText[idx].AddComponent<TextMesh>();
			text.color = Color.black;

			if(idx == 0)
			{
				// The doubled extent is multiplied by 1000 and rounded with no decimals, e.g.
				// extents x = 0.45 gives "900mm".
				text.text = (2 * extents_size.x * 1000.0f).ToString("F0") + "mm";
				Object3DText[idx].transform.rotation = Quaternion.Euler(0.0f,180.0f,0.0f);
				Object3DText[idx].transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
				text.anchor = TextAnchor.LowerCenter;
				text.fontSize = 12;
				text.characterSize = 0.4f;
				
			}
			else if(idx == 1)
			{
				text.text = (2 * extents_size.y * 1000.0f).ToString("F0") + "mm";
				// The 270 degree z turn stands this label upright along a vertical edge; Update
				// overwrites all three rotations every frame anyway.
				Object3DText[idx].transform.rotation = Quaternion.Euler(0.0f,180.0f,270.0f);
				Object3DText[idx].transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
				text.anchor = TextAnchor.LowerCenter;
				text.fontSize = 12;
				text.characterSize = 0.4f;
			}
			else
			{
				text.text = (2 * extents_size.z * 1000.0f).ToString("F0") + "mm";
				Object3DText[idx].transform.rotation = Quaternion.Euler(0.0f,90.0f,0.0f);
				Object3DText[idx].transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
				text.anchor = TextAnchor.LowerCenter;
				text.fontSize = 12;
				text.characterSize = 0.4f;
			}

		}

		// @2. 赋值 顶点
		ObjectVex[0].transform.position = new Vector3( extents_size.x,  extents_size.y,  extents_size.z);
		// Corner signs: 0 (+,+,+), 1 (-,+,+), 2 (+,-,+), 3 (+,+,-), 4 (-,-,+), 5 (-,+,-), 6
		// (+,-,-), 7 (-,-,-). Because the root is still at the origin, these become offsets of
		// ±extents from the box centre.
		ObjectVex[1].transform.position = new Vector3(-extents_size.x,  extents_size.y,  extents_size.z);
		ObjectVex[2].transform.position = new Vector3( extents_size.x, -extents_size.y,  extents_size.z);
		ObjectVex[3].transform.position = new Vector3( extents_size.x,  extents_size.y, -extents_size.z);
		ObjectVex[4].transform.position = new Vector3(-extents_size.x, -extents_size.y,  extents_size.z);
		ObjectVex[5].transform.position = new Vector3(-extents_size.x,  extents_size.y, -extents_size.z);
		ObjectVex[6].transform.position = new Vector3( extents_size.x, -extents_size.y, -extents_size.z);
		ObjectVex[7].transform.position = new Vector3(-extents_size.x, -extents_size.y, -extents_size.z);

		// @3. 线宽的设置
		lineWidth = 0.01f;

		// @4. 父对象位置

		ParentVex.SetActive (false);

		// The root stays hidden until the first Update that finds both a parent and a camera.
		ParentVex.transform.position = UtilToolFunction.MeshBoundCenter (gameObject, null);

		ParentVex.transform.rotation = parentObject.transform.rotation;

		// If this material cannot be loaded, the renderers keep their default material.
		Material material = Resources.Load("Material/Line3D",typeof(Material)) as Material;

		// @5. 渲染拉线

		for(int i = 0; i < 12; ++i)
		{
			// @5.1 获取线的渲染
			renderLine[i] = ObjectVex[i].AddComponent<LineRenderer>();

			if(null != material)
			{
				renderLine[i].sharedMaterial = material;
			}

		}

	}

	void OnDestroy ()
	{
		// ParentVex is a separate root object, not a child of this one, so it has to be destroyed
		// here or it would stay in the scene.
		DestroyImmediate (ParentVex);
	}

	void Update ()
	{
		// A missing camera also leaves the box hidden, because the SetActive(true) below is never
		// reached.
		if (null == parentObject || CameraObject == null) {
			return;
		}

		ParentVex.SetActive (true);

		// The corners are children of the root, so setting its rotation and position moves all
		// eight to the current bounds every frame.
		ParentVex.transform.rotation = parentObject.transform.rotation;

		ParentVex.transform.position = UtilToolFunction.MeshBoundCenter (gameObject, null);
		
		// Each renderer draws in world space between two corners that differ in exactly one sign.
		// Together the twelve cover every box edge once, for example 0 to 2 along y and 0 to 1
		// along x.
		renderLine [0].SetWidth (lineWidth, lineWidth);
		renderLine [0].useWorldSpace = true;
		
		renderLine [0].SetVertexCount(2);
		
		renderLine [0].SetPosition(0, ObjectVex[0].transform.position);
		renderLine [0].SetPosition(1, ObjectVex[2].transform.position);
		
		renderLine [8].SetWidth (lineWidth, lineWidth);
		renderLine [8].useWorldSpace = true;
		
		renderLine [8].SetVertexCount(2);
		
		renderLine [8].SetPosition(0, ObjectVex[6].transform.position);
		renderLine [8].SetPosition(1, ObjectVex[3].transform.position);
		
		renderLine [9].SetWidth (lineWidth, lineWidth);
		renderLine [9].useWorldSpace = true;
		
		renderLine [9].SetVertexCount(2);
		
		renderLine [9].SetPosition(0, ObjectVex[5].transform.position);
		renderLine [9].SetPosition(1, ObjectVex[3].transform.position);
		
		renderLine [10].SetWidth (lineWidth, lineWidth);
		renderLine [10].useWorldSpace = true;
		
		renderLine [10].SetVertexCount(2);
		
		renderLine [10].SetPosition(0, ObjectVex[5].transform.position);
		renderLine [10].SetPosition(1, ObjectVex[1].transform.position);

		renderLine [11].SetWidth (lineWidth, lineWidth);
		renderLine [11].useWorldSpace = true;
		
		renderLine [11].SetVertexCount(2);
		
		renderLine [11].SetPosition(0, ObjectVex[2].transform.position);
		renderLine [11].SetPosition(1, ObjectVex[6].transform.position);
		
		renderLine [1].SetWidth (lineWidth, lineWidth);
		renderLine [1].useWorldSpace = true;
		
		renderLine [1].SetVertexCount(2);
		
		renderLine [1].SetPosition(0, ObjectVex[0].transform.position);
		renderLine [1].SetPosition(1, ObjectVex[1].transform.position);
		
		renderLine [2].SetWidth (lineWidth, lineWidth);
		renderLine [2].useWorldSpace = true;
		
		renderLine [2].SetVertexCount(2);
		
		renderLine [2].SetPosition(0, ObjectVex[2].transform.position);
		renderLine [2].SetPosition(1, ObjectVex[4].transform.position);
		
		renderLine [3].SetWidth (lineWidth, lineWidth);
		renderLine [3].useWorldSpace = true;
		
		renderLine [3].SetVertexCount(2);
		
		renderLine [3].SetPosition(0, ObjectVex[0].transform.position);
		renderLine [3].SetPosition(1, ObjectVex[3].transform.position);
		
		renderLine [4].SetWidth (lineWidth, lineWidth);
		renderLine [4].useWorldSpace = true;
		
		renderLine [4].SetVertexCount(2);
		
		renderLine [4].SetPosition(0, ObjectVex[4].transform.position);
		renderLine [4].SetPosition(1, ObjectVex[7].transform.position);
		
		renderLine [5].SetWidth (lineWidth, lineWidth);
		renderLine [5].useWorldSpace = true;
		
		renderLine [5].SetVertexCount(2);
		
		renderLine [5].SetPosition(0, ObjectVex[5].transform.position);
		renderLine [5].SetPosition(1, ObjectVex[7].transform.position);
		
		renderLine [6].SetWidth (lineWidth, lineWidth);
		renderLine [6].useWorldSpace = true;
		
		renderLine [6].SetVertexCount(2);
		
		renderLine [6].SetPosition(0, ObjectVex[6].transform.position);
		renderLine [6].SetPosition(1, ObjectVex[7].transform.position);
		
		renderLine [7].SetWidth (0.01f, 0.01f);
		renderLine [7].useWorldSpace = true;
		
		renderLine [7].SetVertexCount(2);
		
		renderLine [7].SetPosition(0, ObjectVex[1].transform.position);
		renderLine [7].SetPosition(1, ObjectVex[4].transform.position);
		
		float angle = 0;
		// The camera offset is flattened onto the parent's horizontal plane. Vector3.Angle then
		// returns 0 to 180 degrees between that offset and the parent's forward.
		Vector3 look_at_dir = Vector3.ProjectOnPlane (CameraObject.transform.position - parentObject.transform.position, parentObject.transform.up);
		
		angle = Vector3.Angle (look_at_dir, parentObject.transform.forward);
		
		// The sign comes from the world up axis, not the parent's up. With it the angle spans -180
		// to 180, e.g. 45 degrees on one side becomes -45.
		int isOver = Vector3.Dot (new Vector3 (0, 1, 0), Vector3.Cross (look_at_dir, parentObject.transform.forward)) < 0 ? -1 : 1;
		
		angle *= isOver;

		// @5. 设置3DText
		if(pattern == SceneLookPattern.SmallFreeWall)
		{
			// The angle is split into four quadrants: (-90,0], (-180,-90], (0,90], and everything
			// else, which covers (90,180] and exactly -180. Each label is put at the midpoint of
			// one edge, e.g. an angle of -45 uses the first branch.
			if(angle > -90.0f && angle <= 0.0f)
			{
				// Corners 3 and 5 share +y and -z and differ only in x, so their midpoint lies on
				// an x edge, matching the width label.
				Object3DText[0].transform.position = (ObjectVex[3].transform.position + ObjectVex[5].transform.position) / 2.0f;
				Object3DText[1].transform.position = (ObjectVex[1].transform.position + ObjectVex[4].transform.position) / 2.0f;
				Object3DText[2].transform.position = (ObjectVex[1].transform.position + ObjectVex[5].transform.position) / 2.0f;

				// Local rotations are relative to the root, so the label faces follow the box as
				// the parent turns.
				Object3DText[0].transform.localRotation = Quaternion.Euler(0.0f,180.0f,0.0f);
				Object3DText[1].transform.localRotation = Quaternion.Euler(0.0f,270.0f,270.0f);
				Object3DText[2].transform.localRotation = Quaternion.Euler(0.0f,270.0f,0.0f);
			}
			else if(angle > -180.0f && angle <= -90.0f)
			{
				// In this quadrant the width label moves to the 0 to 1 edge and its y turn flips
				// from 180 to 0, facing the opposite way.
				Object3DText[0].transform.position = (ObjectVex[0].transform.position + ObjectVex[1].transform.position) / 2.0f;
				Object3DText[1].transform.position = (ObjectVex[0].transform.position + ObjectVex[2].transform.position) / 2.0f;
				Object3DText[2].transform.position = (ObjectVex[1].transform.position + ObjectVex[5].transform.position) / 2.0f;
				
				Object3DText[0].transform.localRotation = Quaternion.Euler(0.0f,0.0f,0.0f);
				Object3DText[1].transform.localRotation = Quaternion.Euler(0.0f,270.0f,270.0f);
				Object3DText[2].transform.localRotation = Quaternion.Euler(0.0f,270.0f,0.0f);
			}
			else if(angle > 0.0f && angle <= 90.0f)
			{
				Object3DText[0].transform.position = (ObjectVex[5].transform.position + ObjectVex[3].transform.position) / 2.0f;
				Object3DText[1].transform.position = (ObjectVex[5].transform.position + ObjectVex[7].transform.position) / 2.0f;
				Object3DText[2].transform.position = (ObjectVex[0].transform.position + ObjectVex[3].transform.position) / 2.0f;
				
				Object3DText[0].transform.localRotation = Quaternion.Euler(0.0f,180.0f,0.0f);
				Object3DText[1].transform.localRotation = Quaternion.Euler(0.0f,180.0f,270.0f);
				Object3DText[2].transform.localRotation = Quaternion.Euler(0.0f,90.0f,0.0f);
			}
			else
			{
				// The else branch also catches exactly -180, because an angle of 180 with a
				// negative sign fails both lower ranges.
				Object3DText[0].transform.position = (ObjectVex[0].transform.position + ObjectVex[1].transform.position) / 2.0f;
				Object3DText[1].transform.position = (ObjectVex[3].transform.position + ObjectVex[6].transform.position) / 2.0f;
				Object3DText[2].transform.position = (ObjectVex[0].transform.position + ObjectVex[3].transform.position) / 2.0f;
				
				Object3DText[0].transform.localRotation = Quaternion.Euler(0.0f,0.0f,0.0f);
				Object3DText[1].transform.localRotation = Quaternion.Euler(0.0f,90.0f,270.0f);
				Object3DText[2].transform.localRotation = Quaternion.Euler(0.0f,90.0f,0.0f);
			}
		}
		else if(pattern == SceneLookPattern.HighFreeWall)
		{
			// In the high layout the same quadrants choose different edges, e.g. the width label
			// sits on the 0 to 1 edge where the small layout uses 3 to 5.
			if(angle > -90.0f && angle <= 0.0f)
			{
				Object3DText[0].transform.position = (ObjectVex[0].transform.position + ObjectVex[1].transform.position) / 2.0f;
				Object3DText[1].transform.position = (ObjectVex[1].transform.position + ObjectVex[4].transform.position) / 2.0f;
				Object3DText[2].transform.position = (ObjectVex[0].transform.position + ObjectVex[3].transform.position) / 2.0f;
				
				Object3DText[0].transform.localRotation = Quaternion.Euler(0.0f,180.0f,0.0f);
				Object3DText[1].transform.localRotation = Quaternion.Euler(0.0f,270.0f,270.0f);
				Object3DText[2].transform.localRotation = Quaternion.Euler(0.0f,270.0f,0.0f);
			}
			else if(angle > -180.0f && angle <= -90.0f)
			{
				Object3DText[0].transform.position = (ObjectVex[3].transform.position + ObjectVex[5].transform.position) / 2.0f;
		// Corners 0 and 2 differ only in y, so the height label sits on a vertical edge on the +x,
		// +z side.
		Object3DText[1].transform.position = (ObjectVex[0].transform.position + ObjectVex[2].transform.position) / 2.0f;
		Object3DText[2].transform.position = (ObjectVex[3].transform.position + ObjectVex[0].transform.position) / 2.0f;
				
				Object3DText[0].transform.localRotation = Quaternion.Euler(0.0f,0.0f,0.0f);
				Object3DText[1].transform.localRotation = Quaternion.Euler(0.0f,270.0f,270.0f);
				Object3DText[2].transform.localRotation = Quaternion.Euler(0.0f,270.0f,0.0f);
			}
			else if(angle > 0.0f && angle <= 90.0f)
			{
				Object3DText[0].transform.position = (ObjectVex[0].transform.position + ObjectVex[1].transform.position) / 2.0f;
				Object3DText[1].transform.position = (ObjectVex[5].transform.position + ObjectVex[7].transform.position) / 2.0f;
				Object3DText[2].transform.position = (ObjectVex[1].transform.position + ObjectVex[5].transform.position) / 2.0f;
				
				Object3DText[0].transform.localRotation = Quaternion.Euler(0.0f,180.0f,0.0f);
				Object3DText[1].transform.localRotation = Quaternion.Euler(0.0f,180.0f,270.0f);
				Object3DText[2].transform.localRotation = Quaternion.Euler(0.0f,90.0f,0.0f);
			}
			else
			{
				Object3DText[0].transform.position = (ObjectVex[3].transform.position + ObjectVex[5].transform.position) / 2.0f;
				Object3DText[1].transform.position = (ObjectVex[3].transform.position + ObjectVex[6].transform.position) / 2.0f;
				Object3DText[2].transform.position = (ObjectVex[1].transform.position + ObjectVex[5].transform.position) / 2.0f;
				
				Object3DText[0].transform.localRotation = Quaternion.Euler(0.0f,0.0f,0.0f);
				Object3DText[1].transform.localRotation = Quaternion.Euler(0.0f,90.0f,270.0f);
				Object3DText[2].transform.localRotation = Quaternion.Euler(0.0f,90.0f,0.0f);
			}
		}
	}
}
