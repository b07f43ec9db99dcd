using UnityEngine;
using SimpleJSON;
using Oblavel;
using System.Collections.Generic;
using System;


/// <summary>
/// Static constants and helpers for the changeable texture slot, UV tiling and offset, JSON save
/// nodes, and camera framing on mesh objects.
/// </summary>
public static class TbAmConstantData  {

	//1.26, 2016 , because we need a a dynamic changable property slot name.... not fixed to _MainTex --------------------
	private const string _defaultMattChangableSlotName = "_DetailAlbedoMap";
	public static string MattChangableSlotName{
		get{ return _defaultMattChangableSlotName; }
	}
	//
	//sometimes the attempt to reload to all game object is for SCENE preson....ONLY
	private static bool _Reload_TargetGrp_to_AllGameObjects_OnProductAssetLoad = false;
	/// <summary>
	/// The backing field is private and never assigned in this class, so this is always false.
	/// </summary>
	public static bool Reload_TargetGrp_to_AllGameObjects_OnProductAssetLoad{
		get{ return _Reload_TargetGrp_to_AllGameObjects_OnProductAssetLoad; }
	}

	////
	private const float _MinValueAllowed_TexModTO = 0.25f;
	public static float MinValueAllowed_TexModTO{
		get{ return _MinValueAllowed_TexModTO; }
	}
	private const float _MaxValueAllowed_TexModTO = 20f;
	public static float MaxValueAllowed_TexModTO{
		get{ return _MaxValueAllowed_TexModTO; }
	}

	public static float DelayDestroyTime{
		// Each read returns a new random value between 0.05 and 0.09. Read it once and keep the
		// value if the same delay is needed twice.
		get{ return UnityEngine.Random.Range (0.05f, 0.09f); }
	}

	//1.27, 2016 --------------------------------
	private const int _MaxReloadTry = 10;
	public static int MaxReloadTry{
		get{ return _MaxReloadTry; }
	}

	//1.30, 2016 ------------------------------------
	private const  float _minWaitTimeBe4LoadNextChannel = 0.15f;
	public static float MinWaitTimeBe4LoadNextChannel{
		get{ return _minWaitTimeBe4LoadNextChannel; }
	}
	//
	public static float ExtraWaitAfterBundleFreeUp{
		// Each read returns a new random value between 0.0333 and 0.1.
		get{ return UnityEngine.Random.Range (0.0333f, 0.1f); }
	}


	public static MeshRenderer TransformSetMaterial(Transform trans , Material matt)
	{
		MeshRenderer mr = trans.GetComponent<MeshRenderer> ();
		if (mr == null) {
			return null;
		}
		// Assigns the shared material itself, so later changes to it show on every renderer that
		// uses it; no per-renderer copy is made.
		mr.sharedMaterial = matt;
		return mr;
	} 

	public static MeshRenderer TransformSetTexture(Transform trans , Texture2D tex)
	{
		MeshRenderer mr = trans.GetComponent<MeshRenderer> ();
		if (mr == null) {
			return null;
		}

		//1.26, 2016 . because we need a a dynamic changable property slot name.... not fixed to _MainTex--------------------
		mr.sharedMaterial.SetTexture (MattChangableSlotName, tex);
		//
		return mr;
	}


	public static void TransformSetMaterial(GameObject whichGo ,TbAssetBundle_Depend_Target depTarg , Material matt , bool changeTO = false)
	{
		Transform tarTrans = whichGo.transform.Find (TbUtils.CorrectPathName (depTarg.P_Struct_Path));
		// Find returns null when the path does not match; the method then returns with nothing
		// changed.
		if (tarTrans == null) {
			return;
		}

		MeshRenderer mr = tarTrans.GetComponent<MeshRenderer> ();
		if (mr == null) {
			return ;
		}

		mr.sharedMaterial = matt; //share instance
		// Tiling and offset are applied only when asked for; by default the material's existing
		// values stay.
		if (!changeTO) {
			return;
		}

		//TO  1.25, 2016--------------------------------------------------------------------
		TransformSetMattTexTO (mr, depTarg);


	}

	public static void TransformSetTexture(GameObject whichGo ,TbAssetBundle_Depend_Target depTarg , Texture2D tex , bool changeTO = false)
	{
		Transform tarTrans = whichGo.transform.Find (TbUtils.CorrectPathName (depTarg.P_Struct_Path));
		if (tarTrans == null) {
			return;
		}

		MeshRenderer mr = tarTrans.GetComponent<MeshRenderer> ();
		if (mr == null) {
			return ;
		}

		//1.26, 2016 . becasue we need a a dynamic changable property slot name.... not fixed to _MainTex--------------------
		mr.sharedMaterial.SetTexture (MattChangableSlotName, tex);

		if (!changeTO) {
			return;
		}

		//TO --------------------------------------------------------------------
		TransformSetMattTexTO (mr, depTarg);
	}


	//1.25, 2016
	public static void TransformSetMattTexTO(MeshRenderer mr , TbAssetBundle_Depend_Target depTarg)
	{
		// Without UV info, the material's current tiling and offset are left as they are.
		if (depTarg.P_MattUvInfo == null) {
			return;
		}
		mr.sharedMaterial.SetTextureScale (MattChangableSlotName, new Vector2 (depTarg.P_MattUvInfo.TileX, depTarg.P_MattUvInfo.TileY));
		mr.sharedMaterial.SetTextureOffset (MattChangableSlotName, new Vector2 (depTarg.P_MattUvInfo.OffsetX, depTarg.P_MattUvInfo.OffsetY));

	}

	/// <summary>
	/// Sets tiling or offset on the changeable slot and stores the same clamped pair in depTarg's
	/// UV info, so the material and the saved info stay in step.
	/// </summary>
	public static void TransformSetMattTexTO(MeshRenderer mr , TbAssetBundle_Depend_Target depTarg , TbModTexOption option , Vector2 setWhatValue)
	{
		if (depTarg.P_MattUvInfo == null) {
			// Creates default info so the writes below have a target; depTarg keeps this object
			// afterwards.
			depTarg.Set_MattUvInfo(new TbMattUvPosSizeInfo());
		}

		//sanity check, 3.17 , 2016. -----------
		float checkX = setWhatValue.x;
		if (checkX < _MinValueAllowed_TexModTO) {
			checkX = _MinValueAllowed_TexModTO;
		} else if (checkX > _MaxValueAllowed_TexModTO) {
			checkX = _MaxValueAllowed_TexModTO;
		}
		float checkY = setWhatValue.y;
		if (checkY < _MinValueAllowed_TexModTO) {
			checkY = _MinValueAllowed_TexModTO;
		} else if (checkY > _MaxValueAllowed_TexModTO) {
			checkY = _MaxValueAllowed_TexModTO;
		}
		Vector2 changeToThatV = new Vector2 (checkX, checkY);
		//

		switch (option) {
		case TbModTexOption.Tiling:
			mr.sharedMaterial.SetTextureScale(MattChangableSlotName , changeToThatV);
			depTarg.P_MattUvInfo.TileX = changeToThatV.x;
			depTarg.P_MattUvInfo.TileY = changeToThatV.y;
			break;

		case TbModTexOption.Offset:
			mr.sharedMaterial.SetTextureOffset(MattChangableSlotName , changeToThatV);
			depTarg.P_MattUvInfo.OffsetX = changeToThatV.x;
			depTarg.P_MattUvInfo.OffsetY = changeToThatV.y;
			break;

		default:
			break;
		}
	}

