/*
 * Saving and loading game data, without knowing its type.
 */
namespace CurriculumAppAPI.Interfaces
{
	public interface IGameDataManagerBase
	{
		void EnsureDataIsSaved();
		void EnsureDataIsLoaded();
	}
}
