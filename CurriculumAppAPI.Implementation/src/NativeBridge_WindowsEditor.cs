/*
 * Binds the native functions of a library in the project's Bundles folder to static delegate
 * fields, and exposes each one through an override of the base bridge for use in the Windows
 * editor. Initialize binds these symbols first. It then has a separate cloud-services bridge bind
 * its own functions and start with a server URL and auth string, both read through the functions
 * just bound. Deinitialize tears everything down in reverse order. Most overrides forward their
 * arguments unchanged, but the four shop-item getters copy a native buffer into a managed byte
 * array and then free it. Every delegate field is static, so all instances share one binding.
 */
using System;
using System.Runtime.InteropServices;
using CloudServicesClientCSharp;
using static CloudServicesClientCSharp.NativeHelpers;
using UnityEngine;

namespace CurriculumAppAPI.Implementation
{
	/// <summary>
	/// Each delegate field below starts null and only LoadFunctions assigns it, so every wrapper in
	/// this class throws NullReferenceException if called before LoadFunctions has run.
	/// </summary>
	public class NativeBridge_WindowsEditor : NativeBridge_Base
	{
		//===========================================================================================================================
		#region DELEGATES
		//===========================================================================================================================

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate int DELEGATE_sqlite3_open([MarshalAs((UnmanagedType)48 /* LPUTF8Str: SQLite takes a UTF-8 path */)] string filename, out IntPtr db);
		/// <summary>
		/// The out handle is the connection that later calls receive as db, either directly or
		/// through a statement prepared on it, and that sqlite3_close releases.
		/// </summary>
		public static DELEGATE_sqlite3_open sqlite3_open = null;

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate int DELEGATE_sqlite3_close(IntPtr db);
		public static DELEGATE_sqlite3_close sqlite3_close = null;

		/// <summary>
		/// Under SQLite's contract, a negative nByte makes it read zSql up to the first NUL.
		/// ppStmpt receives the handle that step, the column readers and finally finalize all take.
		/// pzTail is a raw pointer, so a caller that doesn't need the unused tail of the SQL can
		/// pass IntPtr.Zero.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate int DELEGATE_sqlite3_prepare_v2(
			 IntPtr db,															/* Database handle */
			[MarshalAs(UnmanagedType.LPStr)] string zSql,						/* SQL statement, UTF-8 encoded */
			int nByte,															/* Maximum length of zSql in bytes. */
			out IntPtr ppStmpt,													/* OUT: Statement handle */
			IntPtr pzTail);														/* OUT: Pointer to unused portion of zSql */
		public static DELEGATE_sqlite3_prepare_v2 sqlite3_prepare_v2 = null;

		/// <summary>
		/// Returns an SQLite result code for each call: SQLITE_ROW (100) means a row is ready for
		/// the column readers, and SQLITE_DONE (101) means there are no more rows.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate int DELEGATE_sqlite3_step(IntPtr stmHandle);
		public static DELEGATE_sqlite3_step sqlite3_step = null;

		/// <summary>
		/// Releases a statement produced by prepare_v2, after which the handle must not be passed
		/// to any other call.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate int DELEGATE_sqlite3_finalize(IntPtr stmHandle);
		public static DELEGATE_sqlite3_finalize sqlite3_finalize = null;

		/// <summary>
		/// Declared as IntPtr rather than string because the message buffer belongs to SQLite. A
		/// string return would make the marshaller free that buffer, so the caller converts the
		/// pointer itself.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate IntPtr DELEGATE_sqlite3_errmsg(IntPtr db);
		public static DELEGATE_sqlite3_errmsg sqlite3_errmsg = null;

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate int DELEGATE_sqlite3_column_count(IntPtr stmHandle);
		public static DELEGATE_sqlite3_column_count sqlite3_column_count = null;

		/// <summary>
		/// Also returns a pointer SQLite owns; it remains valid until the statement is finalized,
		/// so copy it before finalizing.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate IntPtr DELEGATE_sqlite3_column_name(IntPtr stmHandle, int iCol);
		public static DELEGATE_sqlite3_column_name sqlite3_column_name = null;

		/// <summary>
		/// Returns SQLite's type code for the column in the current row (1 integer, 2 float, 3
		/// text, 4 blob, 5 null), which tells a caller which reader below fits.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate int DELEGATE_sqlite3_column_type(IntPtr stmHandle, int iCol);
		public static DELEGATE_sqlite3_column_type sqlite3_column_type = null;

		/// <summary>
		/// Reads a 32-bit value; SQLite converts other storage classes, and a NULL column reads as
		/// 0.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate int DELEGATE_sqlite3_column_int(IntPtr stmHandle, int iCol);
		public static DELEGATE_sqlite3_column_int sqlite3_column_int = null;

