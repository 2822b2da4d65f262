/*
 * A child profile: its id, which cannot be set, and details that can be edited.
 */
namespace CurriculumAppAPI.Interfaces.Model
{
	public interface IChildProfile
	{
		CyteraId CyteraId { get; }
		string AvatarUrl { get; set; }
		string DateOfBirth { get; set; }
		string FirstName { get; set; }
		ChildProfileGender Gender { get; set; }
	}
}
