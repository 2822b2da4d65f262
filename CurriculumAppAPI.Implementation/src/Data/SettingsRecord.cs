using System.Collections.Generic;

namespace CurriculumAppAPI.Implementation.Data
{
	/// <summary>
	/// A row of the "Settings" table. Fields other than Value are kept in ExtraElements, which is
	/// never null.
	/// </summary>
	internal class SettingsRecord : IDatabaseRow<string>, IIncludeExtraElements
	{
		public string Key { get; set; }
		public string Value { get; set; }
		public IDictionary<string, object> ExtraElements { get; set; } = new Dictionary<string, object>();
	}
}
