/*
 * Windows implementation of the native bridge: it declares P/Invoke entry points into
 * ParentAPI.Windows.dll, covering both the SQLite C API and the ParentAPI parent, analytics and
 * shop functions, and overrides each base member to forward straight to the matching extern. Each
 * instance also owns a cloud services bridge, which Initialize sets up after loading its
 * functions, using the server URL and auth that ParentAPI returns at that moment; Deinitialize
 * tears things down in the reverse order. The shop item getters receive a native buffer and its
 * length, copy it into a managed byte array and release the native memory before returning.
 */
using System;
using System.Runtime.InteropServices;

namespace CurriculumAppAPI.Implementation
{
	/// <summary>
	/// Concrete bridge chosen for Windows; every extern below binds to the same native library, so
	/// that library must export both the SQLite symbols and the ParentAPI symbols.
	/// </summary>
	public class NativeBridge_Windows : NativeBridge_Base
	{
		[DllImport ("ParentAPI.Windows.dll")]
		public static extern int sqlite3_open([MarshalAs((UnmanagedType)48 /* LPUTF8Str: SQLite takes a UTF-8 path */)] string filename, out IntPtr db);
		[DllImport ("ParentAPI.Windows.dll")]
		public static extern int sqlite3_close(IntPtr db);
		/// <summary>
		/// Unlike the filename in sqlite3_open, the SQL text is marshaled as an ANSI string; by
		/// SQLite's contract a negative nByte makes it read up to the terminating null, and ppStmpt
		/// must later be released with sqlite3_finalize.
		/// </summary>
		[DllImport ("ParentAPI.Windows.dll")]
		public static extern int sqlite3_prepare_v2(IntPtr db, [MarshalAs(UnmanagedType.LPStr)] string zSql, int nByte, out IntPtr ppStmpt, IntPtr pzTail);
		[DllImport ("ParentAPI.Windows.dll")]
		public static extern int sqlite3_step(IntPtr stmHandle);
		[DllImport ("ParentAPI.Windows.dll")]
		public static extern int sqlite3_finalize(IntPtr stmHandle);
		/// <summary>
		/// The returned pointer refers to a message string that SQLite manages, so callers decode
		/// it (for example with Marshal.PtrToStringAnsi) and never free it.
		/// </summary>
		[DllImport ("ParentAPI.Windows.dll")]
		public static extern IntPtr sqlite3_errmsg(IntPtr db);

		/// <summary>
		/// The column functions read from the row that the last sqlite3_step call landed on, with
		/// iCol counted from zero.
		/// </summary>
		[DllImport ("ParentAPI.Windows.dll")]
		public static extern int sqlite3_column_count(IntPtr stmHandle);
		[DllImport ("ParentAPI.Windows.dll")]
		public static extern IntPtr sqlite3_column_name(IntPtr stmHandle, int iCol);
		[DllImport ("ParentAPI.Windows.dll")]
		public static extern int sqlite3_column_type(IntPtr stmHandle, int iCol);
		[DllImport ("ParentAPI.Windows.dll")]
		public static extern int sqlite3_column_int(IntPtr stmHandle, int iCol);
		/// <summary>
		/// The text pointer stays valid only until the statement is stepped again or finalized, so
		/// it must be copied into a managed string before that happens.
		/// </summary>
		[DllImport ("ParentAPI.Windows.dll")]
		public static extern IntPtr sqlite3_column_text(IntPtr stmHandle, int iCol);
		[DllImport ("ParentAPI.Windows.dll")]
		public static extern double sqlite3_column_double(IntPtr stmHandle, int iCol);
		[DllImport ("ParentAPI.Windows.dll")]
		public static extern IntPtr sqlite3_column_blob(IntPtr stmHandle, int iCol);
		/// <summary>
		/// Gives the byte length for the blob or text value in the column, which the caller needs
		/// because a blob pointer carries no length of its own.
		/// </summary>
		[DllImport ("ParentAPI.Windows.dll")]
		public static extern int sqlite3_column_bytes(IntPtr stmHandle, int iCol);

		//External C Function Setup
		[DllImport("ParentAPI.Windows.dll")]
		public static extern void ParentAPI_InitializeParentAPI_ForPlatform(InitCompleteCallback initCallback, [MarshalAs(UnmanagedType.LPStr)] string platform);

