/*
 * Reference count for a loaded asset bundle and its URL. When the count falls to zero or below,
 * the record marks itself dead and raises the static release event once.
 */
using UnityEngine;
using Oblavel;


public class TbAssetBundleRecord {

	public static event On_TbAssetBundleRecord_ShouldRelease _on_TbAssetBundleRecord_ShouldRelease;

	private int _refCount;
	private bool _isAlive;

	public  TbAssetBundleRecord(AssetBundle assBund,string url)
	{
		P_AssBund = assBund;
		P_URL = url;
		_refCount = 0;
		_isAlive  = true;
	}

	public AssetBundle P_AssBund { get; private set;     }
	public string P_URL          { get; private set;     }

	public void RefCount_Up()
	{
		++_refCount;
	}

	/// <summary>
	/// After two calls to RefCount_Up, the second RefCount_Down raises the event. A RefCount_Down
	/// on a fresh record goes to -1 and raises it at once. Later downs are ignored, but RefCount_Up
	/// does not check liveness.
	/// </summary>
	public void RefCount_Down()
	{
		if(!_isAlive)
		{
			return;
		}

		--_refCount;
		if(_refCount > 0)
		{
			return;
		}

		_isAlive  = false;

		if(_on_TbAssetBundleRecord_ShouldRelease != null)
		{
			_on_TbAssetBundleRecord_ShouldRelease(this);
		}
	}

	public int RefCount { get { return _refCount; } }
	
}
