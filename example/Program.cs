// The game's part: starts the API over the Android bridge (which loads the stand-in native
// library), provides its default data, reads a default, loads, changes and saves its own game
// data, syncs, and shows the child profiles and the shop.
using System;
using System.IO;
using System.Linq;
using CurriculumAppAPI.Implementation;
using CurriculumAppAPI.Interfaces;

var api = new APIManager(new NativeBridge_Android());
api.Initialize(() => Console.WriteLine("Initialized"), "Android");
api.ProvideDefaultData(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "defaults.json")));
Console.WriteLine("Default MaxLevel: " + api.GetDefaultsManager().GetInt("MaxLevel", 0));

var gameDataManager = api.GetGameAPIManager("ExampleGame").GetGameDataManager<ExampleSaveData>();
gameDataManager.MergeDefaultUserSaveData();
var saveData = gameDataManager.GameData;
Console.WriteLine("Saved data: level " + saveData.Level + ", stars " + saveData.Stars);
saveData.Level += 1;
saveData.Stars += 3;
gameDataManager.GameData = saveData;
gameDataManager.EnsureDataIsSaved();
Console.WriteLine("Saving: level " + saveData.Level + ", stars " + saveData.Stars);
api.SyncWithServer();

var childProfiles = api.GetChildProfileManager();
Console.WriteLine("Child profiles: " + string.Join(", ", childProfiles.ChildProfiles.Select(c => c.FirstName + " (" + c.CyteraId.Id + ")")));
Console.WriteLine("Selected child: " + (childProfiles.SelectedChildProfile?.FirstName ?? "none"));

var shop = api.GetShopManager();
shop.IsShopAvailable(available => Console.WriteLine("Shop available: " + available));
Console.WriteLine("Shop items: " + string.Join(", ", shop.DisplayItems.Select(i => i.ProviderID)));
var item = shop.DisplayItems.FirstOrDefault();
if (item != null)
	shop.PurchaseItem(item, state => Console.WriteLine("Buying " + item.ProviderID + ": " + state));

api.Uninitialize();

/// <summary>
/// The game's save data; a copy from elsewhere merges in by keeping the furthest progress.
/// </summary>
[Serializable]
public class ExampleSaveData : IGameData<ExampleSaveData>
{
	public int Level { get; set; }
	public int Stars { get; set; }

	public ExampleSaveData MergeWith(ExampleSaveData other)
	{
		return new ExampleSaveData { Level = Math.Max(Level, other.Level), Stars = Math.Max(Stars, other.Stars) };
	}
}
