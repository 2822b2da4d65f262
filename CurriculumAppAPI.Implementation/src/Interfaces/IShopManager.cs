/*
 * The shop, with the items it offers, those already bought and those to display, and a lookup of
 * an item by id. Checking availability, buying and restoring report back through callbacks. A game
 * registers a viewer to show the shop and reports when that viewer completes. GiveEntitlement
 * grants the entitlement of a shop item by its id.
 */
using System;
using System.Collections.Generic;
using CurriculumAppAPI.Interfaces.Model;

namespace CurriculumAppAPI.Interfaces
{
	public interface IShopManager
	{
		void IsShopAvailable(Action<bool> callback);
		IEnumerable<IShopItem> AvailableItemsForPurchase { get; }
		IEnumerable<IShopItem> PurchasedItems { get; }
		IEnumerable<IShopItem> DisplayItems { get; }
		IShopItem GetItemWithId(string itemId);
		void PurchaseItem(IShopItem item, Action<PurchaseState> callback);
		void RestorePurchases(Action<bool> callback);
		void SwitchAppsForItem(IShopItem item);
		void RegisterShopViewer(Action viewer);
		void OnShopViewerComplete();
		void GiveEntitlement(string shopItemId);
	}
}
