using CurriculumAppAPI.Interfaces.Model;

namespace CurriculumAppAPI.Implementation.Data
{
	//used to pass extra data along to the database serialization/deserialization
	internal interface IGameSpecific
	{
		/// <summary>
		/// Identifies the game a record belongs to.
		/// </summary>
		string GameId { get; set; }
	}
}
