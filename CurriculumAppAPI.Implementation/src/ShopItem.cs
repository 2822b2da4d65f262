using CurriculumAppAPI.Interfaces.Model;

namespace CurriculumAppAPI.Implementation
{
	/// <summary>
	/// An item of the shop's catalog, as the native library hands it over.
	/// </summary>
	internal class ShopItem : IShopItem
	{
		public string ProviderID { get; set; }
	}
}