		//
		// Platform Specific Directives
		//
		[DllImport("ParentAPI.Windows.dll")]
		public static extern void ParentAPI_OpenParentFunctionality(bool isChildApp, ParentUICloseCallback closeCallback, [MarshalAs(UnmanagedType.LPStr)] string deepLink);

		/// <summary>
		/// These are bound with default bool marshaling, which maps bool to a 4-byte Win32 BOOL, so
		/// the native side must use that width.
		/// </summary>
		[DllImport("ParentAPI.Windows.dll")]
		public static extern bool ParentAPI_IsParentFunctionalityOpen();

		[DllImport("ParentAPI.Windows.dll")]
		public static extern void ParentAPI_RegisterArtifactViewerCallback (ArtifactViewerCallback artviewCallback);

		[DllImport("ParentAPI.Windows.dll")]
		public static extern void ParentAPI_SetUpAnalytics([MarshalAs(UnmanagedType.LPStr)] string key, [MarshalAs(UnmanagedType.LPStr)] string secret);

		[DllImport("ParentAPI.Windows.dll")]
		public static extern void ParentAPI_RegisterShopViewerCallback(ShopViewerCallback viewCallback);

		/// <summary>
		/// For a string return value the marshaler reads a null-terminated char* and then frees it
		/// with CoTaskMemFree, so the native side must allocate the returned text with
		/// CoTaskMemAlloc.
		/// </summary>
		[DllImport("ParentAPI.Windows.dll")]
		public static extern string ParentAPI_GetServerURL();

		[DllImport("ParentAPI.Windows.dll")]
		public static extern string ParentAPI_GetServerAuth();

		[DllImport("ParentAPI.Windows.dll")]
		public static extern string ParentAPI_GetAnalyticsUID();

		[DllImport("ParentAPI.Windows.dll")]
		public static extern string ParentAPI_GetSWID();

		[DllImport("ParentAPI.Windows.dll")]
		public static extern string ParentAPI_GetAccessToken();

		[DllImport("ParentAPI.Windows.dll")]
		public static extern void ParentAPI_SetServerEnvironment([MarshalAs(UnmanagedType.LPStr)] string environment);

		[DllImport("ParentAPI.Windows.dll")]
		public static extern void ParentAPI_SetCertificatePinningEnabled(bool enabled);

		[DllImport("ParentAPI.Windows.dll")]
		public static extern void ParentAPI_IsShopAvailable(ShopAvailableCallback availableCallback);

		/// <summary>
		/// The native function writes back a buffer pointer and a byte count through these out
		/// parameters; the managed getters further down copy the buffer and then free it.
		/// </summary>
		[DllImport("ParentAPI.Windows.dll")]
		public static extern void ParentAPI_GetAvailableShopItems(out IntPtr _returnArray, out int _returnArrayLength);

		[DllImport("ParentAPI.Windows.dll")]
		public static extern void ParentAPI_GetPurchasedShopItems(out IntPtr _returnArray, out int _returnArrayLength);

		[DllImport("ParentAPI.Windows.dll")]
		public static extern void ParentAPI_GetShopItemsToDisplay(out IntPtr _returnArray, out int _returnArrayLength);

		[DllImport("ParentAPI.Windows.dll")]
		public static extern void ParentAPI_GetShopItemWithId([MarshalAs(UnmanagedType.LPStr)] string itemId, out IntPtr _returnArray, out int _returnArrayLength);

		[DllImport("ParentAPI.Windows.dll")]
		public static extern void ParentAPI_PurchaseShopItem([MarshalAs(UnmanagedType.LPStr)] string shopItemId, PurchaseShopItemCallback purchaseCallback);

		[DllImport("ParentAPI.Windows.dll")]
		public static extern void ParentAPI_RestorePurchases(RestorePurchasesCallback restoreCallback);

		[DllImport("ParentAPI.Windows.dll")]
		public static extern void ParentAPI_SwitchAppsForShopItem([MarshalAs(UnmanagedType.LPStr)] string shopItemId);

		[DllImport("ParentAPI.Windows.dll")]
		public static extern void ParentAPI_GiveEntitlement([MarshalAs(UnmanagedType.LPStr)] string shopItemId);

		//
		// Common Bridge functions
		//
		[DllImport("ParentAPI.Windows.dll")]
		public static extern void ParentAPI_SetEnvironmentKey([MarshalAs(UnmanagedType.LPStr)] string parameter);

