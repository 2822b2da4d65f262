/*
 * Binds a native Android library through P/Invoke and exposes its functions as overrides of the
 * abstract bridge, so callers reach SQLite, parent-area, analytics and shop functions through one
 * type. Most overrides pass their arguments straight to the matching extern and return its result
 * unchanged. The four shop-item getters instead receive a pointer and a byte count, copy the bytes
 * into a managed array and free the native buffer. Initialize and Deinitialize also drive a second
 * bridge held in a field, from the cloud-services namespace, and feed it the server URL and auth
 * string read from this library.
 */
using System;
using System.Runtime.InteropServices;

using Native = CloudServicesClientCSharp.NativeBridge_Base;

namespace CurriculumAppAPI.Implementation
{
	public class NativeBridge_Android : NativeBridge_Base
	{
		/// <summary>
		/// Library name used by every DllImport below. The runtime maps it to the platform's shared
		/// library file when the first extern is called, so a wrong name fails only at that call,
		/// with a DllNotFoundException.
		/// </summary>
		private const string DllName = "IAParentAppAndroid";

		#region Android Plugin Methods

		/// <summary>
		/// sqlite3_open returns an SQLite result code, 0 on success, and writes a connection handle
		/// that is later passed to sqlite3_close. The file name is marshaled as a null-terminated
		/// 8-bit string.
		/// </summary>
		[DllImport(DllName, EntryPoint = "sqlite3_open")]
		public static extern int sqlite3_open([MarshalAs(UnmanagedType.LPStr)] string filename, out IntPtr db);

		[DllImport(DllName, EntryPoint = "sqlite3_close")]
		public static extern int sqlite3_close(IntPtr db);

		/// <summary>
		/// When nByte is below zero, SQLite reads zSql up to its terminator. The statement handle
		/// written to ppStmpt is released with sqlite3_finalize. pzTail is a raw pointer, so a
		/// caller that does not need the unparsed remainder can pass IntPtr.Zero.
		/// </summary>
		[DllImport(DllName, EntryPoint = "sqlite3_prepare_v2")]
		public static extern int sqlite3_prepare_v2(IntPtr db, [MarshalAs(UnmanagedType.LPStr)] string zSql, int nByte, out IntPtr ppStmpt, IntPtr pzTail);

		/// <summary>
		/// sqlite3_step returns a result code on each call: a row is ready while it reports
		/// SQLITE_ROW (100), and SQLITE_DONE (101) ends the result set.
		/// </summary>
		[DllImport(DllName, EntryPoint = "sqlite3_step")]
		public static extern int sqlite3_step(IntPtr stmHandle);

		[DllImport(DllName, EntryPoint = "sqlite3_finalize")]
		public static extern int sqlite3_finalize(IntPtr stmHandle);

		/// <summary>
		/// sqlite3_errmsg, sqlite3_column_name and sqlite3_column_text return IntPtr rather than
		/// string, so the marshaler does not try to free memory that SQLite owns. The caller reads
		/// that memory with Marshal before the next step or finalize on the same statement.
		/// </summary>
		[DllImport(DllName, EntryPoint = "sqlite3_errmsg")]
		public static extern IntPtr sqlite3_errmsg(IntPtr db);

		[DllImport(DllName, EntryPoint = "sqlite3_column_count")]
		public static extern int sqlite3_column_count(IntPtr stmHandle);

		[DllImport(DllName, EntryPoint = "sqlite3_column_name")]
		public static extern IntPtr sqlite3_column_name(IntPtr stmHandle, int iCol);

		/// <summary>
		/// Type codes follow SQLite: 1 integer, 2 float, 3 text, 4 blob, 5 null. Callers use them
		/// to choose which column getter to call.
		/// </summary>
		[DllImport(DllName, EntryPoint = "sqlite3_column_type")]
		public static extern int sqlite3_column_type(IntPtr stmHandle, int iCol);

		[DllImport(DllName, EntryPoint = "sqlite3_column_int")]
		public static extern int sqlite3_column_int(IntPtr stmHandle, int iCol);

		[DllImport(DllName, EntryPoint = "sqlite3_column_text")]
		public static extern IntPtr sqlite3_column_text(IntPtr stmHandle, int iCol);

