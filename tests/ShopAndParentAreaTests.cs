using System.Collections.Generic;
using System.Linq;
using CurriculumAppAPI.Implementation;
using CurriculumAppAPI.Interfaces.Model;
using Xunit;

namespace CurriculumAppAPI.Tests
{
	/// <summary>
	/// The parent area, the viewers it asks a game for, and the shop, whose billing answers unpaid.
	/// </summary>
	public class ShopAndParentAreaTests
	{
		/// <summary>
		/// Three items in a fixed order, and only "letters" has a price; the list assertions below
		/// rely on this order.
		/// </summary>
		const string Catalog = @"{ ""ShopItems"": [ { ""ProviderID"": ""letters"", ""Price"": ""1.99"" }, { ""ProviderID"": ""numbers"" }, { ""ProviderID"": ""colours"" } ] }";

		/// <summary>
		/// Maps items to their ProviderIDs in order, so that whole sequences can be compared with
		/// Assert.Equal.
		/// </summary>
		static string[] Ids(IEnumerable<IShopItem> items) { return items.Select(i => i.ProviderID).ToArray(); }

		[Fact]
		public void ParentAreaOpensAndItsCloseReachesTheGame()
		{
			using (var session = new Session())
			{
				var parentArea = session.Api.GetParentFunctionalityManager();
				int closed = 0;
				Assert.True(parentArea.IsParentLoggedIn);
				parentArea.OpenParentUI(() => closed++);
				Assert.True(APIManager.NativeBridge.IsParentFunctionalityOpen());
				Assert.Equal("child app;", StandIn.Kept("ParentFunctionalityRequest"));

				StandIn.CloseParentFunctionality();
				Assert.False(APIManager.NativeBridge.IsParentFunctionalityOpen());
				Assert.Equal(1, closed);
				session.Api.ExecuteCallback("ParentUIClose");
				Assert.Equal(2, closed);
			}
		}

		[Fact]
		public void ShopViewerRequestsReachTheGameAndCompletionReturnsToTheParentArea()
		{
			using (var session = new Session())
			{
				// Closes the parent area first, so the check after OnShopViewerComplete shows that
				// completion reopens it.
				StandIn.CloseParentFunctionality();
				var shop = session.Api.GetShopManager();
				int shown = 0;
				shop.RegisterShopViewer(() => shown++);
				StandIn.RequestShopViewer();
				session.Api.ExecuteCallback("ShopViewer");
				Assert.Equal(2, shown);

				shop.OnShopViewerComplete();
				Assert.True(APIManager.NativeBridge.IsParentFunctionalityOpen());
			}
		}

		[Fact]
		public void ArtifactViewerGetsTheRequestedIds()
		{
			using (var session = new Session())
			{
				var shown = new List<string>();
				session.Api.GetArtifactManager().RegisterArtifactViewer(shown.Add);
				StandIn.RequestArtifactViewer("artifact-1");
				session.Api.ExecuteCallback("ArtifactViewer;artifact-2");
				// A bare "ArtifactViewer" with no id reaches no viewer call, so only the two ids
				// are recorded.
				session.Api.ExecuteCallback("ArtifactViewer");
				Assert.Equal(new[] { "artifact-1", "artifact-2" }, shown);
			}
		}

		[Fact]
		public void ShopListsItemsFromTheCatalog()
		{
			using (var session = new Session(Catalog))
			{
				var shop = session.Api.GetShopManager();
				bool? available = null;
				shop.IsShopAvailable(a => available = a);
				Assert.True(available);

				// Once "numbers" is granted, it moves from the items for purchase to the purchased
				// items, while the display list keeps all three.
				shop.GiveEntitlement("numbers");
				Assert.True(session.Api.GetEntitlementsManager().HasEntitlement("numbers"));
				Assert.Equal(new[] { "letters", "numbers", "colours" }, Ids(shop.DisplayItems));
				Assert.Equal(new[] { "numbers" }, Ids(shop.PurchasedItems));
				Assert.Equal(new[] { "letters", "colours" }, Ids(shop.AvailableItemsForPurchase));
				Assert.Equal("colours", shop.GetItemWithId("colours").ProviderID);
				// An unknown id gives back an item whose ProviderID is null, not a null item.
				Assert.Null(shop.GetItemWithId("shapes").ProviderID);
			}
		}

		[Fact]
		public void ShopWithoutACatalogIsUnavailableAndEmpty()
		{
			using (var session = new Session())
			{
				var shop = session.Api.GetShopManager();
				bool? available = null;
				shop.IsShopAvailable(a => available = a);
				Assert.False(available);
				Assert.Empty(shop.DisplayItems);
				Assert.Empty(shop.PurchasedItems);
				Assert.Empty(shop.AvailableItemsForPurchase);
			}
		}

		[Fact]
		public void PurchasesAnswerUnpaidUnlessTheTestApprovesOne()
		{
			using (var session = new Session(Catalog))
			{
				var shop = session.Api.GetShopManager();
				var item = shop.GetItemWithId("letters");
				var answers = new List<PurchaseState>();

				// First purchase answers NotPurchased, the approved one answers Purchased, and the
				// held one answers nothing until "PurchaseShopItem;1" delivers Purchased, which
				// makes three answers.
				shop.PurchaseItem(item, answers.Add);
				Assert.False(session.Api.GetEntitlementsManager().HasEntitlement("letters"));
				StandIn.ApproveNextPurchase();
				shop.PurchaseItem(item, answers.Add);
				Assert.True(session.Api.GetEntitlementsManager().HasEntitlement("letters"));
				StandIn.HoldNextPurchase();
				shop.PurchaseItem(shop.GetItemWithId("numbers"), answers.Add);
				Assert.Equal(2, answers.Count);
				session.Api.ExecuteCallback("PurchaseShopItem;1");
				Assert.Equal(new[] { PurchaseState.NotPurchased, PurchaseState.Purchased, PurchaseState.Purchased }, answers);

				bool? restored = null;
				shop.RestorePurchases(r => restored = r);
				// RestorePurchases answers false here.
				Assert.False(restored);
				shop.SwitchAppsForItem(item);
				Assert.Equal("letters", StandIn.Kept("SwitchAppsForShopItem"));
			}
		}
	}
}