	//3.17 , 2016, TO add +/- delta val
	public static void TransformSetMattTexTO_Delta(MeshRenderer mr , TbAssetBundle_Depend_Target depTarg , TbModTexOption option , Vector2 deltaVal)
	{
		if (depTarg.P_MattUvInfo == null) {
			// Creates default info so the writes below have a target; depTarg keeps this object
			// afterwards.
			depTarg.Set_MattUvInfo(new TbMattUvPosSizeInfo());
		}

		switch (option) {
		case TbModTexOption.Tiling:
			// The delta is added to the material's current scale, not to the stored info. For
			// example, 1.0 + 0.5 gives 1.5, and 19.8 + 0.5 clamps to 20. The result is written to
			// both the material and the info.
			Vector2 currentV = mr.sharedMaterial.GetTextureScale( MattChangableSlotName );
			float checkX = currentV.x + deltaVal.x;
			if (checkX < _MinValueAllowed_TexModTO) {
				checkX = _MinValueAllowed_TexModTO;
			} else if (checkX > _MaxValueAllowed_TexModTO) {
				checkX = _MaxValueAllowed_TexModTO;
			}
			float checkY = currentV.y + deltaVal.y;
			if (checkY < _MinValueAllowed_TexModTO) {
				checkY = _MinValueAllowed_TexModTO;
			} else if (checkY > _MaxValueAllowed_TexModTO) {
				checkY = _MaxValueAllowed_TexModTO;
			}
			Vector2 changeToThatV = new Vector2 (checkX, checkY);
			mr.sharedMaterial.SetTextureScale(MattChangableSlotName , changeToThatV );
			depTarg.P_MattUvInfo.TileX = changeToThatV.x;
			depTarg.P_MattUvInfo.TileY = changeToThatV.y;
			break;

		case TbModTexOption.Offset:
			Vector2 current2V = mr.sharedMaterial.GetTextureOffset( MattChangableSlotName );
			float check2X = current2V.x + deltaVal.x;
			if (check2X < _MinValueAllowed_TexModTO) {
				check2X = _MinValueAllowed_TexModTO;
			} else if (check2X > _MaxValueAllowed_TexModTO) {
				check2X = _MaxValueAllowed_TexModTO;
			}
			float check2Y = current2V.y + deltaVal.y;
			if (check2Y < _MinValueAllowed_TexModTO) {
				check2Y = _MinValueAllowed_TexModTO;
			} else if (check2Y > _MaxValueAllowed_TexModTO) {
				check2Y = _MaxValueAllowed_TexModTO;
			}
			Vector2 changeToThat2V = new Vector2 (check2X, check2Y);
			mr.sharedMaterial.SetTextureOffset(MattChangableSlotName , changeToThat2V );
			depTarg.P_MattUvInfo.OffsetX = changeToThat2V.x;
			depTarg.P_MattUvInfo.OffsetY = changeToThat2V.y;
			break;

		default:
			break;
		}
	}

	//3.18, 2016 , add new get method -------------------------------------------
	public static Vector2 TransformGetMattTex_OffsetOrScale_Vector(MeshRenderer mr  , TbModTexOption option )
	{
		// Returned unchanged for any option other than Tiling or Offset.
		Vector2 result = Vector2.one; //whatever

		switch (option) {
		case TbModTexOption.Tiling:
			result = mr.sharedMaterial.GetTextureScale (MattChangableSlotName);
			break;

		case TbModTexOption.Offset:
			result = mr.sharedMaterial.GetTextureOffset (MattChangableSlotName);
			break;

		default:
			break;
		}

		return result;
	}


    public static string DesignSet_BuildIn_DesignName()
    {
        string userName = TbServerBridge.Singleton.P_userInfo.Name;
        // DateTime.Now.ToString() follows the current culture, so the date text in the name
        // depends on the device's locale.
        string res = "HomeBar_设计作品_" + userName + "_" + DateTime.Now.ToString();
        return res;
    }

    /// <summary>
    /// Gets the trans info node.
    /// </summary>
    /// <returns>
    /// The trans info node. ={[posX,posY,posZ][rotX,rotY,rotZ][scaX,scaY,scaZ]}
    /// </returns>
    /// <param name="repObj">Rep object.</param>
    public static JSONClass GetTransInfoNode(Tb_3D_Rep_Base repObj)
    {
        Vector3 realPos = repObj.P_Pos;
        Vector3 realRot = repObj.P_Rot;
        Vector3 realSca = repObj.P_Scal;

        JSONClass res = new JSONClass();
        
        res.Add("posX", new JSONData(realPos.x));
        res.Add("posY", new JSONData(realPos.y));
        res.Add("posZ", new JSONData(realPos.z));

        res.Add("rotX", new JSONData(realRot.x));
        res.Add("rotY", new JSONData(realRot.y));
        res.Add("rotZ", new JSONData(realRot.z));

        res.Add("scaX", new JSONData(realSca.x));
        res.Add("scaY", new JSONData(realSca.y));
        res.Add("scaZ", new JSONData(realSca.z));

        return res;
    }

    public static JSONClass GetTransInfoNode(Transform trans)
    {
        Vector3 realPos = trans.position;
        // eulerAngles gives degrees in 0–360, so a rotation of -90 is stored as 270. The key names
        // must match those read by GetTbTransInfo.
        Vector3 realRot = trans.rotation.eulerAngles;
        Vector3 realSca = trans.localScale;

        JSONClass res = new JSONClass();

        res.Add("posX", new JSONData(realPos.x));
        res.Add("posY", new JSONData(realPos.y));
        res.Add("posZ", new JSONData(realPos.z));

        res.Add("rotX", new JSONData(realRot.x));
        res.Add("rotY", new JSONData(realRot.y));
        res.Add("rotZ", new JSONData(realRot.z));

        res.Add("scaX", new JSONData(realSca.x));
        res.Add("scaY", new JSONData(realSca.y));
        res.Add("scaZ", new JSONData(realSca.z));

        return res;
    }

    public static JSONClass GetTransInfoNode(TbTransInfo_InChannel transInChannel)
    {
        Vector3 realPos = transInChannel.Pos;
        Vector3 realRot = transInChannel.Rot;
        Vector3 realSca = transInChannel.Scale;

        JSONClass res = new JSONClass();

        res.Add("posX", new JSONData(realPos.x));
        res.Add("posY", new JSONData(realPos.y));
        res.Add("posZ", new JSONData(realPos.z));

        res.Add("rotX", new JSONData(realRot.x));
        res.Add("rotY", new JSONData(realRot.y));
        res.Add("rotZ", new JSONData(realRot.z));

        res.Add("scaX", new JSONData(realSca.x));
        res.Add("scaY", new JSONData(realSca.y));
        res.Add("scaZ", new JSONData(realSca.z));

        return res;
    }

