/*
 * Wraps a statically linked native iOS library in the abstract bridge, covering both the SQLite C
 * API and the ParentAPI entry points, and each override hands its arguments straight to the
 * matching extern. Initialize and Deinitialize also drive a separate cloud-services bridge that
 * this object creates and owns, seeding it with the server URL and auth string read from
 * ParentAPI. The four shop-item getters share one pattern: native code returns a pointer and a
 * byte count, the bytes are copied into a managed array, and the native block is freed. Native
 * code reports results in two ways: through the delegate-taking calls, or through calls that
 * record a GameObject name, method name and parameter string.
 */
using System.Runtime.InteropServices;
using MongoDB.Bson;

// C# wrapper for Objective-C bridge to native iOS SDK library
namespace CurriculumAppAPI.Implementation
{
 /// <summary>
 /// Entry point "__Internal" tells Unity's iOS player to resolve every extern below against symbols
 /// linked into the app binary, not against a separately loaded library.
 /// </summary>
 public class NativeBridge_IOS:NativeBridge_Base
 {
  #region Platform-dependent native function references
  /// <summary>
  /// The filename is marshalled as a null-terminated narrow string. The result is an SQLite status
  /// code, where 0 means success, and the connection handle comes back through db.
  /// </summary>
  [DllImport ("__Internal", EntryPoint = "sqlite3_open")]
  public static extern int sqlite3_open([MarshalAs(UnmanagedType.LPStr)] string filename, out System.IntPtr db);
  
  /// <summary>
  /// Releases the connection handle obtained from sqlite3_open; the handle must not be used after
  /// this returns.
  /// </summary>
  [DllImport ("__Internal", EntryPoint = "sqlite3_close")]
  public static extern int sqlite3_close (System.IntPtr db);
  
  /// <summary>
  /// A negative nByte makes SQLite read zSql up to its terminator. The compiled statement handle
  /// comes back through ppStmpt and must later be passed to sqlite3_finalize.
  /// </summary>
  [DllImport ("__Internal", EntryPoint = "sqlite3_prepare_v2")]
  public static extern int sqlite3_prepare_v2(System.IntPtr db, [MarshalAs(UnmanagedType.LPStr)] string zSql, int nByte, out System.IntPtr ppStmpt, System.IntPtr pzTail);
  
  /// <summary>
  /// Advances the prepared statement one row; the returned status code tells the caller whether a
  /// row is ready to read or execution has finished.
  /// </summary>
  [DllImport ("__Internal", EntryPoint = "sqlite3_step")]
  public static extern int sqlite3_step(System.IntPtr stmHandle);
  
  [DllImport ("__Internal", EntryPoint = "sqlite3_finalize")]
  public static extern int sqlite3_finalize(System.IntPtr stmHandle);
  
  /// <summary>
  /// The returned pointer refers to a message string owned by SQLite for this connection, so
  /// callers read it and never free it.
  /// </summary>
  [DllImport ("__Internal", EntryPoint = "sqlite3_errmsg")]
  public static extern System.IntPtr sqlite3_errmsg (System.IntPtr db);
                                                    
  /// <summary>
  /// Column indices passed to the column_* functions below run from 0 to this count minus one for
  /// the current statement.
  /// </summary>
  [DllImport ("__Internal", EntryPoint = "sqlite3_column_count")]
  public static extern int sqlite3_column_count(System.IntPtr stmHandle);

  [DllImport ("__Internal", EntryPoint = "sqlite3_column_name")]
  public static extern System.IntPtr sqlite3_column_name(System.IntPtr stmHandle, int iCol);

  /// <summary>
  /// Returns SQLite's storage-class code for the column in the current row, which lets a caller
  /// choose among the int, double, text and blob readers below.
  /// </summary>
  [DllImport ("__Internal", EntryPoint = "sqlite3_column_type")]
  public static extern int sqlite3_column_type(System.IntPtr stmHandle, int iCol);

  [DllImport ("__Internal", EntryPoint = "sqlite3_column_int")]
  public static extern int sqlite3_column_int(System.IntPtr stmHandle, int iCol);

