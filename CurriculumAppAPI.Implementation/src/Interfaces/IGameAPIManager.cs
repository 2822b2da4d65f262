namespace CurriculumAppAPI.Interfaces
{
	/// <summary>
	/// One game's API: its own publishers and game data, and the app-wide entitlements and defaults.
	/// </summary>
	public interface IGameAPIManager
	{
		IArtifactPublisher GetArtifactPublisher();
		IChildActivityPublisher GetChildActivityPublisher();
		IEntitlementsManager GetEntitlementsManager();
		IDefaultsManager GetDefaultsManager();
		IGameDataManager<TGameData> GetGameDataManager<TGameData>() where TGameData : IGameData<TGameData>, new();
		IPinPublisher GetPinPublisher();
	}
}