		[DllImport(DllName, EntryPoint = "sqlite3_column_double")]
		public static extern double sqlite3_column_double(IntPtr stmHandle, int iCol);

		/// <summary>
		/// sqlite3_column_blob gives a pointer and sqlite3_column_bytes gives its length, and
		/// together they let a caller copy a blob. For example, a 16-byte blob is copied with
		/// Marshal.Copy from that pointer with length 16.
		/// </summary>
		[DllImport(DllName, EntryPoint = "sqlite3_column_blob")]
		public static extern IntPtr sqlite3_column_blob(IntPtr stmHandle, int iCol);

		[DllImport(DllName, EntryPoint = "sqlite3_column_bytes")]
		public static extern int sqlite3_column_bytes(IntPtr stmHandle, int iCol);

		/// <summary>
		/// A delegate handed to the native library is turned into a function pointer. The caller
		/// must keep the delegate object referenced for as long as native code may invoke it, or
		/// the garbage collector can reclaim it.
		/// </summary>
		[DllImport(DllName, EntryPoint = "ParentAPI_InitializeParentAPI_ForPlatform")]
		public static extern void ParentAPI_InitializeParentAPI_ForPlatform(InitCompleteCallback initCallback, [MarshalAs(UnmanagedType.LPStr)] string platform);

		[DllImport(DllName, EntryPoint = "ParentAPI_OpenParentFunctionality")]
		public static extern void ParentAPI_OpenParentFunctionality(bool isChildApp, ParentUICloseCallback closeCallback, [MarshalAs(UnmanagedType.LPStr)] string deepLink);

		[DllImport(DllName, EntryPoint = "ParentAPI_IsParentFunctionalityOpen")]
		public static extern bool ParentAPI_IsParentFunctionalityOpen();

		[DllImport(DllName, EntryPoint = "ParentAPI_RegisterArtifactViewerCallback")]
		public static extern void ParentAPI_RegisterArtifactViewerCallback(ArtifactViewerCallback artviewCallback);

		[DllImport(DllName, EntryPoint = "ParentAPI_SetUpAnalytics")]
		public static extern void ParentAPI_SetUpAnalytics([MarshalAs(UnmanagedType.LPStr)] string key, [MarshalAs(UnmanagedType.LPStr)] string secret);

		[DllImport(DllName, EntryPoint = "ParentAPI_RegisterShopViewerCallback")]
		public static extern void ParentAPI_RegisterShopViewerCallback(ShopViewerCallback viewCallback);

		/// <summary>
		/// These getters return string, so the marshaler builds a managed string from the returned
		/// 8-bit buffer and then releases that buffer with the CoTaskMem allocator.
		/// </summary>
		[DllImport(DllName, EntryPoint = "ParentAPI_GetServerURL")]
		public static extern string ParentAPI_GetServerURL();

		[DllImport(DllName, EntryPoint = "ParentAPI_GetServerAuth")]
		public static extern string ParentAPI_GetServerAuth();

		[DllImport(DllName, EntryPoint = "ParentAPI_GetAnalyticsUID")]
		public static extern string ParentAPI_GetAnalyticsUID();

		[DllImport(DllName, EntryPoint = "ParentAPI_GetSWID")]
		public static extern string ParentAPI_GetSWID();

		[DllImport(DllName, EntryPoint = "ParentAPI_GetAccessToken")]
		public static extern string ParentAPI_GetAccessToken();

		[DllImport(DllName, EntryPoint = "ParentAPI_SetServerEnvironment")]
		public static extern void ParentAPI_SetServerEnvironment([MarshalAs(UnmanagedType.LPStr)] string environment);

		[DllImport(DllName, EntryPoint = "ParentAPI_SetCertificatePinningEnabled")]
		public static extern void ParentAPI_SetCertificatePinningEnabled(bool enabled);

		[DllImport(DllName, EntryPoint = "ParentAPI_IsShopAvailable")]
		public static extern void ParentAPI_IsShopAvailable(ShopAvailableCallback availableCallback);