  /// <summary>
  /// The text pointer is owned by SQLite and stays valid only until the statement is stepped again
  /// or finalized; sqlite3_column_bytes gives its length.
  /// </summary>
  [DllImport ("__Internal", EntryPoint = "sqlite3_column_text")]
  public static extern System.IntPtr sqlite3_column_text(System.IntPtr stmHandle, int iCol);

  [DllImport ("__Internal", EntryPoint = "sqlite3_column_double")]
  public static extern double sqlite3_column_double(System.IntPtr stmHandle, int iCol);
  
  /// <summary>
  /// Same lifetime rule as the text pointer; pair it with sqlite3_column_bytes to know how many
  /// bytes to copy.
  /// </summary>
  [DllImport ("__Internal", EntryPoint = "sqlite3_column_blob")]
  public static extern System.IntPtr sqlite3_column_blob(System.IntPtr stmHandle, int iCol);

  [DllImport ("__Internal", EntryPoint = "sqlite3_column_bytes")]
  public static extern int sqlite3_column_bytes(System.IntPtr stmHandle, int iCol);
  
  /// <summary>
  /// The delegate crosses into native code, so the caller must keep it referenced for as long as
  /// native code may invoke it.
  /// </summary>
  [DllImport ("__Internal", EntryPoint = "ParentAPI_InitializeParentAPI_ForPlatform")]
  public static extern void ParentAPI_InitializeParentAPI_ForPlatform(InitCompleteCallback initCallback, [MarshalAs(UnmanagedType.LPStr)] string platform);

  /// <summary>
  /// isChildApp, the close delegate and the deepLink string all go unchanged to native code;
  /// closeCallback is subject to the same lifetime rule as the init callback.
  /// </summary>
  [DllImport ("__Internal", EntryPoint = "ParentAPI_OpenParentFunctionality")]
  public static extern void ParentAPI_OpenParentFunctionality(bool isChildApp, ParentUICloseCallback closeCallback, [MarshalAs(UnmanagedType.LPStr)] string deepLink);
  
  [DllImport ("__Internal", EntryPoint = "ParentAPI_IsParentFunctionalityOpen")]
  public static extern bool ParentAPI_IsParentFunctionalityOpen();

  [DllImport ("__Internal", EntryPoint = "ParentAPI_RegisterArtifactViewerCallback")]
  public static extern void ParentAPI_RegisterArtifactViewerCallback(ArtifactViewerCallback artviewCallback);
  
  [DllImport ("__Internal", EntryPoint = "ParentAPI_SetUpAnalytics")]
  public static extern void ParentAPI_SetUpAnalytics([MarshalAs(UnmanagedType.LPStr)] string key, [MarshalAs(UnmanagedType.LPStr)] string secret);

  [DllImport ("__Internal", EntryPoint = "ParentAPI_RegisterShopViewerCallback")]
  public static extern void ParentAPI_RegisterShopViewerCallback(ShopViewerCallback viewCallback);
  
  /// <summary>
  /// With a string return type the marshaler copies the returned C string into a managed string and
  /// then releases the native buffer. The same applies to the four getters that follow.
  /// </summary>
  [DllImport ("__Internal", EntryPoint = "ParentAPI_GetServerURL")]
  public static extern string ParentAPI_GetServerURL();

  [DllImport ("__Internal", EntryPoint = "ParentAPI_GetServerAuth")]
  public static extern string ParentAPI_GetServerAuth();
  
  [DllImport ("__Internal", EntryPoint = "ParentAPI_GetAnalyticsUID")]
  public static extern string ParentAPI_GetAnalyticsUID();
  
  [DllImport ("__Internal", EntryPoint = "ParentAPI_GetSWID")]
  public static extern string ParentAPI_GetSWID();
  
  [DllImport ("__Internal", EntryPoint = "ParentAPI_GetAccessToken")]
  public static extern string ParentAPI_GetAccessToken();
  
  [DllImport ("__Internal", EntryPoint = "ParentAPI_SetServerEnvironment")]
  public static extern void ParentAPI_SetServerEnvironment([MarshalAs(UnmanagedType.LPStr)] string environment);