    public static JSONClass GetDependTargetNode(TbAssetBundle_Depend_Target target, bool recordToInfo = false)
    {

        JSONClass res = new JSONClass();

        // These are the same three fields that Tb_AreMeantTheSameDepTarget compares.
        res.Add("Target_Name", new JSONData(target.P_Target_Name));
        res.Add("Struct_Path", new JSONData(target.P_Struct_Path));
        res.Add("In_Bundle", new JSONData(target.P_In_Bundle));

        // to_info is written only when recordToInfo is true and UV info exists, so readers must
        // handle the node being absent.
        if (!recordToInfo)
        {
            return res;
        }

        if (target.P_MattUvInfo == null)
        {
            return res;
        }

        JSONClass toNode = new JSONClass();
        toNode.Add("tx", new JSONData(target.P_MattUvInfo.TileX));
        toNode.Add("ty", new JSONData(target.P_MattUvInfo.TileY));
        toNode.Add("ox", new JSONData(target.P_MattUvInfo.OffsetX));
        toNode.Add("oy", new JSONData(target.P_MattUvInfo.OffsetY));

        res.Add("to_info", toNode);

        return res;
    }

    public static JSONClass GetProductSaveNode(TbProduct_Rep_Obj prodObj )
    {
        JSONClass res = new JSONClass();

        // A null product yields an empty object, not null.
        if (prodObj == null) { return res; }

        res.Add("AB_name", new JSONData(string.Empty )); //as 'null' from JSON to c#
        res.Add("AB_id", new JSONData(prodObj.P_ID)); //now we send 'id of Info on Server' -- 5.5.2016

        //12-17-2015 changed to target EQUATOR type save
        res.Add("used_bunds_name", new JSONArray());
        // used_bunds_name above is always an empty array, so these ids are the only bundle record.
        // Null or empty bundle data gives an empty used_bunds_id.
        JSONArray usedIDArray = new JSONArray();
        TbAssetBundle_Data_Obj[] usedBundleData = prodObj.GetCurrentUsedBundleData();
        if (usedBundleData != null && usedBundleData.Length > 0)
        {
            //8-3-2016 we ONLY need the IDs --------------
            for (int i = 0; i < usedBundleData.Length; i++)
            {
                usedIDArray.Add(new JSONData(usedBundleData[i].P_ID));
            }
        }

        res.Add("used_bunds_id", usedIDArray );

        //6.28, 2016 - startPos use as transform.... many compatibility to be maintained
        res.Add("AB_trans", GetTransInfoNode(prodObj));
        //
        res.Add("space_name", new JSONData(prodObj.P_SpaceName));
        res.Add("channel", new JSONData(prodObj.P_Channel));

        // Material_id and Color_id are left out entirely when null or empty.
        if (!string.IsNullOrEmpty(prodObj.P_MaterialID))
        {
            res.Add("Material_id", new JSONData(prodObj.P_MaterialID));
        }
        if (!string.IsNullOrEmpty(prodObj.P_ColorID))
        {
            res.Add("Color_id", new JSONData(prodObj.P_ColorID));
        }

        return res;
    }

    /// <summary>
    /// Gets the tb trans info. 
    /// </summary>
    /// <returns>
    /// The tb trans info.  at {[posX,posY,posZ][rotX,rotY,rotZ][scaX,scaY,scaZ]}
    /// </returns>
    /// <param name="playerTransNode">Trans node.</param>
    public static TbTransInfoNode GetTbTransInfo(JSONNode playerTransNode )
    {
        JSONNode transNode = playerTransNode;

        TbTransInfoNode info = new TbTransInfoNode();

        // SimpleJSON reads a missing key as 0. A node without the scale keys therefore gives a
        // zero scale.
        float x = transNode["posX"].AsFloat;
        float y = transNode["posY"].AsFloat;
        float z = transNode["posZ"].AsFloat;
        info.Pos = new Vector3(x, y, z);

        float rx = transNode["rotX"].AsFloat;
        float ry = transNode["rotY"].AsFloat;
        float rz = transNode["rotZ"].AsFloat;
        info.Rot = new Vector3(rx, ry, rz);

        float sx = transNode["scaX"].AsFloat;
        float sy = transNode["scaY"].AsFloat;
        float sz = transNode["scaZ"].AsFloat;
        info.Scal = new Vector3(sx, sy, sz);

        return info;

    }


    //1) Frame up on an object (not 'TbAssetBundle_Structure_Obj') ------------------------------
    /// <summary>
    /// Determines whether this instance is mesh X or Y Z flat the specified mesh.
    /// use with in axis check below
    /// </summary>
    /// <returns><c>true</c> if this instance is mesh X or Y Z flat the specified mesh; otherwise, <c>false</c>.</returns>
    /// <param name="mesh">Mesh.</param>
    static bool IsMesh_X_Flat(Mesh mesh)
    {
        // Compares coordinates for exact float equality, so the smallest difference makes the mesh
        // not flat. One vertex gives true; no vertices gives false.
        Vector3[] verts = mesh.vertices;
        if (verts == null || verts.Length < 1)
        {
            return false;
        }

        float x = 0f;
        bool result = true;
        for(int i =0; i < verts.Length; i++)
        {
            if (i == 0)
            {
                x = verts[i].x;
            }
            else{
                if (verts[i].x == x) { continue; }
                else { result = false; break; }
            }
        }

        return result;
    }

    static bool IsMesh_Y_Flat(Mesh mesh)
    {
        Vector3[] verts = mesh.vertices;
        if (verts == null || verts.Length < 1)
        {
            return false;
        }

        float y = 0f;
        bool result = true;
        for (int i = 0; i < verts.Length; i++)
        {
            if (i == 0)
            {
                y = verts[i].y;
            }
            else
            {
                if (verts[i].y == y) { continue; }
                else { result = false; break; }
            }
        }

        return result;
    }

    static bool IsMesh_Z_Flat(Mesh mesh)
    {
        Vector3[] verts = mesh.vertices;
        if (verts == null || verts.Length < 1)
        {
            return false;
        }

        float z = 0f;
        bool result = true;
        for (int i = 0; i < verts.Length; i++)
        {
            if (i == 0)
            {
                z = verts[i].z;
            }
            else
            {
                if (verts[i].z == z) { continue; }
                else { result = false; break; }
            }
        }

        return result;
    }


    /// <summary>
    /// Checks Y, then Z, then X, and returns true if any single axis is flat.
    /// </summary>
    static bool IsMesh_Flat(Mesh mesh)
    {
        if (IsMesh_Y_Flat(mesh)) { return true; }
        if (IsMesh_Z_Flat(mesh)) { return true; }
        if (IsMesh_X_Flat(mesh)) { return true; }

        return false;
    }

