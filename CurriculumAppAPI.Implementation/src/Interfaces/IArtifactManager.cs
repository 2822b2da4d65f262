using System;

namespace CurriculumAppAPI.Interfaces
{
	public interface IArtifactManager
	{
		/// <summary>
		/// viewer gets the id of each artifact that the parent area asks the game to show.
		/// </summary>
		void RegisterArtifactViewer(Action<string> viewer);
	}
}