  [DllImport ("__Internal", EntryPoint = "ParentAPI_SetCertificatePinningEnabled")]
  public static extern void ParentAPI_SetCertificatePinningEnabled(bool enabled);

  /// <summary>
  /// Returns nothing directly; the answer arrives later through availableCallback.
  /// </summary>
  [DllImport ("__Internal", EntryPoint = "ParentAPI_IsShopAvailable")]
  public static extern void ParentAPI_IsShopAvailable(ShopAvailableCallback availableCallback);
  
  /// <summary>
  /// Native code returns an allocated byte block and its length through the two out parameters; the
  /// wrapper methods below copy and free that block.
  /// </summary>
  [DllImport ("__Internal", EntryPoint = "ParentAPI_GetAvailableShopItems")]
  public static extern void ParentAPI_GetAvailableShopItems(out System.IntPtr _returnArray, out int _returnArrayLength);

  [DllImport ("__Internal", EntryPoint = "ParentAPI_GetPurchasedShopItems")]
  public static extern void ParentAPI_GetPurchasedShopItems(out System.IntPtr _returnArray, out int _returnArrayLength);

  [DllImport ("__Internal", EntryPoint = "ParentAPI_GetShopItemsToDisplay")]
  public static extern void ParentAPI_GetShopItemsToDisplay(out System.IntPtr _returnArray, out int _returnArrayLength);
  
  /// <summary>
  /// Same out-pointer and length contract as the other shop getters, narrowed to the single item
  /// named by itemId.
  /// </summary>
  [DllImport ("__Internal", EntryPoint = "ParentAPI_GetShopItemWithId")]
  public static extern void ParentAPI_GetShopItemWithId([MarshalAs(UnmanagedType.LPStr)] string itemId, out System.IntPtr _returnArray, out int _returnArrayLength);
  
  /// <summary>
  /// The purchase result is delivered asynchronously through purchaseCallback, not as a return
  /// value.
  /// </summary>
  [DllImport ("__Internal", EntryPoint = "ParentAPI_PurchaseShopItem")]
  public static extern void ParentAPI_PurchaseShopItem([MarshalAs(UnmanagedType.LPStr)] string shopItemId, PurchaseShopItemCallback purchaseCallback);
  
  [DllImport ("__Internal", EntryPoint = "ParentAPI_RestorePurchases")]
  public static extern void ParentAPI_RestorePurchases(RestorePurchasesCallback restoreCallback);

  [DllImport ("__Internal", EntryPoint = "ParentAPI_SwitchAppsForShopItem")]
  public static extern void ParentAPI_SwitchAppsForShopItem([MarshalAs(UnmanagedType.LPStr)] string shopItemId);

  [DllImport ("__Internal", EntryPoint = "ParentAPI_GiveEntitlement")]
  public static extern void ParentAPI_GiveEntitlement([MarshalAs(UnmanagedType.LPStr)] string shopItemId);
  
  [DllImport ("__Internal", EntryPoint = "ParentAPI_SetEnvironmentKey")]
  public static extern void ParentAPI_SetEnvironmentKey([MarshalAs(UnmanagedType.LPStr)] string parameter);
  
  // Methods for setting up async callbacks to Unity GameObject methods
  [DllImport ("__Internal", EntryPoint = "ParentAPI_SetInitCompleteCallback")]
  public static extern void ParentAPI_SetInitCompleteCallback([MarshalAs(UnmanagedType.LPStr)] string gameObjectName, [MarshalAs(UnmanagedType.LPStr)] string methodName, [MarshalAs(UnmanagedType.LPStr)] string parameter);
  
  /// <summary>
  /// Like the other Set*Callback externs, this passes three strings naming a Unity GameObject, a
  /// method on it and a parameter, for native code to target later.
  /// </summary>
  [DllImport ("__Internal", EntryPoint = "ParentAPI_SetParentAPICloseCallback")]
  public static extern void ParentAPI_SetParentAPICloseCallback([MarshalAs(UnmanagedType.LPStr)] string gameObjectName, [MarshalAs (UnmanagedType.LPStr)] string methodName, [MarshalAs (UnmanagedType.LPStr)] string parameter);

