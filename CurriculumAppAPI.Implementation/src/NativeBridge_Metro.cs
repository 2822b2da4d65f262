/*
 * Connects Unity code to a native Windows library that exports SQLite, the parent area UI, server
 * and account getters, shop and purchase calls, and receiver registrations. Each override passes
 * its arguments straight to the matching static import. Initialize runs this class's
 * LoadFunctions, then the cloud-services bridge's LoadFunctions, then initializes that bridge with
 * the server URL and auth read from the native library. Deinitialize undoes those steps in reverse
 * order. The four shop-item getters share one pattern: the native side returns a buffer pointer
 * and a length, which are copied into a managed byte array before the native buffer is freed.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;
using CurriculumAppAPI.Interfaces;

namespace CurriculumAppAPI.Implementation
{
	/// <summary>
	/// Platform bridge whose overrides are one-line forwarders to the imports below. The imports
	/// are public statics, so code holding no bridge instance can also call the native entry points
	/// directly.
	/// </summary>
	public class NativeBridge_Metro : NativeBridge_Base
	{
		//Native c++ library functions
		[DllImport ("ParentAPI.Windows.dll", EntryPoint = "sqlite3_open")]
		public static extern int sqlite3_open([MarshalAs((UnmanagedType)48 /* LPUTF8Str: SQLite takes a UTF-8 path */)] string filename, out IntPtr db);
		/// <summary>
		/// Closes a connection handle from sqlite3_open. By SQLite's rules the close fails with a
		/// busy code while any prepared statement on that connection is still unfinalized, so
		/// finalize statements first.
		/// </summary>
		[DllImport ("ParentAPI.Windows.dll", EntryPoint = "sqlite3_close")]
		public static extern int sqlite3_close(IntPtr db);
		/// <summary>
		/// The SQL text is marshaled as an ANSI string, not with the UTF-8 marshaling used for the
		/// filename. A negative nByte makes SQLite read up to the terminating NUL. Passing
		/// IntPtr.Zero for pzTail means the unparsed remainder is not reported.
		/// </summary>
		[DllImport ("ParentAPI.Windows.dll", EntryPoint = "sqlite3_prepare_v2")]
		public static extern int sqlite3_prepare_v2(IntPtr db, [MarshalAs(UnmanagedType.LPStr)] string zSql, int nByte, out IntPtr ppStmpt, IntPtr pzTail);
		/// <summary>
		/// Advances the statement by one row. The return is an SQLite status code: 100 means a row
		/// is ready to read, 101 means the statement has finished, and other values are errors.
		/// </summary>
		[DllImport ("ParentAPI.Windows.dll", EntryPoint = "sqlite3_step")]
		public static extern int sqlite3_step(IntPtr stmHandle);
		/// <summary>
		/// Releases a prepared statement. The handle must not be stepped or read after this call.
		/// </summary>
		[DllImport ("ParentAPI.Windows.dll", EntryPoint = "sqlite3_finalize")]
		public static extern int sqlite3_finalize(IntPtr stmHandle);
		/// <summary>
		/// Returns a pointer to error text that SQLite owns. Convert it to a managed string right
		/// away and do not free it, because later calls on the same connection can overwrite it.
		/// </summary>
		[DllImport ("ParentAPI.Windows.dll", EntryPoint = "sqlite3_errmsg")]
		public static extern IntPtr sqlite3_errmsg(IntPtr db);
		[DllImport ("ParentAPI.Windows.dll", EntryPoint = "sqlite3_column_count")]
		public static extern int sqlite3_column_count(IntPtr stmHandle);
		/// <summary>
		/// The name pointer is owned by SQLite and stays valid only until the statement is
		/// finalized. iCol is zero-based and must be below the column count.
		/// </summary>
		[DllImport ("ParentAPI.Windows.dll", EntryPoint = "sqlite3_column_name")]
		public static extern IntPtr sqlite3_column_name(IntPtr stmHandle, int iCol);
		/// <summary>
		/// Returns SQLite's fundamental type code for the current row's value: 1 integer, 2 float,
		/// 3 text, 4 blob, 5 null.
		/// </summary>
		[DllImport ("ParentAPI.Windows.dll", EntryPoint = "sqlite3_column_type")]
		public static extern int sqlite3_column_type(IntPtr stmHandle, int iCol);
		/// <summary>
		/// Reads the value as a 32-bit integer. SQLite converts text or float values to an integer
		/// before returning them.
		/// </summary>
		[DllImport ("ParentAPI.Windows.dll", EntryPoint = "sqlite3_column_int")]
		public static extern int	sqlite3_column_int(IntPtr stmHandle, int iCol);
		/// <summary>
		/// The text pointer stays valid only until the next step or finalize on the same statement.
		/// Read the byte length with sqlite3_column_bytes after this call.
		/// </summary>
		[DllImport ("ParentAPI.Windows.dll", EntryPoint = "sqlite3_column_text")]
		public static extern IntPtr sqlite3_column_text(IntPtr stmHandle, int iCol);
		[DllImport ("ParentAPI.Windows.dll", EntryPoint = "sqlite3_column_double")]
		public static extern double sqlite3_column_double(IntPtr stmHandle, int iCol);
		/// <summary>
		/// The blob pointer has the same lifetime as text. Its length comes from
		/// sqlite3_column_bytes, and an empty blob can return a null pointer.
		/// </summary>
		[DllImport ("ParentAPI.Windows.dll", EntryPoint = "sqlite3_column_blob")]
		public static extern IntPtr sqlite3_column_blob(IntPtr stmHandle, int iCol);
		[DllImport ("ParentAPI.Windows.dll", EntryPoint = "sqlite3_column_bytes")]
		public static extern int sqlite3_column_bytes(IntPtr stmHandle, int iCol);
		
		/// <summary>
		/// Each delegate parameter is marshaled as a native function pointer. The caller must keep
		/// the delegate referenced for as long as the native side may invoke it; otherwise the
		/// garbage collector can reclaim it.
		/// </summary>
		[DllImport ("ParentAPI.Windows.dll", EntryPoint = "ParentAPI_InitializeParentAPI_ForPlatform")]
		public static extern void ParentAPI_InitializeParentAPI_ForPlatform(InitCompleteCallback initCallback, [MarshalAs(UnmanagedType.LPStr)] string platform);
		/// <summary>
		/// Plain bool parameters and returns are marshaled as 4-byte Win32 BOOL values by default.
		/// </summary>
		[DllImport ("ParentAPI.Windows.dll", EntryPoint = "ParentAPI_OpenParentFunctionality")]
		public static extern void ParentAPI_OpenParentFunctionality(bool isChildApp, ParentUICloseCallback closeCallback, [MarshalAs(UnmanagedType.LPStr)] string deepLink);
		[DllImport ("ParentAPI.Windows.dll", EntryPoint = "ParentAPI_IsParentFunctionalityOpen")]
		public static extern bool ParentAPI_IsParentFunctionalityOpen();
		[DllImport ("ParentAPI.Windows.dll", EntryPoint = "ParentAPI_RegisterArtifactViewerCallback")]
		public static extern void ParentAPI_RegisterArtifactViewerCallback(ArtifactViewerCallback artviewCallback);
		/// <summary>
		/// Both key and secret cross as ANSI strings.
		/// </summary>
		[DllImport ("ParentAPI.Windows.dll", EntryPoint = "ParentAPI_SetUpAnalytics")]
		public static extern void ParentAPI_SetUpAnalytics([MarshalAs (UnmanagedType.LPStr)] string key, [MarshalAs(UnmanagedType.LPStr)] string secret);

		
		[DllImport ("ParentAPI.Windows.dll", EntryPoint = "ParentAPI_RegisterShopViewerCallback")]
		public static extern void ParentAPI_RegisterShopViewerCallback(ShopViewerCallback viewCallback);

		/// <summary>
		/// For a string return, the marshaler copies the native char pointer into a managed string
		/// and then frees that pointer with the COM task allocator. The native side must therefore
		/// allocate the returned text that way.
		/// </summary>
		[DllImport ("ParentAPI.Windows.dll", EntryPoint = "ParentAPI_GetServerURL")]
		public static extern string ParentAPI_GetServerURL();
		[DllImport ("ParentAPI.Windows.dll", EntryPoint = "ParentAPI_GetServerAuth")]
		public static extern string ParentAPI_GetServerAuth();
		[DllImport ("ParentAPI.Windows.dll", EntryPoint = "ParentAPI_GetAnalyticsUID")]
		public static extern string ParentAPI_GetAnalyticsUID();
		[DllImport ("ParentAPI.Windows.dll", EntryPoint = "ParentAPI_GetSWID")]
		public static extern string ParentAPI_GetSWID();
		[DllImport ("ParentAPI.Windows.dll", EntryPoint = "ParentAPI_GetAccessToken")]
		public static extern string ParentAPI_GetAccessToken();
		[DllImport ("ParentAPI.Windows.dll", EntryPoint = "ParentAPI_SetServerEnvironment")]
		public static extern void ParentAPI_SetServerEnvironment([MarshalAs(UnmanagedType.LPStr)] string environment);
		[DllImport ("ParentAPI.Windows.dll", EntryPoint = "ParentAPI_SetCertificatePinningEnabled")]
		public static extern void ParentAPI_SetCertificatePinningEnabled(bool enabled);

		/// <summary>
		/// The answer arrives through the callback rather than as a return value.
		/// </summary>
		[DllImport ("ParentAPI.Windows.dll", EntryPoint = "ParentAPI_IsShopAvailable")]
		public static extern void ParentAPI_IsShopAvailable(ShopAvailableCallback availableCallback);
		/// <summary>
		/// Returns a native buffer and its byte length through the two out parameters. The managed
		/// getters below free that buffer with FreeCoTaskMem, so it must come from the COM task
		/// allocator.
		/// </summary>
		[DllImport ("ParentAPI.Windows.dll", EntryPoint = "ParentAPI_GetAvailableShopItems")]
		public static extern void ParentAPI_GetAvailableShopItems(out IntPtr _returnArray, out int _returnArrayLength);
		[DllImport ("ParentAPI.Windows.dll", EntryPoint = "ParentAPI_GetPurchasedShopItems")]
		public static extern void ParentAPI_GetPurchasedShopItems(out IntPtr _returnArray, out int _returnArrayLength);
		[DllImport ("ParentAPI.Windows.dll", EntryPoint = "ParentAPI_GetShopItemsToDisplay")]
		public static extern void ParentAPI_GetShopItemsToDisplay(out IntPtr _returnArray, out int _returnArrayLength);
		[DllImport ("ParentAPI.Windows.dll", EntryPoint = "ParentAPI_GetShopItemWithId")]
		public static extern void ParentAPI_GetShopItemWithId([MarshalAs(UnmanagedType.LPStr)] string itemId, out IntPtr _returnArray, out int _returnArrayLength);
		/// <summary>
		/// The purchase outcome arrives later through the callback, so that delegate must stay
		/// referenced until it fires.
		/// </summary>
		[DllImport ("ParentAPI.Windows.dll", EntryPoint = "ParentAPI_PurchaseShopItem")]
		public static extern void ParentAPI_PurchaseShopItem([MarshalAs(UnmanagedType.LPStr)] string shopItemId, PurchaseShopItemCallback purchaseCallback);
		[DllImport ("ParentAPI.Windows.dll", EntryPoint = "ParentAPI_RestorePurchases")]
		public static extern void ParentAPI_RestorePurchases(RestorePurchasesCallback restoreCallback);
		[DllImport ("ParentAPI.Windows.dll", EntryPoint = "ParentAPI_SwitchAppsForShopItem")]
		public static extern void ParentAPI_SwitchAppsForShopItem([MarshalAs(UnmanagedType.LPStr)] string shopItemId);
		
		
		[DllImport ("ParentAPI.Windows.dll", EntryPoint = "ParentAPI_GiveEntitlement")]
		public static extern void ParentAPI_GiveEntitlement([MarshalAs(UnmanagedType.LPStr)] string shopItemId);
	
		[DllImport ("ParentAPI.Windows.dll", EntryPoint = "ParentAPI_SetEnvironmentKey")]
		public static extern void ParentAPI_SetEnvironmentKey([MarshalAs(UnmanagedType.LPStr)] string parameter);
		
		//Unity SendMessage functions
		[DllImport ("ParentAPI.Windows.dll", EntryPoint = "ParentAPI_SetInitCompleteCallback")]
		public static extern void ParentAPI_SetInitCompleteCallback([MarshalAs(UnmanagedType.LPStr)] string gameObjectName, [MarshalAs(UnmanagedType.LPStr)] string methodName, [MarshalAs(UnmanagedType.LPStr)] string parameter);		
		/// <summary>
		/// Unlike the delegate registrations, these registration calls name a Unity receiver by
		/// GameObject name and method name, plus a string parameter, all as ANSI strings. No
		/// managed delegate has to stay alive for them.
		/// </summary>
		[DllImport ("ParentAPI.Windows.dll", EntryPoint = "ParentAPI_SetParentAPICloseCallback")]
		public static extern void ParentAPI_SetParentAPICloseCallback([MarshalAs(UnmanagedType.LPStr)] string gameObjectName, [MarshalAs(UnmanagedType.LPStr)] string methodName, [MarshalAs(UnmanagedType.LPStr)] string parameter);		
		[DllImport ("ParentAPI.Windows.dll", EntryPoint = "ParentAPI_SetArtifactViewerCallback")]
		public static extern void ParentAPI_SetArtifactViewerCallback([MarshalAs(UnmanagedType.LPStr)] string gameObjectName, [MarshalAs(UnmanagedType.LPStr)] string methodName, [MarshalAs(UnmanagedType.LPStr)] string parameter);
		
		[DllImport ("ParentAPI.Windows.dll", EntryPoint = "ParentAPI_SetShopViewerCallback")]
		public static extern void ParentAPI_SetShopViewerCallback([MarshalAs(UnmanagedType.LPStr)] string gameObjectName, [MarshalAs(UnmanagedType.LPStr)] string methodName, [MarshalAs(UnmanagedType.LPStr)] string parameter);
		[DllImport ("ParentAPI.Windows.dll", EntryPoint = "ParentAPI_SetShopAvailableCallback")]
		public static extern void ParentAPI_SetShopAvailableCallback([MarshalAs(UnmanagedType.LPStr)] string gameObjectName, [MarshalAs(UnmanagedType.LPStr)] string methodName, [MarshalAs(UnmanagedType.LPStr)] string parameter);
		[DllImport ("ParentAPI.Windows.dll", EntryPoint = "ParentAPI_SetPurchaseShopItemCallback")]
		public static extern void ParentAPI_SetPurchaseShopItemCallback([MarshalAs(UnmanagedType.LPStr)] string gameObjectName, [MarshalAs(UnmanagedType.LPStr)] string methodName, [MarshalAs(UnmanagedType.LPStr)] string parameter);
		[DllImport ("ParentAPI.Windows.dll", EntryPoint = "ParentAPI_SetRestorePurchaseCallback")]
		public static extern void ParentAPI_SetRestorePurchaseCallback([MarshalAs(UnmanagedType.LPStr)] string gameObjectName, [MarshalAs(UnmanagedType.LPStr)] string methodName, [MarshalAs(UnmanagedType.LPStr)] string parameter);
		
		[DllImport ("ParentAPI.Windows.dll", EntryPoint = "ParentAPI_SetABTestingClientID")]
		public static extern void ParentAPI_SetABTestingClientID([MarshalAs(UnmanagedType.LPStr)] string clientId);
		
		
		/// <summary>
		/// Created once per bridge instance together with this object and exposed through
		/// CloudServices. Initialize and Deinitialize drive its lifecycle.
		/// </summary>
		private CloudServicesClientCSharp.NativeBridge_Base m_cloudServices = new CloudServicesClientCSharp.NativeBridge_Metro();
		public override CloudServicesClientCSharp.NativeBridge_Base CloudServices
		{
			get { return m_cloudServices; }
		}

		/// <summary>
		/// GetServerURL and GetServerAuth run after both LoadFunctions calls and before the cloud
		/// bridge's Initialize. The cloud services therefore start with the server values the
		/// native library reports at that moment.
		/// </summary>
		public override void Initialize()
		{
			LoadFunctions();
			m_cloudServices.LoadFunctions();
			m_cloudServices.Initialize(GetServerURL(), GetServerAuth());
		}

		/// <summary>
		/// The cloud bridge is deinitialized and unloaded before this bridge unloads, mirroring
		/// Initialize in reverse.
		/// </summary>
		public override void Deinitialize()
		{
			m_cloudServices.Deinitialize();
			m_cloudServices.UnloadFunctions();
			UnloadFunctions();
		}

		

		/// <summary>
		/// The filename goes through the import's UTF-8 marshaling, so non-ASCII paths reach SQLite
		/// intact.
		/// </summary>
		public override int sqlite3_open_WRAPPER(string filename, out IntPtr db) { return sqlite3_open(filename, out db); }
		public override int sqlite3_close_WRAPPER(IntPtr db) { return sqlite3_close(db); }
		/// <summary>
		/// Passes nByte and pzTail through unchanged. Callers supply -1 and IntPtr.Zero when they
		/// want the whole string and no tail.
		/// </summary>
		public override int sqlite3_prepare_v2_WRAPPER(IntPtr db, string zSql, int nByte, out IntPtr ppStmpt, IntPtr pzTail) { return sqlite3_prepare_v2(db, zSql, nByte, out ppStmpt, pzTail); }
		public override int sqlite3_step_WRAPPER(IntPtr stmHandle) { return sqlite3_step(stmHandle); }
		public override int sqlite3_finalize_WRAPPER(IntPtr stmHandle) { return sqlite3_finalize(stmHandle); }
		public override IntPtr sqlite3_errmsg_WRAPPER(IntPtr db) { return sqlite3_errmsg(db); }
		public override int sqlite3_column_count_WRAPPER(IntPtr stmHandle) { return sqlite3_column_count(stmHandle); }
		public override IntPtr sqlite3_column_name_WRAPPER(IntPtr stmHandle, int iCol) { return sqlite3_column_name(stmHandle, iCol); }
		public override int sqlite3_column_type_WRAPPER(IntPtr stmHandle, int iCol) { return sqlite3_column_type(stmHandle, iCol); }
		public override int sqlite3_column_int_WRAPPER(IntPtr stmHandle, int iCol) { return sqlite3_column_int(stmHandle, iCol); }
		public override IntPtr sqlite3_column_text_WRAPPER(IntPtr stmHandle, int iCol) { return sqlite3_column_text(stmHandle, iCol); }
		public override double sqlite3_column_double_WRAPPER(IntPtr stmHandle, int iCol) { return sqlite3_column_double(stmHandle, iCol); }
		public override IntPtr sqlite3_column_blob_WRAPPER(IntPtr stmHandle, int iCol) { return sqlite3_column_blob(stmHandle, iCol); }
		public override int sqlite3_column_bytes_WRAPPER(IntPtr stmHandle, int iCol) { return sqlite3_column_bytes(stmHandle, iCol); }

		
		/// <summary>
		/// Callback delegates are handed straight to native code, so the keep-alive rule on the
		/// imports applies to whoever calls these overrides.
		/// </summary>
		public override void InitializeParentAPI_ForPlatform(InitCompleteCallback initCallback, string platform) { ParentAPI_InitializeParentAPI_ForPlatform(initCallback, platform); }
		public override void OpenParentFunctionality(bool isChildApp, ParentUICloseCallback closeCallback, string deepLink) { ParentAPI_OpenParentFunctionality(isChildApp, closeCallback, deepLink); }
		public override bool IsParentFunctionalityOpen() { return ParentAPI_IsParentFunctionalityOpen(); }
		public override void RegisterArtifactViewerCallback(ArtifactViewerCallback artviewCallback) { ParentAPI_RegisterArtifactViewerCallback(artviewCallback); }
		public override void SetUpAnalytics(string key, string secret) { ParentAPI_SetUpAnalytics(key, secret); }
		
		public override void RegisterShopViewerCallback(ShopViewerCallback viewCallback) { ParentAPI_RegisterShopViewerCallback(viewCallback); }

		/// <summary>
		/// Each getter returns a fresh managed copy of the native string.
		/// </summary>
		public override string GetServerURL() { return ParentAPI_GetServerURL(); }
		public override string GetServerAuth() { return ParentAPI_GetServerAuth(); }
		public override string GetAnalyticsUID() { return ParentAPI_GetAnalyticsUID(); }
		public override string GetSWID() { return ParentAPI_GetSWID(); }
		public override string GetAccessToken() { return ParentAPI_GetAccessToken(); }
		public override void SetServerEnvironment(string environment) { ParentAPI_SetServerEnvironment(environment); }
		public override void SetCertificatePinningEnabled(bool enabled) { ParentAPI_SetCertificatePinningEnabled(enabled); }


		public override void IsShopAvailable(ShopAvailableCallback availableCallback) { ParentAPI_IsShopAvailable(availableCallback); }
		/// <summary>
		/// Copies the native buffer before freeing it, because the pointer is invalid after
		/// FreeCoTaskMem. For example, a pointer with size 12 yields a new byte[12] holding those
		/// 12 bytes. The byte layout is left to the caller to parse.
		/// </summary>
		public override byte[] GetAvailableShopItems() { 
		    IntPtr _buffPtr = IntPtr.Zero;
			Int32 _buffSize = 0;
			ParentAPI_GetAvailableShopItems(out _buffPtr, out _buffSize);
			byte[] _managedBuff = new byte[_buffSize];
			Marshal.Copy(_buffPtr, _managedBuff, 0, _buffSize);
			Marshal.FreeCoTaskMem(_buffPtr);
			return _managedBuff;
		}
		/// <summary>
		/// Same copy-then-free sequence as GetAvailableShopItems, applied to the purchased-items
		/// buffer.
		/// </summary>
		public override byte[] GetPurchasedShopItems() { 
		    IntPtr _buffPtr = IntPtr.Zero;
			Int32 _buffSize = 0;
			ParentAPI_GetPurchasedShopItems(out _buffPtr, out _buffSize); 
			byte[] _managedBuff = new byte[_buffSize];
			Marshal.Copy(_buffPtr, _managedBuff, 0, _buffSize);
			Marshal.FreeCoTaskMem(_buffPtr);
			return _managedBuff;
		}
		/// <summary>
		/// Same copy-then-free sequence, applied to the items the native side selects for display.
		/// </summary>
		public override byte[] GetShopItemsToDisplay() { 
		    IntPtr _buffPtr = IntPtr.Zero;
			Int32 _buffSize = 0;
			ParentAPI_GetShopItemsToDisplay(out _buffPtr, out _buffSize);
			byte[] _managedBuff = new byte[_buffSize];
			Marshal.Copy(_buffPtr, _managedBuff, 0, _buffSize);
			Marshal.FreeCoTaskMem(_buffPtr);
			return _managedBuff;
		}
		/// <summary>
		/// itemId crosses as an ANSI string; the returned item data is copied and freed the same
		/// way as the list getters.
		/// </summary>
		public override byte[] GetShopItemWithId(string itemId) { 
		    IntPtr _buffPtr = IntPtr.Zero;
			Int32 _buffSize = 0;
			ParentAPI_GetShopItemWithId(itemId, out _buffPtr, out _buffSize);
			byte[] _managedBuff = new byte[_buffSize];
			Marshal.Copy(_buffPtr, _managedBuff, 0, _buffSize);
			Marshal.FreeCoTaskMem(_buffPtr);
			return _managedBuff;
		}
		/// <summary>
		/// Returns immediately; the result is reported through purchaseCallback.
		/// </summary>
		public override void PurchaseShopItem(string shopItemId, PurchaseShopItemCallback purchaseCallback) { ParentAPI_PurchaseShopItem(shopItemId, purchaseCallback); }
		public override void RestorePurchases(RestorePurchasesCallback restoreCallback) { ParentAPI_RestorePurchases(restoreCallback); }
		/// <summary>
		/// Takes only the item id and reports nothing back to managed code.
		/// </summary>
		public override void SwitchAppsForShopItem(string shopItemId) { ParentAPI_SwitchAppsForShopItem(shopItemId); }
		
		
		
		
		
		/// <summary>
		/// Both methods are empty because the runtime resolves DllImport entry points itself on
		/// first call, so no explicit loading or unloading is needed here. Initialize and
		/// Deinitialize still call them to keep the shared lifecycle order.
		/// </summary>
		public override void LoadFunctions() { }
		public override void UnloadFunctions() { }



		/// <summary>
		/// Passes the item id to the native side with no result returned.
		/// </summary>
		public override void GiveEntitlement(string shopItemId) { ParentAPI_GiveEntitlement(shopItemId); }
		public override void SetEnvironmentKey(string parameter) { ParentAPI_SetEnvironmentKey(parameter); }
		/// <summary>
		/// Each Set...Callback override forwards a Unity receiver's GameObject name, method name
		/// and parameter string to the native registration of the same kind.
		/// </summary>
		public override void SetInitCompleteCallback(string gameObjectName, string methodName, string parameter) { ParentAPI_SetInitCompleteCallback(gameObjectName, methodName, parameter); }
		public override void SetParentAPICloseCallback(string gameObjectName, string methodName, string parameter) { ParentAPI_SetParentAPICloseCallback(gameObjectName, methodName, parameter); }
		public override void SetArtifactViewerCallback(string gameObjectName, string methodName, string parameter) { ParentAPI_SetArtifactViewerCallback(gameObjectName, methodName, parameter); }
		public override void SetShopViewerCallback(string gameObjectName, string methodName, string parameter) { ParentAPI_SetShopViewerCallback(gameObjectName, methodName, parameter); }
		public override void SetShopAvailableCallback(string gameObjectName, string methodName, string parameter) { ParentAPI_SetShopAvailableCallback(gameObjectName, methodName, parameter); }
		public override void SetPurchaseShopItemCallback(string gameObjectName, string methodName, string parameter) { ParentAPI_SetPurchaseShopItemCallback(gameObjectName, methodName, parameter); }
		public override void SetRestorePurchaseCallback(string gameObjectName, string methodName, string parameter) { ParentAPI_SetRestorePurchaseCallback(gameObjectName, methodName, parameter); }
		/// <summary>
		/// Forwards the client id as an ANSI string.
		/// </summary>
		public override void SetABTestingClientID(string clientId) { ParentAPI_SetABTestingClientID(clientId); }
	}
}