    /// <summary>
    /// Returns true as soon as one mesh has more than 4 vertices; a set made only of quads returns
    /// false.
    /// </summary>
    static bool HasMeshOver4Verts(MeshRenderer[] mrs)
    {
        for (int i = 0; i < mrs.Length; i++)
        {
            if (mrs[i].transform.GetComponent<MeshFilter>().mesh.vertexCount > 4) { return true; }
        }
        return false;
    }


    /// <summary>
    /// Corners 0–3 lie on the -z face and 4–7 on the +z face. Each face runs (-x,+y), (+x,+y),
    /// (+x,-y), (-x,-y), the same order the framing methods write out inline.
    /// </summary>
    static Vector3[] GetBoundingBoxExtremities(Bounds bound)
    {
        Vector3[] extremes = new Vector3[8];

        //just to simplify naming... ('top', 'center', 'bottom')
        Vector3 cent = bound.center;
        Vector3 halfV = bound.extents;
        //

        //horizontal top corners ----------
        extremes[0] = cent + new Vector3(-halfV.x , halfV.y , -halfV.z);
        extremes[1] = cent + new Vector3(halfV.x, halfV.y, -halfV.z);

        extremes[2] = cent + new Vector3(halfV.x, -halfV.y, -halfV.z);
        extremes[3] = cent + new Vector3(-halfV.x, -halfV.y, -halfV.z);

        extremes[4] = cent + new Vector3(-halfV.x, halfV.y, halfV.z);
        extremes[5] = cent + new Vector3(halfV.x, halfV.y, halfV.z);


        extremes[6] = cent + new Vector3(halfV.x, -halfV.y, halfV.z);
        extremes[7] = cent + new Vector3(-halfV.x, -halfV.y, halfV.z);


        return extremes;
    }

    /// <summary>
    /// Tb_s the get frame up data.
    /// </summary>
    /// <returns>The get frame up data.</returns>
    /// <param name="frameUpObj">Frame up object.</param>
    public static TbCameraFrameUpData Tb_GetFrameUpData(Transform frameUpObj , 
        bool skipMeshWif4VertsOrLess = true , 
        bool useBoundingCenter = true)
    {
        MeshRenderer[] allMrs = frameUpObj.GetComponentsInChildren<MeshRenderer>();
        // Returns a unit box at the pivot when there are no renderers, or when skipping is on and
        // every mesh has at most 4 vertices. Because of this check, at least one renderer remains
        // after filtering and the division below never divides by zero.
        if (allMrs == null || allMrs.Length < 1 || (skipMeshWif4VertsOrLess && !HasMeshOver4Verts(allMrs)))
        {
            return new TbCameraFrameUpData(new Bounds(frameUpObj.position, Vector3.one), frameUpObj.position);
        }

        //prepare    
        Dictionary<MeshRenderer, float> diaMagnitudes = new Dictionary<MeshRenderer, float>();

        if (skipMeshWif4VertsOrLess)
        {
            ///we need to check e.g. wif meshes... to also lay out their bounding...
            ///so FLAT mesh will be in ... 'MESH plane' NOT horizontal land stage plane
            List<MeshRenderer> orgMrs = new List<MeshRenderer>();

            for (int i = 0; i < allMrs.Length; i++)
            {
                // Renderers whose mesh has 4 or fewer vertices, such as a single quad, are left
                // out of both the center and the bounds.
                if (allMrs[i].transform.GetComponent<MeshFilter>().mesh.vertexCount <= 4)
                {
                    continue;
                }
                orgMrs.Add(allMrs[i]);
            }

            allMrs = orgMrs.ToArray();
        }
        

        //	4 calculate the 'true center' of these renderers ---------------
        Vector3 objCenAfterAll = Vector3.zero;

        for (int i = 0; i < allMrs.Length; i++)
        {
            MeshRenderer mr = allMrs[i];
            
            objCenAfterAll += mr.bounds.center;
            diaMagnitudes.Add(mr, mr.bounds.extents.magnitude);

        }
        // Unweighted mean of the renderer bounds centers. With A spanning x 0–2 and B spanning x
        // 8–18, the mean is 7 while the union box center is 9; useBoundingCenter chooses between
        // the two.
        objCenAfterAll /= (float)allMrs.Length;

        //5. Find 'bounding box extremity that is most close to the Cam in the new 'aligned' position' ---------------
        Bounds newUnionBounds = new Bounds(objCenAfterAll, Vector3.zero);

        foreach (KeyValuePair<MeshRenderer, float> eachEntry in diaMagnitudes)
        {
            //find each individual extremity
            Vector3[] extremesOfEachIndiMR = GetBoundingBoxExtremities(eachEntry.Key.bounds);

            for (int k = 0; k < extremesOfEachIndiMR.Length; k++)
            {
                newUnionBounds.Encapsulate(extremesOfEachIndiMR[k]);
            }
        }


        Vector3 allObjCenter = useBoundingCenter ? newUnionBounds.center : objCenAfterAll;
        
        TbCameraFrameUpData ret = new TbCameraFrameUpData(newUnionBounds, allObjCenter);

        return ret;
    }



    //1.27, 2016 get MeshRenderer includes object's TRUE center ----------------
    public static Vector3 Tb_GetMeshObjectsTrueCenter(Transform frameUpObj ,
        bool skipMeshWif4VertsOrLess = true)
    {
        MeshRenderer[] allMrs = frameUpObj.GetComponentsInChildren<MeshRenderer>();

        if (allMrs == null || allMrs.Length < 1 || (skipMeshWif4VertsOrLess && !HasMeshOver4Verts(allMrs)))
        {
            // Falls back to the pivot position when there is nothing to average.
            return frameUpObj.position;

        }
        //prepare    
        Dictionary<MeshRenderer, float> diaMagnitudes = new Dictionary<MeshRenderer, float>();

        if (skipMeshWif4VertsOrLess)
        {
            ///we need to check e.g. wif meshes... to also lay out their bounding...
            ///so FLAT mesh will be in ... 'MESH plane' NOT horizontal land stage plane
            List<MeshRenderer> orgMrs = new List<MeshRenderer>();

            for (int i = 0; i < allMrs.Length; i++)
            {
                if (allMrs[i].transform.GetComponent<MeshFilter>().mesh.vertexCount <= 4)
                {
                    continue;
                }
                orgMrs.Add(allMrs[i]);
            }

            allMrs = orgMrs.ToArray();
        }
        

        //	4 calculate the 'true center' of these renderers ---------------
        Vector3 objCenAfterAll = Vector3.zero;

        for (int i = 0; i < allMrs.Length; i++)
        {
            MeshRenderer mr = allMrs[i];

            objCenAfterAll += mr.bounds.center;
            diaMagnitudes.Add(mr, mr.bounds.extents.magnitude);
        }
        objCenAfterAll /= (float)allMrs.Length;


        return objCenAfterAll;
    }