  [DllImport ("__Internal", EntryPoint = "ParentAPI_SetArtifactViewerCallback")]
  public static extern void ParentAPI_SetArtifactViewerCallback([MarshalAs(UnmanagedType.LPStr)] string gameObjectName, [MarshalAs(UnmanagedType.LPStr)] string methodName, [MarshalAs(UnmanagedType.LPStr)] string parameter);
  
  [DllImport ("__Internal", EntryPoint = "ParentAPI_SetShopViewerCallback")]
  public static extern void ParentAPI_SetShopViewerCallback([MarshalAs(UnmanagedType.LPStr)] string gameObjectName, [MarshalAs(UnmanagedType.LPStr)] string methodName, [MarshalAs(UnmanagedType.LPStr)] string parameter);
  
  [DllImport ("__Internal", EntryPoint = "ParentAPI_SetShopAvailableCallback")]
  public static extern void ParentAPI_SetShopAvailableCallback([MarshalAs(UnmanagedType.LPStr)] string gameObjectName, [MarshalAs(UnmanagedType.LPStr)] string methodName, [MarshalAs(UnmanagedType.LPStr)] string parameter);
  
  [DllImport ("__Internal", EntryPoint = "ParentAPI_SetPurchaseShopItemCallback")]
  public static extern void ParentAPI_SetPurchaseShopItemCallback([MarshalAs(UnmanagedType.LPStr)] string gameObjectName, [MarshalAs(UnmanagedType.LPStr)] string methodName, [MarshalAs(UnmanagedType.LPStr)] string parameter);
  
  [DllImport ("__Internal", EntryPoint = "ParentAPI_SetRestorePurchaseCallback")]
  public static extern void ParentAPI_SetRestorePurchaseCallback([MarshalAs(UnmanagedType.LPStr)] string gameObjectName, [MarshalAs(UnmanagedType.LPStr)] string methodName, [MarshalAs(UnmanagedType.LPStr)] string parameter);
  
  /// <summary>
  /// Forwards clientId to native code as a narrow string.
  /// </summary>
  [DllImport ("__Internal", EntryPoint = "ParentAPI_SetABTestingClientID")]
  public static extern void ParentAPI_SetABTestingClientID([MarshalAs(UnmanagedType.LPStr)] string clientId);
  #endregion
  
  /// <summary>
  /// Created with the bridge itself and exposed through CloudServices; Initialize and Deinitialize
  /// manage its function loading and lifetime.
  /// </summary>
  private CloudServicesClientCSharp.NativeBridge_Base m_cloudServices = new CloudServicesClientCSharp.NativeBridge_IOS();
  public NativeBridge_IOS() : base()
  {
  }
  
  public override CloudServicesClientCSharp.NativeBridge_Base CloudServices
  {
   get { return m_cloudServices; }
  }
  /// <summary>
  /// Order matters: this bridge's functions are loaded first, then the cloud-services bridge loads
  /// its own, and only then is it initialized with the values from GetServerURL and GetServerAuth.
  /// Those values therefore come from ParentAPI at this moment.
  /// </summary>
  public override void Initialize()
  {
   LoadFunctions();
   
   // Initialize native CloudServices library for Unity usage
   m_cloudServices.LoadFunctions();
   m_cloudServices.Initialize(GetServerURL(), GetServerAuth());
  }

  /// <summary>
  /// Tears down in reverse order of Initialize: the cloud-services bridge is deinitialized before
  /// its functions are unloaded, and this bridge unloads last.
  /// </summary>
  public override void Deinitialize()
  {
   m_cloudServices.Deinitialize();
   m_cloudServices.UnloadFunctions();

   UnloadFunctions();
  }