		/// <summary>
		/// The text pointer is SQLite-owned and stays valid only until the next step, reset or
		/// finalize on this statement, so copy it before stepping again.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate IntPtr DELEGATE_sqlite3_column_text(IntPtr stmHandle, int iCol);
		public static DELEGATE_sqlite3_column_text sqlite3_column_text = null;

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate double DELEGATE_sqlite3_column_double(IntPtr stmHandle, int iCol);
		public static DELEGATE_sqlite3_column_double sqlite3_column_double = null;

		/// <summary>
		/// A blob pointer carries no length, so pair it with sqlite3_column_bytes for the same row
		/// and column; a zero-length blob comes back as a null pointer.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate IntPtr DELEGATE_sqlite3_column_blob(IntPtr stmHandle, int iCol);
		public static DELEGATE_sqlite3_column_blob sqlite3_column_blob = null;

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate int DELEGATE_sqlite3_column_bytes(IntPtr stmHandle, int iCol);
		public static DELEGATE_sqlite3_column_bytes sqlite3_column_bytes = null;

		/// <summary>
		/// The marshaller turns initCallback into a function pointer that doesn't keep the managed
		/// delegate alive. Whoever passes a callback here, or to any callback-taking delegate
		/// below, must hold a reference to it for as long as native code may call it.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void DELEGATE_ParentAPI_InitializeParentAPI_ForPlatform(InitCompleteCallback initCallback, [MarshalAs(UnmanagedType.LPStr)] string platform);
		public static DELEGATE_ParentAPI_InitializeParentAPI_ForPlatform ParentAPI_InitializeParentAPI_ForPlatform = null;

		/// <summary>
		/// A bool without MarshalAs is marshalled as a 4-byte Win32 BOOL, so the native side must
		/// take a 32-bit value. The same holds for the bool result and parameter further down.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void DELEGATE_ParentAPI_OpenParentFunctionality(bool isChildApp, ParentUICloseCallback closeCallback, [MarshalAs(UnmanagedType.LPStr)] string deepLink);
		public static DELEGATE_ParentAPI_OpenParentFunctionality ParentAPI_OpenParentFunctionality = null;

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate bool DELEGATE_ParentAPI_IsParentFunctionalityOpen();
		public static DELEGATE_ParentAPI_IsParentFunctionalityOpen ParentAPI_IsParentFunctionalityOpen = null;

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void DELEGATE_ParentAPI_RegisterArtifactViewerCallback(ArtifactViewerCallback artviewCallback);
		public static DELEGATE_ParentAPI_RegisterArtifactViewerCallback ParentAPI_RegisterArtifactViewerCallback = null;

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void DELEGATE_ParentAPI_SetUpAnalytics([MarshalAs(UnmanagedType.LPStr)] string key, [MarshalAs(UnmanagedType.LPStr)] string secret);
		public static DELEGATE_ParentAPI_SetUpAnalytics ParentAPI_SetUpAnalytics = null;

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void DELEGATE_ParentAPI_RegisterShopViewerCallback(ShopViewerCallback viewCallback);
		public static DELEGATE_ParentAPI_RegisterShopViewerCallback ParentAPI_RegisterShopViewerCallback = null;

		/// <summary>
		/// With a string return, the marshaller copies the native char* into a managed string and
		/// then frees it with CoTaskMemFree. The native function must therefore return a buffer
		/// allocated for that release, and the same holds for the four string getters after this
		/// one.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate string DELEGATE_ParentAPI_GetServerURL();
		public static DELEGATE_ParentAPI_GetServerURL ParentAPI_GetServerURL = null;

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate string DELEGATE_ParentAPI_GetServerAuth();
		public static DELEGATE_ParentAPI_GetServerAuth ParentAPI_GetServerAuth = null;

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate string DELEGATE_ParentAPI_GetAnalyticsUID();
		public static DELEGATE_ParentAPI_GetAnalyticsUID ParentAPI_GetAnalyticsUID = null;

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate string DELEGATE_ParentAPI_GetSWID();
		public static DELEGATE_ParentAPI_GetSWID ParentAPI_GetSWID = null;

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate string DELEGATE_ParentAPI_GetAccessToken();
		public static DELEGATE_ParentAPI_GetAccessToken ParentAPI_GetAccessToken = null;

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void DELEGATE_ParentAPI_SetServerEnvironment([MarshalAs(UnmanagedType.LPStr)] string environment);
		public static DELEGATE_ParentAPI_SetServerEnvironment ParentAPI_SetServerEnvironment = null;

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void DELEGATE_ParentAPI_SetCertificatePinningEnabled(bool enabled);
		public static DELEGATE_ParentAPI_SetCertificatePinningEnabled ParentAPI_SetCertificatePinningEnabled = null;

