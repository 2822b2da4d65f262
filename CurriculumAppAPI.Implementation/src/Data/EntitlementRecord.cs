namespace CurriculumAppAPI.Implementation.Data
{
	/// <summary>
	/// A row of the "Entitlements" table, keyed by shop item id.
	/// </summary>
	internal class EntitlementRecord : IDatabaseRow<string>
	{
		public string Key { get; set; }
		public bool HasEntitlement { get; set; }
	}
}