  #region Cross-platform method wrappers for accessing native function
  /// <summary>
  /// The wrappers from here through sqlite3_column_bytes_WRAPPER pass their arguments and return
  /// values through unchanged, so status codes and handles follow the SQLite rules noted on the
  /// externs.
  /// </summary>
  public override int sqlite3_open_WRAPPER(string filename, out System.IntPtr db)
  {
   return sqlite3_open(filename, out db);
  }
  public override int sqlite3_close_WRAPPER (System.IntPtr db)
  {
   return sqlite3_close(db);
  }
  /// <summary>
  /// nByte and pzTail go to SQLite untouched; ppStmpt receives the statement handle that later goes
  /// to step, column reads and finalize.
  /// </summary>
  public override int sqlite3_prepare_v2_WRAPPER(System.IntPtr db, string zSql, int nByte, out System.IntPtr ppStmpt, System.IntPtr pzTail)
  {
   return sqlite3_prepare_v2(db, zSql, nByte, out ppStmpt, pzTail);
  }
  public override int sqlite3_step_WRAPPER(System.IntPtr stmHandle)
  {
   return sqlite3_step(stmHandle);
  }
  public override int sqlite3_finalize_WRAPPER(System.IntPtr stmHandle)
  {
   return sqlite3_finalize(stmHandle);
  }
  public override System.IntPtr sqlite3_errmsg_WRAPPER (System.IntPtr db)
  {
   return sqlite3_errmsg(db);
  }
  public override int sqlite3_column_count_WRAPPER(System.IntPtr stmHandle)
  {
   return sqlite3_column_count(stmHandle);
  }
  public override System.IntPtr sqlite3_column_name_WRAPPER(System.IntPtr stmHandle, int iCol)
  {
   return sqlite3_column_name(stmHandle, iCol);
  }
  public override int sqlite3_column_type_WRAPPER(System.IntPtr stmHandle, int iCol)
  {
   return sqlite3_column_type(stmHandle, iCol);
  }
  public override int sqlite3_column_int_WRAPPER(System.IntPtr stmHandle, int iCol)
  {
   return sqlite3_column_int(stmHandle, iCol);
  }
  public override System.IntPtr sqlite3_column_text_WRAPPER(System.IntPtr stmHandle, int iCol)
  {
   return sqlite3_column_text(stmHandle, iCol);
  }
  public override double sqlite3_column_double_WRAPPER(System.IntPtr stmHandle, int iCol)
  {
   return sqlite3_column_double(stmHandle, iCol);
  }
  public override System.IntPtr sqlite3_column_blob_WRAPPER(System.IntPtr stmHandle, int iCol)
  {
   return sqlite3_column_blob(stmHandle, iCol);
  }
  public override int sqlite3_column_bytes_WRAPPER(System.IntPtr stmHandle, int iCol)
  {
   return sqlite3_column_bytes(stmHandle, iCol);
  }
  
  /// <summary>
  /// Each ParentAPI wrapper from here to the end forwards directly to its extern, so any
  /// delegate-lifetime or string-marshalling rule noted on the extern applies here too.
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
  
  /// <summary>
  /// Initialize relies on this value to set up the cloud-services bridge.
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
  /// For example, a native length of 12 yields a 12-byte managed array filled from the native
  /// block. A length of 0 yields an empty array, and Marshal.Copy copies nothing.
  /// </summary>
  public override byte[] GetAvailableShopItems()
  {
   System.IntPtr _returnArray = System.IntPtr.Zero;
   int _returnArrayLength = 0;
   // The two locals above are overwritten here by the out parameters, so their initial values
   // never reach the copy.
   ParentAPI_GetAvailableShopItems(out _returnArray, out _returnArrayLength);
   
   // Copy and free unmanaged mem bytes to a managed array.
   var _returnBuffer = new byte[_returnArrayLength];
   // The copy must finish before the free on the next line, because the free releases the native
   // block and after that the pointer must not be read.
   Marshal.Copy(_returnArray, _returnBuffer, 0, _returnArrayLength);
   // FreeCoTaskMem maps to the platform allocator's free on iOS, so the native side must allocate
   // the block with a compatible allocator.
   Marshal.FreeCoTaskMem(_returnArray);
   return _returnBuffer;
  }
  
