using CurriculumAppAPI.Interfaces.Model;

namespace CurriculumAppAPI.Implementation.Data
{
	//used to pass extra data along to the database serialization/deserialization
	internal interface IChildSpecific
	{
		/// <summary>
		/// Ties a record to one child's profile.
		/// </summary>
		IChildProfile ChildProfile { get; set; }
	}
}
