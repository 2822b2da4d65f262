/*
 * Connects managed code on macOS to a native bundle that exports SQLite functions and ParentAPI
 * functions. Each export is resolved into a static delegate field, and an override of the base
 * bridge exposes it. Initialize must run first: it resolves this class's delegates, then loads and
 * starts an owned cloud services client, passing it a server URL and auth string read through the
 * delegates just resolved. Most overrides are one-line pass-throughs, so SQLite result codes,
 * pointers and native strings reach the caller unchanged. The shop item getters instead receive a
 * native buffer and length, copy it into a managed byte array and free the native memory before
 * returning. Deinitialize stops the client and unloads the bundle, and after that no delegate may
 * be called until LoadFunctions runs again.
 */
using System;
using System.Runtime.InteropServices;
using CurriculumAppAPI.Interfaces;
using MongoDB.Bson;
using UnityEngine;

// PInvoke interfaces to //native/OSX
namespace CurriculumAppAPI.Implementation
{
    /// <summary>
    /// Platform bridge for macOS. Every native entry point is a static delegate filled from the
    /// CloudServicesOSX bundle by LoadFunctions. Because the delegates and the library handle are
    /// static, all instances share them, and loading again replaces them for every instance.
    /// </summary>
    public class NativeBridge_OSX : NativeBridge_Base
    {
        /// <summary>
        /// Every delegate here uses Cdecl to match the C exports of the bundle. Changing the
        /// calling convention would corrupt the stack on each call.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Int32 DELEGATE_sqlite3_open(
            [MarshalAs(UnmanagedType.LPStr)]    String filename,   /* Database filename (UTF-8) */
            out IntPtr db);
        /// <summary>
        /// Null until LoadFunctions assigns it. SQLite returns 0 (SQLITE_OK) on success, and db
        /// receives the connection handle that every later SQLite call here takes. SQLite usually
        /// sets db even when opening fails, and that handle should still be passed to
        /// sqlite3_close.
        /// </summary>
        public static DELEGATE_sqlite3_open sqlite3_open;

