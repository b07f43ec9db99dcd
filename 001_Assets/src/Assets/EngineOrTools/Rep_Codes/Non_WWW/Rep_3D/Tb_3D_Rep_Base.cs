/*
 * Holds the position, rotation and scale of a 3D asset, reads them from an optional nine-string
 * array at construction, and spawns the main object with them. A loading-preview GameObject can be
 * handed in while the real asset loads. Every transform setter updates the stored values first and
 * then copies them onto that preview object if one is held. The preview is handed back out through
 * LoadingPreviewObj_Return, after which transform changes no longer touch it.
 */
using Oblavel.AssetBundleManager;
using UnityEngine;

public class Tb_3D_Rep_Base : Tb_Rep_Base
{
	protected TbTransInfoNode _transNode;

	public Vector3 P_Pos { get { return _transNode.Pos; } }

	public Vector3 P_Rot { get { return _transNode.Rot; } }

	public Vector3 P_Scal { get { return _transNode.Scal; } }

	protected GameObject _loadingPreviewObj;
	public readonly bool P_IgnoreLoadingPrevObj;

	public Tb_3D_Rep_Base(string pId, string[] transInfo = null, bool ignorePreviewLoadingObj = false, bool isDownloadOnlyFromInit = false)
			: base(pId, isDownloadOnlyFromInit)
	{
		TransInfo_SetUp(transInfo);

		P_IgnoreLoadingPrevObj = ignorePreviewLoadingObj;
	}

	//___________________________________________________________________________
	#region preview loading object methods

	public GameObject LoadingPreviewObj_Return()
	{
		if (_loadingPreviewObj == null)
		{
			return null;
		}

		GameObject copy = _loadingPreviewObj;
		_loadingPreviewObj = null;

		return copy;
	}

	/// <summary>
	/// Only the first preview is kept: a later call is ignored while one is held, and every call is
	/// ignored when the constructor asked to ignore previews.
	/// </summary>
	public void LoadingPreviewObj_Give(GameObject loadingPrevGo)
	{
		if (P_IgnoreLoadingPrevObj)
		{
			return;
		}

		if (_loadingPreviewObj != null)
		{
			return;
		}

		_loadingPreviewObj = loadingPrevGo;
	}

	#endregion

	//___________________________________________________________________________
	#region Transform methods

	public virtual void SetTransform_AddToPos(Vector3 addPos)
	{
		_transNode.Pos += addPos;
		if (_loadingPreviewObj != null)
		{
			_loadingPreviewObj.transform.position = _transNode.Pos;
		}
	}

	public virtual void SetTransform_AddToRot(Vector3 addRot)
	{
		// Rotation is stored as Euler angles in degrees, so increments add per axis, for example
		// (0,90,0) plus (0,45,0) gives (0,135,0), before conversion to a quaternion.
		_transNode.Rot += addRot;
		if (_loadingPreviewObj != null)
		{
			_loadingPreviewObj.transform.rotation = Quaternion.Euler(_transNode.Rot);
		}
	}

	public virtual void SetTransform_Pos(Vector3 pos)
	{
		_transNode.Pos = pos;
		if (_loadingPreviewObj != null)
		{
			_loadingPreviewObj.transform.position = _transNode.Pos;
		}
	}

	public virtual void SetTransform_Rot(Vector3 rot)
	{
		_transNode.Rot = rot;
		if (_loadingPreviewObj != null)
		{
			_loadingPreviewObj.transform.rotation = Quaternion.Euler(_transNode.Rot);
		}
	}

	public virtual void SetTransform_Scal(Vector3 scal)
	{
		_transNode.Scal = scal;
		if (_loadingPreviewObj != null)
		{
			_loadingPreviewObj.transform.localScale = _transNode.Scal;
		}
	}

	#endregion
	//___________________________________________________________________________

	protected void InstantiateMainGameObject(Object asset, System.Action<GameObject> obj)
	{
		TbAssetsManager.Singleton.InstantiateObject(asset, P_Pos, Quaternion.Euler(P_Rot), P_Scal, obj);
	}

	/// <summary>
	/// Expects exactly nine strings in order: position x,y,z, rotation x,y,z, scale x,y,z. Any
	/// other length, or null, falls back to the origin, no rotation and unit scale. float.Parse
	/// uses the current culture and throws on text it cannot read.
	/// </summary>
	private void TransInfo_SetUp(string[] transInfo)
	{
		if (transInfo != null && transInfo.Length == 9)
		{
			_transNode.Pos = new Vector3(float.Parse(transInfo[0]), float.Parse(transInfo[1]), float.Parse(transInfo[2]));
			_transNode.Rot = new Vector3(float.Parse(transInfo[3]), float.Parse(transInfo[4]), float.Parse(transInfo[5]));
			_transNode.Scal = new Vector3(float.Parse(transInfo[6]), float.Parse(transInfo[7]), float.Parse(transInfo[8]));
		}
		else
		{
			_transNode.Pos = _transNode.Rot = Vector3.zero;
			_transNode.Scal = Vector3.one;
		}
	}

}
