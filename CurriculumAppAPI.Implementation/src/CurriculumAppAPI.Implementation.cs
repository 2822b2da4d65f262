/*
 * Wraps a native cloud-services bridge behind one manager object, which lazily creates and caches
 * one sub-manager per type and per game id, routes callbacks from the native parent app to those
 * sub-managers, and gives typed access to cloud tables. The APIManager constructor fills the
 * static NativeBridge and Instance properties, which the static callbacks, BinaryManager and
 * CloudDatabaseTable all read, so an APIManager must exist before any of them run. Initialize sets
 * up the bridge, registers the static callbacks and arranges for the caller's callback to run once
 * when native reports completion. BinaryManager matches native download completions to pending
 * actions by an integer id. CloudDatabaseTable reads and writes BSON rows through the bridge,
 * scoping each call by parent id, access token, child id when the rows are child-specific, and
 * game id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using Object = UnityEngine.Object;
using CurriculumAppAPI.Interfaces;
using CloudServicesClientCSharp;
using Native = CloudServicesClientCSharp.NativeBridge_Base;
using CurriculumAppAPI.Implementation.Data;
using AOT;

namespace CurriculumAppAPI.Implementation
{
    public class APIManager : IAPIManager
    {
        /// <summary>
        /// Static so that static native callbacks and other classes reach the bridge without
        /// holding a manager; each new APIManager replaces it.
        /// </summary>
        static public NativeBridge_Base NativeBridge { get; private set; }
		/// <summary>
		/// Set to the most recently constructed manager. OnInitializationComplete checks it for
		/// null, but the artifact and shop callbacks read it directly, so an instance must exist
		/// before native code calls them.
		/// </summary>
		static internal APIManager Instance { get; private set; }

		/// <summary>
		/// Makes repeated Initialize calls set up the bridge only once; Uninitialize clears it so
		/// the next Initialize sets it up again.
		/// </summary>
		internal bool _hasInitializedNativeBridge = false;
        /// <summary>
        /// One-shot: OnInitializationComplete clears it right after invoking it.
        /// </summary>
        internal Action _initializationCallback = null;
		/// <summary>
		/// The bridge learns this value only when the IsCertificatePinningEnabled setter runs.
		/// </summary>
		internal bool _isCertificatePinningEnabled = true;

		/// <summary>
		/// Values (minus the 'None') need to match ParentAPI.mm
		/// </summary>
		public enum ParentAPICallbackTypes
        {
            /// <summary>
            /// ExecuteCallback matches these members by name with Enum.Parse, so renaming one
            /// changes which incoming strings are recognised; None has no case of its own and falls
            /// to default.
            /// </summary>
            None,
			InitializeComplete,
			ParentUIClose,
			ShopViewer,
			ArtifactViewer,
			ShopAvailable,
			PurchaseShopItem,
			RestorePurchases,
        }

		/// <summary>
		/// Overwrites both statics, so constructing a second manager redirects every static
		/// callback to it.
		/// </summary>
		public APIManager(NativeBridge_Base nativeBridge)
		{
			NativeBridge = nativeBridge;
			Instance = this;
		}

		#region Manager factories

		/// <summary>
		/// Outer key is the factory's concrete type, inner key the game id, with string.Empty for
		/// app-wide managers. For example GetPinManager stores under [PinManager][""], while a
		/// game's GetPinPublisher("g1") stores under [PinManager]["g1"]; a game id of string.Empty
		/// therefore shares the app-wide instance.
		/// </summary>
		internal IDictionary<Type, IDictionary<string, object>> _managers = new Dictionary<Type, IDictionary<string, object>>();

		/// <summary>
		/// The factory runs only on the first request for a given type and game id; later calls
		/// return the cached object.
		/// </summary>
		TManager GetOrCreateManagerForGame<TManager>(string gameID, Func<TManager> factory)
			where TManager : class
		{
			if (!_managers.ContainsKey(typeof(TManager)))
				_managers[typeof(TManager)] = new Dictionary<string, object>();

			if (!_managers[typeof(TManager)].ContainsKey(gameID))
				_managers[typeof(TManager)][gameID] = factory();

			return _managers[typeof(TManager)][gameID] as TManager;
		}
		
		public TManager GetOrCreateManager<TManager>(Func<TManager> factory)
			where TManager : class
		{
			return GetOrCreateManagerForGame(string.Empty, factory);
		}

		#endregion

		#region Callback delegates
		//Converted to static functions to comply with IL2CPP, which requires that any functions passed to Native be static

		static NativeBridge_Base.InitCompleteCallback _INIT_COMPLETE = null;
		/// <summary>
		/// Each delegate is created on the first Initialize and then reused, and these static
		/// fields keep it referenced for as long as native code may call it.
		/// </summary>
		static NativeBridge_Base.ArtifactViewerCallback ARTIFACT_VIEWER_CALLBACK = null;
		static NativeBridge_Base.ShopViewerCallback SHOP_VIEWER_CALLBACK = null;
		
		/// <summary>
		/// Base implementation for the native ArtifactViewerCallback, which delegates to the respective ArtifactManager
		/// </summary>
		/// <param name="artifactId">Artifact identifier passed back from native.</param>
		[MonoPInvokeCallback(typeof(NativeBridge_Base.ArtifactViewerCallback))]
		static void OnArtifactDisplayRequestedFromParentApp(string artifactId)
		{
			(Instance.GetArtifactManager() as ArtifactManager).OnArtifactDisplayRequestedFromParentApp(artifactId);
		}

		/// <summary>
		/// Base implementation for the native ShopViewerCallback, which delegates to the respective ShopManager
		/// </summary>
		[MonoPInvokeCallback(typeof(NativeBridge_Base.ShopViewerCallback))]
		static void OnShopDisplayRequestedFromParentApp()
		{
			(Instance.GetShopManager() as ShopManager).OnShopDisplayRequestedFromParentApp();
		}

		#endregion

        #region Parent API general

		/// <summary>
		/// The callback is stored before the native call because native code may report completion
		/// through OnInitializationComplete, which reads it.
		/// </summary>
		public void Initialize(Action initCallback, string platform = "")
		{
            _initializationCallback = initCallback;

			if (!_hasInitializedNativeBridge)
			{
                NativeBridge.Initialize();
                _hasInitializedNativeBridge = true;
            }

			// Completion arrives through OnInitializationComplete; an "InitializeComplete" message
			// passed to ExecuteCallback reaches the same method.
			NativeBridge.InitializeParentAPI_ForPlatform(_INIT_COMPLETE ?? (_INIT_COMPLETE = OnInitializationComplete), platform);

			NativeBridge.RegisterArtifactViewerCallback(ARTIFACT_VIEWER_CALLBACK ?? (ARTIFACT_VIEWER_CALLBACK = OnArtifactDisplayRequestedFromParentApp));

			NativeBridge.RegisterShopViewerCallback(SHOP_VIEWER_CALLBACK ?? (SHOP_VIEWER_CALLBACK = OnShopDisplayRequestedFromParentApp));
		}

		/// <summary>
		/// A null argument throws ArgumentException, and malformed JSON makes BsonDocument.Parse
		/// throw before anything reaches native code. The data is stored as BSON locally for
		/// MergeWithDefaultData to merge into tables later.
		/// </summary>
		public void ProvideDefaultData(string defaultDataJson)
		{
			if (defaultDataJson == null) { throw new ArgumentException("defaultData must not be null"); }
			BsonDocument defaultData = BsonDocument.Parse(defaultDataJson);
			NativeBridge.CloudServices.InsertLocalDefaultData(defaultData.ToBson());
        }

        /// <summary>
        /// Expects "Type" or "Type;argument". For "PurchaseShopItem;42" the split gives
        /// ["PurchaseShopItem", "42"], and 42 is passed to ShopManager.OnPurchaseShopItemComplete.
        /// </summary>
        public void ExecuteCallback(string parameter)
        {
			// The split happens outside the try, so a null parameter throws instead of being
			// logged.
			string[] splitParams = parameter.Split(';');
			try
			{
				// Enum.Parse is case-sensitive and also accepts numeric strings: "4" selects
				// ArtifactViewer, and an undefined number falls through to default.
				switch ((ParentAPICallbackTypes) Enum.Parse(typeof(ParentAPICallbackTypes), splitParams[0]))
				{
					case ParentAPICallbackTypes.InitializeComplete:
						{
							OnInitializationComplete();
						}
						break;

					case ParentAPICallbackTypes.ParentUIClose:
						{
							(Instance.GetParentFunctionalityManager() as ParentFunctionalityManager).ParentUICloseCloseCallback();
						}
						break;

					case ParentAPICallbackTypes.ShopViewer:
						{
							OnShopDisplayRequestedFromParentApp();
						}
						break;

					case ParentAPICallbackTypes.ArtifactViewer:
						{
							// Requires exactly two fields; a bare "ArtifactViewer" or one with an
							// extra ';' does nothing.
							if (splitParams.Length == 2) {
								OnArtifactDisplayRequestedFromParentApp(splitParams[1]);
							}
						}
						break;

					case ParentAPICallbackTypes.PurchaseShopItem:
						{
							if (splitParams.Length == 2) {
								// A non-numeric id throws FormatException, which the catch below
								// logs with the same message used for an unknown type.
								int shopItemId = Int32.Parse(splitParams[1]);
								ShopManager.OnPurchaseShopItemComplete(shopItemId);
							}
						}
						break;

					// RestorePurchases and ShopAvailable are recognised but take no action here.
					case ParentAPICallbackTypes.RestorePurchases:
						break;
					
					case ParentAPICallbackTypes.ShopAvailable:
						break;
						
					default:
						break;
				}
			}
			catch
			{
				// The bare catch also swallows exceptions thrown by the handlers above, so every
				// failure ends in this log line.
				UnityEngine.Debug.LogError("ParentAPI: ExecuteCallback() - Error parsing ParentAPICallbackTypes enum with parameters:" + parameter);
			}
        }
		
		/// <summary>
		/// Base implementation for a NativeBridge's callback for Initialization Complete
		/// </summary>
		[MonoPInvokeCallback(typeof(NativeBridge_Base.InitCompleteCallback))]
        static void OnInitializationComplete()
        {
            // Does nothing if no manager exists or the callback has already run, so a second
            // completion without a new Initialize is ignored.
            if (Instance != null && Instance._initializationCallback != null)
            {
                Instance._initializationCallback();
                Instance._initializationCallback = null;
            }
        }

        /// <summary>
        /// Only the bridge flag is reset; cached sub-managers and the static delegates are kept, so
        /// they are reused after the next Initialize.
        /// </summary>
        public void Uninitialize()
        {
			NativeBridge.Deinitialize();
			_hasInitializedNativeBridge = false;
		}

		/// <summary>
		/// Each of these getters returns the same app-wide instance on every call, creating it on
		/// first use under game id string.Empty.
		/// </summary>
		public IChildProfileManager GetChildProfileManager()
        {
			return GetOrCreateManager(() => new ChildProfileManager());
		}

		public IParentFunctionalityManager GetParentFunctionalityManager()
		{
			return GetOrCreateManager(() => new ParentFunctionalityManager());
		}

		public IPinManager GetPinManager()
		{
			return GetOrCreateManager(() => new PinManager(string.Empty));
		}

		public IArtifactManager GetArtifactManager()
		{
			return GetOrCreateManager(() => new ArtifactManager(string.Empty, true));
		}

		public IEntitlementsManager GetEntitlementsManager()
		{
            return GetOrCreateManager(() => new EntitlementsManager());
		}

		public IDefaultsManager GetDefaultsManager()
		{
			return GetOrCreateManager(() => new DefaultsManager());
		}

		public IShopManager GetShopManager()
        {
			return GetOrCreateManager(() => new ShopManager());
		}

		public IHigh5Manager GetHigh5Manager()
		{
			return GetOrCreateManager(() => new High5Manager());
		}

		/// <summary>
		/// Internal because it is used from BinaryManager's static callback and from table code
		/// that needs parent credentials.
		/// </summary>
		internal SettingsManager GetSettingsManager()
        {
			return GetOrCreateManager(() => new SettingsManager());
		}

		internal BinaryManager GetBinaryManager()
		{
			return GetOrCreateManager(() => new BinaryManager());
		}

		/// <summary>
		/// One GameAPIManager per game id; its per-game getters key their managers by that same id.
		/// </summary>
		public IGameAPIManager GetGameAPIManager(string gameId)
		{
			return GetOrCreateManagerForGame(gameId, () => new GameAPIManager { APIManagerInstance = this, GameId = gameId });
		}

		/// <summary>
		/// Read from the bridge on every access, not cached.
		/// </summary>
		public string AnalyticsUID
		{
			get { return NativeBridge.GetAnalyticsUID(); }
		}

		#endregion

		#region Data extract convenience methods

		/// <summary>
		/// These resolve ParentFunctionalityManager through the cache on each access and supply the
		/// credentials for every cloud-services call below.
		/// </summary>
		internal string ParentIdForCloudServer 
		{
			get { return (GetParentFunctionalityManager() as ParentFunctionalityManager).ParentIdForCloudServer; }
		}
		internal string ParentAccessTokenForCloudServer 
		{
			get { return (GetParentFunctionalityManager() as ParentFunctionalityManager).ParentAccessTokenForCloudServer; }
		}
		/// <summary>
		/// Is string.Empty when no parent is logged in; otherwise it is the selected child's id,
		/// used as the child scope for child-specific tables.
		/// </summary>
		internal string ChildIdForCloudServer 
		{
			get { return !(GetParentFunctionalityManager() as ParentFunctionalityManager).IsParentLoggedIn ? string.Empty : (GetChildProfileManager() as ChildProfileManager).SelectedChildProfileId; }
		}

		#endregion

		#region Server environment and batch settings

		/// <summary>
		/// Synchronizes during Player Mode with the cloud storage by pulling down tables that are expired.
		/// </summary>
		public void SyncWithServer()
		{
			NativeBridge.CloudServices.UpdateTablesFromServer(ParentIdForCloudServer, ParentAccessTokenForCloudServer);
		}

		/// <summary>
		/// Sets the database server environment (PROD / INTEG / STAGE) to store and retrieve data from, in order to push / pull data changes during play mode.
		/// </summary>
		/// <param name='environment'>
		/// The target environment to store to / retrieve from.
		/// </param>
		public void SetServerEnvironment(string environment)
		{
			NativeBridge.SetServerEnvironment(environment);
		}

        /// <summary>
        /// Whether to enable certificate pinning for REST API calls. Disable for QA environments.
        /// </summary>
        public bool IsCertificatePinningEnabled
		{
			get { return _isCertificatePinningEnabled; }
			// Stores the value, then forwards it to the bridge; the getter only reports the stored
			// field.
			set
			{
				_isCertificatePinningEnabled = value;
				NativeBridge.SetCertificatePinningEnabled(value);
			}
		}

		#endregion

		#region Method Parameters

		public void SetEnvironmentKey(string parameter){
			NativeBridge.SetEnvironmentKey (parameter);
		}

		#endregion

		#region AB Testing Methods

		/// <summary>
		/// Sets the clientID to be used with AB Testing Service
		/// </summary>
		/// <param name='clientId'>
		/// Client identifier.
		/// </param>
		public void SetABTestingClientID(string clientId)
		{
			NativeBridge.SetABTestingClientID (clientId);
		}

		#endregion

		/// <summary>
		/// Implementation of IGameAPIManager which limits GetOrCreateManager to per-game, and allows children to save and restore GameData
		/// </summary>
		class GameAPIManager : IGameAPIManager
		{
			/// <summary>
			/// Both properties are set by the object initializer in GetGameAPIManager.
			/// </summary>
			public APIManager APIManagerInstance { get; set; }
			public string GameId { get; set; }

			/// <summary>
			/// Publisher getters key by GameId, while entitlements and defaults use string.Empty
			/// and so return the same instances as APIManager's own getters.
			/// </summary>
			public IArtifactPublisher GetArtifactPublisher()
			{
				return APIManagerInstance.GetOrCreateManagerForGame(GameId, () => new ArtifactManager(GameId, false));
			}

			public IChildActivityPublisher GetChildActivityPublisher()
			{
				return APIManagerInstance.GetOrCreateManagerForGame(GameId, () => new ChildActivityManager(GameId));
			}

			public IEntitlementsManager GetEntitlementsManager()
			{
				return APIManagerInstance.GetOrCreateManager(() => new EntitlementsManager());
			}

			public IDefaultsManager GetDefaultsManager()
			{
				return APIManagerInstance.GetOrCreateManager(() => new DefaultsManager());
			}

			/// <summary>
			/// Each TGameData gets its own manager per game, because the outer cache key is the
			/// closed type GameDataManager&lt;TGameData&gt;.
			/// </summary>
			public IGameDataManager<TGameData> GetGameDataManager<TGameData>() where TGameData : IGameData<TGameData>, new()
			{
				return APIManagerInstance.GetOrCreateManagerForGame(GameId, () => new GameDataManager<TGameData>(GameId));
			}

			public IPinPublisher GetPinPublisher()
			{
				return APIManagerInstance.GetOrCreateManagerForGame(GameId, () => new PinManager(GameId));
			}
		}
	}

	/// <summary>
	/// The native completion carries only an int, so this class keeps a map from that id to the
	/// caller's action.
	/// </summary>
	class BinaryManager
	{
		static Native.DownloadBinaryCallback DOWNLOAD_BINARY_CALLBACK = null;

		/// <summary>
		/// Increases on every request, so ids are not reused within one instance.
		/// </summary>
		private int _nextCallbackID = 0;
		private IDictionary<int, Action> _pendingCallbacks = new Dictionary<int, Action>();

		public bool IsBinaryDownloaded(string guid)
		{
			return APIManager.NativeBridge.CloudServices.IsBinaryDownloaded(guid);
		}

		public void DownloadBinary(string guid, Action completeCallback)
		{
			// The action is stored before the native call so that a completion reported during the
			// call still finds it.
			int callbackID = _nextCallbackID++;
			_pendingCallbacks[callbackID] = completeCallback;
			APIManager.NativeBridge.CloudServices.DownloadBinary(APIManager.Instance.ParentIdForCloudServer, APIManager.Instance.ParentAccessTokenForCloudServer, guid, DOWNLOAD_BINARY_CALLBACK ?? (DOWNLOAD_BINARY_CALLBACK = OnBinaryDownloaded), callbackID);
		}

		[MonoPInvokeCallback(typeof(Native.DownloadBinaryCallback))]
		static void OnBinaryDownloaded(int callbackID)
		{
			// Looks up the cached BinaryManager, so downloads must be started on the instance from
			// GetBinaryManager; an unknown id throws KeyNotFoundException. The entry is removed
			// before the action runs.
			var binaryManager = APIManager.Instance.GetBinaryManager();
			var callback = binaryManager._pendingCallbacks[callbackID];
			binaryManager._pendingCallbacks.Remove(callbackID);
			callback();
		}

		/// <summary>
		/// Counts down one per guid. For ["a", "", "b"] the count starts at 3, the empty guid
		/// brings it to 2 at once, and the two downloads bring it to 0, which runs
		/// completeCallback. An empty list never runs completeCallback, and a list of only empty
		/// guids completes before this method returns.
		/// </summary>
		public void DownloadBinaries(IList<string> guids, Action completeCallback)
		{
			int numCallbacksRemaining = guids.Count;
			// Subscribe to the Callback to all guids, lower numCallBacksRemaining when finished.
			// When numCallbacksRemaining = 0, run the passed-in completeCallback delegate.
			Action aggregatedCompleteCallback = () =>
			{
				numCallbacksRemaining--;
				if (numCallbacksRemaining <= 0)
				{
					completeCallback();
				}
			};
			foreach (string guid in guids)
			{
				if (string.IsNullOrEmpty(guid))
				{
					aggregatedCompleteCallback();
				}
				else
				{
					DownloadBinary(guid, aggregatedCompleteCallback);
				}
			}
		}

		/// <summary>
		/// Reads the locally stored bytes without downloading; IsBinaryDownloaded tells whether
		/// they are present.
		/// </summary>
		public byte[] GetBinary(string guid)
		{
			return APIManager.NativeBridge.CloudServices.GetBinary(guid);
		}

		public void StoreBinary(string guid, byte[] binary)
		{
			APIManager.NativeBridge.CloudServices.StoreBinary(guid, binary);
		}
	}
}

namespace CurriculumAppAPI.Implementation.Data
{
	internal static class CloudDatabaseTableExtensions
	{
		/// <summary>
		/// Sets the row's Key, and sets the row's game id to <paramref name="gameID"/> if row is IGameSpecific,
        /// and child profile to selected child if row is IChildSpecific and <paramref name="isForSelectedChild"/>
		/// </summary>
		/// <typeparam name="TKey">Type of the key</typeparam>
		/// <typeparam name="TRow">Type of the row.</typeparam>
		/// <param name="row">Row.</param>
		/// <param name="key">Key.</param>
		/// <param name="gameID">Game Identifier.</param>
        /// <param name="isForSelectedChild">If true, set ChildProfile to include the selected child from the profile mgr.</param>
        public static TRow EnsureKeySet<TKey, TRow>(this TRow row, TKey key, string gameID, bool isForSelectedChild)
			where TRow : IDatabaseRow<TKey>
		{
			// The key is converted with Convert.ChangeType; with TKey int, a key of "7" becomes 7,
			// and a value that can't be converted throws.
			row.Key = (TKey)Convert.ChangeType(key, typeof(TKey)); // coerce from string, in case that's what came out of the row
			
			// An empty gameID leaves whatever game id the row was deserialized with.
			if (row is IGameSpecific && !string.IsNullOrEmpty(gameID))
				(row as IGameSpecific).GameId = gameID;
            
			if (row is IChildSpecific)
			{
                // Callers pass IsDataChildSpecific here, so only child-specific tables get the
                // selected child stamped in.
                if(isForSelectedChild)
				    (row as IChildSpecific).ChildProfile = APIManager.Instance.GetChildProfileManager().SelectedChildProfile;
			}
			return row;
		}
	}

	/// <summary>
	/// Nothing is cached on the C# side: every read, count and enumeration fetches from the bridge,
	/// scoped by table name, parent credentials, child id (empty unless rows are child-specific)
	/// and GameId.
	/// </summary>
	internal class CloudDatabaseTable<TKey, TRow> : IEnumerable<KeyValuePair<string, TRow>>
		where TRow : IDatabaseRow<TKey>, new()
	{
		public string TableName { get; private set; }
		public string GameId { get; private set; }

		private bool? _isDataChildSpecificOverride = null;

		bool IsDataChildSpecific => _isDataChildSpecificOverride ?? typeof(IChildSpecific).IsAssignableFrom(typeof(TRow));

		protected CloudDatabaseTable(string tableName, string gameID, bool? isDataChildSpecific = null)
		{
			// Class-map registration comes first so any later deserialization of TRow uses it;
			// registering the same type twice would throw, so it is checked first.
			Initialize();
			
			TableName = tableName;
            GameId = gameID;
			// Must be set before MergeWithDefaultData, which reads IsDataChildSpecific to choose
			// the child scope.
			_isDataChildSpecificOverride = isDataChildSpecific;
			// The defaults a game provided fill the rows this table's scope does not have yet.
			MergeWithDefaultData();
		}

		static void Initialize()
		{
			if (!BsonClassMap.IsClassMapRegistered(typeof(TRow)))
				BsonClassMap.RegisterClassMap<TRow>(cm =>
				{
					cm.AutoMap();
					// Row types that do not implement IIncludeExtraElements skip unknown BSON
					// fields instead of failing on them.
					if (!typeof(IIncludeExtraElements).IsAssignableFrom(typeof(TRow)))
						cm.SetIgnoreExtraElements(true);
				});
		}

		public void MergeWithDefaultData()
		{
			APIManager.NativeBridge.CloudServices.MergeInDefaultData(this.TableName, APIManager.Instance.ParentIdForCloudServer, APIManager.Instance.ParentAccessTokenForCloudServer, !this.IsDataChildSpecific ? string.Empty : APIManager.Instance.ChildIdForCloudServer, GameId);
		}

        protected TRow this[TKey key]
		{
			get
			{
				// The key goes to native code as a string; the deserialized row then has its key,
				// game id and, for child-specific data, its child stamped in.
				byte[] buffer = APIManager.NativeBridge.CloudServices.GetRow(this.TableName, APIManager.Instance.ParentIdForCloudServer, APIManager.Instance.ParentAccessTokenForCloudServer, !this.IsDataChildSpecific ? string.Empty : APIManager.Instance.ChildIdForCloudServer, this.GameId, key.ToString());
                TRow row = BsonSerializer.Deserialize<TRow>(buffer);
                return row.EnsureKeySet(key, GameId, IsDataChildSpecific);
			}
			// The row is stamped before serialization, so the stored BSON carries its key and
			// scope; for a reference-type row, the caller's object itself is changed.
			set { APIManager.NativeBridge.CloudServices.SetRow(this.TableName, APIManager.Instance.ParentIdForCloudServer, APIManager.Instance.ParentAccessTokenForCloudServer, !this.IsDataChildSpecific ? string.Empty : APIManager.Instance.ChildIdForCloudServer, this.GameId, key.ToString(), value.EnsureKeySet(key, GameId, IsDataChildSpecific).ToBson()); }
		}

		protected int Count
		{
			get
			{
				string[] keys;
				byte[][] rows;
				// Fetches every row just to count the keys, so each access costs a full table
				// read.
				APIManager.NativeBridge.CloudServices.GetRows(this.TableName, APIManager.Instance.ParentIdForCloudServer, APIManager.Instance.ParentAccessTokenForCloudServer, !this.IsDataChildSpecific ? string.Empty : APIManager.Instance.ChildIdForCloudServer, this.GameId, out keys, out rows);
				return keys.Length;
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return ((IEnumerable<KeyValuePair<string, TRow>>)this).GetEnumerator();
		}

		IEnumerator<KeyValuePair<string, TRow>> IEnumerable<KeyValuePair<string, TRow>>.GetEnumerator()
		{
			string[] keys;
			byte[][] rows;

			// Runs on the first MoveNext, not when GetEnumerator is called; the keys and bytes
			// fetched then form the snapshot, and rows are deserialized one at a time as iteration
			// proceeds.
			APIManager.NativeBridge.CloudServices.GetRows(TableName, APIManager.Instance.ParentIdForCloudServer, APIManager.Instance.ParentAccessTokenForCloudServer, !this.IsDataChildSpecific ? string.Empty : APIManager.Instance.ChildIdForCloudServer, this.GameId, out keys, out rows);

			for (int i = 0; i < keys.Length; ++i)
			{
				if(UnityEngine.Debug.isDebugBuild)
					UnityEngine.Debug.Log(string.Join(",", rows[i].Select(b => b.ToString()).ToArray()));
				// Each string key is converted back to TKey, for example "12" to 12 when TKey is
				// int.
				yield return new KeyValuePair<string, TRow>(keys[i], BsonSerializer.Deserialize<TRow>(rows[i]).EnsureKeySet((TKey) Convert.ChangeType(keys[i], typeof(TKey)), GameId, IsDataChildSpecific));
			}
		}

		#region Base implementation of remove, sync, and push, intended for subclasses to wrap in more strongly-typed methods

		protected void DeleteRow(string key)
		{
			APIManager.NativeBridge.CloudServices.DeleteRow(this.TableName, APIManager.Instance.ParentIdForCloudServer, APIManager.Instance.ParentAccessTokenForCloudServer, !this.IsDataChildSpecific ? string.Empty : APIManager.Instance.ChildIdForCloudServer, this.GameId, key.ToString());
		}

		protected void Pull()
		{
			// The bridge call takes no table name, so Pull and Push sync all of the parent's
			// tables, not just this one.
			APIManager.NativeBridge.CloudServices.UpdateTablesFromServer(APIManager.Instance.ParentIdForCloudServer, APIManager.Instance.ParentAccessTokenForCloudServer);
		}

		protected void Push()
		{
			APIManager.NativeBridge.CloudServices.PushTablesToServer(APIManager.Instance.ParentIdForCloudServer, APIManager.Instance.ParentAccessTokenForCloudServer);
		}

		#endregion
	}
}