		/// <summary>
		/// Returns void, so whatever the native side reports about availability can only reach
		/// managed code through the callback passed in.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void DELEGATE_ParentAPI_IsShopAvailable(ShopAvailableCallback availableCallback);
		public static DELEGATE_ParentAPI_IsShopAvailable ParentAPI_IsShopAvailable = null;

		/// <summary>
		/// Native code reports a buffer through two out values: its address and its length in
		/// bytes. The managed override copies that buffer and frees it.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void DELEGATE_ParentAPI_GetAvailableShopItems(out IntPtr _returnArray, out int _returnArrayLength);
		public static DELEGATE_ParentAPI_GetAvailableShopItems ParentAPI_GetAvailableShopItems = null;

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void DELEGATE_ParentAPI_GetPurchasedShopItems(out IntPtr _returnArray, out int _returnArrayLength);
		public static DELEGATE_ParentAPI_GetPurchasedShopItems ParentAPI_GetPurchasedShopItems = null;

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void DELEGATE_ParentAPI_GetShopItemsToDisplay(out IntPtr _returnArray, out int _returnArrayLength);
		public static DELEGATE_ParentAPI_GetShopItemsToDisplay ParentAPI_GetShopItemsToDisplay = null;

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void DELEGATE_ParentAPI_GetShopItemWithId([MarshalAs(UnmanagedType.LPStr)] string itemId, out IntPtr _returnArray, out int _returnArrayLength);
		public static DELEGATE_ParentAPI_GetShopItemWithId ParentAPI_GetShopItemWithId = null;

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void DELEGATE_ParentAPI_PurchaseShopItem([MarshalAs(UnmanagedType.LPStr)] string shopItemId, PurchaseShopItemCallback purchaseCallback);
		public static DELEGATE_ParentAPI_PurchaseShopItem ParentAPI_PurchaseShopItem = null;

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void DELEGATE_ParentAPI_RestorePurchases(RestorePurchasesCallback restoreCallback);
		public static DELEGATE_ParentAPI_RestorePurchases ParentAPI_RestorePurchases = null;

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void DELEGATE_ParentAPI_SwitchAppsForShopItem([MarshalAs(UnmanagedType.LPStr)] string shopItemId);
		public static DELEGATE_ParentAPI_SwitchAppsForShopItem ParentAPI_SwitchAppsForShopItem = null;

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void DELEGATE_ParentAPI_GiveEntitlement([MarshalAs(UnmanagedType.LPStr)] string shopItemId);
		public static DELEGATE_ParentAPI_GiveEntitlement ParentAPI_GiveEntitlement = null;

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void DELEGATE_ParentAPI_SetEnvironmentKey([MarshalAs(UnmanagedType.LPStr)] string parameter);
		public static DELEGATE_ParentAPI_SetEnvironmentKey ParentAPI_SetEnvironmentKey = null;

		/// <summary>
		/// Unlike the callback-taking delegates above, this one and the six Set...Callback
		/// delegates after it pass only three ANSI strings: a game object name, a method name and a
		/// parameter.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void DELEGATE_ParentAPI_SetInitCompleteCallback([MarshalAs(UnmanagedType.LPStr)] string gameObjectName, [MarshalAs(UnmanagedType.LPStr)] string methodName, [MarshalAs(UnmanagedType.LPStr)] string parameter);
		public static DELEGATE_ParentAPI_SetInitCompleteCallback ParentAPI_SetInitCompleteCallback = null;

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void DELEGATE_ParentAPI_SetParentAPICloseCallback([MarshalAs(UnmanagedType.LPStr)] string gameObjectName, [MarshalAs(UnmanagedType.LPStr)] string methodName, [MarshalAs(UnmanagedType.LPStr)] string parameter);
		public static DELEGATE_ParentAPI_SetParentAPICloseCallback ParentAPI_SetParentAPICloseCallback = null;

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void DELEGATE_ParentAPI_SetArtifactViewerCallback([MarshalAs(UnmanagedType.LPStr)] string gameObjectName, [MarshalAs(UnmanagedType.LPStr)] string methodName, [MarshalAs(UnmanagedType.LPStr)] string parameter);
		public static DELEGATE_ParentAPI_SetArtifactViewerCallback ParentAPI_SetArtifactViewerCallback = null;

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void DELEGATE_ParentAPI_SetShopViewerCallback([MarshalAs(UnmanagedType.LPStr)] string gameObjectName, [MarshalAs(UnmanagedType.LPStr)] string methodName, [MarshalAs(UnmanagedType.LPStr)] string parameter);
		public static DELEGATE_ParentAPI_SetShopViewerCallback ParentAPI_SetShopViewerCallback = null;

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void DELEGATE_ParentAPI_SetShopAvailableCallback([MarshalAs(UnmanagedType.LPStr)] string gameObjectName, [MarshalAs(UnmanagedType.LPStr)] string methodName, [MarshalAs(UnmanagedType.LPStr)] string parameter);
		public static DELEGATE_ParentAPI_SetShopAvailableCallback ParentAPI_SetShopAvailableCallback = null;

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void DELEGATE_ParentAPI_SetPurchaseShopItemCallback([MarshalAs(UnmanagedType.LPStr)] string gameObjectName, [MarshalAs(UnmanagedType.LPStr)] string methodName, [MarshalAs(UnmanagedType.LPStr)] string parameter);
		public static DELEGATE_ParentAPI_SetPurchaseShopItemCallback ParentAPI_SetPurchaseShopItemCallback = null;

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void DELEGATE_ParentAPI_SetRestorePurchaseCallback([MarshalAs(UnmanagedType.LPStr)] string gameObjectName, [MarshalAs(UnmanagedType.LPStr)] string methodName, [MarshalAs(UnmanagedType.LPStr)] string parameter);
		public static DELEGATE_ParentAPI_SetRestorePurchaseCallback ParentAPI_SetRestorePurchaseCallback = null;

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void DELEGATE_ParentAPI_SetABTestingClientID([MarshalAs(UnmanagedType.LPStr)] string clientId);
		public static DELEGATE_ParentAPI_SetABTestingClientID ParentAPI_SetABTestingClientID = null;