    /// <summary>
    /// Tb_s the frame camera on mesh object.
    /// so the 'mesh' selection is done OUTSIDE this mehtod's logic
    /// should be called when wood cam , 
    /// </summary>
    /// <param name="cam">Cam.</param>
    /// <param name="frameUpObj">Frame up object.</param>
    public static TbCameraFrameUpData Tb_FrameCameraOnMeshObject(Camera cam , Transform frameUpObj , 
        bool needHori = true , 
        bool skipMeshWif4VertsOrLess = true , 
        float furMore = 0f  ,
        bool useBoundingCenter = true     )
    {
        //1. get all mesh renderers on this object
        MeshRenderer[] allMrs = frameUpObj.GetComponentsInChildren<MeshRenderer>();
        if (allMrs == null || allMrs.Length < 1 || (skipMeshWif4VertsOrLess && !HasMeshOver4Verts(allMrs)))
        {
            // Fallback: puts the camera 2 units from the pivot along its current direction. The
            // horizontal option first moves the camera to the pivot's height.
            if (needHori)
            {
                //3. turn cam rotation to 'horizontal plane': if need horizontal restriction (no up/down look at rotation)
                cam.transform.position = new Vector3(cam.transform.position.x, frameUpObj.position.y, cam.transform.position.z);
                Vector3 newLookDir = (frameUpObj.position - cam.transform.position).normalized;
                cam.transform.rotation = Quaternion.LookRotation(newLookDir, Vector3.up);

                //4. move cam to a fixed radius ref to 'lookAtPos'  actually with respect to 'camPos'------
                //note this method will be called by outside MONO, (thus, actutally DONT use this mono's monoCamManager)
                Vector3 retreatDir = (cam.transform.position - frameUpObj.position).normalized;
                cam.transform.position = frameUpObj.position + (retreatDir * 2f);
            }
            else
            {
                Vector3 newLookDir = (frameUpObj.position - cam.transform.position).normalized;
                cam.transform.rotation = Quaternion.LookRotation(newLookDir, Vector3.up);

                //4. move cam to a fixed radius ref to 'lookAtPos'  actually with respect to 'camPos'------
                //note this method will be called by outside MONO, (thus, actutally DONT use this mono's monoCamManager)
                Vector3 retreatDir = (cam.transform.position - frameUpObj.position).normalized;
                cam.transform.position = frameUpObj.position + (retreatDir * 2f);
            }

            // The reported frame is a unit box at the pivot.
            Bounds wtf = new Bounds(frameUpObj.position, Vector3.one);

            return new TbCameraFrameUpData(wtf, wtf.center);
        }


        //prepare    
        Dictionary<MeshRenderer, float> diaMagnitudes = new Dictionary<MeshRenderer, float>();

        if (skipMeshWif4VertsOrLess)
        {
            ///we need to check e.g. wif meshes... to also lay out their bounding...
            ///so FLAT mesh will be in ... 'MESH plane' NOT horizontal land stage plane
            List<MeshRenderer> orgMrs = new List<MeshRenderer>();

            for (int i = 0; i < allMrs.Length; i++)
            {
                if (allMrs[i].transform.GetComponent<MeshFilter>().mesh.vertexCount <= 4)
                {
                    continue;
                }
                orgMrs.Add(allMrs[i]);
            }

            allMrs = orgMrs.ToArray();
        }


        //	4 calculate the 'true center' of these renderers ---------------
        Vector3 objCenAfterAll = Vector3.zero;

        for (int i = 0; i < allMrs.Length; i++)
        {
            MeshRenderer mr = allMrs[i];

            objCenAfterAll += mr.bounds.center;
            diaMagnitudes.Add(mr, mr.bounds.extents.magnitude);
        }
        objCenAfterAll /= (float)allMrs.Length;

        //5. Find 'bounding box extremity that is most close to the Cam in the new 'aligned' position' ---------------
        Bounds newUnionBounds = new Bounds(objCenAfterAll, Vector3.zero);

        foreach (KeyValuePair<MeshRenderer, float> eachEntry in diaMagnitudes)
        {
            //find each individual extremity
            Vector3[] extremesOfEachIndiMR = GetBoundingBoxExtremities(eachEntry.Key.bounds);

            for (int k = 0; k < extremesOfEachIndiMR.Length; k++)
            {
                newUnionBounds.Encapsulate(extremesOfEachIndiMR[k]);
            }
        }

        // Starting sentinel. A corner farther than 1,000,000 units is never picked, and
        // closestExtreme then stays at zero.
        float closestDist = 1000000f;
        float newDist = 0f;
        Vector3 closestExtreme = Vector3.zero;
        //horizontal top corners ----------
        Vector3[] extremes = new Vector3[8];
        //just to simplify naming... ('top', 'center', 'bottom')
        Vector3 cent = newUnionBounds.center;
        Vector3 halfV = newUnionBounds.extents;

        extremes[0] = cent + new Vector3(-halfV.x, halfV.y, -halfV.z);
        newDist = Vector3.Distance(extremes[0], cam.transform.position);
        if (newDist < closestDist)
        {
            closestDist = newDist;
            closestExtreme = extremes[0];
        }

        extremes[1] = cent + new Vector3(halfV.x, halfV.y, -halfV.z);
        newDist = Vector3.Distance(extremes[1], cam.transform.position);
        if (newDist < closestDist)
        {
            closestDist = newDist;
            closestExtreme = extremes[1];
        }


        extremes[2] = cent + new Vector3(halfV.x, -halfV.y, -halfV.z);
        newDist = Vector3.Distance(extremes[2], cam.transform.position);
        if (newDist < closestDist)
        {
            closestDist = newDist;
            closestExtreme = extremes[2];
        }

        extremes[3] = cent + new Vector3(-halfV.x, -halfV.y, -halfV.z);
        newDist = Vector3.Distance(extremes[3], cam.transform.position);
        if (newDist < closestDist)
        {
            closestDist = newDist;
            closestExtreme = extremes[3];
        }



        extremes[4] = cent + new Vector3(-halfV.x, halfV.y, halfV.z);
        newDist = Vector3.Distance(extremes[4], cam.transform.position);
        if (newDist < closestDist)
        {
            closestDist = newDist;
            closestExtreme = extremes[4];
        }

        extremes[5] = cent + new Vector3(halfV.x, halfV.y, halfV.z);
        newDist = Vector3.Distance(extremes[5], cam.transform.position);
        if (newDist < closestDist)
        {
            closestDist = newDist;
            closestExtreme = extremes[5];
        }

        extremes[6] = cent + new Vector3(halfV.x, -halfV.y, halfV.z);
        newDist = Vector3.Distance(extremes[6], cam.transform.position);
        if (newDist < closestDist)
        {
            closestDist = newDist;
            closestExtreme = extremes[6];
        }


        extremes[7] = cent + new Vector3(-halfV.x, -halfV.y, halfV.z);
        newDist = Vector3.Distance(extremes[7], cam.transform.position);
        if (newDist < closestDist)
        {
            closestDist = newDist;
            closestExtreme = extremes[7];
        }



        Vector3 allObjCenter =  useBoundingCenter ?  newUnionBounds.center : objCenAfterAll;


        if (needHori)
        {
            //3. turn cam rotation to 'horizontal plane': if need horizontal restriction (no up/down look at rotation)
            cam.transform.position = new Vector3(cam.transform.position.x, allObjCenter.y, cam.transform.position.z);
        }

        Vector3 lookDir = (allObjCenter - cam.transform.position).normalized;
        cam.transform.rotation = Quaternion.LookRotation(lookDir, Vector3.up);

        //4. move cam to a fixed radius ref to 'lookAtPos'  actually with respect to 'camPos'------
        Vector3 camLookAtPosDir = (cam.transform.position - allObjCenter).normalized;
        // When no horizontal restriction is asked for, this uses the camera's up after the
        // LookRotation just above. It must therefore stay after the rotation is set.
        Vector3 projUpVerAxis = needHori ? Vector3.up : cam.transform.up;
        Vector3 reUpProjCamLookDir = Vector3.ProjectOnPlane(camLookAtPosDir, projUpVerAxis).normalized;
        //camera's equator plane normal = cross(up, camLookAt )


        Vector3 sigma = Vector3.Project(closestExtreme - allObjCenter, camLookAtPosDir);



        //recalculate the projection ---------------------
        float reUpWidth = 0f;
        float reUpHeight = 0f;

        //aligned closestExtreme
        float maxTravelDist = 0f;
        Vector3 farthestFromCenExtreme = Vector3.zero;
        int farthestExtremeIndex = 0;


        Vector3 fromCenToClosestExtreme = Vector3.zero;
        bool gotTheJoinUp = false;
        for (int i = 0; i < extremes.Length; i++)
        {
            Vector3 objReUpVec = extremes[i] - allObjCenter;
            Vector3 reProjExtreme = Vector3.ProjectOnPlane(objReUpVec, reUpProjCamLookDir);

            //realiged extreme to the 'PPPplane' determined ------------------ 10-4-2016
            extremes[i] = reProjExtreme + (allObjCenter + sigma ); 
                
            if (!gotTheJoinUp)
            {
                // Only the first pass sets this, and it always equals allObjCenter + sigma. So its
                // distance to the center, used below, equals sigma's length.
                fromCenToClosestExtreme = extremes[i] - reProjExtreme;
                gotTheJoinUp = true;
            }
            //

            float tDist = Vector3.Distance(extremes[i], allObjCenter );
            // The test is < and not <=, so on a tie the later corner becomes the farthest one.
            if (tDist < maxTravelDist)
            {
                continue;
            }
            maxTravelDist = tDist;

            farthestFromCenExtreme = extremes[i];
            farthestExtremeIndex = i;
        }

        for (int i = 0; i < extremes.Length; i++)
        {
            // The farthest corner is the reference point; each span is measured from it to every
            // other corner.
            if (farthestExtremeIndex == i) { continue; }

            Vector3 aExtreme = extremes[i];

            //use to become a triagle... 
            //right angle side and that side
            Vector3 yUpNormal = projUpVerAxis;
            Vector3 projectedHyptony = aExtreme - farthestFromCenExtreme;
            // Keeps the largest span lying in the plane perpendicular to projUpVerAxis, taken over
            // all corners.
            Vector3 alignedProjected = Vector3.ProjectOnPlane(projectedHyptony, yUpNormal);

            float alignedHeight = alignedProjected.magnitude;
            if (alignedHeight > reUpHeight)
            {
                reUpHeight = alignedHeight;
            }


            // The right axis is up × horizontal look direction. Projecting onto its plane keeps
            // the up and depth parts of each span.
            Vector3 xrRightNormal = Vector3.Cross(yUpNormal, reUpProjCamLookDir).normalized;
            Vector3 projectedHyptonx = aExtreme - farthestFromCenExtreme;
            Vector3 alignedProject2 = Vector3.ProjectOnPlane(projectedHyptonx, xrRightNormal);

            float alignedWidth = alignedProject2.magnitude;

            if (alignedWidth > reUpWidth)
            {
                reUpWidth = alignedWidth;
            }
        }




        //A simple trig-fallback calc'd from the height (assume camera's Post-Automatic-Rotation is always ON reference)
        float camDist = 0f;
        float chosenPropWidthOrHeight = 0f;


        // Unity's fieldOfView is vertical, so the height span is divided by the aspect ratio
        // before it is compared with the width. At aspect 16/9 a height of 4 becomes 2.25, and the
        // larger of that and the width is used.
        chosenPropWidthOrHeight = reUpHeight / cam.aspect;
        if (chosenPropWidthOrHeight < reUpWidth)
        {
            chosenPropWidthOrHeight = reUpWidth;
        }

        // Distance at which a span fills the field of view: half the span over the tangent of half
        // the angle. With fieldOfView 60 and a span of 4, that is 2 / tan(30°) ≈ 3.46 units.
        camDist = chosenPropWidthOrHeight * 0.5f / Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);

