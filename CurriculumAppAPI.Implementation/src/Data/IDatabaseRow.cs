using CurriculumAppAPI.Interfaces.Model;

namespace CurriculumAppAPI.Implementation.Data
{
	//used to pass extra data along to the database serialization/deserialization
	internal interface IDatabaseRow<TKey>
	{
		/// <summary>
		/// Lets a row carry the key it is stored under.
		/// </summary>
		TKey Key { get; set; }
	}
}
