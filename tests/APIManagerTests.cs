/*
 * Tests APIManager's start and stop, how it parses callback strings, and the settings it passes to
 * APIManager.NativeBridge. Most tests use a Session, which they rely on to give an API that is
 * already initialized, its cloud bridge as Cloud, a parent id and token, and Restart(name) to
 * reopen the API over another named local store. StandIn.Kept(name) reads back the value recorded
 * under that name, which lets a test see what reached the native side. Tests that check only
 * argument handling build a bare APIManager over NativeBridge_Android instead.
 */
using System;
using System.IO;
using CurriculumAppAPI.Implementation;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using Xunit;

namespace CurriculumAppAPI.Tests
{
	/// <summary>
	/// APIManager's start, its callbacks' string route, and the settings it hands to the native
	/// library.
	/// </summary>
	public class APIManagerTests
	{
		[Fact]
		public void InitializeRunsTheInitCallbackOnce()
		{
			using (var session = new Session())
			{
				Assert.Equal(1, session.InitCallbacks);
				// The platform string given to Initialize, "Android" here, is what was recorded
				// under "Platform".
				Assert.Equal("Android", StandIn.Kept("Platform"));
				session.Api.ExecuteCallback("InitializeComplete");
				Assert.Equal(1, session.InitCallbacks);
			}
		}

		[Fact]
		public void InitializeAfterUninitializeStartsTheNativeLibraryAgain()
		{
			using (var session = new Session())
			{
				session.Api.Uninitialize();
				session.Api.Initialize(() => session.InitCallbacks++, "Android");
				Assert.Equal(2, session.InitCallbacks);
				session.Cloud.SetRow("Notes", Session.Parent, Session.Token, "", "", "a", new BsonDocument("Text", "kept").ToBson());
				Assert.Equal("kept", BsonSerializer.Deserialize<BsonDocument>(session.Cloud.GetRow("Notes", Session.Parent, Session.Token, "", "", "a"))["Text"].AsString);
			}
		}

		[Fact]
		public void ProvideDefaultDataRefusesNull()
		{
			var api = new APIManager(new NativeBridge_Android());
			Assert.Throws<ArgumentException>(() => api.ProvideDefaultData(null));
		}

		[Theory]
		[InlineData("NoSuchCallback")]
		[InlineData("PurchaseShopItem;bought")]
		public void ExecuteCallbackLogsBadInputAndDoesNotThrow(string parameter)
		{
			var api = new APIManager(new NativeBridge_Android());
			var error = Console.Error;
			var log = new StringWriter();
			// Debug.LogError writes to Console.Error, so the error stream is swapped for a
			// StringWriter. The finally block puts the old writer back, so later tests still log
			// to the real stream.
			Console.SetError(log);
			try
			{
				api.ExecuteCallback(parameter);
			}
			finally
			{
				Console.SetError(error);
			}
			Assert.Contains("ExecuteCallback() - Error parsing ParentAPICallbackTypes enum with parameters:" + parameter, log.ToString());
		}

		[Fact]
		public void ServerEnvironmentPicksAnotherServer()
		{
			using (var session = new Session())
			{
				try
				{
					string prodServer = APIManager.NativeBridge.GetServerURL();
					session.Api.SetServerEnvironment("INTEG");
					Assert.NotEqual(prodServer, APIManager.NativeBridge.GetServerURL());
					// The Restart comes after the environment change, so the write and the push
					// that follow run on a freshly started API.
					session.Restart("device-1");
					session.Cloud.SetRow("Notes", Session.Parent, Session.Token, "", "", "n", new BsonDocument("Text", "integ").ToBson());
					session.Cloud.PushTablesToServer(Session.Parent, Session.Token);

					session.Api.SetServerEnvironment("PROD");
					session.Restart("device-2");
					session.Api.SyncWithServer();
					Assert.Equal(5, session.Cloud.GetRow("Notes", Session.Parent, Session.Token, "", "", "n").Length);
				}
				finally
				{
					session.Api.SetServerEnvironment("PROD");
				}
			}
		}

		[Fact]
		public void AnalyticsUIDIsKeptPerLocalStore()
		{
			using (var session = new Session())
			{
				string uid = session.Api.AnalyticsUID;
				Assert.Equal(32, uid.Length);
				session.Restart("device-1");
				Assert.Equal(uid, session.Api.AnalyticsUID);
				session.Restart("device-2");
				Assert.NotEqual(uid, session.Api.AnalyticsUID);
			}
		}

		[Fact]
		public void ClientSettingsReachTheNativeLibrary()
		{
			using (var session = new Session())
			{
				Assert.True(session.Api.IsCertificatePinningEnabled);
				session.Api.IsCertificatePinningEnabled = false;
				Assert.False(session.Api.IsCertificatePinningEnabled);
				Assert.Equal("0", StandIn.Kept("CertificatePinningEnabled"));
				session.Api.SetEnvironmentKey("qa-key");
				Assert.Equal("qa-key", StandIn.Kept("EnvironmentKey"));
				session.Api.SetABTestingClientID("client-7");
				Assert.Equal("client-7", StandIn.Kept("ABTestingClientID"));
			}
		}

