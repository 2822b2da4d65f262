/*
 * Connects the shop interface to the native bridge: item queries come back as BSON bytes that are
 * decoded into ShopItem objects, and each asynchronous request stores the caller's callback in an
 * instance field before calling native code. Each native completion arrives in a static method,
 * which finds this manager through APIManager.Instance, invokes the stored callback once and then
 * clears it. Only one callback per operation is held, so starting the same operation again before
 * it completes replaces the earlier callback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AOT;
using CurriculumAppAPI.Interfaces;
using CurriculumAppAPI.Interfaces.Model;
using MongoDB.Bson;
using MongoDB.Bson.IO;
using MongoDB.Bson.Serialization;
using UnityEngine;

namespace CurriculumAppAPI.Implementation
{
	internal class ShopManager : IShopManager
	{
		/// <summary>
		/// Runs once, before ShopItem is deserialized here, and ignoring extra elements lets BSON
		/// items carry fields that ShopItem lacks without throwing.
		/// </summary>
		static ShopManager () {
			BsonClassMap.RegisterClassMap<ShopItem> (cm => {
				cm.AutoMap ();
				cm.SetIgnoreExtraElements (true);
			});
		}

		#region IShopManager implementation
		private Action<bool> shopAvailableCallback;
		void IShopManager.IsShopAvailable (Action<bool> callback)
		{
			shopAvailableCallback = callback;
			APIManager.NativeBridge.IsShopAvailable (OnShopAvailabilityCheckComplete);
		}

		/// <summary>
		/// Expects a document whose ShopItems field is an array, and passes each element through
		/// JSON into a ShopItem. Only EndOfStreamException is caught, so a truncated buffer returns
		/// the items read so far, while other errors propagate.
		/// </summary>
		private List<IShopItem> _DeserializeShopItemList (byte [] shopItemsBSON)
		{
			var items = new List<IShopItem> ();
			try {
				var doc = BsonSerializer.Deserialize<BsonDocument> (new BsonBinaryReader (new MemoryStream (shopItemsBSON)));
				foreach(var bsonItem in doc["ShopItems"].AsBsonArray) {
					var shopItem = BsonSerializer.Deserialize<ShopItem> (bsonItem.ToJson ());
					items.Add (shopItem as IShopItem);
				}
			} catch (EndOfStreamException eose) {
				Debug.LogError ("Exceptions deserialising shop items: " + eose.Message);
			}

			return items;
		}

		/// <summary>
		/// Queries the native bridge on every read, so results are not cached.
		/// </summary>
		IEnumerable<IShopItem> IShopManager.AvailableItemsForPurchase {
			get {
				var bson = APIManager.NativeBridge.GetAvailableShopItems ();
				return _DeserializeShopItemList (bson);
			}
		}

		IEnumerable<IShopItem> IShopManager.PurchasedItems {
			get {
				var bson = APIManager.NativeBridge.GetPurchasedShopItems ();
				return _DeserializeShopItemList (bson);
			}
		}

		IEnumerable<IShopItem> IShopManager.DisplayItems {
			get {
				var bson = APIManager.NativeBridge.GetShopItemsToDisplay ();
				return _DeserializeShopItemList (bson);
			}
		}

		IShopItem IShopManager.GetItemWithId (string itemId)
		{
			var bson = APIManager.NativeBridge.GetShopItemWithId (itemId);
			// Decodes the bytes as one ShopItem directly, without the ShopItems wrapper or any
			// exception handling.
			return BsonSerializer.Deserialize<ShopItem> (bson);
		}

		private Action<PurchaseState> purchaseItemCallback;
		void IShopManager.PurchaseItem (IShopItem item, Action<PurchaseState> callback)
		{
			purchaseItemCallback = callback;
			APIManager.NativeBridge.PurchaseShopItem(item.ProviderID, OnPurchaseShopItemComplete);
		}

		/// <summary>
		/// Static because native code calls it back, so the manager instance is fetched from
		/// APIManager and the int is cast to PurchaseState. Clearing the callback afterwards makes
		/// a repeated native call do nothing.
		/// </summary>
		[MonoPInvokeCallback(typeof(NativeBridge_Base.PurchaseShopItemCallback))]
		public static void OnPurchaseShopItemComplete (int purchaseState)
		{
			var shopManager = APIManager.Instance.GetShopManager () as ShopManager;

			if (shopManager.purchaseItemCallback != null) {
				shopManager.purchaseItemCallback ((PurchaseState)purchaseState);
				shopManager.purchaseItemCallback = null;
			}
		}

		private Action<bool> restorePurchasesCallback;
		void IShopManager.RestorePurchases (Action<bool> callback)
		{
			restorePurchasesCallback = callback;
			APIManager.NativeBridge.RestorePurchases (OnRestorePurchasesComplete);
		}

		[MonoPInvokeCallback(typeof(NativeBridge_Base.RestorePurchasesCallback))]
		private static void OnRestorePurchasesComplete (bool success)
		{
			var shopManager = APIManager.Instance.GetShopManager () as ShopManager;

			if (shopManager.restorePurchasesCallback != null) {
				shopManager.restorePurchasesCallback (success);
				shopManager.restorePurchasesCallback = null;
			}
		}

		[MonoPInvokeCallback(typeof(NativeBridge_Base.ShopAvailableCallback))]
		private static void OnShopAvailabilityCheckComplete (bool available)
		{
			var shopManager = APIManager.Instance.GetShopManager () as ShopManager;

			if (shopManager.shopAvailableCallback != null) {
				shopManager.shopAvailableCallback (available);
				shopManager.shopAvailableCallback = null;
			}
		}

		void IShopManager.SwitchAppsForItem (IShopItem item)
		{
			// just pass through to the native bridge
			APIManager.NativeBridge.SwitchAppsForShopItem (item.ProviderID);
		}

		/// <summary>
		/// Set by RegisterShopViewer, so a display request that arrives before registration is
		/// ignored.
		/// </summary>
		private Action ShopViewer { get; set; }
		void IShopManager.RegisterShopViewer (Action viewer)
		{
			ShopViewer = viewer;
		}

		public void OnShopDisplayRequestedFromParentApp()
		{
			if (ShopViewer != null) {
				ShopViewer();
			}
		}

		/// <summary>
		/// Control returns to the parent UI through the concrete ParentFunctionalityManager.
		/// </summary>
		void IShopManager.OnShopViewerComplete ()
		{
			(APIManager.Instance.GetParentFunctionalityManager () as ParentFunctionalityManager).ReturnToParentUI();
		}

		void IShopManager.GiveEntitlement (string shopItemId)
		{
			APIManager.NativeBridge.GiveEntitlement (shopItemId);
		}
		#endregion
	}
}
