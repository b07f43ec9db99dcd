using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using com.welvilin;
using UnityEngine;
using Object = UnityEngine.Object;
public class WWWHelp : SingletonSpawningMonoBehaviour<WWWHelp>
{
	//-------------------------------------------------------------------
	private List<WWW2> listWWW;
	/// <summary>
	/// Count of downloads believed started; __addToList and ReCheck raise it, ReCheck lowers it
	/// once per removal.
	/// </summary>
	private int startLoad;
	private List<WWW2> listDisposeWWW;
	private Dictionary<AssetBundle, Object> dicAssetBundle;
	private bool dispoing;
	public int max = 5;
	List<WWW2> numList = new List<WWW2>();
	//--------------------------------------------------------------------
	//网络地址
	public static string ResourceIP = "http://192.168.1.22";//对应的服务器ip与共享目录
	public bool testError;
	public Dictionary<string, Mesh> dicMesh;
	public Queue<BestHTTP.HTTPRequest> ListHttpReqMesh;
	public Dictionary<string, MatOrTexture> dicMaterial;
	List<string> urlTestList = new List<string>();
	//================================================================
	void Awake()
	{

		if (ListHttpReqMesh == null)
		{
			ListHttpReqMesh = new Queue<BestHTTP.HTTPRequest>();
		}
		if (dicMaterial == null)
		{
			dicMaterial = new Dictionary<string, MatOrTexture>();

		}
		if (dicMesh == null)
		{
			dicMesh = new Dictionary<string, Mesh>();
		}
	}

	public bool isLoading
	{
		get
		{
			if (listWWW == null || listWWW.Count == 0)
			{
				return false;
			}
			return true;
		}
	}
	/// <summary>
	/// Sends a HEAD request with a one-second timeout and returns true only for 200 OK. Timeouts
	/// and HTTP errors surface as WebException and give false; a malformed address throws from the
	/// Uri constructor and is not caught.
	/// </summary>
	public static bool IsWebResourceAvailable(string webResourceAddress)
	{
		try
		{
			HttpWebRequest webRequest = (HttpWebRequest)WebRequest.CreateDefault(new Uri(webResourceAddress));   
			webRequest.Method = "HEAD";   
			webRequest.Timeout = 1000;
			using (HttpWebResponse response = (HttpWebResponse)webRequest.GetResponse())
			{
				return response.StatusCode == HttpStatusCode.OK;
			}
		}
		catch (WebException)
		{
			return false;
		}

	}
	/// <summary>
	/// 是否正在加载
	/// </summary>
	public bool isLoadingOrDispoing
	{
		get { return GetDisposing() || isLoading; }
	}

	/// <summary>
	/// 添加到加载列表
	/// </summary>
	/// <param name="www"></param>
	public void addToList(WWW2 www)
	{
		StartCoroutine(ReadAddToList(www));
	}

	/// <summary>
	/// If a disposal was running, the add waits one more second after it ends before queueing.
	/// </summary>
	private IEnumerator ReadAddToList(WWW2 www)
	{
		bool wasDispoing = false;
		while (dispoing)
		{
			wasDispoing = true;
			yield return null;
		}

		if (wasDispoing)
		{
			yield return new WaitForSeconds(1);
		}

		__addToList(www);
	}

	/// <summary>
	/// Every entry is queued, but it starts loading only while the active list holds at most max
	/// entries and it has not loaded yet; later entries wait for ReCheck. The URL list records each
	/// URL once.
	/// </summary>
	public void __addToList(WWW2 www)
	{
		bool isSame = false;
		if (listWWW == null)
		{
			listWWW = new List<WWW2>();
		}
		listWWW.Add(www);

		if (urlTestList.IndexOf(www.URL) == -1)
		{
			urlTestList.Add(www.URL);
		}
		else
		{
			isSame = true;
		}

		if (listWWW.Count <= max)
		{
			if (!www.wasLoad)
			{
				startLoad++;
				if (isSame)
				{
					www.SetWWW();
				}
				else
				{
					www.SetWWW();
				}
			}
		}
	}

	private void Update()
	{
		// Polls on even frames only and never during a disposal.
		if (dispoing || Time.frameCount % 2 != 0)
		{
			return;
		}

		if (listWWW == null || listWWW.Count <= 0)
		{
			return;
		}


		// Walks backwards so that Remove inside the loop does not shift entries that are still to
		// be visited.
		for (int i = listWWW.Count - 1; i >= 0; i--)
		{

			WWW _www = listWWW[i].GetWWW();
			if (_www == null)
			{
				continue;
			}

			if (_www != null)
			{
				// An entry counts as finished when its WWW is done, reports an error, or the
				// wrapper itself is done.
				if (_www.isDone || !string.IsNullOrEmpty(_www.error) || listWWW[i].isDone)
				{
					listWWW[i].isDoneCallBack();
					Remove(listWWW[i]);
				}
				else
				{
					listWWW[i].checkTimeout();
				}
			}


		}
	}