		/// <summary>
		/// These setters register callbacks by target object name, method name and parameter
		/// string, instead of by delegate as the Register and Initialize functions above do.
		/// </summary>
		[DllImport("ParentAPI.Windows.dll")]
		public static extern void ParentAPI_SetInitCompleteCallback([MarshalAs(UnmanagedType.LPStr)] string gameObjectName, [MarshalAs(UnmanagedType.LPStr)] string methodName, [MarshalAs(UnmanagedType.LPStr)] string parameter);

		[DllImport("ParentAPI.Windows.dll")]
		public static extern void ParentAPI_SetParentAPICloseCallback([MarshalAs(UnmanagedType.LPStr)] string gameObjectName, [MarshalAs(UnmanagedType.LPStr)] string methodName, [MarshalAs(UnmanagedType.LPStr)] string parameter);

		[DllImport("ParentAPI.Windows.dll")]
		public static extern void ParentAPI_SetArtifactViewerCallback([MarshalAs(UnmanagedType.LPStr)] string gameObjectName, [MarshalAs(UnmanagedType.LPStr)] string methodName, [MarshalAs(UnmanagedType.LPStr)] string parameter);

		[DllImport("ParentAPI.Windows.dll")]
		public static extern void ParentAPI_SetShopViewerCallback([MarshalAs(UnmanagedType.LPStr)] string gameObjectName, [MarshalAs(UnmanagedType.LPStr)] string methodName, [MarshalAs(UnmanagedType.LPStr)] string parameter);

		[DllImport("ParentAPI.Windows.dll")]
		public static extern void ParentAPI_SetShopAvailableCallback([MarshalAs(UnmanagedType.LPStr)] string gameObjectName, [MarshalAs(UnmanagedType.LPStr)] string methodName, [MarshalAs(UnmanagedType.LPStr)] string parameter);

		[DllImport("ParentAPI.Windows.dll")]
		public static extern void ParentAPI_SetPurchaseShopItemCallback([MarshalAs(UnmanagedType.LPStr)] string gameObjectName, [MarshalAs(UnmanagedType.LPStr)] string methodName, [MarshalAs(UnmanagedType.LPStr)] string parameter);

		[DllImport("ParentAPI.Windows.dll")]
		public static extern void ParentAPI_SetRestorePurchaseCallback([MarshalAs(UnmanagedType.LPStr)] string gameObjectName, [MarshalAs(UnmanagedType.LPStr)] string methodName, [MarshalAs(UnmanagedType.LPStr)] string parameter);

		[DllImport("ParentAPI.Windows.dll")]
		public static extern void ParentAPI_SetABTestingClientID([MarshalAs(UnmanagedType.LPStr)] string clientId);

		/// <summary>
		/// Created along with this bridge and handed out through CloudServices; Initialize and
		/// Deinitialize drive its lifecycle.
		/// </summary>
		private CloudServicesClientCSharp.NativeBridge_Base m_cloudServices = new CloudServicesClientCSharp.NativeBridge_Windows();

		public NativeBridge_Windows() : base()
		{

		}

		public override CloudServicesClientCSharp.NativeBridge_Base CloudServices
		{
			get
			{
				return m_cloudServices;
			}
		}

		/// <summary>
		/// Order matters: the functions of both bridges are loaded before the cloud services bridge
		/// is initialized, and that bridge receives the server URL and auth string read from
		/// ParentAPI at this point.
		/// </summary>
		public override void Initialize()
		{
			this.LoadFunctions();
			m_cloudServices.LoadFunctions();
			m_cloudServices.Initialize(this.GetServerURL(), this.GetServerAuth());
		}

		/// <summary>
		/// Runs Initialize in reverse, so the cloud services bridge is shut down and unloaded
		/// before this bridge's own functions are unloaded.
		/// </summary>
		public override void Deinitialize()
		{
			m_cloudServices.Deinitialize();
			m_cloudServices.UnloadFunctions();
			this.UnloadFunctions();
		}

		/// <summary>
		/// Each _WRAPPER override passes its arguments to the extern of the same name and returns
		/// SQLite's raw result, which gives code written against the base class a virtual entry
		/// point into the Windows library.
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
		/// The delegate is marshaled as a native function pointer; if the native side stores it for
		/// later calls, the caller must keep a managed reference to it, because otherwise the
		/// garbage collector may reclaim the delegate.
		/// </summary>
		public override void InitializeParentAPI_ForPlatform(InitCompleteCallback initCallback, string platform)
		{
			ParentAPI_InitializeParentAPI_ForPlatform(initCallback, platform);
		}