		//===========================================================================================================================
		#endregion
		//===========================================================================================================================


		CloudServicesClientCSharp.NativeBridge_Base m_cloudServices = new CloudServicesClientCSharp.NativeBridge_WindowsEditor();

		/// <summary>
		/// Returns the instance created when this object is constructed. It is a bridge type from
		/// the cloud-services namespace with its own LoadFunctions and UnloadFunctions, and
		/// Initialize and Deinitialize drive it.
		/// </summary>
		override public CloudServicesClientCSharp.NativeBridge_Base CloudServices
		{
			get { return m_cloudServices; }
		}

		//===========================================================================================================================
		#region INITIALIZATION FUNCTIONS
		//===========================================================================================================================

		override public void Initialize()
		{
			// Must run first: GetServerURL and GetServerAuth, two lines down, call delegate fields
			// that stay null until this call binds them.
			LoadFunctions();
			// The cloud-services bridge binds its own functions before its Initialize, following
			// the same order as this method.
			m_cloudServices.LoadFunctions();
			// The URL and auth string are read from the native library just loaded and handed
			// straight to the cloud-services bridge.
			m_cloudServices.Initialize(GetServerURL(), GetServerAuth());
		}

		override public void Deinitialize()
		{
			// Reverses Initialize: the cloud-services bridge shuts down and unbinds before this
			// class releases its own library.
			m_cloudServices.Deinitialize();
			m_cloudServices.UnloadFunctions();
			// Runs last. The static delegate fields keep their old values afterwards, so no
			// wrapper here may be called again until LoadFunctions runs.
			UnloadFunctions();
		}

		//===========================================================================================================================
		#endregion
		//===========================================================================================================================



		//===========================================================================================================================
		#region SQLITE3 FUNCTIONS
		//===========================================================================================================================

		override public int sqlite3_open_WRAPPER(string filename, out IntPtr db)
		{
			// Returns SQLite's result code, 0 on success. The out handle is what later calls pass
			// as db.
			return sqlite3_open(filename, out db);
		}

		override public int sqlite3_close_WRAPPER(IntPtr db)
		{
			// Under SQLite's contract, this returns SQLITE_BUSY (5) and leaves the connection open
			// while statements prepared on db are still unfinalized.
			return sqlite3_close(db);
		}

		override public int sqlite3_prepare_v2_WRAPPER(
			 IntPtr db,
			string zSql,
			int nByte,
			out IntPtr ppStmpt,
			IntPtr pzTail)
		{
			// zSql is converted by the LPStr attribute on the delegate, not here; this wrapper
			// passes every argument through as is.
			return sqlite3_prepare_v2(db, zSql, nByte, out ppStmpt, pzTail);
		}

		override public int sqlite3_step_WRAPPER(IntPtr stmHandle)
		{
			return sqlite3_step(stmHandle);
		}

		override public int sqlite3_finalize_WRAPPER(IntPtr stmHandle)
		{
			return sqlite3_finalize(stmHandle);
		}

		override public IntPtr sqlite3_errmsg_WRAPPER(IntPtr db)
		{
			// Gives the message for the most recent failed call on db. The caller must convert the
			// pointer itself and must not free it.
			return sqlite3_errmsg(db);
		}

		override public int sqlite3_column_count_WRAPPER(IntPtr stmHandle)
		{
			return sqlite3_column_count(stmHandle);
		}

		override public IntPtr sqlite3_column_name_WRAPPER(IntPtr stmHandle, int iCol)
		{
			return sqlite3_column_name(stmHandle, iCol);
		}