	public void Remove(WWW2 www)
	{
		if (listWWW != null && listWWW.Count > 0)
		{
			if (listWWW.IndexOf(www) != -1)
			{
				listWWW.Remove(www);
			}

			if (listDisposeWWW == null)
			{
				listDisposeWWW = new List<WWW2>();
			}
			if (listDisposeWWW.IndexOf(www) == -1)
			{
				listDisposeWWW.Add(www);
			}
		}
		ReCheck();
	}

	/// <summary>
	/// Reopens slots after a removal by starting not-yet-loaded entries from the front of the list.
	/// Example: max 5 and startLoad 5 before the call; it drops to 4, end is 5 - 4 + 1 = 2, so up
	/// to two waiting entries are started.
	/// </summary>
	public void ReCheck()
	{
		startLoad--;
		int temp = 0;
		int end = max - startLoad + 1;
		for (int i = 0; i < listWWW.Count; i++)
		{
			if (!listWWW[i].wasLoad && temp < end)
			{
				startLoad++;
				listWWW[i].SetWWW();
				temp++;
			}
		}
	}
	public void ReSet()
	{
		urlTestList.Clear();
	}

	/// <summary>
	/// Returns the WWW of another entry with the same URL but a different Name, searching active
	/// entries before disposed ones; null during a disposal or when nothing matches.
	/// </summary>
	public WWW GetWWW(string url, WWW2 _www2)
	{
		if (dispoing)
		{
			return null;
		}

		if (listWWW != null)
		{
			foreach (WWW2 www2 in listWWW)
			{
				if ((www2.URL == url) && (www2.Name != _www2.Name) && (www2.GetWWW() != null))
				{
					return www2.GetWWW();
				}
			}
		}
		if (listDisposeWWW != null)
		{
			foreach (WWW2 www2 in listDisposeWWW)
			{
				if ((www2.URL == url) && (www2.Name != _www2.Name) && (www2.GetWWW() != null))
				{
					return www2.GetWWW();
				}
			}
		}
		return null;
	}

	/// <summary>
	/// 获取AB包里面的主Asset
	/// </summary>
	/// <param name="assBund"></param>
	/// <returns></returns>
	public Object GetMainAssetsFromBundle(AssetBundle assBund)
	{
		if (assBund == null)
		{
			return null;
		}
		if (dicAssetBundle == null)
		{
			dicAssetBundle = new Dictionary<AssetBundle, Object>();
		}
		if (dicAssetBundle.ContainsKey(assBund))
		{
			return dicAssetBundle[assBund];
		}
		dicAssetBundle[assBund] = assBund.LoadAllAssets()[0];
		return dicAssetBundle[assBund];
	}

	//===============================================================
	//释放
	//===============================================================
	public void DisposeAll(Action callback)
	{
		StartCoroutine(DisposeAll2(callback));
	}
	public void DisposeChannel(Action callBack)
	{
		StartCoroutine(DisposeAllChannel(callBack));
	}
	public bool GetDisposing()
	{
		return dispoing;
	}
	/// <summary>
	/// Destroys the cached bundle assets, then, for the dispose list and then the active list,
	/// waits on each entry, calls DisposeAll on it, and runs DisposeAllWWW on all of them in a
	/// second pass. The callback runs before the mesh and material caches are cleared and the flag
	/// is released.
	/// </summary>
	private IEnumerator DisposeAll2(Action callBack)
	{
		while (dispoing)
		{
			yield return null;
		}

		dispoing = true;
		if (dicAssetBundle != null)
		{
			foreach (var pare in dicAssetBundle)
			{
				DestroyImmediate(pare.Value, true);
			}
			dicAssetBundle.Clear();
			dicAssetBundle = null;
		}

		if (listDisposeWWW != null)
		{
			foreach (WWW2 www2 in listDisposeWWW)
			{
				yield return new WaitforWWW2(www2);
				www2.DisposeAll();
			}
			foreach (WWW2 www2 in listDisposeWWW)
			{
				www2.DisposeAllWWW();
			}
			listDisposeWWW.Clear();
		}
		yield return null;
		if (listWWW != null)
		{
			foreach (WWW2 www2 in listWWW)
			{
				yield return new WaitforWWW2(www2);
				www2.DisposeAll();
			}
			foreach (WWW2 www2 in listWWW)
			{
				www2.DisposeAllWWW();
			}
			listWWW.Clear();
		}
		yield return null;

		if (callBack != null)
		{
			callBack();
		}

		if (dicMaterial != null)
		{
			dicMaterial.Clear();
		}

		if (dicMesh != null)
		{
			dicMesh.Clear();
		}
		dispoing = false;

	}

