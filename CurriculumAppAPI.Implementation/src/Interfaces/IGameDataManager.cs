/*
 * A game's typed save data, plus merging in the game's default save data.
 */
namespace CurriculumAppAPI.Interfaces
{
	public interface IGameDataManager<TGameData> : IGameDataManagerBase
	{
		TGameData GameData { get; set; }
		void MergeDefaultUserSaveData();
	}
}
