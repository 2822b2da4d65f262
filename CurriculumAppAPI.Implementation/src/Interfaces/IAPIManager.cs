using System;

namespace CurriculumAppAPI.Interfaces
{
	/// <summary>
	/// The API a game calls: the parent API's start and callbacks, the app-wide managers and each
	/// game's own API.
	/// </summary>
	public interface IAPIManager
	{
		void Initialize(Action initCallback, string platform = "");
		void ProvideDefaultData(string defaultDataJson);
		void ExecuteCallback(string parameter);
		void Uninitialize();

		TManager GetOrCreateManager<TManager>(Func<TManager> factory) where TManager : class;
		IChildProfileManager GetChildProfileManager();
		IParentFunctionalityManager GetParentFunctionalityManager();
		IPinManager GetPinManager();
		IArtifactManager GetArtifactManager();
		IEntitlementsManager GetEntitlementsManager();
		IDefaultsManager GetDefaultsManager();
		IShopManager GetShopManager();
		IHigh5Manager GetHigh5Manager();
		IGameAPIManager GetGameAPIManager(string gameId);

		string AnalyticsUID { get; }
		void SyncWithServer();
		void SetServerEnvironment(string environment);
		bool IsCertificatePinningEnabled { get; set; }
		void SetEnvironmentKey(string parameter);
		void SetABTestingClientID(string clientId);
	}
}
