/*
 * Tests the managers that sit on cloud rows: defaults, child profiles, entitlements and typed game
 * data. Rows are written straight through Session.Cloud or sent in through ProvideDefaultData, and
 * then read back through the managers. Restart, push and SyncWithServer move data between two
 * local stores. The nested save types set how game data merges, and that merge decides the values
 * each test expects.
 */
using System;
using System.Linq;
using CurriculumAppAPI.Interfaces;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using UnityEngine;
using Xunit;

namespace CurriculumAppAPI.Tests
{
	/// <summary>
	/// The managers over the cloud rows: defaults, child profiles, entitlements and game data.
	/// </summary>
	public class DataTests
	{
		[Fact]
		public void DefaultsFallBackToTheCallersValue()
		{
			using (var session = new Session())
			{
				session.Api.ProvideDefaultData(@"{ ""Defaults"": { """": {
					""Level"": { ""Value"": ""42"" }, ""Sound"": { ""Value"": ""true"" }, ""Speed"": { ""Value"": ""1.5"" },
					""Name"": { ""Value"": ""Ada"" }, ""Broken"": { ""Value"": ""many"" },
					""Colour"": { ""Value"": ""red"", ""ABTestingInfo"": { ""Cohort"": ""B"" } } } } }");
				var defaults = session.Api.GetDefaultsManager();

				Assert.Equal(42, defaults.GetInt("Level", 7));
				Assert.Equal(7, defaults.GetInt("Broken", 7));
				Assert.Equal(7, defaults.GetInt("Missing", 7));
				Assert.True(defaults.GetBool("Sound", false));
				// This true comes from the fallback: "many" does not parse as a bool.
				Assert.True(defaults.GetBool("Broken", true));
				Assert.False(defaults.GetBool("Missing", false));
				Assert.Equal(1.5f, defaults.GetFloat("Speed", 0f));
				Assert.Equal(2f, defaults.GetFloat("Broken", 2f));
				Assert.Equal(2f, defaults.GetFloat("Missing", 2f));
				Assert.Equal("Ada", defaults.GetString("Name", "none"));
				Assert.Equal("none", defaults.GetString("Missing", "none"));
				// The generic getter follows the same rules as the typed ones, so "Broken" again
				// gives back the fallback, 3.
				Assert.Equal(42, defaults.GetDefaultValue("Level", 0));
				Assert.Equal(3, defaults.GetDefaultValue("Broken", 3));
				Assert.Equal("B", defaults.GetActiveCohortIdForValue("Colour"));
				Assert.Equal("", defaults.GetActiveCohortIdForValue("Level"));
			}
		}

		[Fact]
		public void ChildProfilesSyncAndTheSelectionIsKeptPerDevice()
		{
			using (var session = new Session())
			{
				session.Cloud.SetRow("ChildProfiles", Session.Parent, Session.Token, "", "", "child-1", new BsonDocument("FirstName", "Ada").ToBson());
				session.Cloud.SetRow("ChildProfiles", Session.Parent, Session.Token, "", "", "child-2", new BsonDocument("FirstName", "Ben").ToBson());
				session.Cloud.PushTablesToServer(Session.Parent, Session.Token);

				session.Restart("device-2");
				var profiles = session.Api.GetChildProfileManager();
				Assert.Empty(profiles.ChildProfiles);
				session.Api.SyncWithServer();
				Assert.Equal(new[] { "Ada", "Ben" }, profiles.ChildProfiles.Select(c => c.FirstName));

				Assert.Equal("child-1", profiles.SelectedChildProfile.CyteraId.Id);
				var setting = BsonSerializer.Deserialize<BsonDocument>(session.Cloud.GetRow("Settings", Session.Parent, Session.Token, "", "",
					"SelectedChildProfile_" + SystemInfo.deviceUniqueIdentifier));
				Assert.Equal("child-1", setting["Value"].AsString);

				profiles.SelectChildProfile(profiles.ChildProfiles.Last());
				Assert.Equal("Ben", profiles.SelectedChildProfile.FirstName);

				// With the value under "IAPARENT_PARENT_ID" set to null, IsParentLoggedIn turns
				// false and the selected profile reads as null.
				StandIn.Set("IAPARENT_PARENT_ID", null);
				Assert.False(session.Api.GetParentFunctionalityManager().IsParentLoggedIn);
				Assert.Null(profiles.SelectedChildProfile);
			}
		}

		[Fact]
		public void EntitlementsComeFromEntitlementRows()
		{
			using (var session = new Session())
			{
				session.Cloud.SetRow("Entitlements", Session.Parent, Session.Token, "", "", "letters", new BsonDocument("HasEntitlement", true).ToBson());
				session.Cloud.SetRow("Entitlements", Session.Parent, Session.Token, "", "", "numbers", new BsonDocument("HasEntitlement", false).ToBson());
				var entitlements = session.Api.GetEntitlementsManager();

				Assert.True(entitlements.HasEntitlement("letters"));
				Assert.False(entitlements.HasEntitlement("numbers"));
				Assert.False(entitlements.HasEntitlement("colours"));
				Assert.Equal(new[] { "letters" }, entitlements.Entitlements);
			}
		}

		/// <summary>
		/// Merges by taking the larger value of each field; for example, (5, 1) with (2, 9) gives
		/// (5, 9).
		/// </summary>
		[Serializable] public class LoadedSave : IGameData<LoadedSave> { public int Level { get; set; } public int Stars { get; set; } public LoadedSave MergeWith(LoadedSave other) { return new LoadedSave { Level = Math.Max(Level, other.Level), Stars = Math.Max(Stars, other.Stars) }; } }
		/// <summary>
		/// MergeWith returns this, so the copy being merged into always wins.
		/// </summary>
		[Serializable] public class SavedSave : IGameData<SavedSave> { public int Level { get; set; } public SavedSave MergeWith(SavedSave other) { return this; } }
		/// <summary>
		/// Keeps its own Level, and takes Hat from the other copy only when its own Hat is null.
		/// </summary>
		[Serializable] public class DefaultSave : IGameData<DefaultSave> { public int Level { get; set; } public string Hat { get; set; } public DefaultSave MergeWith(DefaultSave other) { return new DefaultSave { Level = Level, Hat = Hat ?? other.Hat }; } }
		/// <summary>
		/// Has no [Serializable], so it is the type a game data manager refuses.
		/// </summary>
		public class UnmarkedSave : IGameData<UnmarkedSave> { public UnmarkedSave MergeWith(UnmarkedSave other) { return this; } }

		/// <summary>
		/// Builds a GameData row with the given Level and Stars.
		/// </summary>
		static byte[] Save(int level, int stars) { return new BsonDocument { { "Level", level }, { "Stars", stars } }.ToBson(); }

		[Fact]
		public void GameDataLoadMergesTheServersCopyAndReadsMergeTheStoredRow()
		{
			using (var session = new Session())
			{
				session.Cloud.SetRow("GameData", Session.Parent, Session.Token, "", "game-1", "GameData", Save(5, 1));
				session.Cloud.PushTablesToServer(Session.Parent, Session.Token);
				session.Restart("device-2");
				session.Cloud.SetRow("GameData", Session.Parent, Session.Token, "", "game-1", "GameData", Save(2, 9));

				var manager = session.Api.GetGameAPIManager("game-1").GetGameDataManager<LoadedSave>();
				Assert.Equal(5, manager.GameData.Level);
				Assert.Equal(9, manager.GameData.Stars);

				session.Cloud.SetRow("GameData", Session.Parent, Session.Token, "", "game-1", "GameData", Save(8, 0));
				Assert.Equal(8, manager.GameData.Level);
				Assert.Equal(9, manager.GameData.Stars);
				Assert.Same(manager, session.Api.GetGameAPIManager("game-1").GetGameDataManager<LoadedSave>());
			}
		}

		[Fact]
		public void GameDataSaveWritesAndPushes()
		{
			using (var session = new Session())
			{
				var manager = session.Api.GetGameAPIManager("game-1").GetGameDataManager<SavedSave>();
				manager.GameData = new SavedSave { Level = 4 };
				manager.EnsureDataIsSaved();

				session.Restart("device-2");
				session.Api.SyncWithServer();
				var row = BsonSerializer.Deserialize<BsonDocument>(session.Cloud.GetRow("GameData", Session.Parent, Session.Token, "", "game-1", "GameData"));
				Assert.Equal(4, row["Level"].AsInt32);
				Assert.Equal(4, session.Api.GetGameAPIManager("game-1").GetGameDataManager<SavedSave>().GameData.Level);
			}
		}

		[Fact]
		public void GameDataMergesTheGamesDefaultSaveData()
		{
			using (var session = new Session())
			{
				session.Api.ProvideDefaultData(@"{ ""GameData"": { ""game-1"": { ""GameData"": { ""Level"": 1, ""Hat"": ""red"" } } } }");
				var manager = session.Api.GetGameAPIManager("game-1").GetGameDataManager<DefaultSave>();
				manager.GameData = new DefaultSave { Level = 3 };
				manager.MergeDefaultUserSaveData();
				Assert.Equal(3, manager.GameData.Level);
				Assert.Equal("red", manager.GameData.Hat);
			}
		}

		[Fact]
		public void GameDataOfATypeNotSerializableIsRefused()
		{
			using (var session = new Session())
			{
				Assert.Throws<InvalidOperationException>(() => session.Api.GetGameAPIManager("game-1").GetGameDataManager<UnmarkedSave>());
			}
		}
	}
}
