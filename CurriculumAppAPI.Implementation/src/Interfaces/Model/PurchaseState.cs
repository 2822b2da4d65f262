namespace CurriculumAppAPI.Interfaces.Model
{
	/// <summary>
	/// The int that the native purchase callback passes.
	/// </summary>
	public enum PurchaseState
	{
		NotPurchased = 0,
		Purchased = 1,
	}
}