        // Both added terms equal sigma's length. The camera therefore backs off by twice the
        // center-to-front depth on top of the span distance.
        camDist += sigma.magnitude + Vector3.Distance(fromCenToClosestExtreme, allObjCenter);
        // Adding the near clip distance keeps the front plane of the box from being cut off by the
        // camera's clip plane.
        camDist += cam.nearClipPlane;
        //


        if (furMore > 1f) { furMore = 1f; }
        if (furMore < -1f) { furMore = -1f; }
        // furMore is clamped to [-1, 1] and then scales the distance. With a distance of 10, 0.2
        // gives 12 and -1 gives 0.
        camDist += camDist * furMore;




        Vector3 newCamPos = allObjCenter + (camLookAtPosDir * camDist);
        cam.transform.position = newCamPos;

        return new TbCameraFrameUpData(newUnionBounds, allObjCenter );
    }

    //frame up sometimes don't need to move cam, but ONLY needs the dist... specially the 'Right Hard Key Frame (3rd button)' --------------
    /// <summary>
    /// Just as Tb_s the frame camera on mesh object.... but only returns the best distance
    /// Instead of moving the cam ...
    /// </summary>
    /// <returns>The frame camera on mesh object distance. only.</returns>
    /// <param name="cam">Cam.</param>
    /// <param name="frameUpObj">Frame up object.</param>
    /// <param name="needHori">If set to <c>true</c> need hori.</param>
    /// <param name="skipMeshWif4VertsOrLess">If set to <c>true</c> skip mesh wif4 verts or less.</param>
    /// <param name="furMore">Fur more.</param>
    /// <param name="useBoundingCenter">If set to <c>true</c> use the bounding center.</param>
    public static float Tb_FrameCameraOnMeshObject_DistOnly(Camera cam, Transform frameUpObj,
        bool needHori = true,
        bool skipMeshWif4VertsOrLess = true,
        float furMore = 0f,
        bool useBoundingCenter = true   )
    {
        //1. get all mesh renderers on this object
        MeshRenderer[] allMrs = frameUpObj.GetComponentsInChildren<MeshRenderer>();
        if (allMrs == null || allMrs.Length < 1 || (skipMeshWif4VertsOrLess && !HasMeshOver4Verts(allMrs)))
        {
            // Matches the 2-unit radius that the camera-moving version uses when there is nothing
            // to frame.
            return 2f;
        }


        //prepare    
        Dictionary<MeshRenderer, float> diaMagnitudes = new Dictionary<MeshRenderer, float>();

        if (skipMeshWif4VertsOrLess)
        {
            ///we need to check e.g. wif meshes... to also lay out their bounding...
            ///so FLAT mesh will be in ... 'MESH plane' NOT horizontal land stage plane
            List<MeshRenderer> orgMrs = new List<MeshRenderer>();

            for (int i = 0; i < allMrs.Length; i++)
            {
                if (allMrs[i].transform.GetComponent<MeshFilter>().mesh.vertexCount <= 4)
                {
                    continue;
                }
                orgMrs.Add(allMrs[i]);
            }

            allMrs = orgMrs.ToArray();
        }


        //	4 calculate the 'true center' of these renderers ---------------
        Vector3 objCenAfterAll = Vector3.zero;

        for (int i = 0; i < allMrs.Length; i++)
        {
            MeshRenderer mr = allMrs[i];

            objCenAfterAll += mr.bounds.center;
            diaMagnitudes.Add(mr, mr.bounds.extents.magnitude);
        }
        objCenAfterAll /= (float)allMrs.Length;

        //5. Find 'bounding box extremity that is most close to the Cam in the new 'aligned' position' ---------------
        Bounds newUnionBounds = new Bounds(objCenAfterAll, Vector3.zero);

        foreach (KeyValuePair<MeshRenderer, float> eachEntry in diaMagnitudes)
        {
            //find each individual extremity
            Vector3[] extremesOfEachIndiMR = GetBoundingBoxExtremities(eachEntry.Key.bounds);

            for (int k = 0; k < extremesOfEachIndiMR.Length; k++)
            {
                newUnionBounds.Encapsulate(extremesOfEachIndiMR[k]);
            }
        }

        float closestDist = 1000000f;
        float newDist = 0f;
        Vector3 closestExtreme = Vector3.zero;
        //horizontal top corners ----------
        Vector3[] extremes = new Vector3[8];
        //just to simplify naming... ('top', 'center', 'bottom')
        Vector3 cent = newUnionBounds.center;
        Vector3 halfV = newUnionBounds.extents;

        extremes[0] = cent + new Vector3(-halfV.x, halfV.y, -halfV.z);
        newDist = Vector3.Distance(extremes[0], cam.transform.position);
        if (newDist < closestDist)
        {
            closestDist = newDist;
            closestExtreme = extremes[0];
        }

        extremes[1] = cent + new Vector3(halfV.x, halfV.y, -halfV.z);
        newDist = Vector3.Distance(extremes[1], cam.transform.position);
        if (newDist < closestDist)
        {
            closestDist = newDist;
            closestExtreme = extremes[1];
        }


        extremes[2] = cent + new Vector3(halfV.x, -halfV.y, -halfV.z);
        newDist = Vector3.Distance(extremes[2], cam.transform.position);
        if (newDist < closestDist)
        {
            closestDist = newDist;
            closestExtreme = extremes[2];
        }

        extremes[3] = cent + new Vector3(-halfV.x, -halfV.y, -halfV.z);
        newDist = Vector3.Distance(extremes[3], cam.transform.position);
        if (newDist < closestDist)
        {
            closestDist = newDist;
            closestExtreme = extremes[3];
        }



        extremes[4] = cent + new Vector3(-halfV.x, halfV.y, halfV.z);
        newDist = Vector3.Distance(extremes[4], cam.transform.position);
        if (newDist < closestDist)
        {
            closestDist = newDist;
            closestExtreme = extremes[4];
        }

        extremes[5] = cent + new Vector3(halfV.x, halfV.y, halfV.z);
        newDist = Vector3.Distance(extremes[5], cam.transform.position);
        if (newDist < closestDist)
        {
            closestDist = newDist;
            closestExtreme = extremes[5];
        }

        extremes[6] = cent + new Vector3(halfV.x, -halfV.y, halfV.z);
        newDist = Vector3.Distance(extremes[6], cam.transform.position);
        if (newDist < closestDist)
        {
            closestDist = newDist;
            closestExtreme = extremes[6];
        }


        extremes[7] = cent + new Vector3(-halfV.x, -halfV.y, halfV.z);
        newDist = Vector3.Distance(extremes[7], cam.transform.position);
        if (newDist < closestDist)
        {
            closestDist = newDist;
            closestExtreme = extremes[7];
        }



        Vector3 allObjCenter = useBoundingCenter ? newUnionBounds.center : objCenAfterAll ;

        // Works on a copy of the position; this method never moves or rotates the camera.
        Vector3 camPos = cam.transform.position;
        if (needHori)
        {
            //3. turn cam rotation to 'horizontal plane': if need horizontal restriction (no up/down look at rotation)
            camPos = new Vector3(camPos.x, allObjCenter.y, camPos.z);
        }

        Vector3 lookDir = (allObjCenter - camPos).normalized;
        Quaternion camRot = Quaternion.LookRotation(lookDir, Vector3.up);

        //4. move cam to a fixed radius ref to 'lookAtPos'  actually with respect to 'camPos'------
        Vector3 camLookAtPosDir = (camPos - allObjCenter).normalized;
        // Reproduces the camera's up after the rotation that Tb_FrameCameraOnMeshObject would set,
        // without touching the camera. Both methods must change together for their distances to
        // agree.
        Vector3 projUpVerAxis = needHori ? Vector3.up : camRot * Vector3.up;
        Vector3 reUpProjCamLookDir = Vector3.ProjectOnPlane(camLookAtPosDir, projUpVerAxis).normalized;
        //camera's equator plane normal = cross(up, camLookAt )


        Vector3 sigma = Vector3.Project(closestExtreme - allObjCenter, camLookAtPosDir);



        //recalculate the projection ---------------------
        float reUpWidth = 0f;
        float reUpHeight = 0f;

        //aligned closestExtreme
        float maxTravelDist = 0f;
        Vector3 farthestFromCenExtreme = Vector3.zero;
        int farthestExtremeIndex = 0;


        Vector3 fromCenToClosestExtreme = Vector3.zero;
        bool gotTheJoinUp = false;
        for (int i = 0; i < extremes.Length; i++)
        {
            Vector3 objReUpVec = extremes[i] - allObjCenter;
            Vector3 reProjExtreme = Vector3.ProjectOnPlane(objReUpVec, reUpProjCamLookDir);

            //realiged extreme to the 'PPPplane' determined ------------------ 10-4-2016
            extremes[i] = reProjExtreme + (allObjCenter + sigma);

            if (!gotTheJoinUp)
            {
                fromCenToClosestExtreme = extremes[i] - reProjExtreme;
                gotTheJoinUp = true;
            }
            //

            float tDist = Vector3.Distance(extremes[i], allObjCenter);
            if (tDist < maxTravelDist)
            {
                continue;
            }
            maxTravelDist = tDist;

            farthestFromCenExtreme = extremes[i];
            farthestExtremeIndex = i;
        }

        for (int i = 0; i < extremes.Length; i++)
        {
            if (farthestExtremeIndex == i) { continue; }

            Vector3 aExtreme = extremes[i];

            //use to become a triagle... 
            //right angle side and that side
            Vector3 yUpNormal = projUpVerAxis;
            Vector3 projectedHyptony = aExtreme - farthestFromCenExtreme;
            Vector3 alignedProjected = Vector3.ProjectOnPlane(projectedHyptony, yUpNormal);

            float alignedHeight = alignedProjected.magnitude;
            if (alignedHeight > reUpHeight)
            {
                reUpHeight = alignedHeight;
            }


            Vector3 xrRightNormal = Vector3.Cross(yUpNormal, reUpProjCamLookDir).normalized;
            Vector3 projectedHyptonx = aExtreme - farthestFromCenExtreme;
            Vector3 alignedProject2 = Vector3.ProjectOnPlane(projectedHyptonx, xrRightNormal);

            float alignedWidth = alignedProject2.magnitude;

            if (alignedWidth > reUpWidth)
            {
                reUpWidth = alignedWidth;
            }
        }




        //A simple trig-fallback calc'd from the height (assume camera's Post-Automatic-Rotation is always ON reference)
        float camDist = 0f;
        float chosenPropWidthOrHeight = 0f;


        chosenPropWidthOrHeight = reUpHeight / cam.aspect;
        if (chosenPropWidthOrHeight < reUpWidth)
        {
            chosenPropWidthOrHeight = reUpWidth;
        }

        camDist = chosenPropWidthOrHeight * 0.5f / Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);

        camDist += sigma.magnitude + Vector3.Distance(fromCenToClosestExtreme, allObjCenter);
        camDist += cam.nearClipPlane;
        //


        if (furMore > 1f) { furMore = 1f; }
        if (furMore < -1f) { furMore = -1f; }
        camDist += camDist * furMore;

        
        return camDist;
    }



    /// <summary>
    /// Tb_s the get the mesh bounding for the obj.
    /// </summary>
    /// <param name="frameUpObj">Frame up object.</param>
    /// <param name="skipMeshWif4VertsOrLess">If set to <c>true</c> skip mesh wif4 verts or less.</param>
    public static Bounds Tb_GetBoundsFromObj(Transform frameUpObj,
        bool skipMeshWif4VertsOrLess = true)
    {
        //1. get all mesh renderers on this object
        MeshRenderer[] allMrs = frameUpObj.GetComponentsInChildren<MeshRenderer>();
        if (allMrs == null || allMrs.Length < 1 || (skipMeshWif4VertsOrLess && !HasMeshOver4Verts(allMrs)))
        {
            return new Bounds(frameUpObj.position, Vector3.one);
        }

        // Filtering happens before averaging; when skipping is on, the check above guarantees at
        // least one renderer remains.
        if (skipMeshWif4VertsOrLess)
        {
            ///we need to check e.g. wif meshes... to also lay out their bounding...
            ///so FLAT mesh will be in ... 'MESH plane' NOT horizontal land stage plane
            List<MeshRenderer> orgMrs = new List<MeshRenderer>();

            for (int i = 0; i < allMrs.Length; i++)
            {
                if (allMrs[i].transform.GetComponent<MeshFilter>().mesh.vertexCount <= 4)
                {
                    continue;
                }
                orgMrs.Add(allMrs[i]);
            }

            allMrs = orgMrs.ToArray();
        }


        //prepare    
        Dictionary<MeshRenderer, float> diaMagnitudes = new Dictionary<MeshRenderer, float>();



        //	4 calculate the 'true center' of these renderers ---------------
        Vector3 objCenAfterAll = Vector3.zero;

        for (int i = 0; i < allMrs.Length; i++)
        {
            MeshRenderer mr = allMrs[i];

            objCenAfterAll += mr.bounds.center;
            diaMagnitudes.Add(mr, mr.bounds.extents.magnitude);
        }
        objCenAfterAll /= (float)allMrs.Length;

        //5. Find 'bounding box extremity that is most close to the Cam in the new 'aligned' position' ---------------
        Bounds newUnionBounds = new Bounds(objCenAfterAll, Vector3.zero);

        foreach (KeyValuePair<MeshRenderer, float> eachEntry in diaMagnitudes)
        {
            //find each individual extremity
            Vector3[] extremesOfEachIndiMR = GetBoundingBoxExtremities(eachEntry.Key.bounds);

            for (int k = 0; k < extremesOfEachIndiMR.Length; k++)
            {
                newUnionBounds.Encapsulate(extremesOfEachIndiMR[k]);
            }
        }

        return newUnionBounds;
    }


    public static bool Tb_AreMeantTheSameDepTarget(TbAssetBundle_Depend_Target tA , TbAssetBundle_Depend_Target tB  )
    {
        // Compares with ordinal string equality, where two nulls count as equal. UV info is not
        // compared.
        bool res = string.Equals(tA.P_Target_Name, tB.P_Target_Name)
            && string.Equals(tA.P_Struct_Path, tB.P_Struct_Path)
            && string.Equals(tA.P_In_Bundle, tB.P_In_Bundle);

        return res;
    }


    public static void Tb_CopyMattUvInfoFromTo(TbAssetBundle_Depend_Target from , TbAssetBundle_Depend_Target to)
    {
        // to always ends with UV info, a default one when from has none.
        if (to.P_MattUvInfo == null)
        {
            to.Set_MattUvInfo(new TbMattUvPosSizeInfo());
        }
        if (from.P_MattUvInfo == null)
        {
            return;
        }

        to.P_MattUvInfo.OffsetX = from.P_MattUvInfo.OffsetX;
        to.P_MattUvInfo.OffsetY = from.P_MattUvInfo.OffsetY;
        to.P_MattUvInfo.TileX = from.P_MattUvInfo.TileX;
        to.P_MattUvInfo.TileY = from.P_MattUvInfo.TileY;
    }
    //
    //since this js could contains clipped out of width of the journey, we return a integer id, othewise, '-1' for 'fail'
    public static int Tb_GetIntIdFromTargetNameString( string emptySceneTargetName)
    {
        //starts with '3109' as '@3109_EmptySceneIn8x8, 5-24,2016
        int res = -1;

        if (string.IsNullOrEmpty(emptySceneTargetName))
        {
            return res;
        }

        // A string whose first character is not a digit returns -1 before any scanning.
        if (!char.IsDigit(emptySceneTargetName[0]))
        {
            return res;
        }

        // Collects only the leading digits, so "3109_EmptySceneIn8x8" gives 3109.
        char[] charA = emptySceneTargetName.ToCharArray();
        List<char> sortedChar = new List<char>();
        for (int i = 0; i < charA.Length; i++)
        {
            if (!char.IsDigit(charA[i]))
            {
                break;
            }
            sortedChar.Add(charA[i]);
        }
        if (sortedChar.Count < 1)
        {
            return res;
        }


        string intIdStr = new string(sortedChar.ToArray());
        int finalId;
        // A run of digits too large for an int, such as "99999999999", fails to parse and leaves
        // -1.
        if (int.TryParse(intIdStr, out finalId))
        {
            res = finalId;
        }

        return res;
    }
}