  /// <summary>
  /// Same copy-then-free sequence as GetAvailableShopItems, applied to the purchased-items buffer.
  /// </summary>
  public override byte[] GetPurchasedShopItems()
  {
   System.IntPtr _returnArray = System.IntPtr.Zero;
   int _returnArrayLength = 0;
   ParentAPI_GetPurchasedShopItems(out _returnArray, out _returnArrayLength);
   
   // Copy and free unmanaged mem bytes to a managed array.
   var _returnBuffer = new byte[_returnArrayLength];
   Marshal.Copy(_returnArray, _returnBuffer, 0, _returnArrayLength);
   Marshal.FreeCoTaskMem(_returnArray);
   return _returnBuffer;
  }
  
  /// <summary>
  /// Same copy-then-free sequence as GetAvailableShopItems, applied to the items-to-display buffer.
  /// </summary>
  public override byte[] GetShopItemsToDisplay()
  {
   System.IntPtr _returnArray = System.IntPtr.Zero;
   int _returnArrayLength = 0;
   ParentAPI_GetShopItemsToDisplay(out _returnArray, out _returnArrayLength);
   
   // Copy and free unmanaged mem bytes to a managed array.
   var _returnBuffer = new byte[_returnArrayLength];
   Marshal.Copy(_returnArray, _returnBuffer, 0, _returnArrayLength);
   Marshal.FreeCoTaskMem(_returnArray);
   return _returnBuffer;
  }
  
  /// <summary>
  /// Same copy-then-free sequence, with itemId passed to native code first to select the item.
  /// </summary>
  public override byte[] GetShopItemWithId(string itemId)
  {
   System.IntPtr _returnArray = System.IntPtr.Zero;
   int _returnArrayLength = 0;
   ParentAPI_GetShopItemWithId(itemId, out _returnArray, out _returnArrayLength);
   
   // Copy and free unmanaged mem bytes to a managed array.
   var _returnBuffer = new byte[_returnArrayLength];
   Marshal.Copy(_returnArray, _returnBuffer, 0, _returnArrayLength);
   Marshal.FreeCoTaskMem(_returnArray);
   return _returnBuffer;
  }
  
  /// <summary>
  /// Returns immediately; the outcome reaches purchaseCallback once native code reports it.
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
  /// Empty because every extern here is bound to "__Internal", so there is no library handle to
  /// open or close; Initialize and Deinitialize still call both methods in a fixed order.
  /// </summary>
  public override void LoadFunctions()
  { }

  public override void UnloadFunctions(){}
  
  public override void GiveEntitlement(string shopItemId)
  {
   ParentAPI_GiveEntitlement(shopItemId);
  }
  
  public override void SetEnvironmentKey(string parameter)
  {
   ParentAPI_SetEnvironmentKey(parameter);
  }
  
  // Methods for setting up async callbacks to Unity GameObject methods
  public override void SetInitCompleteCallback(string gameObjectName, string methodName, string parameter)
  {
   // Only records the target GameObject, method and parameter; nothing is invoked until native
   // code raises the corresponding event.
   ParentAPI_SetInitCompleteCallback(gameObjectName, methodName, parameter);
  }

  public override void SetParentAPICloseCallback(string gameObjectName, string methodName, string parameter)
 {
  // Records the GameObject target that native code uses when the parent UI closes.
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
   // Records the GameObject target for shop-availability results, an alternative to passing a
   // delegate to IsShopAvailable.
   ParentAPI_SetShopAvailableCallback(gameObjectName, methodName, parameter);
  }

  public override void SetPurchaseShopItemCallback(string gameObjectName, string methodName, string parameter)
  {
   // Records the GameObject target for purchase results, alongside the delegate route of
   // PurchaseShopItem.
   ParentAPI_SetPurchaseShopItemCallback(gameObjectName, methodName, parameter);
  }

  public override void SetRestorePurchaseCallback(string gameObjectName, string methodName, string parameter)
  {
   // Records the GameObject target for restore results, alongside the delegate route of
   // RestorePurchases.
   ParentAPI_SetRestorePurchaseCallback(gameObjectName, methodName, parameter);
  }

  public override void SetABTestingClientID(string clientId)
  {
   // Passes clientId straight to native code without checking or changing it.
   ParentAPI_SetABTestingClientID(clientId);
  }
  #endregion
 }
}