        /// <summary>
        /// Per the SQLite API, this returns 5 (SQLITE_BUSY) and leaves the connection open while
        /// any statement prepared on it is still unfinalized.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Int32 DELEGATE_sqlite3_close(
            IntPtr db);
        public static DELEGATE_sqlite3_close sqlite3_close;

        /// <summary>
        /// Per the SQLite API, a negative nByte makes SQLite read zSql up to its NUL terminator.
        /// Passing IntPtr.Zero for pzTail means the unused tail of the SQL is not reported.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Int32 DELEGATE_sqlite3_prepare_v2(
            IntPtr db,            /* Database handle */
            [MarshalAs(UnmanagedType.LPStr)]
            String zSql,
            Int32 nByte,          /* Number of bytes of SQL */
            out IntPtr ppStmpt,  /* OUT: Statement handle */
            IntPtr pzTail);             /* OUT: Pointer to unused portion of zSql */
        /// <summary>
        /// Each statement handle written to ppStmpt must later be released through
        /// sqlite3_finalize, whether stepping succeeded or not. ppStmpt can come back as
        /// IntPtr.Zero when zSql holds no statement, such as only whitespace or a comment.
        /// </summary>
        public static DELEGATE_sqlite3_prepare_v2 sqlite3_prepare_v2;

        /// <summary>
        /// Each call advances the statement by one row. A return of 100 (SQLITE_ROW) means the
        /// column accessors below can read the current row, and 101 (SQLITE_DONE) means the
        /// statement has no more rows.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Int32 DELEGATE_sqlite3_step(
            IntPtr stmHandle);
        public static DELEGATE_sqlite3_step sqlite3_step;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Int32 DELEGATE_sqlite3_finalize(
            IntPtr stmHandle);
        /// <summary>
        /// After finalize returns, the statement handle is invalid, and so are any text, blob or
        /// name pointers read from it.
        /// </summary>
        public static DELEGATE_sqlite3_finalize sqlite3_finalize;

        /// <summary>
        /// SQLite owns the returned message pointer, and it stays valid only until the next call on
        /// the same db. Copy it before making another call, and never free it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate IntPtr DELEGATE_sqlite3_errmsg(
            IntPtr db);
        public static DELEGATE_sqlite3_errmsg sqlite3_errmsg;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Int32 DELEGATE_sqlite3_column_count(
            IntPtr stmHandle);
        /// <summary>
        /// Column indexes for the accessors below run from 0 to this count minus one. A statement
        /// returning 3 columns accepts iCol values 0, 1 and 2.
        /// </summary>
        public static DELEGATE_sqlite3_column_count sqlite3_column_count;

        /// <summary>
        /// The returned name pointer is owned by the statement and is invalid after finalize.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate IntPtr DELEGATE_sqlite3_column_name(
            IntPtr stmHandle,
            Int32 iCol);
        public static DELEGATE_sqlite3_column_name sqlite3_column_name;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Int32 DELEGATE_sqlite3_column_type(
            IntPtr stmHandle,
            Int32 iCol);
        /// <summary>
        /// SQLite type codes are 1 integer, 2 float, 3 text, 4 blob and 5 null. They describe the
        /// current row's value, so a reader can check this before choosing which accessor to call.
        /// </summary>
        public static DELEGATE_sqlite3_column_type sqlite3_column_type;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Int32 DELEGATE_sqlite3_column_int(
            IntPtr stmHandle,
            Int32 iCol);
        /// <summary>
        /// sqlite3_column_int yields only the low 32 bits of the stored 64-bit integer, so a stored
        /// 4294967297 reads back as 1. A NULL value reads back as 0.
        /// </summary>
        public static DELEGATE_sqlite3_column_int sqlite3_column_int;

        // Returns UTF-8 encoded string
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate IntPtr DELEGATE_sqlite3_column_text(
            IntPtr stmHandle,
            Int32 iCol);
        /// <summary>
        /// SQLite owns the text pointer, and it stays valid only until the next step, reset or
        /// finalize on this statement, so the bytes must be copied before then. A NULL column
        /// yields IntPtr.Zero.
        /// </summary>
        public static DELEGATE_sqlite3_column_text sqlite3_column_text;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate double DELEGATE_sqlite3_column_double(
            IntPtr stmHandle,
            Int32 iCol);
        /// <summary>
        /// SQLite converts other storage types on request. A stored integer 7 reads back here as
        /// 7.0, and a NULL as 0.0.
        /// </summary>
        public static DELEGATE_sqlite3_column_double sqlite3_column_double;

        /// <summary>
        /// SQLite owns the blob pointer. Read its length with sqlite3_column_bytes after this call,
        /// because calling it earlier can trigger a conversion that moves the data.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate IntPtr DELEGATE_sqlite3_column_blob(
            IntPtr stmHandle,
            Int32 iCol);
        /// <summary>
        /// For a zero-length blob or a NULL value, SQLite returns IntPtr.Zero here.
        /// </summary>
        public static DELEGATE_sqlite3_column_blob sqlite3_column_blob;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Int32 DELEGATE_sqlite3_column_bytes(
            IntPtr stmHandle,
            Int32 iCol);
        /// <summary>
        /// Gives the byte length of the current text or blob value, excluding the trailing NUL of
        /// text, so a caller knows how many bytes to copy. A NULL value gives 0.
        /// </summary>
        public static DELEGATE_sqlite3_column_bytes sqlite3_column_bytes;
        
        /// <summary>
        /// The callback delegate is handed to native code. The caller must keep a managed reference
        /// to it for as long as native code may call it, or the garbage collector can collect it
        /// and the native call will crash.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DELEGATE_ParentAPI_InitializeParentAPI_ForPlatform(InitCompleteCallback initCallback, 
            [MarshalAs(UnmanagedType.LPStr)]string platform);
        /// <summary>
        /// The native call returns nothing, so any result of the platform setup can only reach
        /// managed code through initCallback.
        /// </summary>
        public static DELEGATE_ParentAPI_InitializeParentAPI_ForPlatform ParentAPI_InitializeParentAPI_ForPlatform;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DELEGATE_ParentAPI_OpenParentFunctionality(bool isChildApp, ParentUICloseCallback closeCallback,
            [MarshalAs(UnmanagedType.LPStr)]string deepLink);
        /// <summary>
        /// The call returns nothing. The native side keeps closeCallback, and
        /// IsParentFunctionalityOpen can be polled to learn the current state.
        /// </summary>
        public static DELEGATE_ParentAPI_OpenParentFunctionality ParentAPI_OpenParentFunctionality;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool DELEGATE_ParentAPI_IsParentFunctionalityOpen();
        public static DELEGATE_ParentAPI_IsParentFunctionalityOpen ParentAPI_IsParentFunctionalityOpen;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DELEGATE_ParentAPI_RegisterArtifactViewerCallback(ArtifactViewerCallback artviewCallback);
        /// <summary>
        /// This is the delegate form of artifact viewer registration. SetArtifactViewerCallback
        /// further down registers through three strings instead.
        /// </summary>
        public static DELEGATE_ParentAPI_RegisterArtifactViewerCallback ParentAPI_RegisterArtifactViewerCallback;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DELEGATE_ParentAPI_SetUpAnalytics(
            [MarshalAs(UnmanagedType.LPStr)]string key, 
            [MarshalAs(UnmanagedType.LPStr)]string secret);
        /// <summary>
        /// Both strings are marshalled as NUL-terminated byte strings, so native code sees each
        /// value only up to its first embedded NUL, if one exists.
        /// </summary>
        public static DELEGATE_ParentAPI_SetUpAnalytics ParentAPI_SetUpAnalytics;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DELEGATE_ParentAPI_RegisterShopViewerCallback(ShopViewerCallback viewCallback);
        public static DELEGATE_ParentAPI_RegisterShopViewerCallback ParentAPI_RegisterShopViewerCallback;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate String DELEGATE_ParentAPI_GetServerURL();
        /// <summary>
        /// The delegate is declared to return String, so the interop marshaller turns each native
        /// result into a new managed string. Initialize reads this one right after LoadFunctions.
        /// </summary>
        public static DELEGATE_ParentAPI_GetServerURL ParentAPI_GetServerURL;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate String DELEGATE_ParentAPI_GetServerAuth();
        /// <summary>
        /// Read alongside ParentAPI_GetServerURL during Initialize and passed on to the cloud
        /// client.
        /// </summary>
        public static DELEGATE_ParentAPI_GetServerAuth ParentAPI_GetServerAuth;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate String DELEGATE_ParentAPI_GetAnalyticsUID();
        public static DELEGATE_ParentAPI_GetAnalyticsUID ParentAPI_GetAnalyticsUID;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate String DELEGATE_ParentAPI_GetSWID();
        public static DELEGATE_ParentAPI_GetSWID ParentAPI_GetSWID;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate String DELEGATE_ParentAPI_GetAccessToken();
        /// <summary>
        /// Nothing in this class caches the token, so every GetAccessToken call reaches native
        /// code.
        /// </summary>
        public static DELEGATE_ParentAPI_GetAccessToken ParentAPI_GetAccessToken;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DELEGATE_ParentAPI_SetServerEnvironment([MarshalAs(UnmanagedType.LPStr)]string environment);  // "localhost", "dev", "staging", or "legacy"
        public static DELEGATE_ParentAPI_SetServerEnvironment ParentAPI_SetServerEnvironment;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DELEGATE_ParentAPI_SetCertificatePinningEnabled(bool enabled);
        /// <summary>
        /// Forwarded as one bool by SetCertificatePinningEnabled, with no change made on the
        /// managed side.
        /// </summary>
        public static DELEGATE_ParentAPI_SetCertificatePinningEnabled ParentAPI_SetCertificatePinningEnabled;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DELEGATE_ParentAPI_IsShopAvailable(ShopAvailableCallback availableCallback);
        /// <summary>
        /// The call returns nothing, so availability is reported only through availableCallback.
        /// </summary>
        public static DELEGATE_ParentAPI_IsShopAvailable ParentAPI_IsShopAvailable;

        /// <summary>
        /// Out-parameter pattern: native code allocates a byte buffer and reports its length. The
        /// managed caller copies the buffer and then frees it (see GetAvailableShopItems).
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DELEGATE_ParentAPI_GetAvailableShopItems(out IntPtr _returnArray, out int _returnArrayLength);
        public static DELEGATE_ParentAPI_GetAvailableShopItems ParentAPI_GetAvailableShopItems;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DELEGATE_ParentAPI_GetPurchasedShopItems(out IntPtr _returnArray, out int _returnArrayLength);
        /// <summary>
        /// Fills the same pointer-and-length pair as ParentAPI_GetAvailableShopItems, and
        /// GetPurchasedShopItems consumes it with the same copy-then-free steps.
        /// </summary>
        public static DELEGATE_ParentAPI_GetPurchasedShopItems ParentAPI_GetPurchasedShopItems;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DELEGATE_ParentAPI_GetShopItemsToDisplay(out IntPtr _returnArray, out int _returnArrayLength);
        public static DELEGATE_ParentAPI_GetShopItemsToDisplay ParentAPI_GetShopItemsToDisplay;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DELEGATE_ParentAPI_GetShopItemWithId(
            [MarshalAs(UnmanagedType.LPStr)]string itemId, out IntPtr _returnArray, out int _returnArrayLength);

        /// <summary>
        /// The id goes in as a NUL-terminated string. The output pair describes that one item in
        /// the same buffer form as the other shop getters.
        /// </summary>
        public static DELEGATE_ParentAPI_GetShopItemWithId ParentAPI_GetShopItemWithId;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DELEGATE_ParentAPI_PurchaseShopItem([MarshalAs(UnmanagedType.LPStr)]string shopItemId, PurchaseShopItemCallback purchaseCallback);
        /// <summary>
        /// The call returns nothing, so the purchase outcome comes back only through
        /// purchaseCallback.
        /// </summary>
        public static DELEGATE_ParentAPI_PurchaseShopItem ParentAPI_PurchaseShopItem;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DELEGATE_ParentAPI_RestorePurchases(RestorePurchasesCallback restoreCallback);
        /// <summary>
        /// As with purchases, the restore result comes back only through restoreCallback.
        /// </summary>
        public static DELEGATE_ParentAPI_RestorePurchases ParentAPI_RestorePurchases;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DELEGATE_ParentAPI_SwitchAppsForShopItem(
            [MarshalAs(UnmanagedType.LPStr)] string shopItemId);
        /// <summary>
        /// Takes only the item id and gives no result or callback, so nothing in this class can
        /// tell whether the switch took place.
        /// </summary>
        public static DELEGATE_ParentAPI_SwitchAppsForShopItem ParentAPI_SwitchAppsForShopItem;

        // Dynamic Library references
        private static CloudServicesClientCSharp.NativeHelpers.DynamicLibrary DynamicLibrary;

        /// <summary>
        /// Each instance owns its own cloud services client. Initialize and Deinitialize drive its
        /// lifecycle.
        /// </summary>
        private CloudServicesClientCSharp.NativeBridge_Base m_cloudServices = new CloudServicesClientCSharp.NativeBridge_OSX();
        /// <summary>
        /// Returns the client created when this instance was built. The field is assigned only at
        /// declaration, so this is never null, although the client works only after Initialize.
        /// </summary>
        public override CloudServicesClientCSharp.NativeBridge_Base CloudServices { get { return m_cloudServices; } }


        // Add overrides for calls that do not apply to new platforms
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DELEGATE_ParentAPI_GiveEntitlement([MarshalAs(UnmanagedType.LPStr)]string shopItemId);
        /// <summary>
        /// Resolved in the same LoadFunctions pass as the rest. The GiveEntitlement override passes
        /// shopItemId to it unchanged.
        /// </summary>
        public static DELEGATE_ParentAPI_GiveEntitlement ParentAPI_GiveEntitlement;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DELEGATE_ParentAPI_SetEnvironmentKey([MarshalAs(UnmanagedType.LPStr)]string parameter);
        /// <summary>
        /// Takes one string, which the SetEnvironmentKey override forwards as-is.
        /// </summary>
        public static DELEGATE_ParentAPI_SetEnvironmentKey ParentAPI_SetEnvironmentKey;


        /// <summary>
        /// The three Set*Callback variants below take a GameObject name, a method name and a
        /// parameter string, rather than a delegate as the Register* calls do.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DELEGATE_ParentAPI_SetInitCompleteCallback(
            [MarshalAs(UnmanagedType.LPStr)]string gameObjectName,
            [MarshalAs(UnmanagedType.LPStr)]string methodName,
            [MarshalAs(UnmanagedType.LPStr)]string parameter
            );
        /// <summary>
        /// Every Set*Callback delegate from here on shares this three-string signature, so each
        /// override that uses one forwards the same three arguments, and only the export it calls
        /// differs.
        /// </summary>
        public static DELEGATE_ParentAPI_SetInitCompleteCallback ParentAPI_SetInitCompleteCallback;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DELEGATE_ParentAPI_SetParentAPICloseCallback(
            [MarshalAs(UnmanagedType.LPStr)]string gameObjectName,
            [MarshalAs(UnmanagedType.LPStr)]string methodName,
            [MarshalAs(UnmanagedType.LPStr)]string parameter
            );
        public static DELEGATE_ParentAPI_SetParentAPICloseCallback ParentAPI_SetParentAPICloseCallback;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DELEGATE_ParentAPI_SetArtifactViewerCallback(
            [MarshalAs(UnmanagedType.LPStr)]string gameObjectName,
            [MarshalAs(UnmanagedType.LPStr)]string methodName,
            [MarshalAs(UnmanagedType.LPStr)]string parameter
            );
        public static DELEGATE_ParentAPI_SetArtifactViewerCallback ParentAPI_SetArtifactViewerCallback;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DELEGATE_ParentAPI_SetShopViewerCallback(
            [MarshalAs(UnmanagedType.LPStr)]string gameObjectName,
            [MarshalAs(UnmanagedType.LPStr)]string methodName,
            [MarshalAs(UnmanagedType.LPStr)]string parameter
            );
        public static DELEGATE_ParentAPI_SetShopViewerCallback ParentAPI_SetShopViewerCallback;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DELEGATE_ParentAPI_SetShopAvailableCallback(
            [MarshalAs(UnmanagedType.LPStr)]string gameObjectName,
            [MarshalAs(UnmanagedType.LPStr)]string methodName,
            [MarshalAs(UnmanagedType.LPStr)]string parameter
            );
        public static DELEGATE_ParentAPI_SetShopAvailableCallback ParentAPI_SetShopAvailableCallback;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DELEGATE_ParentAPI_SetPurchaseShopItemCallback(
            [MarshalAs(UnmanagedType.LPStr)]string gameObjectName,
            [MarshalAs(UnmanagedType.LPStr)]string methodName,
            [MarshalAs(UnmanagedType.LPStr)]string parameter
            );
        public static DELEGATE_ParentAPI_SetPurchaseShopItemCallback ParentAPI_SetPurchaseShopItemCallback;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DELEGATE_ParentAPI_SetRestorePurchaseCallback(
            [MarshalAs(UnmanagedType.LPStr)]string gameObjectName,
            [MarshalAs(UnmanagedType.LPStr)]string methodName,
            [MarshalAs(UnmanagedType.LPStr)]string parameter
            );
        public static DELEGATE_ParentAPI_SetRestorePurchaseCallback ParentAPI_SetRestorePurchaseCallback;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DELEGATE_ParentAPI_SetABTestingClientID(
            [MarshalAs(UnmanagedType.LPStr)]string clientId
            );
        /// <summary>
        /// Unlike the Set*Callback delegates above, this takes a single string, the client id.
        /// </summary>
        public static DELEGATE_ParentAPI_SetABTestingClientID ParentAPI_SetABTestingClientID;


        // Overrides
        public override void Initialize()
        {
            // This must come first. GetServerURL and GetServerAuth below call through static
            // delegates that stay null until this resolves them, and invoking a null delegate
            // throws NullReferenceException.
            LoadFunctions();

            // The client resolves its own exports before its Initialize uses them, in the same
            // order this class follows.
            m_cloudServices.LoadFunctions();
            // The URL and auth strings are read from native code at this point, once, and handed
            // to the client. This method does not pass on later native changes to either value.
            m_cloudServices.Initialize(GetServerURL(), GetServerAuth());
        }

        /// <summary>
        /// Teardown runs in the reverse order of Initialize. The cloud client is stopped before
        /// this bridge unloads its bundle, so no call reaches an unloaded library.
        /// </summary>
        public override void Deinitialize()
        {
            m_cloudServices.Deinitialize();
            // The client's exports are unloaded only after its Deinitialize has returned, so its
            // shutdown can still call into its native code.
            m_cloudServices.UnloadFunctions();

            // The library handle and the delegates are static, so this unloads them for every
            // instance of this class, not only this one.
            UnloadFunctions();
        }

        /// <summary>
        /// Returns SQLite's code and handle unchanged. A nonzero code means failure, and
        /// sqlite3_errmsg_WRAPPER on the returned handle gives the reason.
        /// </summary>
        public override Int32 sqlite3_open_WRAPPER(String filename, out IntPtr db)
        {
            return sqlite3_open(filename, out db);
        }

        /// <summary>
        /// Returns SQLite's code unchanged. The connection has actually been released only when the
        /// code is 0.
        /// </summary>
        public override Int32 sqlite3_close_WRAPPER(IntPtr db)
        {
            return sqlite3_close(db);
        }

        /// <summary>
        /// A typical call passes -1 for nByte and IntPtr.Zero for pzTail. SQLite compiles only the
        /// first statement in zSql, so for "SELECT 1; SELECT 2" only SELECT 1 is prepared and the
        /// rest goes unreported.
        /// </summary>
        public override Int32 sqlite3_prepare_v2_WRAPPER(IntPtr db, String zSql, Int32 nByte, out IntPtr ppStmpt, IntPtr pzTail)
        {
            return sqlite3_prepare_v2(db, zSql, nByte, out ppStmpt, pzTail);
        }

        /// <summary>
        /// A reader loops while this returns 100 and reads columns between calls. Any code other
        /// than 100 or 101 is an error, and its text comes from sqlite3_errmsg_WRAPPER on the
        /// connection.
        /// </summary>
        public override Int32 sqlite3_step_WRAPPER(IntPtr stmHandle)
        {
            return sqlite3_step(stmHandle);
        }

        /// <summary>
        /// Each handle from sqlite3_prepare_v2_WRAPPER needs exactly one call here, and it must
        /// come before sqlite3_close_WRAPPER on the same connection.
        /// </summary>
        public override Int32 sqlite3_finalize_WRAPPER(IntPtr stmHandle)
        {
            return sqlite3_finalize(stmHandle);
        }

        /// <summary>
        /// Returns the raw pointer, not a string, so decoding and copying are left to the caller.
        /// </summary>
        public override IntPtr sqlite3_errmsg_WRAPPER(IntPtr db)
        {
            return sqlite3_errmsg(db);
        }

        /// <summary>
        /// A statement that returns no rows, such as an INSERT, reports 0 columns here.
        /// </summary>
        public override Int32 sqlite3_column_count_WRAPPER(IntPtr stmHandle)
        {
            return sqlite3_column_count(stmHandle);
        }

        public override IntPtr sqlite3_column_name_WRAPPER(IntPtr stmHandle, Int32 iCol)
        {
            return sqlite3_column_name(stmHandle, iCol);
        }

        /// <summary>
        /// Reports the type for the current row only, so the same column can give different codes
        /// on different rows.
        /// </summary>
        public override Int32 sqlite3_column_type_WRAPPER(IntPtr stmHandle, Int32 iCol)
        {
            return sqlite3_column_type(stmHandle, iCol);
        }

        /// <summary>
        /// A NULL value reads as 0 here, so sqlite3_column_type_WRAPPER is the way to tell NULL
        /// apart from a stored 0.
        /// </summary>
        public override Int32 sqlite3_column_int_WRAPPER(IntPtr stmHandle, Int32 iCol)
        {
            return sqlite3_column_int(stmHandle, iCol);
        }

        /// <summary>
        /// Returns the pointer rather than a string, so the caller must decode and copy the text
        /// before the next step on the statement.
        /// </summary>
        public override IntPtr sqlite3_column_text_WRAPPER(IntPtr stmHandle, Int32 iCol)
        {
            return sqlite3_column_text(stmHandle, iCol);
        }

        public override double sqlite3_column_double_WRAPPER(IntPtr stmHandle, Int32 iCol)
        {
            return sqlite3_column_double(stmHandle, iCol);
        }

        /// <summary>
        /// After this, call sqlite3_column_bytes_WRAPPER for the same column and copy that many
        /// bytes from the returned pointer.
        /// </summary>
        public override IntPtr sqlite3_column_blob_WRAPPER(IntPtr stmHandle, Int32 iCol)
        {
            return sqlite3_column_blob(stmHandle, iCol);
        }

        /// <summary>
        /// Passes the byte count through unchanged. Paired with the blob or text pointer of the
        /// same column and row, it gives the exact length to copy.
        /// </summary>
        public override Int32 sqlite3_column_bytes_WRAPPER(IntPtr stmHandle, Int32 iCol)
        {
            return sqlite3_column_bytes(stmHandle, iCol);
        }

        /// <summary>
        /// Forwards to native code. The same delegate-lifetime rule applies to initCallback.
        /// </summary>
        public override void InitializeParentAPI_ForPlatform(InitCompleteCallback initCallback, string platform)
        {
            ParentAPI_InitializeParentAPI_ForPlatform(initCallback, platform);
        }

        /// <summary>
        /// Forwards to native code. The same delegate-lifetime rule applies to closeCallback.
        /// </summary>
        public override void OpenParentFunctionality(bool isChildApp, ParentUICloseCallback closeCallback, string deepLink)
        {
            ParentAPI_OpenParentFunctionality(isChildApp, closeCallback, deepLink);
        }

        public override bool IsParentFunctionalityOpen()
        {
            // Nothing is cached here, so each call asks native code for the current state.
            return ParentAPI_IsParentFunctionalityOpen();
        }

        public override void RegisterArtifactViewerCallback(ArtifactViewerCallback artviewCallback)
        {
            ParentAPI_RegisterArtifactViewerCallback(artviewCallback);
        }

        /// <summary>
        /// Forwards both strings unchanged, in the same order, to ParentAPI_SetUpAnalytics.
        /// </summary>
        public override void SetUpAnalytics(string key, string secret)
        {
            ParentAPI_SetUpAnalytics(key, secret);
        }

        public override void RegisterShopViewerCallback(ShopViewerCallback viewCallback)
        {
            // Delegate form of shop viewer registration. SetShopViewerCallback below registers
            // through three strings instead.
            ParentAPI_RegisterShopViewerCallback(viewCallback);
        }

        public override string GetServerURL()
        {
            // Initialize calls this before the cloud client starts, so its delegate must already
            // be resolved at that point.
            return ParentAPI_GetServerURL();
        }

        public override string GetServerAuth()
        {
            // Also called from Initialize, right after GetServerURL. Its result becomes the
            // client's second Initialize argument.
            return ParentAPI_GetServerAuth();
        }

        public override string GetAnalyticsUID()
        {
            // Forwards to native code on every call, with no caching in this class.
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
            // Like the other setters, this reaches native code only after LoadFunctions. Called
            // before Initialize, it hits a null delegate and throws.
            ParentAPI_SetServerEnvironment(environment);
        }

        public override void SetCertificatePinningEnabled(bool enabled)
        {
            // Forwards the flag unchanged. This method does not touch the cloud client, which
            // received its settings during Initialize.
            ParentAPI_SetCertificatePinningEnabled(enabled);
        }

        /// <summary>
        /// Forwards to native code. The result arrives through availableCallback, not a return
        /// value, so the callback must stay referenced until it fires.
        /// </summary>
        public override void IsShopAvailable(ShopAvailableCallback availableCallback)
        {
            ParentAPI_IsShopAvailable(availableCallback);
        }

        /// <summary>
        /// Copies the native buffer into a managed array, then frees the native memory with
        /// FreeCoTaskMem. The native side must therefore allocate with a matching allocator. After
        /// the free, arrayPtr must not be used again. For example, if length is 120, a 120-byte
        /// array is returned and the native buffer is released.
        /// </summary>
        public override byte[] GetAvailableShopItems()
        {
            IntPtr arrayPtr = IntPtr.Zero;
            int length = 0;

            // Native code fills both outputs. length is the byte count used below to size the
            // array and the copy.
            ParentAPI_GetAvailableShopItems(out arrayPtr, out length);

            // The array is sized from the reported length, so a length of 64 gives a 64-element
            // array holding exactly those bytes.
            byte[] returnArray = new byte[length];
            // The copy must happen before the free. Copying after FreeCoTaskMem would read
            // released memory.
            Marshal.Copy(arrayPtr, returnArray, 0, length);
            Marshal.FreeCoTaskMem(arrayPtr);

            // The returned array is managed memory owned by the caller. No native memory is still
            // tied to it.
            return returnArray;
        }

        /// <summary>
        /// Same copy-then-free contract as GetAvailableShopItems.
        /// </summary>
        public override byte[] GetPurchasedShopItems()
        {
            IntPtr arrayPtr = IntPtr.Zero;
            int length = 0;

            // Fills arrayPtr and length in the same form as ParentAPI_GetAvailableShopItems.
            ParentAPI_GetPurchasedShopItems(out arrayPtr, out length);

            byte[] returnArray = new byte[length];
            Marshal.Copy(arrayPtr, returnArray, 0, length);
            // The free follows the copy, for the same reason as in GetAvailableShopItems.
            Marshal.FreeCoTaskMem(arrayPtr);

            // Each call returns a fresh array, so changing one result does not affect later calls.
            return returnArray;
        }

        /// <summary>
        /// Same copy-then-free contract as GetAvailableShopItems.
        /// </summary>
        public override byte[] GetShopItemsToDisplay()
        {
            IntPtr arrayPtr = IntPtr.Zero;
            int length = 0;

            // Same buffer-and-length output as the other shop getters, here for the items to
            // display.
            ParentAPI_GetShopItemsToDisplay(out arrayPtr, out length);

            byte[] returnArray = new byte[length];
            Marshal.Copy(arrayPtr, returnArray, 0, length);
            // Releases this call's native buffer, so repeated calls leave no native memory behind.
            Marshal.FreeCoTaskMem(arrayPtr);

            return returnArray;
        }

        /// <summary>
        /// Same copy-then-free contract as GetAvailableShopItems, for the single item whose id is
        /// passed.
        /// </summary>
        public override byte[] GetShopItemWithId(string itemId)
        {
            IntPtr arrayPtr = IntPtr.Zero;
            int length = 0;

            // itemId is sent as a NUL-terminated string, and the outputs describe that one item.
            ParentAPI_GetShopItemWithId(itemId, out arrayPtr, out length);

            byte[] returnArray = new byte[length];
            Marshal.Copy(arrayPtr, returnArray, 0, length);
            // Freed only after Marshal.Copy has taken its bytes, as in the other shop getters.
            Marshal.FreeCoTaskMem(arrayPtr);

            return returnArray;
        }

        /// <summary>
        /// Forwards to native code. The same delegate-lifetime rule applies to purchaseCallback,
        /// which native code invokes later.
        /// </summary>
        public override void PurchaseShopItem(string shopItemId, PurchaseShopItemCallback purchaseCallback)
        {
            ParentAPI_PurchaseShopItem(shopItemId, purchaseCallback);
        }

        /// <summary>
        /// Forwards to native code. The same delegate-lifetime rule applies to restoreCallback.
        /// </summary>
        public override void RestorePurchases(RestorePurchasesCallback restoreCallback)
        {
            ParentAPI_RestorePurchases(restoreCallback);
        }

        public override void SwitchAppsForShopItem(string shopItemId)
        {
            // Returns nothing and takes no callback, so the caller receives no result from this
            // method.
            ParentAPI_SwitchAppsForShopItem(shopItemId);
        }

        /// <summary>
        /// Loads the bundle and resolves each symbol by its exported name. A name here must match
        /// the C export exactly.
        /// </summary>
        public override void LoadFunctions()
        {
            // Using DynamicLibrary.GetSymbol we can load the functions from the native bundle
            DynamicLibrary = new CloudServicesClientCSharp.NativeHelpers.DynamicLibrary(Application.dataPath + "/../Bundles/CloudServicesOSX.bundle/Contents/MacOS/CloudServicesOSX");

            // Fill function pointers
            sqlite3_open = DynamicLibrary.GetSymbol<DELEGATE_sqlite3_open>("sqlite3_open");
            // Each assignment looks up one exported name on its own, so the order of these lines
            // does not matter to one another.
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

            // The ParentAPI symbols come from the same bundle as the SQLite functions.
            ParentAPI_InitializeParentAPI_ForPlatform = DynamicLibrary.GetSymbol<DELEGATE_ParentAPI_InitializeParentAPI_ForPlatform>("ParentAPI_InitializeParentAPI_ForPlatform");
            // Every ParentAPI export name is "ParentAPI_" followed by the name of the override
            // that calls it, which keeps each override matched to its symbol.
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
            // GiveEntitlement and SetEnvironmentKey are resolved in this same pass, so their
            // overrides work after a single LoadFunctions call.
            ParentAPI_GiveEntitlement = DynamicLibrary.GetSymbol<DELEGATE_ParentAPI_GiveEntitlement>("ParentAPI_GiveEntitlement");
            ParentAPI_SetEnvironmentKey = DynamicLibrary.GetSymbol<DELEGATE_ParentAPI_SetEnvironmentKey>("ParentAPI_SetEnvironmentKey");
            // The three-string Set*Callback exports are resolved together, each into the delegate
            // its override forwards to.
            ParentAPI_SetInitCompleteCallback = DynamicLibrary.GetSymbol<DELEGATE_ParentAPI_SetInitCompleteCallback>("ParentAPI_SetInitCompleteCallback");
            ParentAPI_SetParentAPICloseCallback = DynamicLibrary.GetSymbol<DELEGATE_ParentAPI_SetParentAPICloseCallback>("ParentAPI_SetParentAPICloseCallback");
            ParentAPI_SetArtifactViewerCallback = DynamicLibrary.GetSymbol<DELEGATE_ParentAPI_SetArtifactViewerCallback>("ParentAPI_SetArtifactViewerCallback");
            ParentAPI_SetShopViewerCallback = DynamicLibrary.GetSymbol<DELEGATE_ParentAPI_SetShopViewerCallback>("ParentAPI_SetShopViewerCallback");
            ParentAPI_SetShopAvailableCallback = DynamicLibrary.GetSymbol<DELEGATE_ParentAPI_SetShopAvailableCallback>("ParentAPI_SetShopAvailableCallback");
            ParentAPI_SetPurchaseShopItemCallback = DynamicLibrary.GetSymbol<DELEGATE_ParentAPI_SetPurchaseShopItemCallback>("ParentAPI_SetPurchaseShopItemCallback");
            ParentAPI_SetRestorePurchaseCallback = DynamicLibrary.GetSymbol<DELEGATE_ParentAPI_SetRestorePurchaseCallback>("ParentAPI_SetRestorePurchaseCallback");
            // After this line every static delegate field in the class has been assigned from
            // GetSymbol, and Initialize relies on that before reading the server URL and auth.
            ParentAPI_SetABTestingClientID = DynamicLibrary.GetSymbol<DELEGATE_ParentAPI_SetABTestingClientID>("ParentAPI_SetABTestingClientID");
        }

        // These may eventually not be exposed to Unity and should not be called by a user of this API
        public override void UnloadFunctions()
        {
            // Unloads the library held in the static field, so the delegates of every instance
            // point into unloaded code until LoadFunctions runs again. No forwarding method may be
            // called in between.
            DynamicLibrary.Unload();
        }

        public override void GiveEntitlement(string shopItemId)
        {
            // Forwards shopItemId unchanged. No callback or result comes back to managed code.
            ParentAPI_GiveEntitlement(shopItemId);
        }

        public override void SetEnvironmentKey(string parameter)
        {
            // Forwards the single string unchanged to the export resolved in LoadFunctions.
            ParentAPI_SetEnvironmentKey(parameter);
        }

        public override void SetInitCompleteCallback(string gameObjectName, string methodName, string parameter)
        {
            // Only the three strings cross to native code here, with no managed delegate, so there
            // is no delegate lifetime to keep as there is with the Register* calls.
            ParentAPI_SetInitCompleteCallback(gameObjectName, methodName, parameter);
        }

        public override void SetParentAPICloseCallback(string gameObjectName, string methodName, string parameter)
        {
            ParentAPI_SetParentAPICloseCallback(gameObjectName, methodName, parameter);
        }

        public override void SetArtifactViewerCallback(string gameObjectName, string methodName, string parameter)
        {
            // Name-based counterpart of RegisterArtifactViewerCallback. The three strings are
            // forwarded unchanged.
            ParentAPI_SetArtifactViewerCallback(gameObjectName, methodName, parameter);
        }

        public override void SetShopViewerCallback(string gameObjectName, string methodName, string parameter)
        {
            // Name-based counterpart of RegisterShopViewerCallback, passing the same three strings
            // straight through.
            ParentAPI_SetShopViewerCallback(gameObjectName, methodName, parameter);
        }

        public override void SetShopAvailableCallback(string gameObjectName, string methodName, string parameter)
        {
            // String form of the shop-availability notification, separate from the delegate passed
            // to IsShopAvailable.
            ParentAPI_SetShopAvailableCallback(gameObjectName, methodName, parameter);
        }

        public override void SetPurchaseShopItemCallback(string gameObjectName, string methodName, string parameter)
        {
            // String form of the purchase notification, separate from the delegate passed to
            // PurchaseShopItem.
            ParentAPI_SetPurchaseShopItemCallback(gameObjectName, methodName, parameter);
        }

        public override void SetRestorePurchaseCallback(string gameObjectName, string methodName, string parameter)
        {
            // String form of the restore notification, separate from the delegate passed to
            // RestorePurchases.
            ParentAPI_SetRestorePurchaseCallback(gameObjectName, methodName, parameter);
        }

        public override void SetABTestingClientID(string clientId)
        {
            // Forwards the client id unchanged to the export resolved last in LoadFunctions.
            ParentAPI_SetABTestingClientID(clientId);
        }
    }
}