		/// <summary>
		/// Each shop query reports its result through two out parameters, a buffer pointer and its
		/// byte length, instead of a return value. The wrappers further down copy that buffer and
		/// free it.
		/// </summary>
		[DllImport(DllName, EntryPoint = "ParentAPI_GetAvailableShopItems")]
		public static extern void ParentAPI_GetAvailableShopItems(out IntPtr _returnArray, out int _returnArrayLength);

		[DllImport(DllName, EntryPoint = "ParentAPI_GetPurchasedShopItems")]
		public static extern void ParentAPI_GetPurchasedShopItems(out IntPtr _returnArray, out int _returnArrayLength);

		[DllImport(DllName, EntryPoint = "ParentAPI_GetShopItemsToDisplay")]
		public static extern void ParentAPI_GetShopItemsToDisplay(out IntPtr _returnArray, out int _returnArrayLength);

		[DllImport(DllName, EntryPoint = "ParentAPI_GetShopItemWithId")]
		public static extern void ParentAPI_GetShopItemWithId([MarshalAs(UnmanagedType.LPStr)] string itemId, out IntPtr _returnArray, out int _returnArrayLength);

		[DllImport(DllName, EntryPoint = "ParentAPI_PurchaseShopItem")]
		public static extern void ParentAPI_PurchaseShopItem([MarshalAs(UnmanagedType.LPStr)] string shopItemId, PurchaseShopItemCallback purchaseCallback);

		[DllImport(DllName, EntryPoint = "ParentAPI_RestorePurchases")]
		public static extern void ParentAPI_RestorePurchases(RestorePurchasesCallback restoreCallback);

		[DllImport(DllName, EntryPoint = "ParentAPI_SwitchAppsForShopItem")]
		public static extern void ParentAPI_SwitchAppsForShopItem([MarshalAs(UnmanagedType.LPStr)] string shopItemId);

		[DllImport(DllName, EntryPoint = "ParentAPI_GiveEntitlement")]
		public static extern void ParentAPI_GiveEntitlement([MarshalAs(UnmanagedType.LPStr)] string shopItemId);

		[DllImport(DllName, EntryPoint = "ParentAPI_SetEnvironmentKey")]
		public static extern void ParentAPI_SetEnvironmentKey([MarshalAs(UnmanagedType.LPStr)] string parameter);

		/// <summary>
		/// The Set...Callback entry points name a receiver by object name, method name and a
		/// parameter string instead of taking a delegate, so the managed side keeps no function
		/// pointer alive for them.
		/// </summary>
		[DllImport(DllName, EntryPoint = "ParentAPI_SetInitCompleteCallback")]
		public static extern void ParentAPI_SetInitCompleteCallback([MarshalAs(UnmanagedType.LPStr)] string gameObjectName, [MarshalAs(UnmanagedType.LPStr)] string methodName, [MarshalAs(UnmanagedType.LPStr)] string parameter);

		[DllImport(DllName, EntryPoint = "ParentAPI_SetParentAPICloseCallback")]
		public static extern void ParentAPI_SetParentAPICloseCallback([MarshalAs(UnmanagedType.LPStr)] string gameObjectName, [MarshalAs(UnmanagedType.LPStr)] string methodName, [MarshalAs(UnmanagedType.LPStr)] string parameter);

		[DllImport(DllName, EntryPoint = "ParentAPI_SetArtifactViewerCallback")]
		public static extern void ParentAPI_SetArtifactViewerCallback([MarshalAs(UnmanagedType.LPStr)] string gameObjectName, [MarshalAs(UnmanagedType.LPStr)] string methodName, [MarshalAs(UnmanagedType.LPStr)] string parameter);

		[DllImport(DllName, EntryPoint = "ParentAPI_SetShopViewerCallback")]
		public static extern void ParentAPI_SetShopViewerCallback([MarshalAs(UnmanagedType.LPStr)] string gameObjectName, [MarshalAs(UnmanagedType.LPStr)] string methodName, [MarshalAs(UnmanagedType.LPStr)] string parameter);

		[DllImport(DllName, EntryPoint = "ParentAPI_SetShopAvailableCallback")]
		public static extern void ParentAPI_SetShopAvailableCallback([MarshalAs(UnmanagedType.LPStr)] string gameObjectName, [MarshalAs(UnmanagedType.LPStr)] string methodName, [MarshalAs(UnmanagedType.LPStr)] string parameter);

