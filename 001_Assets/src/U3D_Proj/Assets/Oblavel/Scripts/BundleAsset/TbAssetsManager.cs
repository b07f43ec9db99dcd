/*
 * Acts as a single scene-wide manager that forwards public requests to one held design-set scene
 * data object: loading a design set or an empty scene, adding, removing and replacing products,
 * and reading per-channel product lists. It raises static events that product objects listen to
 * for stop, unload, shutdown and reload requests. It keeps a URL-keyed map of loaded asset bundle
 * records and a pool of loading preview objects that it hands to products while they load. It
 * tracks material and texture assignments in two dictionaries until the static load events of the
 * download objects close them out. Saving sets an in-progress flag that only the server upload
 * callback clears.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using com.welvilin;
using HomeBar.UI;
using LitJson;
using SimpleJSON;
using Oblavel.HomeBarNative;
using UnityEngine;
using UnityEngine.Events;
using UnityStandardAssets.CinematicEffects;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;

public delegate void TbProductLoadCompleted(TbProduct_Rep_Obj product_RepObj, bool wasDownloadOnly, bool isLoaded);


/// <summary>
/// Each of these event signatures takes the manager that raised the event as its first argument.
/// </summary>
public delegate void On_AssetsManager_ShutDown_AllProducts(Oblavel.AssetBundleManager.TbAssetsManager whichAssetsManager);
public delegate void On_AssetsManager_StopAllProdsLoading(Oblavel.AssetBundleManager.TbAssetsManager whichAssetsManager);
public delegate void On_AssetsManager_StopAllProds_LoadProcess_AndUnload(Oblavel.AssetBundleManager.TbAssetsManager whichAssetsManager);

public delegate void On_AM_AskAll_ProductRepObj_ReloadData_IfDataNotReady(  Oblavel.AssetBundleManager.TbAssetsManager whichAssetsManager );
/// <summary>
/// loadInChannel and wasDownloadOnly are passed through unchanged from
/// Ask_AllProducts_Re_DownloadAndLoad_IfNotLoaded_InChannel.
/// </summary>
public delegate void On_AM_AskAll_ProductRepObj_Re_DownloadAndLoad_IfNotLoaded( Oblavel.AssetBundleManager.TbAssetsManager whichAssetsManager, int loadInChannel, bool wasDownloadOnly );

public delegate void On_AssetsManager_SaveDesignSetData_PreSave( Oblavel.AssetBundleManager.TbAssetsManager whichAssetsManager );
/// <summary>
/// wasSuccess is computed in onUpload3DSavedData from the request state, the error type and the
/// upload result together.
/// </summary>
public delegate void On_AssetsManager_SaveDesignSetData_Finished( Oblavel.AssetBundleManager.TbAssetsManager whichAssetsManager, bool wasSuccess );

public delegate void On_AssetsManager_loadEmptyScene (Oblavel.AssetBundleManager.TbAssetsManager whichAssetsManager);

namespace Oblavel.AssetBundleManager {
	// Data Structure TbAssetsManager in general
	//	The Data will be as such :
	//	A 3dSet ( = DesignSet_SceneData )
	//		has One EmptyScene and Many Product_RepObj
	//
	// Data Flow
	//	A 3dSet is downloaded, EmptyScene is Loaded
	//	DesignSet_SceneData holds the data, and call different  RepObj to load themselves into scene
	//
	// Operation :
	//	New Product will be added to current DesignSet_SceneData
	//	Product will be replaced
	//	Product will be removed
	//	Product will be updated
	//	Texture can be modified to different ones
	//	Material also can be replaced with different ones
	//	and the design data can saved onto the server
	//
	
	public class TbAssetsManager : SingletonSpawningMonoBehaviour <TbAssetsManager>
	{
		/// <summary>
		/// Becomes true on the first Set_LoadingPreviewObject call and stays true. While it is
		/// false, every preview-pool method returns at once.
		/// </summary>
		private bool _hasLoadingObjSet;
		private UnityEngine.Object _loadingPreviewObject;
		private List<GameObject> _loadingPrevObj_Pool;
		/// <summary>
		/// Keyed by bundle URL. Entries come in through AssetBundleRecords_Add and leave when a
		/// record raises its should-release event.
		/// </summary>
		private Dictionary<string, TbAssetBundleRecord> _loadedAssetBundles;
		
		/// <summary>
		/// Keeps RegisterEvents and UnRegisterEvents from attaching or detaching the static
		/// handlers twice.
		/// </summary>
		private bool _isLocalEventsLoaded;
		
		private TbDesignSet_SceneData_Obj _designSet_SceneData;
	
		// hard coded parent
		private static readonly Transform _productsHolder;
	
		// this action is needed when user try to update the representation ( replace the bundle data etc )
		// say if user has update this representation prodData
		// and the previous requests has not yet being completed, we would have already called to reassign the new abdataObj
		// after receiving the bundle, we know don't know the do user really want to assign this new abdataObj or not
		// if user really want to assign it, we then need to cancel the previous assign action
		private Dictionary< int, TbAssignInfo_Base > _dic_AbDataObjID_to_AssignInfo_CheckIfTheSameAssignAction;
		
		// This is needed so that we can stop an assignment action
		// say that TbMattOrTexRepObj internally download asset bundle, Instantiate it, then request the suppplied ProductRepObj to assign this object
		// at this time , we do not know the result yet ( say client has already move to different page etc )
		// so we ultimately needs to Put, the TbMattOrTexRepObj into a list to stop if needed
		// when time arrive ( either done or fail ), we remove this key from the following list
		private Dictionary< TbMaterial_Or_Texture_Rep_Obj, TbAssignInfo_Base > _dic_MattTexRepObj_to_AssignInfo_Wait4Complete;

		/// <summary>
		/// Set just before the pre-save event in AskToSave_SceneData and cleared in
		/// onUpload3DSavedData. While it is set, further save requests return early.
		/// </summary>
		private bool _saveAndUpload_InProg;

		/// <summary>
		/// Real time of the last clone made by InstantiateObjectDelay. Off the Windows editor, the
		/// next clone waits until 0.1 s have passed since this time.
		/// </summary>
		private float lastCloneTime;

		/// <summary>
		/// Re-entry guards for the two load coroutines. A second request made while one is running
		/// is dropped, not queued.
		/// </summary>
		private bool _IAskToLoad_DesignSet_InProg;
		private bool IAskToLoad_EmptyScene_InProg;

		public IEnumerable<KeyValuePair<GameObject, TbContainer_DataAsset>> dic_EachGO_to_ContainerData_UsedBund;
		
		// Public Variables
		public int P_MaxAsyncProductLoads { get; private set; }

		public TbDesignSet_SceneData_Obj designSet_SceneData
		{
			get
			{
				return _designSet_SceneData;
			}
		}


		/// <summary>
		/// Set as the parent of each newly made preview object. It starts as null and this class
		/// never reassigns it, so those objects sit at the scene root.
		/// </summary>
		private static Transform _loadingObjsParentHolder = null;
        
        /// <summary>
        /// Reuses the first inactive pooled object: it moves that object to pos and rot and
        /// activates it. Only when every pooled object is active does it clone a new one, add it to
        /// the pool and return it. For example, with three pooled objects all active, a fourth is
        /// cloned. It returns null when no preview object has been set.
        /// </summary>
        private GameObject AskFor_LoadingPrevObj( Vector3 pos, Quaternion rot )
		{
			if( !_hasLoadingObjSet || _loadingPreviewObject == null ) return null;
				
			GameObject retObj = null;
			for( int i = 0; i < _loadingPrevObj_Pool.Count; ++i )
			{
				// search in Holder List
				if( _loadingPrevObj_Pool[ i ].activeSelf ) continue;
				
				retObj = _loadingPrevObj_Pool[ i ];
				retObj.transform.position = pos;
				retObj.transform.rotation = rot;
				retObj.SetActive( true );
				
				break;
			}
			
			
			if( retObj != null ) return retObj;
			
			// if still null, then no gameobject to use, lets make one
			retObj = Instantiate( _loadingPreviewObject, pos, rot ) as GameObject;
			retObj.transform.parent = _loadingObjsParentHolder;
			retObj.SetActive( true );
			
			_loadingPrevObj_Pool.Add( retObj );
			
			return retObj;
		}


		/// <summary>
		/// Only the first call takes effect: it stores the object and creates an empty pool. Later
		/// calls are ignored, even when they pass a different object.
		/// </summary>
		public void Set_LoadingPreviewObject( UnityEngine.Object obj )
		{
			if( _hasLoadingObjSet ) return;
			
			_loadingPreviewObject = obj;
			_loadingPrevObj_Pool = new List< GameObject >();
			_hasLoadingObjSet = true;
		}
		
		// static event
		public static event On_AssetsManager_StopAllProdsLoading _on_AssetManager_StopAllLoadProcess;
		/// <summary>
		/// Each of these static events is raised only by the matching method of this class. Each
		/// raise is skipped when nothing is subscribed.
		/// </summary>
		public static event On_AssetsManager_StopAllProds_LoadProcess_AndUnload _on_AssetsManager_StopAllProds_LoadProcess_AndUnload;
		public static event On_AssetsManager_ShutDown_AllProducts _on_AssetsManager_ShutDown_AllProducts;
		public static event On_AM_AskAll_ProductRepObj_ReloadData_IfDataNotReady _on_AM_AskAll_ProductRepObj_ReloadData_IfDataNotReady;
		public static event On_AM_AskAll_ProductRepObj_Re_DownloadAndLoad_IfNotLoaded _on_AM_AskAll_ProductRepObj_Re_DownloadAndLoad_IfNotLoaded;
		
		public static event On_AssetsManager_SaveDesignSetData_PreSave _on_AssetsManager_SaveDesignSetData_PreSave;
		public static event On_AssetsManager_SaveDesignSetData_Finished _on_AssetsManager_SaveDesignSetData_Finished;
		
		public static event On_AssetsManager_loadEmptyScene _on_AssetsManager_loadEmptyScene;
		
		/// <summary>
		/// Handlers are registered before the fields are initialised. The default concurrent
		/// product load limit is 5 until Set_MaxAsyncProductLoads changes it. The limit is read
		/// each time a design set or empty scene is initialised.
		/// </summary>
		protected override void Awake( )
		{
			base.Awake( );

			RegisterEvents( );

			// Loaded AssetBundle
			_loadingPreviewObject = null;
			_hasLoadingObjSet = false;
			P_MaxAsyncProductLoads = 5;
			// Starts a fresh, empty URL-to-record map. Any records held before are dropped from
			// this map.
			AssetBundleRecords_Reset( );
			
			_designSet_SceneData = new TbDesignSet_SceneData_Obj( );
			 _dic_AbDataObjID_to_AssignInfo_CheckIfTheSameAssignAction  = new Dictionary< int, TbAssignInfo_Base >( );
			  _dic_MattTexRepObj_to_AssignInfo_Wait4Complete = new Dictionary< TbMaterial_Or_Texture_Rep_Obj, TbAssignInfo_Base >( );
		  
					
			// clone doesn't need the prefab to init again  粘贴的实例不需要重新加载对应的prefab
			SingletonSpawningMonoBehaviour<ReflectFatory>.Instance.init();

        }

		/// <summary>
		/// Tears down in this order: detach the static handlers, close and null the scene data,
		/// destroy designconvert.Me if present, dispose ReflectFatory, then dispose WWWHelp.
		/// WWWHelp gets a callback that unloads unused assets.
		/// </summary>
		protected override void OnDestroy( )
		{
			base.OnDestroy( );
			UnRegisterEvents( );
			RemoveUnuseData( );

			if( designconvert.Me != null )
			{
				DestroyImmediate( designconvert.Me );
			}
			
			if (SingletonSpawningMonoBehaviour<ReflectFatory>.Instance)
			{
				SingletonSpawningMonoBehaviour<ReflectFatory>.Instance.Dispose();
			}
			
			if(SingletonSpawningMonoBehaviour<WWWHelp>.Instance)
			{
				SingletonSpawningMonoBehaviour<WWWHelp>.Instance.DisposeAll( () => { Resources.UnloadUnusedAssets(); } ); 
			}

        }

		/// <summary>
		/// After this runs, the scene data field is null. The forwarding methods below dereference
		/// it without a check, so they must not be called afterwards.
		/// </summary>
		private void RemoveUnuseData( )
		{
			if( _designSet_SceneData != null )
			{
				_designSet_SceneData.DoGeneralClosing( );
			}
			
			_designSet_SceneData = null;
		}
		
		
		/// <summary>
		/// Subscribes to bundle record release, material/texture load, failure and stop, product
		/// preload, complete, failure and stop, and the server upload result. UnRegisterEvents must
		/// remove exactly the same set.
		/// </summary>
		void RegisterEvents( )
		{
			if( _isLocalEventsLoaded ) return;
			
			TbAssetBundleRecord._on_TbAssetBundleRecord_ShouldRelease += onTbAssetBundleRecordShouldRelease;
			
			TbMaterial_Or_Texture_Rep_Obj._on_TbMat_Or_Tex_Rep_Obj_LoadAsset_Completed += OnTbMatOrTexRepObjLoadAssetCompleted;
			TbMaterial_Or_Texture_Rep_Obj._on_TbMat_Or_Tex_Rep_Obj_PrepareData_Failed += onTbMatOrTexRepObjPrepareDataFailed;
			TbMaterial_Or_Texture_Rep_Obj._on_TbMat_Or_Tex_Rep_Obj_NeedStop_While_LoadInProgress += onTbMatOrTexRepObjNeedStopWhileLoadInProgress;
			
			TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_NeedStop_While_LoadInProgress += onTbProductRepObjNeedStopWhileLoadInProgress;
			TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_Download_Failed += onTbProductRepObjDownloadFailed;
			TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_LoadAsset_PreLoad += onTbProductRepObjLoadAssetPreLoad;
			TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_LoadAsset_Completed += onTbProductRepObjLoadAssetCompleted;
			
			TbServerBridge._OnUpload3DSavedData += onUpload3DSavedData;

			_isLocalEventsLoaded = true;
		}

		void UnRegisterEvents( )
		{
			if( !_isLocalEventsLoaded ) return;

			TbAssetBundleRecord._on_TbAssetBundleRecord_ShouldRelease -= onTbAssetBundleRecordShouldRelease;
			TbMaterial_Or_Texture_Rep_Obj._on_TbMat_Or_Tex_Rep_Obj_LoadAsset_Completed -= OnTbMatOrTexRepObjLoadAssetCompleted;
			TbMaterial_Or_Texture_Rep_Obj._on_TbMat_Or_Tex_Rep_Obj_PrepareData_Failed -= onTbMatOrTexRepObjPrepareDataFailed;
			TbMaterial_Or_Texture_Rep_Obj._on_TbMat_Or_Tex_Rep_Obj_NeedStop_While_LoadInProgress -= onTbMatOrTexRepObjNeedStopWhileLoadInProgress;
			TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_NeedStop_While_LoadInProgress -= onTbProductRepObjNeedStopWhileLoadInProgress;
			TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_Download_Failed -= onTbProductRepObjDownloadFailed;
			TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_LoadAsset_PreLoad -= onTbProductRepObjLoadAssetPreLoad;
			TbProduct_Rep_Obj._on_TbProduct_Rep_Obj_LoadAsset_Completed -= onTbProductRepObjLoadAssetCompleted;

			TbServerBridge._OnUpload3DSavedData -= onUpload3DSavedData;
			
			_isLocalEventsLoaded = false;
		}
		
		#region New Design
		
		public string Get_CurrentDesignWorkId( )
		{
			return _designSet_SceneData.DesignWorkId;
		}
		
		public string Get_CurrentEmptySceneId( )
		{
			return _designSet_SceneData.EmptySceneId;
		}

		public void Set_PreferedLoadSceneMethod( LoadSceneMode loadMode )
		{
			_designSet_SceneData.PreferedLoadSceneMode = loadMode;	
		}
		
		
		/// <summary>
		/// Clamps the limit to the range 1 to TbAbsoluteData.DefaultMaxNumberOfAsyncProductLoads.
		/// For example, 0 or -3 become 1, and a value above the maximum becomes the maximum. The
		/// clamped value applies from the next design set or empty scene load.
		/// </summary>
		public void Set_MaxAsyncProductLoads( int input )
		{
			if( input <= 0 ) input = 1;
			else if( input > TbAbsoluteData.DefaultMaxNumberOfAsyncProductLoads ) input = TbAbsoluteData.DefaultMaxNumberOfAsyncProductLoads;

			P_MaxAsyncProductLoads = input;
		}
		
		/// <summary>
		/// These three methods only raise their static event. What a product does in response is
		/// decided by its subscribed handler.
		/// </summary>
		public void AskToStop_AllProducts_LoadProcess( )
		{
			if( _on_AssetManager_StopAllLoadProcess != null ) _on_AssetManager_StopAllLoadProcess( this );
		}

		public void AskToStop_AllProducts_LoadProcess_Or_Unload( )
		{
			if( _on_AssetsManager_StopAllProds_LoadProcess_AndUnload != null ) _on_AssetsManager_StopAllProds_LoadProcess_AndUnload( this );
		}
		
		public void AskTo_ShutDown_AllProducts( )
		{
			if( _on_AssetsManager_ShutDown_AllProducts != null ) _on_AssetsManager_ShutDown_AllProducts( this );
		}
		
		
		/// <summary>
		/// channel defaults to 0 and is passed straight to the scene data.
		/// </summary>
		public TbTransInfo_InChannel AskToGet_PlayerTransInfo( int channel = 0 )
		{
			return  _designSet_SceneData.DesignSet_Get_PlayerTransInfo( channel );
		}
		
		public void AskTo_DownloadAndLoad_EmptyScene( bool downloadOnly = false )
		{
			_designSet_SceneData.P_EmptySceneObj.Download_And_LoadAsset( downloadOnly );
		}
		
		/// <summary>
		/// Unlike the two methods below, this one also returns when the scene data or its empty
		/// scene object is null. Those two check only P_IsInit.
		/// </summary>
		public void AskToStop_Scene_LoadProcess( )
		{
			if( _designSet_SceneData == null || !_designSet_SceneData.P_IsInit || _designSet_SceneData.P_EmptySceneObj == null ) return;
			
		    _designSet_SceneData.P_EmptySceneObj.Download_And_LoadAsset_MakeStop();
		}

		public void AskToStop_Scene_LoadProcess_Or_Unload( )
		{
			if( !_designSet_SceneData.P_IsInit ) return;
			
			_designSet_SceneData.P_EmptySceneObj.Stop_Download_Or_Unload_Scene();
		}
		
		public void AskTo_ShutDown_Scene( )
		{
			if( !_designSet_SceneData.P_IsInit ) return;
			
			_designSet_SceneData.P_EmptySceneObj.ShutDown_Scene_Completely();
		}	
		
		/// <summary>
		/// Both broadcasts are skipped until the scene data has been initialised.
		/// </summary>
		public void Ask_AllProducts_RepObj_ReloadData_IfDataNotReady( )
		{
			if( !_designSet_SceneData.P_IsInit ) return;

			if( _on_AM_AskAll_ProductRepObj_ReloadData_IfDataNotReady != null ) _on_AM_AskAll_ProductRepObj_ReloadData_IfDataNotReady( this );
		}
		
		public void Ask_AllProducts_Re_DownloadAndLoad_IfNotLoaded_InChannel( int channel, bool wasDownloadOnly = false )
		{
			if( !_designSet_SceneData.P_IsInit ) return;

			if( _on_AM_AskAll_ProductRepObj_Re_DownloadAndLoad_IfNotLoaded != null ) _on_AM_AskAll_ProductRepObj_Re_DownloadAndLoad_IfNotLoaded( this, channel, wasDownloadOnly );
		}
		
		public void Ask_EmptyScene_RepObj_ReloadData_IfDataNotReady( )
		{
			if( !_designSet_SceneData.P_IsInit ) return;

			_designSet_SceneData.P_EmptySceneObj.Reload_RepData( );
		}

		/// <summary>
		/// Loading happens in a coroutine that closes the current scene first and waits a frame. A
		/// call made while an earlier design set load is still running has no effect.
		/// </summary>
		public void AskToLoad_DesignSet( string designWorkId, bool loadSceneOnceReady = false, bool softPrepareProdData = false )
		{
			StartCoroutine( IAskToLoad_DesignSet( designWorkId, loadSceneOnceReady, softPrepareProdData, _productsHolder ) );
		}

		public void AskToLoad_EmptyScene( string emptySceneId, bool loadSceneOnceReady = false )
		{
			StartCoroutine( IAskToLoad_EmptyScene( emptySceneId, loadSceneOnceReady, _productsHolder ) );	
		}

		/// <summary>
		/// Only the empty scene is swapped. Existing product objects stay in the scene data.
		/// </summary>
		public void AskToLoad_NewEmptyScene_KeepExistingProducts( string emptySceneId, bool loadSceneOnceReady = false ) 
		{
			_designSet_SceneData.DesignSet_RemoveOld_RequestNew_EmptyScene( emptySceneId, loadSceneOnceReady );
		}

		public TbProduct_Rep_Obj[] AskTo_CopyThenClear_CurrentProducts( )
		{
			return _designSet_SceneData.DesignSet_CopyThenClear_CurrentProductsList();
		}
		
		/// <summary>
		/// Returns null with a warning when the scene data is not initialised. Otherwise it returns
		/// the new product object created by the scene data.
		/// </summary>
		public TbProduct_Rep_Obj AskToAdd_NewProduct( string productId, int spaceName, int channel, Vector3 worldPos, Vector3 worldRot, bool loadGameObjectWhenDataReady = false )
		{
			if( !_designSet_SceneData.P_IsInit )
			{
				Debug.LogWarning( "3D Scene 没有启动，请启动后，在添加新产品" );
				return null;
			}
			
			// Channels 1, 14 and 17 are folded into channel 0 before the add. For example, a
			// request for channel 14 puts the product in channel 0, while channel 5 passes through
			// unchanged. The overload that takes a data object does no such remapping.
			if( channel == 1 || channel == 14 || channel == 17 )
			{
				channel = 0;
			}

			return _designSet_SceneData.DesignSet_AddNewProduct_ToCurrentScene( productId, spaceName, channel, worldPos, worldRot, loadGameObjectWhenDataReady, _productsHolder );
		}

		public TbProduct_Rep_Obj AskToAdd_NewProduct(TbAssetBundle_Data_Obj abDataObj, int spaceName, int channel, Vector3 worldPos, Vector3 worldRot, bool loadGameObjectWhenDataReady = false)
		{
			if (!_designSet_SceneData.P_IsInit)
			{
				Debug.LogWarning("3D Scene 没有启动，请启动后，在添加新产品");
				return null;
			}

			return _designSet_SceneData.DesignSet_AddNewProduct_ToCurrentScene(abDataObj, spaceName, channel, worldPos, worldRot, loadGameObjectWhenDataReady, _productsHolder);
		}

		public void AskTo_Reconstruct_ChannelToProductsData()
		{
			_designSet_SceneData.Dic_ReConstruct_ChannelToProducts();
		}

		/// <summary>
		/// Stops any scene download first, then clears all design set data. Both load coroutines
		/// call this before initialising new data.
		/// </summary>
		public void AskTo_Close_3DScene( )
		{
			AskToStop_Scene_LoadProcess( );
			_designSet_SceneData.DesignSet_Clear_AllData( );
		}
		
		#region Save Asset
		
		/// <summary>
		/// Requires a logged-in user. Otherwise it shows a short toast and, under the native UI,
		/// asks for the login view. It then removes empty products and loads theme data, logging
		/// any exception from that step instead of throwing.
		/// </summary>
		public void AskToSave_SceneData( TbSaveOption saveOpt, string designSetNewName = null, bool publicNow = false )
		{
			if (!TbServerBridge.Singleton.P_IsUserLogIn)
			{
				TbHomeBarNativeObj.Singleton.TbHomeBarNative_Toast_Short("请登录后在保存");

				if (TbServerBridge.Singleton.P_UsingUIType == AppUIType.NativeUI)
					TbHomeBarNativeObj.Singleton.Tb_U2A_UnityNeedLogInView();
				return;
			}

			UtilToolFunction.RemoveTbProduct_Rep_ObjWhenEmpty();
			try
			{
				if (null != LoadingPanel.Me)
				{
					LoadingPanel.Me.LoadIntelliThemeData();
				}
			}
			catch (Exception ex)
			{
				Debug.LogErrorFormat("LoadIntelliThemeData function throw exception,what:{0}",ex.Message);
			}
			// This guard sits after the cleanup steps above, so those steps still run when a save
			// is already in progress.
			if( _saveAndUpload_InProg ) return;
			
			// Saving needs initialised data, an empty scene object whose scene is loaded, and a
			// non-null main asset. Missing any of these logs a warning and returns without setting
			// the flag.
			if( !_designSet_SceneData.P_IsInit || _designSet_SceneData.P_EmptySceneObj == null || !_designSet_SceneData.P_EmptySceneObj.Pb_IsSceneLoaded || _designSet_SceneData.P_EmptySceneObj.P_MainAssetObject == null  )
			{
				Debug.LogWarning( "AssetsManager::DesignSet Scene Data is not ready to save yet" );
				return;
			}		
			
			// spread the event first so other objects can clean up data if need to
			_saveAndUpload_InProg = true;
			
			// Because the flag is already set, a save request made from a pre-save handler returns
			// at the guard above.
			if( _on_AssetsManager_SaveDesignSetData_PreSave != null )
			{
				_on_AssetsManager_SaveDesignSetData_PreSave( this );
			}
			
			// The JSON is built after the pre-save event and then sent as the AppSaveEmptyScene
			// global event when that event object exists.
			JSONClass aWrapJson = MakeRequest_Push_SaveDesignSetData( saveOpt, designSetNewName, publicNow );
			
			if( TSingletonX< UtilGlobalEvent >.Me != null )
				TSingletonX< UtilGlobalEvent >.Me.TriggerEvent( UtilGlobalEvent.EventType.AppSaveEmptyScene, aWrapJson );
		}

		#endregion
		
		/// <summary>
		/// The return value is the scene data's load result for that channel.
		/// forceToReloadInSameChannel defaults to false.
		/// </summary>
		public bool AskTo_DownloadAndLoad_Products_InChannel( int channel, bool downloadOnly, bool forceToReloadInSameChannel = false )
		{
			var temp =  _designSet_SceneData.DicGet_ChannelToAllProds_GetProductCount_InChannel( channel );
			
			return _designSet_SceneData.DesignSet_Load_AllProducts_InChannel( channel, downloadOnly, forceToReloadInSameChannel );
		}
		
        /// <summary>
        /// This one-argument overload loads nothing. It only reports whether the channel holds any
        /// product; for example, a count of 0 gives false.
        /// </summary>
        public bool AskTo_DownloadAndLoad_Products_InChannel(int channel)
        {
	        int _count = _designSet_SceneData.DicGet_ChannelToAllProds_GetProductCount_InChannel(channel);
			
	        return _count > 0;
        }
		
        public int AskToGet_ProductCounts_InChannl(int channel)
        {
	        var temp = _designSet_SceneData.DicGet_ChannelToAllProds_GetProductCount_InChannel(channel);
			
	        return temp;
        }
		
		
        /// <summary>
        /// Returns null when the scene data is null. Otherwise it returns the scene data's list for
        /// the channel unchanged.
        /// </summary>
        public List<TbProduct_Rep_Obj> AskToGet_ProductLists_InChannl(int channel)
        {
	        Debug.LogError("设计数据"+_designSet_SceneData);

	        if (_designSet_SceneData != null)
	        {
		        var item = _designSet_SceneData.DicGet_ChannelToAllProds_GetProductList_InChannel(channel);
		        Debug.LogError("返回设计数据"+item);

		        return item;
	        }

	        return null;

        }

		/// <summary>
		/// Returns false without touching the scene data until it has been initialised.
		/// </summary>
		public bool AskToRemove_Product( TbProduct_Rep_Obj product )
		{
			if( !_designSet_SceneData.P_IsInit ) return false;
			
			return _designSet_SceneData.DesignSet_Remove_ProductRepObj( product );
		}
		
		public void AskToRemove_AllProduct()
		{
			if( !_designSet_SceneData.P_IsInit ) return;
		
			_designSet_SceneData.DesignSet_Remove_All_ProductRepObj( );
		}
				
		public void AskToRemoveGameObjectProduct()
		{
			if (!_designSet_SceneData.P_IsInit) return;

			_designSet_SceneData.DesignSet_Remove_GameObject_ProductRepObj( );
		}

		public void AskToRemove_ChannelProduct(int channel)
		{
			if (!_designSet_SceneData.P_IsInit) return;

			_designSet_SceneData.DesignSet_Remove_InChannel_ProductRepObj(channel);
		}
		
		/// <summary>
		/// Needs both initialisation and ready scene data; otherwise it returns false without
		/// trying.
		/// </summary>
		public bool AskToReplace_ProductWithNewProduct( TbProduct_Rep_Obj oldProd, TbProduct_Rep_Obj newProd )
		{
			if( !_designSet_SceneData.P_IsInit || !_designSet_SceneData.P_IsSceneDataReady ) return false;
			
			return _designSet_SceneData.DesignSet_Replace_Product( oldProd, newProd );
		}

		public int AskToGet_ProductsCount( )
		{
			return _designSet_SceneData.P_ProductCounts;
		}

		public List< TbProduct_Rep_Obj > AskToGet_AllProductsLists( )
		{
			return _designSet_SceneData.All_Products_RepObjs( );
		}
		
		public Dictionary< int, List< TbProduct_Rep_Obj > >  AskToGet_AllChannelProductsDictionary( )
		{
			return _designSet_SceneData.Get_channelToAllProds( );
		}
		
		public void AskTo_HideOrShow_AllProductsGameObject( bool isShow )
		{
			_designSet_SceneData.DesignSet_HideAllProducts_IfPossible( isShow );
		}
		
		public string AskToGet_LocalId_FromProductRep( TbProduct_Rep_Obj prodRepObj )
		{
			return _designSet_SceneData.DicGetLocalId_Prods_To_LocalId( prodRepObj );
		}
		
		// -- may be called by scene editor
		public TbProduct_Rep_Obj AskToTry_GetProductsRepObj( GameObject gameObjRoot )
		{
			return _designSet_SceneData.DesignSet_TryGet_ProductRepObj( gameObjRoot );
		}
		
		/// <summary>
		/// Resolves the root game object to its product first. When no product matches, that null
		/// result is passed on to the scene data.
		/// </summary>
		public bool Ask_IfProduct_HasChangable_MaterialOrTexture( GameObject productGameObjRoot  )
		{
			return _designSet_SceneData.DesignSet_If_RepObj_HasChangable_MaterialOrTexture( AskToTry_GetProductsRepObj( productGameObjRoot )  );
		}
		
		/// <summary>
		/// True only when the data is initialised and the product is non-null and has dependent
		/// objects.
		/// </summary>
		public bool Ask_IfProduct_HasChangable_MaterialOrTexture( TbProduct_Rep_Obj productRepObj )
		{
			return HasChangable_MaterialOrTexture( productRepObj );
		}
				
		public TbAssetBundle_Depend_Targets_Group[] AskToTry_GetDependTargetGroup_For_Product( GameObject productGameObjRoot )
		{
			return _designSet_SceneData.DesignSet_TryGet_DepTargetsGrp( AskToTry_GetProductsRepObj( productGameObjRoot ) );
		}
		
		public TbAssetBundle_Data_Obj_Group AskToTry_GetDependBundle_ForTarget_InProduct( TbProduct_Rep_Obj product, TbAssetBundle_Depend_Targets_Group targetGroup )
		{
			return TryGet_ABDataObjGrp_For_TargetGrp( product, targetGroup );
		}
		
		// -- may be called by scene editor
		public void AskToAssign_MaterialOrTexture_ToDependTargetsGroup( TbProduct_Rep_Obj repObj_Prod, TbAssetBundle_Depend_Targets_Group whichTargetGrp, TbAssetBundle_Data_Obj whichDataObj )
		{
			// Only material and texture data objects can be assigned. Any other type is logged and
			// ignored.
			if( whichDataObj.P_Obj_Type != AssetType.MaterialObj && whichDataObj.P_Obj_Type != AssetType.Texture2DObj )
			{
				Debug.Log( whichDataObj + " Is Neither Material Or Texture" );
				return;
			}
			
			// int.Parse throws a FormatException when P_ID is not a decimal integer. Every later
			// lookup in the pending dictionary uses this parsed id.
			int whichDataObjId = int.Parse( whichDataObj.P_ID ); 
			
			// A second request for the same data object and the same target group, made while the
			// first is still pending, returns here. The same data object on a different group goes
			// on and overwrites the pending entry.
			if( _dic_AbDataObjID_to_AssignInfo_CheckIfTheSameAssignAction.ContainsKey( whichDataObjId ) )
			{
				TbAssignInfo_Target_Grp tarGrpAssignInfo = _dic_AbDataObjID_to_AssignInfo_CheckIfTheSameAssignAction[ whichDataObjId ] as TbAssignInfo_Target_Grp;
				
				if( tarGrpAssignInfo != null && tarGrpAssignInfo.P_ToWhich_TargetGrp == whichTargetGrp )
				{
					Debug.Log( "Assign Action Is Already in waiting queue, no need to start anew at this time" );
					return;
				}
			}
						
			
			// The product's main game object must already be loaded, and the target group must be
			// one of its currently used groups; otherwise the request is skipped.
			if( !repObj_Prod.Pb_IsMainGameObjectLoaded )
			{
				Debug.Log( "Target Rep Obj is Not loaded, skipping matt or tex assign....." );
				return;
			}
			
			
			if( repObj_Prod.DicIsNull_TargetGrp_to_AbDataObj_CurUsedBunds() )
			{
				Debug.Log( "Contain No Dependancy Obj, skipping matt or tex assign....." );
				return;
			}
			
			// check if this target grp exist in the current possible target
			if( !repObj_Prod.DicContain_TargetGrp_to_AbDataObj_CurUsedBunds( whichTargetGrp ) )
			{
				Debug.Log( "The Supplied Target Grp is not in this Product Rep Obj, skipping matt or tex assign....." );
				return;
			} 
			
			// The pending record is stored before the product's used-bundle map is swapped. The
			// old data object for the group is removed and the new one added, so the map already
			// names the new asset while it is still downloading.
			TbAssignInfo_Target_Grp assignObj  = new TbAssignInfo_Target_Grp( repObj_Prod, whichTargetGrp, whichDataObj );
			if( _dic_AbDataObjID_to_AssignInfo_CheckIfTheSameAssignAction.ContainsKey( whichDataObjId ) )
			{
				_dic_AbDataObjID_to_AssignInfo_CheckIfTheSameAssignAction[ whichDataObjId ] = assignObj;
			}
			else
			{
				_dic_AbDataObjID_to_AssignInfo_CheckIfTheSameAssignAction.Add( whichDataObjId, assignObj );
			}
			
			// remove the old abData
			repObj_Prod.DicRemove_TargetGrp_to_AbDataObj_CurUsedBunds( whichTargetGrp );
			
			// Replace New abData
			repObj_Prod.DicAdd_TargetGrp_to_AbDataObj_CurUsedBunds( whichTargetGrp, whichDataObj );
			
			// The new download object carries assignObj, and the wait dictionary maps it to the
			// same object. The load handlers below apply the asset only while the two still match.
			TbMaterial_Or_Texture_Rep_Obj mtObj = new TbMaterial_Or_Texture_Rep_Obj( whichDataObj, isDownloadOnlyFromInit:true, assignInfo: assignObj );
			_dic_MattTexRepObj_to_AssignInfo_Wait4Complete.Add( mtObj, assignObj );
		}
		
		
		
		/// <summary>
		/// Returns null when the data is not initialised or repObj is null. Otherwise it returns
		/// that object's dependent target groups.
		/// </summary>
		public TbAssetBundle_Depend_Targets_Group[] AskToTry_GetDependTargetGroup( Tb_Rep_Base repObj )
		{
			if( !_designSet_SceneData.P_IsInit ) return null;
			
			return repObj == null ? null : repObj.AllDependTargetsGroups;
		}
		

		public string[] AskToGet_ActualUsed_ABCatID_InThisEmptyScene()
		{
			return _designSet_SceneData.P_EmptySceneObj.P_ParentABCatIds_ActualUsed;
		}
		
		/// <summary>
		/// Returns the empty scene object only when the data is both initialised and ready;
		/// otherwise null.
		/// </summary>
		public TbEmptyScene_Rep_Obj AskToTry_GetCurrent_EmptyScene_Rep_Obj( )
		{
			if( !_designSet_SceneData.P_IsInit || !_designSet_SceneData.P_IsSceneDataReady ) return null;
			
			return _designSet_SceneData.P_EmptySceneObj;
		}
		
		public bool Ask_IfEmptyScene_Element_HasChangable_MaterialOrTexture( )
		{
			if( !_designSet_SceneData.P_IsInit || !_designSet_SceneData.P_IsSceneDataReady ) return false;
			
			return _designSet_SceneData.P_EmptySceneObj.Pb_HasDependObjs;
		}
		
		public TbAssetBundle_Depend_Target AskToTry_GetDependTarget_For_SceneElement( GameObject sceneElementGameObj )
		{
			return GetDependTargetGroup_For_SceneElement( sceneElementGameObj );
		}

		public void AskTo_Log_IfSceneElementUsesBund(GameObject obj)
		{
			TbEmptyScene_Rep_Obj _obj = AskToTry_GetCurrent_EmptyScene_Rep_Obj();

			if (_obj == null) return;
			
			if (_obj.DicContain_EachGO_to_ContainerData_UsedBund(obj))
			{
				UnityEngine.Debug.LogErrorFormat("go:{0}","contain_object");
			}
		}

		/// <summary>
		/// Turns the target name into an integer id and rejects ids of 0 or below. It then compares
		/// the decimal text of the id with catRootParentId. For example, id 123 matches "123" but
		/// not "0123".
		/// </summary>
		public bool Ask_If_AB_CanbeUsed_With_TheTarget( string catRootParentId, TbAssetBundle_Depend_Target target )
		{
			int targetCatId = TbAmConstantData.Tb_GetIntIdFromTargetNameString( target.P_Target_Name );
			
			if( targetCatId <= 0 ) return false;
			
			var intString = targetCatId.ToString();

			return string.Equals( catRootParentId, intString ); 
		}

		public TbAssetBundle_Data_Obj_Group AskToTry_GetDependBundle_ForTarget_InScene( TbAssetBundle_Depend_Target target )
		{
			return TryGet_ABDataObjGrp_For_EmptyScene( target );
		}

		/// <summary>
		/// Scene counterpart of the group assignment above. It targets one element and uses a
		/// per-target assign record. It checks that the scene, not a product game object, is
		/// loaded.
		/// </summary>
		public void AskToAssign_MaterialOrTexture_ToDependTarget( TbEmptyScene_Rep_Obj repObj_Scene, TbAssetBundle_Depend_Target whichTarget, TbAssetBundle_Data_Obj whichDataObj )
		{
			if( whichDataObj.P_Obj_Type != AssetType.MaterialObj && whichDataObj.P_Obj_Type != AssetType.Texture2DObj )
			{
				Debug.Log( "You Are Trying To Assign Matt Or Tex To Empty Scene Target, But [" + whichDataObj + "] Is Neither Material Or Texture" );
				return;
			}
			
			// The same parsing rule applies: a non-numeric P_ID throws before any state is
			// touched.
			int whichDataObjId = int.Parse( whichDataObj.P_ID ); 

			if( _dic_AbDataObjID_to_AssignInfo_CheckIfTheSameAssignAction.ContainsKey( whichDataObjId ) )
			{
				TbAssignInfo_Target_Each tarEachAssignInfo = _dic_AbDataObjID_to_AssignInfo_CheckIfTheSameAssignAction[ whichDataObjId ] as TbAssignInfo_Target_Each;
				
				if( tarEachAssignInfo != null && tarEachAssignInfo.P_ToWhich_Target == whichTarget )
				{
					Debug.Log( "Assign Action Is Already in waiting queue, no need to start anew at this time" );
					return;
				}
			}
						
			
			if( !repObj_Scene.Pb_IsSceneLoaded )
			{
				Debug.Log( "Target Rep Obj is Not loaded, skipping matt or tex assign....." );
				return;
			}
			
			
			if( repObj_Scene.DicIsNull_EachTarget_to_AbDataObj_CurUsedBunds() )
			{
				Debug.Log( "Contain No Dependancy Obj, skipping matt or tex assign....." );
				return;
			}
			
			// check if this target exist in the current possible target
			if( !repObj_Scene.DicContain_EachTarget_to_AbDataObj_CurUsedBunds( whichTarget ) )
			{
				Debug.Log( "The Supplied Target is not in this Empty Scene Rep Obj, skipping matt or tex assign....." );
				return;
			} 

			// Order matches the product version: record the pending action, swap the used data
			// object for the target, then create the tracked download object.
			TbAssignInfo_Target_Each assignInfo = new TbAssignInfo_Target_Each( repObj_Scene, whichTarget, whichDataObj );
			
			if( _dic_AbDataObjID_to_AssignInfo_CheckIfTheSameAssignAction.ContainsKey( whichDataObjId ) )
			{
				// Rapid Pressing
				_dic_AbDataObjID_to_AssignInfo_CheckIfTheSameAssignAction[ whichDataObjId ] = assignInfo;
			}
			else
			{
				_dic_AbDataObjID_to_AssignInfo_CheckIfTheSameAssignAction.Add( whichDataObjId, assignInfo );
			}
			
			// remove the old abData
			repObj_Scene.DicRemove_EachTarget_to_AbDataObj_CurUsedBunds( whichTarget );
			
			// Replace New abData
			repObj_Scene.DicAdd_EachTarget_to_AbDataObj_CurUsedBunds( whichTarget, whichDataObj );
			
			TbMaterial_Or_Texture_Rep_Obj mtObj = new TbMaterial_Or_Texture_Rep_Obj( whichDataObj, isDownloadOnlyFromInit:true, assignInfo: assignInfo );
			_dic_MattTexRepObj_to_AssignInfo_Wait4Complete.Add( mtObj, assignInfo );
		}
		
		/// <summary>
		/// Both tiling/offset setters delegate to TbAmConstantData. The first sets the value
		/// outright, the second applies it as a delta.
		/// </summary>
		public void AskTo_Mod_Texture_TileOrOffset_For_Target( MeshRenderer mr, TbAssetBundle_Depend_Target whichTarget, TbModTexOption option, Vector2 setWhatValue )
		{
			TbAmConstantData.TransformSetMattTexTO( mr, whichTarget, option, setWhatValue ); 
		}

		public void AskTo_Mod_Texture_TileOrOffset_For_Target_Delta( MeshRenderer mr, TbAssetBundle_Depend_Target whichTarget, TbModTexOption option, Vector2 deltaVal )
		{
			TbAmConstantData.TransformSetMattTexTO_Delta( mr, whichTarget, option, deltaVal )  ; 
		}
		
		public Vector2 AskToGet_Texture_TileOrOffset( MeshRenderer mr, TbModTexOption option )
		{
			return TbAmConstantData.TransformGetMattTex_OffsetOrScale_Vector( mr, option );
		}
		
		#endregion
		
	
		#region Assets Record Management
		
		/// <summary>
		/// Returns null for an unknown URL instead of throwing.
		/// </summary>
		public TbAssetBundleRecord AssetBundleRecords_Get( string url )
		{
			return !_loadedAssetBundles.ContainsKey( url ) ? null : _loadedAssetBundles[ url ];
		}

		/// <summary>
		/// The first record stored for a URL wins. Later adds for the same URL are ignored, and the
		/// ref argument is not reassigned.
		/// </summary>
		public void AssetBundleRecords_Add( string url, ref TbAssetBundleRecord assBundRecord )
		{
			if( _loadedAssetBundles.ContainsKey( url ) ) return;
			
			_loadedAssetBundles.Add( url, assBundRecord );
		}

		public bool AssetBundleRecords_IsContained( string url )
		{
			return _loadedAssetBundles.ContainsKey( url );
		}

		public void AssetBundleRecords_Reset( )
		{
			_loadedAssetBundles = new Dictionary< string, TbAssetBundleRecord >( );
		}
		
		#endregion
		
		/// <summary>
		/// Destroys after TbAmConstantData.DelayDestroyTime. The Quick version below uses Unity's
		/// default end-of-frame destroy. Both ignore null.
		/// </summary>
		public void AskToDestroyObj( UnityEngine.Object obj )
		{
			if( obj == null ) return;
			
			Destroy( obj, TbAmConstantData.DelayDestroyTime );
		}
		
		public void AskToDestroyObjQuick( UnityEngine.Object obj )
		{
			if( obj == null ) return;
			
			Destroy( obj );
		}
		
		/// <summary>
		/// A null object returns at once and the callback is never called. Otherwise the clone
		/// happens in a coroutine, no earlier than the next frame.
		/// </summary>
		public void InstantiateObject( UnityEngine.Object obj, Vector3 pos, Quaternion rot, Vector3 scal, System.Action< GameObject > callBackAction  )
		{
			if( obj == null ) return;
			
			StartCoroutine( InstantiateObjectDelay( obj, pos, rot, scal, callBackAction  ) );
		}
		
		/// <summary>
		/// Waits one frame. Outside the Windows editor it also waits until 0.1 s of real time have
		/// passed since the last clone. For example, a clone at 10.00 s makes a request at 10.03 s
		/// wait until 10.10 s. The time is updated after the callback runs.
		/// </summary>
		IEnumerator InstantiateObjectDelay( UnityEngine.Object obj, Vector3 pos, Quaternion rot, Vector3 scal, System.Action< GameObject > callBackAction  )
		{
			yield return null ;
				
			if( Application.platform == RuntimePlatform.WindowsEditor )
			{
				// no delay
			}
			else
			{
				while( ( Time.realtimeSinceStartup - lastCloneTime )  < .1f )
				{
					yield return null;
				}
			}
			
			// A position with any NaN part is reset to zero. A ray cast 2.5 units down from the
			// main camera against the Floor layer then places the object at the floor renderer's
			// bounds centre plus the onFloorHigh offset. An alert is raised whether or not the ray
			// hits.
			if( float.IsNaN( pos.x ) || float.IsNaN( pos.y ) || float.IsNaN( pos.z ) )
			{
				pos = Vector3.zero;
				RaycastHit hit;
				if( Physics.Raycast( new Ray( Util.MainCameraObj.transform.position, Vector3.down ), out hit, 2.5f, ( 1 << LayerMask.NameToLayer( "Floor" ) ) ) )
				{
					MeshRenderer meshRender = hit.collider.gameObject.GetComponent< MeshRenderer >();

					if (null != meshRender)
					{
						pos = meshRender.bounds.center + TSingleton< UtilParam >.Me.onFloorHigh;
					}
				}
			    if (TSingletonX<UtilGlobalEvent>.Me != null)
			   		TSingletonX<UtilGlobalEvent>.Me.TriggerEvent(UtilGlobalEvent.EventType.AlertShow,string.Format("有些家具摆放位置NaN,请从新调整位置,再点保存"));
			}

			// When obj is not a GameObject the cast gives null. The scale step is skipped, but the
			// callback still receives that null.
			GameObject retObj = Instantiate( obj, pos, rot ) as GameObject;
			
			if( retObj != null )
			{
				retObj.transform.localScale = scal;
			}
			
			if( callBackAction != null )
			{
				callBackAction( retObj );	
			}

			lastCloneTime  = Time.realtimeSinceStartup;
			
			UnityThreadHelper.Dispatcher.Dispatch( () => {} );
		}		

		#region Load Asset
		

		/// <summary>
		/// Closes the current scene and waits one frame before initialising with the new id. The
		/// guard flag is cleared as soon as the init call returns.
		/// </summary>
		IEnumerator IAskToLoad_DesignSet( string designWorkId, bool loadSceneOnceReady = false, bool softPrepareProdData = false, Transform productsParent = null )
		{
			if( _IAskToLoad_DesignSet_InProg ) yield break;
			_IAskToLoad_DesignSet_InProg = true;
			
			AskTo_Close_3DScene( );
			yield return null;
			
			_designSet_SceneData.InitWith_DesignSetData( designWorkId, loadSceneOnceReady, P_MaxAsyncProductLoads, softPrepareProdData, productsParent ); 
			
			_IAskToLoad_DesignSet_InProg = false;
		}

		/// <summary>
		/// Same sequence as the design set loader, but it initialises from an empty scene id. Its
		/// argument order puts the load limit before loadSceneOnceReady.
		/// </summary>
		IEnumerator IAskToLoad_EmptyScene( string emptySceneId, bool loadSceneOnceReady = false, Transform productsParent = null )
		{
			if( IAskToLoad_EmptyScene_InProg  ) yield break;
			IAskToLoad_EmptyScene_InProg = true;
			
			AskTo_Close_3DScene( );
			yield return null;
			
			_designSet_SceneData.InitWith_EmptyScene( emptySceneId, P_MaxAsyncProductLoads, loadSceneOnceReady, productsParent );
			IAskToLoad_EmptyScene_InProg = false;
		}

		#endregion

		/// <summary>
		/// False when the data is not initialised, when repObj is null, or when it has no dependent
		/// objects.
		/// </summary>
		bool HasChangable_MaterialOrTexture( Tb_Rep_Base repObj  )
		{
			if( !_designSet_SceneData.P_IsInit ) return false;
			
			return repObj != null && repObj.Pb_HasDependObjs;
		}
		
		// Empty Scene && Product Controlling
		TbAssetBundle_Data_Obj_Group TryGet_ABDataObjGrp_For_TargetGrp(Tb_Rep_Base repObj, TbAssetBundle_Depend_Targets_Group targetGroupObj)
		{
			// Returns null at the first missing step: no object, an empty or null group map, or a
			// group absent from the map.
			if( repObj == null ) return null;
			if( repObj.TargetGrp_To_ABDataGroupObj == null || repObj.TargetGrp_To_ABDataGroupObj.Count < 1 ) return null;
			if( repObj.TargetGrp_To_ABDataGroupObj.ContainsKey( targetGroupObj ) == false ) return null;
			return repObj.TargetGrp_To_ABDataGroupObj[ targetGroupObj ];
		}

		/// <summary>
		/// Maps the target to its group through the empty scene's dictionaries, then the group to
		/// its data group. Any miss gives null.
		/// </summary>
		TbAssetBundle_Data_Obj_Group TryGet_ABDataObjGrp_For_EmptyScene( TbAssetBundle_Depend_Target target )
		{
			TbEmptyScene_Rep_Obj repObj = AskToTry_GetCurrent_EmptyScene_Rep_Obj();
			
			if( repObj == null ) return null;

			// also we need to double check that the empty scene is containing this target		
			if( repObj.DicIsNull_EachTarget_to_TargetGroup() ) return null;
			
			if( !repObj.DicContain_EachTarget_to_TargetGroup( target ) ) return null;
			
			TbAssetBundle_Depend_Targets_Group targetGrp = repObj.DicGet_EachTarget_to_TargetGroup( target );
	
			return TryGet_ABDataObjGrp_For_TargetGrp( repObj, targetGrp );
		}
		
		/// <summary>
		/// Returns the dependent target recorded in the element's container data, not a group. It
		/// returns null when there is no ready empty scene or the element is not listed.
		/// </summary>
		TbAssetBundle_Depend_Target GetDependTargetGroup_For_SceneElement( GameObject go )
		{
			TbEmptyScene_Rep_Obj repObj = AskToTry_GetCurrent_EmptyScene_Rep_Obj();
			
			// no empty scene, no scene element
			if( repObj == null ) return null;
				
			if( repObj.DicIsNull_EachGO_to_ContainerData_UsedBund( ) ) return null;
			
			// also if current scene doesn't contain this element, then it is not its scene element
			if( !repObj.DicContain_EachGO_to_ContainerData_UsedBund( go ) ) return null;

			return repObj.DicGet_EachGO_to_ContainerData_UsedBund( go ).P_TargetObj;
		}
		
		#region Save Call Back

		/// <summary>
		/// SaveNew and any unlisted option send method "add"; OverrideCurrent sends "edit". The
		/// JSON body itself comes from the scene data, and is_public "1" is added only when
		/// publicNow is set.
		/// </summary>
		JSONClass MakeRequest_Push_SaveDesignSetData( TbSaveOption saveOpt, string designSetNewName = null, bool publicNow = false )
		{
			// fetch the design set id
			string wrapParam = null;
			string projectId = null;
			
			switch( saveOpt )
			{
				
			case TbSaveOption.SaveNew :
				{
					wrapParam = "add";
					projectId = _designSet_SceneData.EmptySceneId; // as new
					break;
				}
				
			case TbSaveOption.OverrideCurrent :
				{
					wrapParam = "edit";
					projectId = _designSet_SceneData.DesignWorkId;
					break;
				}
				
			default:
				{
					wrapParam = "add";			
					projectId = _designSet_SceneData.EmptySceneId;
					break;
				}
			}
			
			JSONClass aWrapJson = _designSet_SceneData.DesignSet_Push_SavedDataJson( designSetNewName );
			aWrapJson.Add( "method", new JSONData( wrapParam ) );
			
			if( publicNow )
			{
				aWrapJson.Add( "is_public", new JSONData( "1" ) );
			}
			
			return aWrapJson;
		}
		
		/// <summary>
		/// Drops the record's URL entry when the record reports release. URLs not in the map are
		/// ignored.
		/// </summary>
		void onTbAssetBundleRecordShouldRelease( TbAssetBundleRecord whichAbRecord )
		{
			if( !_loadedAssetBundles.ContainsKey( whichAbRecord.P_URL ) ) 
			{
				return;
			}	
			
			_loadedAssetBundles.Remove( whichAbRecord.P_URL );
		}
		// <summary>
		// Assign Asset To Empty Scene or Product, via setting renderer.sharedMaterial and Texture
		// </summary>
		void CheckAssignToReceiver_WhenLoaded(TbAssignInfo_Base assignInfo, bool isAssetLoaded, UnityEngine.Object mainAssignAsset )
		{
			// An asset that failed to load is not applied. Group records and per-target records
			// are told apart by casting.
			if( !isAssetLoaded )
			{
				Debug.Log( "TbMattOrTexRepObj id:[" + assignInfo.P_AssignedBundleData.P_ID + "] is not loaded When Done, Skipping Applying........" );
				return;
			}
			
			if( assignInfo == null ) return;
			
			// Group path: the asset is applied to every transform that the product maps to the
			// target group. The data object's type chooses between the material setter and the
			// texture setter.
			TbAssignInfo_Target_Grp targetGrpObj = assignInfo as TbAssignInfo_Target_Grp;
			
            if (targetGrpObj != null)
            {
				TbProduct_Rep_Obj prodRep = targetGrpObj.P_ToWhich_RepObj as TbProduct_Rep_Obj;
				Transform[] _results = prodRep.DicGet_TargetGrp_to_allGo( targetGrpObj.P_ToWhich_TargetGrp );

				if( targetGrpObj.P_AssignedBundleData.P_Obj_Type == AssetType.MaterialObj )
				{
					for( int i = 0; i < _results.Length; ++i )
					{
						TbAmConstantData.TransformSetMaterial( _results[ i ], mainAssignAsset as Material );	
					}
				}
				else if( targetGrpObj.P_AssignedBundleData.P_Obj_Type == AssetType.Texture2DObj )
				{
					for( int i = 0; i < _results.Length; ++i )
					{
						TbAmConstantData.TransformSetTexture(_results[i], mainAssignAsset as Texture2D);
					}
				}
				
				return;	
			}
			
			// Per-target path: one scene transform is changed, and TransformSetMattTexTO then
			// reapplies the target's tiling and offset on the returned renderer. A record of
			// neither kind logs an error.
			TbAssignInfo_Target_Each targetEachObj = assignInfo as TbAssignInfo_Target_Each;
			
			if (targetEachObj != null)
            {
                TbEmptyScene_Rep_Obj prodRep = targetEachObj.P_ToWhich_RepObj as TbEmptyScene_Rep_Obj;
				Transform _result = prodRep.DicGet_EachTarget_to_Transform( targetEachObj.P_ToWhich_Target );
				
				if( targetEachObj.P_AssignedBundleData.P_Obj_Type == AssetType.MaterialObj )
				{
					MeshRenderer mr = TbAmConstantData.TransformSetMaterial( _result, mainAssignAsset as Material );	
					TbAmConstantData.TransformSetMattTexTO(mr, targetEachObj.P_ToWhich_Target );
				}
				else if( targetEachObj.P_AssignedBundleData.P_Obj_Type == AssetType.Texture2DObj )
				{
					MeshRenderer mr = TbAmConstantData.TransformSetTexture( _result, mainAssignAsset as Texture2D );
					TbAmConstantData.TransformSetMattTexTO(mr, targetEachObj.P_ToWhich_Target );
				}
			}
			else
			{
				Debug.LogError("加载墙纸有错误！");
			}
        }
		
		/// <summary>
		/// Ignores objects that carry no assign record, are not being waited on, or whose record no
		/// longer matches. After applying, it removes both dictionary entries so the same data
		/// object can be requested again.
		/// </summary>
		void OnTbMatOrTexRepObjLoadAssetCompleted( TbMaterial_Or_Texture_Rep_Obj whichObj, bool wasDownloadOnly, bool isLoaded  )
		{
			if( whichObj.AssignInfo == null ) return;
			
			if( !_dic_MattTexRepObj_to_AssignInfo_Wait4Complete.ContainsKey( whichObj ) ) return;
			
			TbAssignInfo_Base assignInfoObj = _dic_MattTexRepObj_to_AssignInfo_Wait4Complete[ whichObj ];
				
			if( whichObj.AssignInfo != assignInfoObj ) 
			{
				return;
			}

			// Assign
			
			CheckAssignToReceiver_WhenLoaded( assignInfoObj, isLoaded, whichObj.P_MainAsset );
				
			_dic_MattTexRepObj_to_AssignInfo_Wait4Complete.Remove( whichObj );
			
			// -- check the id in action queue and remove if possible that's the case
			int whichDataObjId = int.Parse( whichObj.P_ID ); 
			if( _dic_AbDataObjID_to_AssignInfo_CheckIfTheSameAssignAction.ContainsKey( whichDataObjId ) )
			{
				_dic_AbDataObjID_to_AssignInfo_CheckIfTheSameAssignAction.Remove( whichDataObjId );
			}			
		}
		
		
		/// <summary>
		/// Same checks and cleanup as the completion handler, but nothing is applied. The failure
		/// handler below does the same.
		/// </summary>
		void onTbMatOrTexRepObjNeedStopWhileLoadInProgress( TbMaterial_Or_Texture_Rep_Obj whichObj  )
		{
			if( whichObj.AssignInfo == null ) return;
			
			if( !_dic_MattTexRepObj_to_AssignInfo_Wait4Complete.ContainsKey( whichObj ) ) return;
			
			TbAssignInfo_Base assignInfoObj = _dic_MattTexRepObj_to_AssignInfo_Wait4Complete[ whichObj ];
				
			if( whichObj.AssignInfo != assignInfoObj ) 
			{
				return;
			}
				
			_dic_MattTexRepObj_to_AssignInfo_Wait4Complete.Remove( whichObj );
			
			// -- check the id in action queue and remove if possible that's the case
			int whichDataObjId = int.Parse( whichObj.P_ID ); 
			if( _dic_AbDataObjID_to_AssignInfo_CheckIfTheSameAssignAction.ContainsKey( whichDataObjId ) )
			{
				_dic_AbDataObjID_to_AssignInfo_CheckIfTheSameAssignAction.Remove( whichDataObjId );
			}			
		}
		
		
		
		
		void onTbMatOrTexRepObjPrepareDataFailed( TbMaterial_Or_Texture_Rep_Obj whichObj  )
		{
			if( whichObj.AssignInfo == null ) return;
			
			if( !_dic_MattTexRepObj_to_AssignInfo_Wait4Complete.ContainsKey( whichObj ) ) return;
			
			TbAssignInfo_Base assignInfoObj = _dic_MattTexRepObj_to_AssignInfo_Wait4Complete[ whichObj ];
				
			if( whichObj.AssignInfo != assignInfoObj ) 
			{
				return;
			}
				
			_dic_MattTexRepObj_to_AssignInfo_Wait4Complete.Remove( whichObj );
			
			// -- check the id in action queue and remove if possible that's the case
			int whichDataObjId = int.Parse( whichObj.P_ID ); 
			if( _dic_AbDataObjID_to_AssignInfo_CheckIfTheSameAssignAction.ContainsKey( whichDataObjId ) )
			{
				_dic_AbDataObjID_to_AssignInfo_CheckIfTheSameAssignAction.Remove( whichDataObjId );
			}			
		}
		
		#endregion

		#region Upload Callback

		/// <summary>
		/// Ignores upload results when no save is in progress. Success needs a Done state, no error
		/// and a Succeed result, all together. The flag is cleared before the finished event is
		/// raised.
		/// </summary>
		void onUpload3DSavedData( RequestState reqState, TbAbsoluteData.ErrType err, string msg, Upload3DDataResult result, string newOrOverWrittenDesignWorkId )
		{		
			if( !_saveAndUpload_InProg ) return;
			
			_saveAndUpload_InProg = false;

			bool isSuccess = ( reqState == RequestState.Done && err == TbAbsoluteData.ErrType.err_null && result == Upload3DDataResult.Succeed );
			
			if( _on_AssetsManager_SaveDesignSetData_Finished != null )
			{
				_on_AssetsManager_SaveDesignSetData_Finished(  this, isSuccess ); 
			}
			
			Debug.Log( "TbAssetsManager Log :: " + msg );
		}

		#endregion
		
		#region  Loading Prev
		/// <summary>
		/// Hands a pooled preview object at the product's position and Euler rotation, unless no
		/// preview object is set or the product opts out.
		/// </summary>
		void LoadingPrevObj_CheckToGiveAway( TbProduct_Rep_Obj whichProductObj  )
		{
			if( !_hasLoadingObjSet ) return;

			if( whichProductObj.P_IgnoreLoadingPrevObj ) return;
			
			
			GameObject obj = AskFor_LoadingPrevObj( whichProductObj.P_Pos, Quaternion.Euler( whichProductObj.P_Rot ) );
			Debug.LogError( obj.name );
			whichProductObj.LoadingPreviewObj_Give( obj );
		}

		/// <summary>
		/// Takes the preview object back from the product and deactivates it. Being inactive is
		/// what lets AskFor_LoadingPrevObj reuse it.
		/// </summary>
		void LoadingPrevObj_CheckToTakeBack( TbProduct_Rep_Obj whichProductObj )
		{
			if( !_hasLoadingObjSet ) return;
		
			if( whichProductObj.P_IgnoreLoadingPrevObj ) return;
		
			// take back
			GameObject obj = whichProductObj.LoadingPreviewObj_Return();
			
			if( obj != null )
			{
				obj.SetActive( false );
			}
		}

		#endregion

		#region On Product Load Event Cases
		/// <summary>
		/// Preload hands out a preview object. Completion, download failure and stop requests all
		/// take it back through the same method.
		/// </summary>
		void onTbProductRepObjLoadAssetPreLoad(  TbProduct_Rep_Obj whichProductObj, bool wasDownloadOnly )
		{
			LoadingPrevObj_CheckToGiveAway( whichProductObj );
		}
		
		void onTbProductRepObjLoadAssetCompleted( TbProduct_Rep_Obj whichProductObj, bool wasDownloadOnly, bool isLoaded  )
		{
			LoadingPrevObj_CheckToTakeBack( whichProductObj );
		}
		
		void onTbProductRepObjDownloadFailed( TbProduct_Rep_Obj whichProductObj, TbAssetBundle_Data_Obj whichAssetDataObj, bool wasDownloadOnly )
		{
			LoadingPrevObj_CheckToTakeBack( whichProductObj );
		}
		
		void onTbProductRepObjNeedStopWhileLoadInProgress( TbProduct_Rep_Obj whichProductObj  )
		{
			LoadingPrevObj_CheckToTakeBack( whichProductObj );
		}
		#endregion
		
        public void CheckWWW(WWW2 www)
        {
	        StartCoroutine( CheckWWW2(www));
        }

        private IEnumerator CheckWWW2(WWW2 www)
        {
	        yield return www.GetWWW();
        }
        
        public static TonemappingColorGrading currentTonemappingColorGrading;

        private static Action vd;
	}
}