		[Fact]
		public void CallbacksByGameObjectNameAndAnalyticsAreForwarded()
		{
			using (var session = new Session())
			{
				var bridge = APIManager.NativeBridge;
				bridge.SetInitCompleteCallback("Game", "OnInit", "1");
				bridge.SetParentAPICloseCallback("Game", "OnClose", "2");
				bridge.SetArtifactViewerCallback("Game", "OnArtifact", "3");
				bridge.SetShopViewerCallback("Game", "OnShop", "4");
				bridge.SetShopAvailableCallback("Game", "OnAvailable", "5");
				bridge.SetPurchaseShopItemCallback("Game", "OnPurchase", "6");
				bridge.SetRestorePurchaseCallback("Game", "OnRestore", "7");
				bridge.SetUpAnalytics("key", "secret");

				Assert.Equal("Game;OnInit;1", StandIn.Kept("InitCompleteCallback"));
				Assert.Equal("Game;OnClose;2", StandIn.Kept("ParentAPICloseCallback"));
				Assert.Equal("Game;OnArtifact;3", StandIn.Kept("ArtifactViewerCallback"));
				Assert.Equal("Game;OnShop;4", StandIn.Kept("ShopViewerCallback"));
				Assert.Equal("Game;OnAvailable;5", StandIn.Kept("ShopAvailableCallback"));
				Assert.Equal("Game;OnPurchase;6", StandIn.Kept("PurchaseShopItemCallback"));
				Assert.Equal("Game;OnRestore;7", StandIn.Kept("RestorePurchaseCallback"));
				Assert.Equal("key", StandIn.Kept("AnalyticsKey"));
				Assert.Equal("secret", StandIn.Kept("AnalyticsSecret"));
			}
		}

		[Fact]
		public void SqliteWrappersOpenPrepareStepAndRead()
		{
			using (var session = new Session())
			{
				var bridge = APIManager.NativeBridge;
				IntPtr db, statement;
				Assert.Equal(0, bridge.sqlite3_open_WRAPPER(Path.Combine(session.Folder, "game.sqlite"), out db));
				// A length of -1 makes SQLite read the SQL up to its terminating NUL. IntPtr.Zero
				// as the last argument means no pointer to the unparsed tail is returned.
				Assert.Equal(0, bridge.sqlite3_prepare_v2_WRAPPER(db, "SELECT 42 AS answer, 'text'", -1, out statement, IntPtr.Zero));
				Assert.Equal(100, bridge.sqlite3_step_WRAPPER(statement)); // SQLITE_ROW
				Assert.Equal(2, bridge.sqlite3_column_count_WRAPPER(statement));
				// Column names and text values come back as native pointers, which are read here
				// with Marshal.PtrToStringAnsi.
				Assert.Equal("answer", System.Runtime.InteropServices.Marshal.PtrToStringAnsi(bridge.sqlite3_column_name_WRAPPER(statement, 0)));
				Assert.Equal(42, bridge.sqlite3_column_int_WRAPPER(statement, 0));
				Assert.Equal("text", System.Runtime.InteropServices.Marshal.PtrToStringAnsi(bridge.sqlite3_column_text_WRAPPER(statement, 1)));
				Assert.Equal(101, bridge.sqlite3_step_WRAPPER(statement)); // SQLITE_DONE
				Assert.Equal(0, bridge.sqlite3_finalize_WRAPPER(statement));
				Assert.Equal(0, bridge.sqlite3_close_WRAPPER(db));
			}
		}

		[Fact]
		public void ManagersAreCachedPerGameAndSharedAppWide()
		{
			using (var session = new Session())
			{
				var game1 = session.Api.GetGameAPIManager("game-1");
				var game2 = session.Api.GetGameAPIManager("game-2");
				Assert.Same(game1, session.Api.GetGameAPIManager("game-1"));
				Assert.Same(game1.GetArtifactPublisher(), game1.GetArtifactPublisher());
				Assert.NotSame(game1.GetArtifactPublisher(), game2.GetArtifactPublisher());
				Assert.Same(game1.GetChildActivityPublisher(), game1.GetChildActivityPublisher());
				Assert.NotSame(game1.GetChildActivityPublisher(), game2.GetChildActivityPublisher());
				Assert.Same(game1.GetPinPublisher(), game1.GetPinPublisher());
				Assert.NotSame(game1.GetPinPublisher(), game2.GetPinPublisher());
				Assert.Same(session.Api.GetEntitlementsManager(), game1.GetEntitlementsManager());
				Assert.Same(game1.GetEntitlementsManager(), game2.GetEntitlementsManager());
				Assert.Same(session.Api.GetDefaultsManager(), game2.GetDefaultsManager());
				Assert.Same(session.Api.GetPinManager(), session.Api.GetPinManager());
				Assert.Same(session.Api.GetHigh5Manager(), session.Api.GetHigh5Manager());
			}
		}
	}
}
