/*
 * Per-game artifact side that ArtifactManager implements along with IArtifactManager.
 */
namespace CurriculumAppAPI.Interfaces
{
	public interface IArtifactPublisher
	{
	}
}
