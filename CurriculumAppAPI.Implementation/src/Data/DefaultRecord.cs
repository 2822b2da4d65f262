namespace CurriculumAppAPI.Implementation.Data
{
	/// <summary>
	/// A row of the "Defaults" table: a server-set value as a string, and its A/B test when it is
	/// under one.
	/// </summary>
	internal class DefaultRecord : IDatabaseRow<string>
	{
		public string Key { get; set; }
		public string Value { get; set; }
		public ABTestingInfo ABTestingInfo { get; set; }
	}
}