	private IEnumerator DisposeAllChannel(Action callBack)
	{
		float time = Time.realtimeSinceStartup;
		while (dispoing)
		{
			yield return null;
		}
		dispoing = true;

		// Entries are collected first and removed after the loop, because removing from a list
		// inside its own foreach throws.
		List<WWW2> temp = new List<WWW2>();


		if (listDisposeWWW != null)
		{
			// Only GameObj entries in the dispose list are released here; one frame passes between
			// DisposeAll and DisposeAllWWW.
			foreach (WWW2 www2 in listDisposeWWW)
			{
				if (www2 != null && www2.loadingType == AssetType.GameObj)
				{
					www2.DisposeAll();
				}
			}
			yield return null;
			foreach (WWW2 www2 in listDisposeWWW)
			{
				if (www2 != null && www2.loadingType == AssetType.GameObj)
				{
					www2.DisposeAllWWW();
					temp.Add(www2);
				}
			}
			foreach (WWW2 www2 in temp)
			{
				listDisposeWWW.Remove(www2);
			}
			temp.Clear();
			temp = null;
		}

		if (callBack != null)
		{
			callBack();
		}
		dispoing = false;
	}


	public void DestoryWWWByString(string value, Action callBack = null)
	{
		StartCoroutine(_DestoryWWWByString(value, callBack));
	}
	/// <summary>
	/// Same two-pass release as DisposeAllChannel, but selects dispose-list entries with
	/// IsTargetString.
	/// </summary>
	private IEnumerator _DestoryWWWByString(string value, Action callBack = null)
	{
		float time = Time.realtimeSinceStartup;
		while (dispoing)
		{
			yield return null;
		}
		dispoing = true;

		List<WWW2> temp = new List<WWW2>();


		if (listDisposeWWW != null)
		{
			foreach (WWW2 www2 in listDisposeWWW)
			{
				if (www2 != null && www2.IsTargetString(value))
				{
					www2.DisposeAll();
				}
			}
			yield return null;
			foreach (WWW2 www2 in listDisposeWWW)
			{
				if (www2 != null && www2.IsTargetString(value))
				{
					www2.DisposeAllWWW();
					temp.Add(www2);
				}
			}
			foreach (WWW2 www2 in temp)
			{
				listDisposeWWW.Remove(www2);
			}
			temp.Clear();
			temp = null;
		}

		if (callBack != null)
		{
			callBack();
		}
		dispoing = false;
	}

	public void DestoryWWW(WWW2 www, Action callBack = null)
	{
		StartCoroutine(_DestoryWWW(www, callBack));
	}

	/// <summary>
	/// Releases every entry, active or disposed, whose URL matches the given one, not just the
	/// given instance.
	/// </summary>
	private IEnumerator _DestoryWWW(WWW2 value, Action callBack = null)
	{
		float time = Time.realtimeSinceStartup;
		while (dispoing)
		{
			yield return null;
		}
		dispoing = true;

		List<WWW2> temp = new List<WWW2>();
		if (listDisposeWWW != null)
		{
			foreach (WWW2 www2 in listWWW)
			{
				if (www2 != null && www2.URL == value.URL)
				{
					www2.DisposeAll();
				}
			}
			foreach (WWW2 www2 in listWWW)
			{
				if (www2 != null && www2.URL == value.URL)
				{
					www2.DisposeAllWWW();
					temp.Add(www2);
				}
			}
			foreach (WWW2 www2 in temp)
			{
				listWWW.Remove(www2);
			}
			temp.Clear();
		}

		if (listDisposeWWW != null)
		{
			foreach (WWW2 www2 in listDisposeWWW)
			{
				if (www2 != null && www2.URL == value.URL)
				{
					www2.DisposeAll();
				}
			}
			foreach (WWW2 www2 in listDisposeWWW)
			{
				if (www2 != null && www2.URL == value.URL)
				{
					www2.DisposeAllWWW();
					temp.Add(www2);
				}
			}
			foreach (WWW2 www2 in temp)
			{
				listDisposeWWW.Remove(www2);
			}
			temp.Clear();
			temp = null;
		}

		if (callBack != null)
		{
			callBack();
		}
		// The flag stays set for one more frame after the callback.
		yield return null;
		dispoing = false;
	}

	public void Dispose(WWW2 www)
	{
		StartCoroutine(_Dispose(www));
	}

	/// <summary>
	/// Waits one frame after taking the flag, removes the entry from both lists, then releases it
	/// in two steps a frame apart.
	/// </summary>
	private IEnumerator _Dispose(WWW2 www)
	{
		while (dispoing)
		{
			yield return null;
		}
		dispoing = true;
		yield return null;
		if (listWWW != null && listWWW.Contains(www))
		{
			listWWW.Remove(www);
		}
		if (listDisposeWWW != null && listDisposeWWW.Contains(www))
		{
			listDisposeWWW.Remove(www);
		}
		if (www != null)
		{
			www.DisposeAll();
		}
		yield return null;
		if (www != null)
		{
			www.DisposeAllWWW();
		}
		dispoing = false;
	}

	//---------------------------------------------------------------



}

/// <summary>
/// Yield instruction that ends at once when progress is 0 and otherwise waits until the WWW2
/// reports done.
/// </summary>
public class WaitforWWW2 : CustomYieldInstruction
{
	WWW2 www2;
	public WaitforWWW2(WWW2 www)
	{
		www2 = www;
	}

	public override bool keepWaiting
	{
		get
		{
			if (www2.progress == 0)
			{
				return false;
			}
			return !www2.isDone;
		}
	}

}//-------------------------------------------------------------------
