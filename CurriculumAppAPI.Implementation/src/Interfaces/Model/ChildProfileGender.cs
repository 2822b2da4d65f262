/*
 * Gender of a child profile; Unspecified is its only value.
 */
namespace CurriculumAppAPI.Interfaces.Model
{
	public enum ChildProfileGender
	{
		Unspecified,
	}
}