		override public int sqlite3_column_type_WRAPPER(IntPtr stmHandle, int iCol)
		{
			return sqlite3_column_type(stmHandle, iCol);
		}

		override public int sqlite3_column_int_WRAPPER(IntPtr stmHandle, int iCol)
		{
			return sqlite3_column_int(stmHandle, iCol);
		}

		override public IntPtr sqlite3_column_text_WRAPPER(IntPtr stmHandle, int iCol)
		{
			// Returns the raw SQLite-owned pointer; pair it with sqlite3_column_bytes_WRAPPER for
			// the byte length.
			return sqlite3_column_text(stmHandle, iCol);
		}

		override public double sqlite3_column_double_WRAPPER(IntPtr stmHandle, int iCol)
		{
			return sqlite3_column_double(stmHandle, iCol);
		}

		override public IntPtr sqlite3_column_blob_WRAPPER(IntPtr stmHandle, int iCol)
		{
			return sqlite3_column_blob(stmHandle, iCol);
		}

		override public int sqlite3_column_bytes_WRAPPER(IntPtr stmHandle, int iCol)
		{
			// For a text column this is the byte length of the UTF-8 form without its terminator;
			// for a blob it is the blob's size.
			return sqlite3_column_bytes(stmHandle, iCol);
		}

		//===========================================================================================================================
		#endregion
		//===========================================================================================================================
		#region ParentAPI_FUNCTIONS
		//===========================================================================================================================

		override public void InitializeParentAPI_ForPlatform(InitCompleteCallback initCallback, string platform)
		{
			// platform is converted to ANSI text by the delegate's attribute. initCallback is
			// subject to the lifetime rule described on the delegate.
			ParentAPI_InitializeParentAPI_ForPlatform(initCallback, platform);
		}

		override public void OpenParentFunctionality(bool isChildApp, ParentUICloseCallback closeCallback, string deepLink)
		{
			// deepLink crosses as an ANSI string. closeCallback, like initCallback, must stay
			// referenced while native code may still call it.
			ParentAPI_OpenParentFunctionality(isChildApp, closeCallback, deepLink);
		}

		override public bool IsParentFunctionalityOpen()
		{
			// The native BOOL result is converted back to a managed bool by default marshalling.
			return ParentAPI_IsParentFunctionalityOpen();
		}

		override public void RegisterArtifactViewerCallback(ArtifactViewerCallback artviewCallback)
		{
			ParentAPI_RegisterArtifactViewerCallback(artviewCallback);
		}

		override public void SetUpAnalytics(string key, string secret)
		{
			// key and secret go to native code as ANSI strings, and nothing is kept on the managed
			// side.
			ParentAPI_SetUpAnalytics(key, secret);
		}
		override public void RegisterShopViewerCallback(ShopViewerCallback viewCallback)
		{
			ParentAPI_RegisterShopViewerCallback(viewCallback);
		}


		override public string GetServerURL()
		{
			// Initialize calls this before the cloud-services bridge starts, so it depends on
			// LoadFunctions having run first.
			return ParentAPI_GetServerURL();
		}

		override public string GetServerAuth()
		{
			return ParentAPI_GetServerAuth();
		}


		override public string GetAnalyticsUID()
		{
			// The native string is copied into a managed string and its buffer released by the
			// marshaller, as described on the delegate.
			return ParentAPI_GetAnalyticsUID();
		}


		override public string GetSWID()
		{
			return ParentAPI_GetSWID();
		}

		override public string GetAccessToken()
		{
			return ParentAPI_GetAccessToken();
		}

		override public void SetServerEnvironment(string environment)
		{
			ParentAPI_SetServerEnvironment(environment);
		}

		override public void SetCertificatePinningEnabled(bool enabled)
		{
			ParentAPI_SetCertificatePinningEnabled(enabled);
		}

		override public void IsShopAvailable(ShopAvailableCallback availableCallback)
		{
			// The native function returns void, so the result can only come back through
			// availableCallback, which must stay referenced until it is called.
			ParentAPI_IsShopAvailable(availableCallback);
		}

		override public byte[] GetAvailableShopItems()
		{
			// IntPtr.Zero and 0 are only initial values; the native call below sets both out
			// parameters before they are read.
			IntPtr shopItemDataPtr = IntPtr.Zero;
			int shopItemDataBytes = 0;
			// Native code writes the address of its buffer and that buffer's length in bytes.
			ParentAPI_GetAvailableShopItems(out shopItemDataPtr, out shopItemDataBytes);

			// The array is sized exactly to the reported count: a reported 48 yields a 48-byte
			// array, filled below from the buffer's first byte.
			byte[] byteArray = new byte[shopItemDataBytes];
			// The copy must come before the free on the next line, because the native buffer is no
			// longer valid once freed.
			Marshal.Copy(shopItemDataPtr, byteArray, 0, shopItemDataBytes);
			// Frees the buffer with the COM task allocator, so the native side must allocate it
			// with CoTaskMemAlloc or a matching allocator. This call does nothing when given
			// IntPtr.Zero.
			Marshal.FreeCoTaskMem(shopItemDataPtr);
			return byteArray;
		}