		/// <summary>
		/// The deep link string and the isChildApp flag are handed to the native side unchanged,
		/// and closeCallback is subject to the same delegate lifetime rule as initCallback.
		/// </summary>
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
		/// <summary>
		/// GetServerURL and GetServerAuth also feed the cloud services bridge during Initialize.
		/// </summary>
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
		/// For example, if the native call reports a length of 5, a 5-byte managed array is
		/// allocated, 5 bytes are copied from the native pointer, and the native buffer is then
		/// released with FreeCoTaskMem, which requires the library to have allocated it with
		/// CoTaskMemAlloc. The caller receives only the managed copy.
		/// </summary>
		public override byte[] GetAvailableShopItems()
		{
			IntPtr nativeArray = IntPtr.Zero;
			int nativeArrayLength;

			ParentAPI_GetAvailableShopItems(out nativeArray, out nativeArrayLength);

			byte[] managedArray = new byte[nativeArrayLength];
			Marshal.Copy(nativeArray, managedArray, 0, nativeArrayLength);
			Marshal.FreeCoTaskMem(nativeArray);
			return managedArray;
		}
		/// <summary>
		/// Follows the same copy-then-free sequence as GetAvailableShopItems; the native buffer
		/// must not be used after FreeCoTaskMem.
		/// </summary>
		public override byte[] GetPurchasedShopItems()
		{
			IntPtr nativeArray = IntPtr.Zero;
			int nativeArrayLength;

			ParentAPI_GetPurchasedShopItems(out nativeArray, out nativeArrayLength);

			byte[] managedArray = new byte[nativeArrayLength];
			Marshal.Copy(nativeArray, managedArray, 0, nativeArrayLength);
			Marshal.FreeCoTaskMem(nativeArray);
			return managedArray;
		}
		/// <summary>
		/// Follows the same copy-then-free sequence; the length reported by the native side sets
		/// both the array size and the number of bytes copied.
		/// </summary>
		public override byte[] GetShopItemsToDisplay()
		{
			IntPtr nativeArray = IntPtr.Zero;
			int nativeArrayLength;

			ParentAPI_GetShopItemsToDisplay(out nativeArray, out nativeArrayLength);

			byte[] managedArray = new byte[nativeArrayLength];
			Marshal.Copy(nativeArray, managedArray, 0, nativeArrayLength);
			Marshal.FreeCoTaskMem(nativeArray);
			return managedArray;
		}
		/// <summary>
		/// The item id is passed as an ANSI string, and the returned bytes are copied and freed in
		/// the same way as in the other shop getters.
		/// </summary>
		public override byte[] GetShopItemWithId(string itemId)
		{
			IntPtr nativeArray = IntPtr.Zero;
			int nativeArrayLength;

			ParentAPI_GetShopItemWithId(itemId, out nativeArray, out nativeArrayLength);

			byte[] managedArray = new byte[nativeArrayLength];
			Marshal.Copy(nativeArray, managedArray, 0, nativeArrayLength);
			Marshal.FreeCoTaskMem(nativeArray);
			return managedArray;
		}
		/// <summary>
		/// The result of the purchase arrives through purchaseCallback rather than through a return
		/// value, so the same delegate lifetime rule applies.
		/// </summary>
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
		/// Nothing to load here, because the runtime resolves DllImport entry points on their first
		/// call; Initialize and Deinitialize still call this and UnloadFunctions to keep the base
		/// lifecycle order.
		/// </summary>
		public override void LoadFunctions()
		{
		}

		public override void UnloadFunctions()
		{
		}

		/// <summary>
		/// Forwards the shop item id unchanged to the native entitlement call.
		/// </summary>
		public override void GiveEntitlement(string shopItemId)
		{
			ParentAPI_GiveEntitlement(shopItemId);
		}

		/// <summary>
		/// Passes the environment key string to the native side unchanged.
		/// </summary>
		public override void SetEnvironmentKey(string parameter)
		{
			ParentAPI_SetEnvironmentKey(parameter);
		}
		/// <summary>
		/// This override and the Set*Callback overrides after it pass the three name strings
		/// straight through to their externs.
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
		/// Forwards the client id unchanged to the native A/B testing setter.
		/// </summary>
		public override void SetABTestingClientID(string clientId)
		{
			ParentAPI_SetABTestingClientID(clientId);
		}
	}
}
