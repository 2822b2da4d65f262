namespace CurriculumAppAPI.Interfaces.Model
{
	/// <summary>
	/// The id a child profile is known by.
	/// </summary>
	public class CyteraId
	{
		public string Id { get; set; }
	}
}