		override public byte[] GetPurchasedShopItems()
		{
			IntPtr shopItemDataPtr = IntPtr.Zero;
			int shopItemDataBytes = 0;
			// Uses the same copy-then-free sequence as GetAvailableShopItems, applied to the
			// purchased-items buffer.
			ParentAPI_GetPurchasedShopItems(out shopItemDataPtr, out shopItemDataBytes);

			byte[] byteArray = new byte[shopItemDataBytes];
			Marshal.Copy(shopItemDataPtr, byteArray, 0, shopItemDataBytes);
			Marshal.FreeCoTaskMem(shopItemDataPtr);
			return byteArray;
		}

		override public byte[] GetShopItemsToDisplay()
		{
			IntPtr shopItemDataPtr = IntPtr.Zero;
			int shopItemDataBytes = 0;
			// Uses the same copy-then-free sequence again; the returned array has the native
			// buffer's exact length.
			ParentAPI_GetShopItemsToDisplay(out shopItemDataPtr, out shopItemDataBytes);

			byte[] byteArray = new byte[shopItemDataBytes];
			Marshal.Copy(shopItemDataPtr, byteArray, 0, shopItemDataBytes);
			Marshal.FreeCoTaskMem(shopItemDataPtr);
			return byteArray;
		}

		override public byte[] GetShopItemWithId(string itemId)
		{
			IntPtr shopItemDataPtr = IntPtr.Zero;
			int shopItemDataBytes = 0;
			// itemId crosses as an ANSI string, and the returned buffer gets the same
			// copy-then-free handling as the other shop getters.
			ParentAPI_GetShopItemWithId(itemId, out shopItemDataPtr, out shopItemDataBytes);

			byte[] byteArray = new byte[shopItemDataBytes];
			Marshal.Copy(shopItemDataPtr, byteArray, 0, shopItemDataBytes);
			Marshal.FreeCoTaskMem(shopItemDataPtr);
			return byteArray;
		}

		override public void PurchaseShopItem(string shopItemId, PurchaseShopItemCallback purchaseCallback)
		{
			// Only the id and the callback cross. The native function returns void, so the
			// purchase outcome can arrive only through purchaseCallback, which must stay
			// referenced until then.
			ParentAPI_PurchaseShopItem(shopItemId, purchaseCallback);
		}

		override public void RestorePurchases(RestorePurchasesCallback restoreCallback)
		{
			// Returns nothing directly; any restore result comes back through restoreCallback,
			// under the same lifetime rule.
			ParentAPI_RestorePurchases(restoreCallback);
		}

		override public void SwitchAppsForShopItem(string shopItemId)
		{
			ParentAPI_SwitchAppsForShopItem(shopItemId);
		}

		//===========================================================================================================================
		#endregion
		//===========================================================================================================================



		//===========================================================================================================================
		#region LIBRARY FUNCTIONS
		//===========================================================================================================================

		private static DynamicLibrary DynamicLibrary = null;

