using System.Collections.Generic;

namespace CurriculumAppAPI.Implementation.Data
{
	//used to pass extra data along to the database serialization/deserialization
	internal interface IIncludeExtraElements
	{
		/// <summary>
		/// Get-only, so callers fill the existing dictionary rather than replacing it.
		/// </summary>
		IDictionary<string, object> ExtraElements { get; }
	}
}