		[DllImport(DllName, EntryPoint = "ParentAPI_SetPurchaseShopItemCallback")]
		public static extern void ParentAPI_SetPurchaseShopItemCallback([MarshalAs(UnmanagedType.LPStr)] string gameObjectName, [MarshalAs(UnmanagedType.LPStr)] string methodName, [MarshalAs(UnmanagedType.LPStr)] string parameter);

		[DllImport(DllName, EntryPoint = "ParentAPI_SetRestorePurchaseCallback")]
		public static extern void ParentAPI_SetRestorePurchaseCallback([MarshalAs(UnmanagedType.LPStr)] string gameObjectName, [MarshalAs(UnmanagedType.LPStr)] string methodName, [MarshalAs(UnmanagedType.LPStr)] string parameter);

		[DllImport(DllName, EntryPoint = "ParentAPI_SetABTestingClientID")]
		public static extern void ParentAPI_SetABTestingClientID([MarshalAs(UnmanagedType.LPStr)] string clientId);

		#endregion

		/// <summary>
		/// Second bridge from the cloud-services namespace, created together with this object and
		/// returned by CloudServices. Initialize and Deinitialize start it and stop it along with
		/// this bridge.
		/// </summary>
		private Native m_cloudServices = new CloudServicesClientCSharp.NativeBridge_Android();
		public override Native CloudServices { get { return m_cloudServices; } }

		#region Wrapper Methods - For Internal Implementations Of Methods

		/// <summary>
		/// Order matters here: this bridge loads its functions before the cloud-services bridge
		/// does, and the cloud-services bridge is then initialized with the server URL and auth
		/// string. Both getters must therefore already work against the native library when
		/// Initialize runs.
		/// </summary>
		public override void Initialize()
		{
			LoadFunctions();
			m_cloudServices.LoadFunctions();
			m_cloudServices.Initialize(GetServerURL(), GetServerAuth());
		}

		/// <summary>
		/// Tears down in the reverse order of Initialize: the cloud-services bridge is
		/// deinitialized and unloaded before this bridge unloads its own functions.
		/// </summary>
		public override void Deinitialize()
		{
			m_cloudServices.Deinitialize();
			m_cloudServices.UnloadFunctions();
			UnloadFunctions();
		}
		
		/// <summary>
		/// Each _WRAPPER override passes its arguments unchanged to the extern with the same SQLite
		/// name and returns its result code or pointer. Code written against the abstract base
		/// therefore reaches SQLite without knowing the platform.
		/// </summary>
		public override int sqlite3_open_WRAPPER(string filename, out IntPtr db)
		{
			return sqlite3_open(filename, out db);
		}

		public override int sqlite3_close_WRAPPER(IntPtr db)
		{
			return sqlite3_close(db);
		}

		public override int sqlite3_prepare_v2_WRAPPER(IntPtr db, string zSql, int nByte, out IntPtr ppStmpt, IntPtr pzTail)
		{
			return sqlite3_prepare_v2(db, zSql, nByte, out ppStmpt, pzTail);
		}

		public override int sqlite3_step_WRAPPER(IntPtr stmHandle)
		{
			return sqlite3_step(stmHandle);
		}

		public override int sqlite3_finalize_WRAPPER(IntPtr stmHandle)
		{
			return sqlite3_finalize(stmHandle);
		}

		public override IntPtr sqlite3_errmsg_WRAPPER(IntPtr db)
		{
			return sqlite3_errmsg(db);
		}

		public override int sqlite3_column_count_WRAPPER(IntPtr stmHandle)
		{
			return sqlite3_column_count(stmHandle);
		}

		public override IntPtr sqlite3_column_name_WRAPPER(IntPtr stmHandle, int iCol)
		{
			return sqlite3_column_name(stmHandle, iCol);
		}

		public override int sqlite3_column_type_WRAPPER(IntPtr stmHandle, int iCol)
		{
			return sqlite3_column_type(stmHandle, iCol);
		}

		public override int sqlite3_column_int_WRAPPER(IntPtr stmHandle, int iCol)
		{
			return sqlite3_column_int(stmHandle, iCol);
		}