		override public void LoadFunctions()
		{

		// The path is relative to Application.dataPath, which in the editor is the project's
		// Assets folder, so it resolves to a Bundles folder beside Assets. The library object goes
		// into the static field that UnloadFunctions later releases.
		DynamicLibrary = new DynamicLibrary(UnityEngine.Application.dataPath + "/../Bundles/CloudServicesClient.dll");

			// SQLITE3 FUNCTIONS
			sqlite3_open = DynamicLibrary.GetSymbol<DELEGATE_sqlite3_open>("sqlite3_open");
			// Each lookup gives only the export name. The generic delegate type supplies the
			// signature and Cdecl convention the marshaller uses, so the two must agree with the
			// native export of that name.
			sqlite3_close = DynamicLibrary.GetSymbol<DELEGATE_sqlite3_close>("sqlite3_close");
			sqlite3_prepare_v2 = DynamicLibrary.GetSymbol<DELEGATE_sqlite3_prepare_v2>("sqlite3_prepare_v2");
			sqlite3_step = DynamicLibrary.GetSymbol<DELEGATE_sqlite3_step>("sqlite3_step");
			sqlite3_finalize = DynamicLibrary.GetSymbol<DELEGATE_sqlite3_finalize>("sqlite3_finalize");
			sqlite3_errmsg = DynamicLibrary.GetSymbol<DELEGATE_sqlite3_errmsg>("sqlite3_errmsg");
			sqlite3_column_count = DynamicLibrary.GetSymbol<DELEGATE_sqlite3_column_count>("sqlite3_column_count");
			sqlite3_column_name = DynamicLibrary.GetSymbol<DELEGATE_sqlite3_column_name>("sqlite3_column_name");
			sqlite3_column_type = DynamicLibrary.GetSymbol<DELEGATE_sqlite3_column_type>("sqlite3_column_type");
			sqlite3_column_int = DynamicLibrary.GetSymbol<DELEGATE_sqlite3_column_int>("sqlite3_column_int");
			sqlite3_column_text = DynamicLibrary.GetSymbol<DELEGATE_sqlite3_column_text>("sqlite3_column_text");
			sqlite3_column_double = DynamicLibrary.GetSymbol<DELEGATE_sqlite3_column_double>("sqlite3_column_double");
			sqlite3_column_blob = DynamicLibrary.GetSymbol<DELEGATE_sqlite3_column_blob>("sqlite3_column_blob");
			sqlite3_column_bytes = DynamicLibrary.GetSymbol<DELEGATE_sqlite3_column_bytes>("sqlite3_column_bytes");


			// PARENT API FUNCTIONS
			ParentAPI_InitializeParentAPI_ForPlatform = DynamicLibrary.GetSymbol<DELEGATE_ParentAPI_InitializeParentAPI_ForPlatform>("ParentAPI_InitializeParentAPI_ForPlatform");
			ParentAPI_OpenParentFunctionality = DynamicLibrary.GetSymbol<DELEGATE_ParentAPI_OpenParentFunctionality>("ParentAPI_OpenParentFunctionality");
			ParentAPI_IsParentFunctionalityOpen = DynamicLibrary.GetSymbol<DELEGATE_ParentAPI_IsParentFunctionalityOpen>("ParentAPI_IsParentFunctionalityOpen");
			ParentAPI_RegisterArtifactViewerCallback = DynamicLibrary.GetSymbol<DELEGATE_ParentAPI_RegisterArtifactViewerCallback>("ParentAPI_RegisterArtifactViewerCallback");
			ParentAPI_SetUpAnalytics = DynamicLibrary.GetSymbol<DELEGATE_ParentAPI_SetUpAnalytics>("ParentAPI_SetUpAnalytics");
			ParentAPI_RegisterShopViewerCallback = DynamicLibrary.GetSymbol<DELEGATE_ParentAPI_RegisterShopViewerCallback>("ParentAPI_RegisterShopViewerCallback");
			ParentAPI_GetServerURL = DynamicLibrary.GetSymbol<DELEGATE_ParentAPI_GetServerURL>("ParentAPI_GetServerURL");
			ParentAPI_GetServerAuth = DynamicLibrary.GetSymbol<DELEGATE_ParentAPI_GetServerAuth>("ParentAPI_GetServerAuth");
			ParentAPI_GetAnalyticsUID = DynamicLibrary.GetSymbol<DELEGATE_ParentAPI_GetAnalyticsUID>("ParentAPI_GetAnalyticsUID");
			ParentAPI_GetSWID = DynamicLibrary.GetSymbol<DELEGATE_ParentAPI_GetSWID>("ParentAPI_GetSWID");
			ParentAPI_GetAccessToken = DynamicLibrary.GetSymbol<DELEGATE_ParentAPI_GetAccessToken>("ParentAPI_GetAccessToken");
			ParentAPI_SetServerEnvironment = DynamicLibrary.GetSymbol<DELEGATE_ParentAPI_SetServerEnvironment>("ParentAPI_SetServerEnvironment");
			ParentAPI_SetCertificatePinningEnabled = DynamicLibrary.GetSymbol<DELEGATE_ParentAPI_SetCertificatePinningEnabled>("ParentAPI_SetCertificatePinningEnabled");
			ParentAPI_IsShopAvailable = DynamicLibrary.GetSymbol<DELEGATE_ParentAPI_IsShopAvailable>("ParentAPI_IsShopAvailable");
			ParentAPI_GetAvailableShopItems = DynamicLibrary.GetSymbol<DELEGATE_ParentAPI_GetAvailableShopItems>("ParentAPI_GetAvailableShopItems");
			ParentAPI_GetPurchasedShopItems = DynamicLibrary.GetSymbol<DELEGATE_ParentAPI_GetPurchasedShopItems>("ParentAPI_GetPurchasedShopItems");
			ParentAPI_GetShopItemsToDisplay = DynamicLibrary.GetSymbol<DELEGATE_ParentAPI_GetShopItemsToDisplay>("ParentAPI_GetShopItemsToDisplay");
			ParentAPI_GetShopItemWithId = DynamicLibrary.GetSymbol<DELEGATE_ParentAPI_GetShopItemWithId>("ParentAPI_GetShopItemWithId");
			ParentAPI_PurchaseShopItem = DynamicLibrary.GetSymbol<DELEGATE_ParentAPI_PurchaseShopItem>("ParentAPI_PurchaseShopItem");
			ParentAPI_RestorePurchases = DynamicLibrary.GetSymbol<DELEGATE_ParentAPI_RestorePurchases>("ParentAPI_RestorePurchases");
			ParentAPI_SwitchAppsForShopItem = DynamicLibrary.GetSymbol<DELEGATE_ParentAPI_SwitchAppsForShopItem>("ParentAPI_SwitchAppsForShopItem");
			ParentAPI_GiveEntitlement = DynamicLibrary.GetSymbol<DELEGATE_ParentAPI_GiveEntitlement>("ParentAPI_GiveEntitlement");
			ParentAPI_SetEnvironmentKey = DynamicLibrary.GetSymbol<DELEGATE_ParentAPI_SetEnvironmentKey>("ParentAPI_SetEnvironmentKey");
			ParentAPI_SetInitCompleteCallback = DynamicLibrary.GetSymbol<DELEGATE_ParentAPI_SetInitCompleteCallback>("ParentAPI_SetInitCompleteCallback");
			ParentAPI_SetParentAPICloseCallback = DynamicLibrary.GetSymbol<DELEGATE_ParentAPI_SetParentAPICloseCallback>("ParentAPI_SetParentAPICloseCallback");
			ParentAPI_SetArtifactViewerCallback = DynamicLibrary.GetSymbol<DELEGATE_ParentAPI_SetArtifactViewerCallback>("ParentAPI_SetArtifactViewerCallback");
			ParentAPI_SetShopViewerCallback = DynamicLibrary.GetSymbol<DELEGATE_ParentAPI_SetShopViewerCallback>("ParentAPI_SetShopViewerCallback");
			ParentAPI_SetShopAvailableCallback = DynamicLibrary.GetSymbol<DELEGATE_ParentAPI_SetShopAvailableCallback>("ParentAPI_SetShopAvailableCallback");
			ParentAPI_SetPurchaseShopItemCallback = DynamicLibrary.GetSymbol<DELEGATE_ParentAPI_SetPurchaseShopItemCallback>("ParentAPI_SetPurchaseShopItemCallback");
			ParentAPI_SetRestorePurchaseCallback = DynamicLibrary.GetSymbol<DELEGATE_ParentAPI_SetRestorePurchaseCallback>("ParentAPI_SetRestorePurchaseCallback");
			ParentAPI_SetABTestingClientID = DynamicLibrary.GetSymbol<DELEGATE_ParentAPI_SetABTestingClientID>("ParentAPI_SetABTestingClientID");

		}

