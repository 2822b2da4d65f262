using System;
using CurriculumAppAPI.Interfaces;

namespace CurriculumAppAPI.Implementation
{
	/// <summary>
	/// Hands the artifacts that the parent area asks to show to the viewer a game registered.
	/// </summary>
	internal class ArtifactManager : IArtifactManager, IArtifactPublisher
	{
		private Action<string> ArtifactViewer { get; set; }

		public ArtifactManager(string gameID, bool isArtifactViewer)
		{
		}

		void IArtifactManager.RegisterArtifactViewer(Action<string> viewer)
		{
			ArtifactViewer = viewer;
		}

		public void OnArtifactDisplayRequestedFromParentApp(string artifactId)
		{
			if (ArtifactViewer != null)
				ArtifactViewer(artifactId);
		}
	}
}
