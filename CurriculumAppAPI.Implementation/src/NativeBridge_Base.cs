/*
 * Declares the platform-neutral contract that each native bridge implements: SQLite access,
 * parent-area and shop calls, analytics and server settings, and the delegate types that native
 * code calls back through. Callers hold a NativeBridge_Base and reach a second cloud-services
 * bridge through CloudServices.
 */
using System;

using Native = CloudServicesClientCSharp.NativeBridge_Base;

namespace CurriculumAppAPI.Implementation
{
	public abstract class NativeBridge_Base
	{
		#region C# Defined Delegates

		/// <summary>
		/// Callback delegate types used across the native boundary. Each signature must match what
		/// the native library calls, and each instance must stay referenced while native code may
		/// invoke it.
		/// </summary>
		public delegate void InitCompleteCallback();

		public delegate void ParentUICloseCallback();

		public delegate void ArtifactViewerCallback(string artifactId);

		public delegate void ShopViewerCallback();

		public delegate void ShopAvailableCallback(bool available);

		/// <summary>
		/// purchaseState is an integer code whose meaning is set by the native side.
		/// </summary>
		public delegate void PurchaseShopItemCallback(int purchaseState);

		public delegate void RestorePurchasesCallback(bool success);

		#endregion

		/// <summary>
		/// Gives callers the cloud-services bridge that an implementation owns and starts in
		/// Initialize.
		/// </summary>
		public abstract Native CloudServices { get; }

		#region Wrapper Methods - For Internal Implementations Of Methods

		public abstract void Initialize();

		public abstract void Deinitialize();
		
		/// <summary>
		/// The SQLite wrappers keep the raw C API shape, with int result codes, IntPtr handles and
		/// out parameters, so callers manage connection and statement lifetimes themselves.
		/// </summary>
		public abstract int sqlite3_open_WRAPPER(string filename, out IntPtr db);

		public abstract int sqlite3_close_WRAPPER(IntPtr db);

		public abstract int sqlite3_prepare_v2_WRAPPER(IntPtr db, string zSql, int nByte, out IntPtr ppStmpt, IntPtr pzTail);

		public abstract int sqlite3_step_WRAPPER(IntPtr stmHandle);

		public abstract int sqlite3_finalize_WRAPPER(IntPtr stmHandle);

		public abstract IntPtr sqlite3_errmsg_WRAPPER(IntPtr db);

		public abstract int sqlite3_column_count_WRAPPER(IntPtr stmHandle);

		public abstract IntPtr sqlite3_column_name_WRAPPER(IntPtr stmHandle, int iCol);

		public abstract int sqlite3_column_type_WRAPPER(IntPtr stmHandle, int iCol);

		public abstract int sqlite3_column_int_WRAPPER(IntPtr stmHandle, int iCol);

		public abstract IntPtr sqlite3_column_text_WRAPPER(IntPtr stmHandle, int iCol);

		public abstract double sqlite3_column_double_WRAPPER(IntPtr stmHandle, int iCol);

		public abstract IntPtr sqlite3_column_blob_WRAPPER(IntPtr stmHandle, int iCol);

		public abstract int sqlite3_column_bytes_WRAPPER(IntPtr stmHandle, int iCol);

		public abstract void InitializeParentAPI_ForPlatform(InitCompleteCallback initCallback, string platform);

		public abstract void OpenParentFunctionality(bool isChildApp, ParentUICloseCallback closeCallback, string deepLink);

		public abstract bool IsParentFunctionalityOpen();

		public abstract void RegisterArtifactViewerCallback(ArtifactViewerCallback artviewCallback);

		public abstract void SetUpAnalytics(string key, string secret);

		public abstract void RegisterShopViewerCallback(ShopViewerCallback viewCallback);

		public abstract string GetServerURL();

		public abstract string GetServerAuth();

		public abstract string GetAnalyticsUID();

		public abstract string GetSWID();

		public abstract string GetAccessToken();

		public abstract void SetServerEnvironment(string environment);

		public abstract void SetCertificatePinningEnabled(bool enabled);

		public abstract void IsShopAvailable(ShopAvailableCallback availableCallback);

		/// <summary>
		/// Shop queries return raw bytes copied out of native memory. Decoding those bytes is left
		/// to the caller.
		/// </summary>
		public abstract byte[] GetAvailableShopItems();

		public abstract byte[] GetPurchasedShopItems();

		public abstract byte[] GetShopItemsToDisplay();

		public abstract byte[] GetShopItemWithId(string itemId);

		public abstract void PurchaseShopItem(string shopItemId, PurchaseShopItemCallback purchaseCallback);

		public abstract void RestorePurchases(RestorePurchasesCallback restoreCallback);

		public abstract void SwitchAppsForShopItem(string shopItemId);

		/// <summary>
		/// LoadFunctions and UnloadFunctions let an implementation bind and release native entry
		/// points around Initialize and Deinitialize.
		/// </summary>
		public abstract void LoadFunctions();

		public abstract void UnloadFunctions();

		public abstract void GiveEntitlement(string shopItemId);

		#endregion

		public abstract void SetEnvironmentKey(string parameter);

		/// <summary>
		/// Name-based alternatives to the delegate registrations: the receiver is identified by an
		/// object name and a method name, plus a parameter string.
		/// </summary>
		public abstract void SetInitCompleteCallback(string gameObjectName, string methodName, string parameter);
		
		public abstract void SetParentAPICloseCallback(string gameObjectName, string methodName, string parameter);

		public abstract void SetArtifactViewerCallback(string gameObjectName, string methodName, string parameter);

		public abstract void SetShopViewerCallback(string gameObjectName, string methodName, string parameter);

		public abstract void SetShopAvailableCallback(string gameObjectName, string methodName, string parameter);

		public abstract void SetPurchaseShopItemCallback(string gameObjectName, string methodName, string parameter);

		public abstract void SetRestorePurchaseCallback(string gameObjectName, string methodName, string parameter);
		public abstract void SetABTestingClientID(string clientId);
	}
}