		override public void UnloadFunctions()
		{
			// Throws NullReferenceException if LoadFunctions never ran, because the static library
			// field starts null.
			DynamicLibrary.Unload();
		}

		#endregion
		//===========================================================================================================================


		override public void GiveEntitlement(string shopItemId)
		{
			// This method and the ones after it forward exactly like the ParentAPI region above,
			// each to a delegate bound in LoadFunctions.
			ParentAPI_GiveEntitlement(shopItemId);
		}

		override public void SetEnvironmentKey(string parameter)
		{
			ParentAPI_SetEnvironmentKey(parameter);
		}

		override public void SetInitCompleteCallback(string gameObjectName, string methodName, string parameter)
		{
			// All three strings cross as ANSI text. No managed callback is passed, so there is no
			// delegate lifetime to manage here or in the Set...Callback methods below.
			ParentAPI_SetInitCompleteCallback(gameObjectName, methodName, parameter);
		}

		override public void SetParentAPICloseCallback(string gameObjectName, string methodName, string parameter)
		{
			ParentAPI_SetParentAPICloseCallback(gameObjectName, methodName, parameter);
		}

		override public void SetArtifactViewerCallback(string gameObjectName, string methodName, string parameter)
		{
			ParentAPI_SetArtifactViewerCallback(gameObjectName, methodName, parameter);
		}

		override public void SetShopViewerCallback(string gameObjectName, string methodName, string parameter)
		{
			ParentAPI_SetShopViewerCallback(gameObjectName, methodName, parameter);
		}

		override public void SetShopAvailableCallback(string gameObjectName, string methodName, string parameter)
		{
			ParentAPI_SetShopAvailableCallback(gameObjectName, methodName, parameter);
		}

		override public void SetPurchaseShopItemCallback(string gameObjectName, string methodName, string parameter)
		{
			ParentAPI_SetPurchaseShopItemCallback(gameObjectName, methodName, parameter);
		}

		override public void SetRestorePurchaseCallback(string gameObjectName, string methodName, string parameter)
		{
			ParentAPI_SetRestorePurchaseCallback(gameObjectName, methodName, parameter);
		}

		override public void SetABTestingClientID(string clientId)
		{
			// clientId crosses as an ANSI string to the function bound by the last lookup in
			// LoadFunctions.
			ParentAPI_SetABTestingClientID(clientId);
		}

	}
}