		public override IntPtr sqlite3_column_text_WRAPPER(IntPtr stmHandle, int iCol)
		{
			return sqlite3_column_text(stmHandle, iCol);
		}

		public override double sqlite3_column_double_WRAPPER(IntPtr stmHandle, int iCol)
		{
			return sqlite3_column_double(stmHandle, iCol);
		}

		public override IntPtr sqlite3_column_blob_WRAPPER(IntPtr stmHandle, int iCol)
		{
			return sqlite3_column_blob(stmHandle, iCol);
		}

		public override int sqlite3_column_bytes_WRAPPER(IntPtr stmHandle, int iCol)
		{
			return sqlite3_column_bytes(stmHandle, iCol);
		}

		/// <summary>
		/// The parent-area, analytics and shop overrides below likewise pass the same arguments to
		/// the matching ParentAPI_ extern. Any callback they pass runs only when native code
		/// invokes it.
		/// </summary>
		public override void InitializeParentAPI_ForPlatform(InitCompleteCallback initCallback, string platform)
		{
			ParentAPI_InitializeParentAPI_ForPlatform(initCallback, platform);
		}

		public override void OpenParentFunctionality(bool isChildApp, ParentUICloseCallback closeCallback, string deepLink)
		{
			ParentAPI_OpenParentFunctionality(isChildApp, closeCallback, deepLink);
		}

		public override bool IsParentFunctionalityOpen()
		{
			return ParentAPI_IsParentFunctionalityOpen();
		}

		public override void RegisterArtifactViewerCallback(ArtifactViewerCallback artviewCallback)
		{
			ParentAPI_RegisterArtifactViewerCallback(artviewCallback);
		}

		public override void SetUpAnalytics(string key, string secret)
		{
			ParentAPI_SetUpAnalytics(key, secret);
		}
		
		public override void RegisterShopViewerCallback(ShopViewerCallback viewCallback)
		{
			ParentAPI_RegisterShopViewerCallback(viewCallback);
		}

		public override string GetServerURL()
		{
			return ParentAPI_GetServerURL();
		}

		public override string GetServerAuth()
		{
			return ParentAPI_GetServerAuth();
		}

		public override string GetAnalyticsUID()
		{
			return ParentAPI_GetAnalyticsUID();
		}

		public override string GetSWID()
		{
			return ParentAPI_GetSWID();
		}

		public override string GetAccessToken()
		{
			return ParentAPI_GetAccessToken();
		}

		public override void SetServerEnvironment(string environment)
		{
			ParentAPI_SetServerEnvironment(environment);
		}

		public override void SetCertificatePinningEnabled(bool enabled)
		{
			ParentAPI_SetCertificatePinningEnabled(enabled);
		}

		public override void IsShopAvailable(ShopAvailableCallback availableCallback)
		{
			ParentAPI_IsShopAvailable(availableCallback);
		}

		/// <summary>
		/// Copies a native buffer into a managed array. The extern writes a pointer and a size,
		/// Marshal.Copy copies exactly that many bytes, and FreeCoTaskMem then releases the buffer,
		/// so the native side must allocate it in a way that allocator can free. With a size of 12,
		/// the result is a 12-byte array and the native buffer is gone when the method returns.
		/// </summary>
		public override byte[] GetAvailableShopItems()
		{
			var pResult = IntPtr.Zero;
			int size = 0;

			ParentAPI_GetAvailableShopItems(out pResult, out size);

			byte[] strResult = new byte[size];
			Marshal.Copy(pResult, strResult, 0, size);
			// The buffer is freed only after the copy, because pResult points at released memory
			// once this line has run.
			Marshal.FreeCoTaskMem(pResult);

			return strResult;
		}

		/// <summary>
		/// Same copy-then-free sequence as GetAvailableShopItems, applied to the purchased-items
		/// query.
		/// </summary>
		public override byte[] GetPurchasedShopItems()
		{
			var pResult = IntPtr.Zero;
			int size = 0;

			ParentAPI_GetPurchasedShopItems(out pResult, out size);

			byte[] strResult = new byte[size];
			Marshal.Copy(pResult, strResult, 0, size);
			Marshal.FreeCoTaskMem(pResult);

			return strResult;
		}

