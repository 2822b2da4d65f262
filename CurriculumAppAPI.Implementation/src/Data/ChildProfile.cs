using CurriculumAppAPI.Interfaces.Model;
using MongoDB.Bson.Serialization.Attributes;

namespace CurriculumAppAPI.Implementation.Data
{
	/// <summary>
	/// A row of the "ChildProfiles" table; the child is known by the row's key.
	/// </summary>
	internal class ChildProfile : IDatabaseRow<string>, IChildProfile
	{
		public string Key { get; set; }

		[BsonIgnore]
		public CyteraId CyteraId { get { return new CyteraId { Id = Key }; } }

		public string AvatarUrl { get; set; }
		public string DateOfBirth { get; set; }
		public string FirstName { get; set; }
		public ChildProfileGender Gender { get; set; }
	}
}
