namespace CurriculumAppAPI.Interfaces
{
	/// <summary>
	/// A game's save data, which merges another copy of itself (the stored or the server's) into
	/// itself.
	/// </summary>
	public interface IGameData<T>
	{
		T MergeWith(T other);
	}
}