		/// <summary>
		/// Same copy-then-free sequence, applied to the items-to-display query.
		/// </summary>
		public override byte[] GetShopItemsToDisplay()
		{
			var pResult = IntPtr.Zero;
			int size = 0;

			ParentAPI_GetShopItemsToDisplay(out pResult, out size);

			byte[] strResult = new byte[size];
			Marshal.Copy(pResult, strResult, 0, size);
			Marshal.FreeCoTaskMem(pResult);

			return strResult;
		}
		/// <summary>
		/// Same copy-then-free sequence, with itemId passed through as an 8-bit string. The
		/// returned bytes are whatever the native side writes for that id.
		/// </summary>
		public override byte[] GetShopItemWithId(string itemId)
		{
			var pResult = IntPtr.Zero;
			int size = 0;

			ParentAPI_GetShopItemWithId(itemId, out pResult, out size);

			byte[] strResult = new byte[size];
			Marshal.Copy(pResult, strResult, 0, size);
			Marshal.FreeCoTaskMem(pResult);

			return strResult;
		}

		public override void PurchaseShopItem(string shopItemId, PurchaseShopItemCallback purchaseCallback)
		{
			ParentAPI_PurchaseShopItem(shopItemId, purchaseCallback);
		}

		public override void RestorePurchases(RestorePurchasesCallback restoreCallback)
		{
			ParentAPI_RestorePurchases(restoreCallback);
		}

		public override void SwitchAppsForShopItem(string shopItemId)
		{
			ParentAPI_SwitchAppsForShopItem(shopItemId);
		}

		/// <summary>
		/// Empty because DllImport binds each extern on its first call, so there is nothing to load
		/// or unload ahead of time. Initialize and Deinitialize call these methods anyway.
		/// </summary>
		public override void LoadFunctions()
		{
		}

		public override void UnloadFunctions()
		{
		}
		public override void GiveEntitlement(string shopItemId)
		{
			ParentAPI_GiveEntitlement(shopItemId);
		}

		#region For Testing

		/// <summary>
		/// Passes the parameter string unchanged to the native library. It sits in a testing region
		/// apart from the other calls.
		/// </summary>
		public override void SetEnvironmentKey(string parameter)
		{
			ParentAPI_SetEnvironmentKey(parameter);
		}

		#endregion

		/// <summary>
		/// Passes all three strings unchanged as 8-bit strings. Each name-based callback setter
		/// that follows has the same shape.
		/// </summary>
		public override void SetInitCompleteCallback(string gameObjectName, string methodName, string parameter)
		{
			ParentAPI_SetInitCompleteCallback(gameObjectName, methodName, parameter);
		}
		
		public override void SetParentAPICloseCallback(string gameObjectName, string methodName, string parameter)
		{
			ParentAPI_SetParentAPICloseCallback(gameObjectName, methodName, parameter);
		}

		public override void SetArtifactViewerCallback(string gameObjectName, string methodName, string parameter)
		{
			ParentAPI_SetArtifactViewerCallback(gameObjectName, methodName, parameter);
		}

		public override void SetShopViewerCallback(string gameObjectName, string methodName, string parameter)
		{
			ParentAPI_SetShopViewerCallback(gameObjectName, methodName, parameter);
		}

		public override void SetShopAvailableCallback(string gameObjectName, string methodName, string parameter)
		{
			ParentAPI_SetShopAvailableCallback(gameObjectName, methodName, parameter);
		}

		public override void SetPurchaseShopItemCallback(string gameObjectName, string methodName, string parameter)
		{
			ParentAPI_SetPurchaseShopItemCallback(gameObjectName, methodName, parameter);
		}

		public override void SetRestorePurchaseCallback(string gameObjectName, string methodName, string parameter)
		{
			ParentAPI_SetRestorePurchaseCallback(gameObjectName, methodName, parameter);
		}

		/// <summary>
		/// Passes the client id to the native library as an 8-bit string.
		/// </summary>
		public override void SetABTestingClientID(string clientId)
		{
			ParentAPI_SetABTestingClientID(clientId);
		}

		#endregion

	}
}
