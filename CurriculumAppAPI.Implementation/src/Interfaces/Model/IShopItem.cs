/*
 * An item in the shop, known by the id its provider gives.
 */
namespace CurriculumAppAPI.Interfaces.Model
{
	public interface IShopItem
	{
		string ProviderID { get; }
	}
}
