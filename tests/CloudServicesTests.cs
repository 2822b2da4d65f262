/*
 * Tests the cloud bridge: its row store, default data, the push and update between local stores,
 * and binaries. A row is addressed by table, parent id and token, child id, game id and row key,
 * and an empty string stands for an unused scope. Session.Restart reopens on another device's
 * local store. That lets each test show that data reaches the server only by a push and comes back
 * only by an update or download.
 */
using System.Collections.Generic;
using System.Linq;
using CurriculumAppAPI.Implementation;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using Xunit;

namespace CurriculumAppAPI.Tests
{
	/// <summary>
	/// The cloud bridge that APIManager.NativeBridge.CloudServices returns.
	/// </summary>
	public class CloudServicesTests
	{
		/// <summary>
		/// Row builds a one-field BSON document, and Read decodes stored bytes back into a
		/// document.
		/// </summary>
		static byte[] Row(string name, BsonValue value) { return new BsonDocument(name, value).ToBson(); }
		static BsonDocument Read(byte[] bson) { return BsonSerializer.Deserialize<BsonDocument>(bson); }

		[Fact]
		public void RowsOutliveDeinitializeAndAreKeptByScope()
		{
			using (var session = new Session())
			{
				session.Cloud.SetRow("Scores", Session.Parent, Session.Token, "child-1", "game-1", "b", Row("Score", 2));
				session.Cloud.SetRow("Scores", Session.Parent, Session.Token, "child-1", "game-1", "a", Row("Score", 1));
				session.Cloud.SetRow("Scores", Session.Parent, Session.Token, "child-2", "game-1", "c", Row("Score", 3));
				session.Cloud.SetRow("Scores", Session.Parent, Session.Token, "child-1", "game-1", "b", Row("Score", 20));
				session.Cloud.Deinitialize();
				session.Cloud.Initialize(APIManager.NativeBridge.GetServerURL(), "");

				string[] ids;
				byte[][] values;
				session.Cloud.GetRows("Scores", Session.Parent, Session.Token, "child-1", "game-1", out ids, out values);
				// Row "b" keeps its place ahead of "a" even though it was overwritten with 20
				// after "a" was written.
				Assert.Equal(new[] { "b", "a" }, ids);
				Assert.Equal(new[] { 20, 1 }, values.Select(v => Read(v)["Score"].AsInt32));

				session.Cloud.DeleteRow("Scores", Session.Parent, Session.Token, "child-1", "game-1", "b");
				// A deleted or missing row reads as an empty BSON document, not null: a length of
				// 5 followed by the terminating zero.
				Assert.Equal(new byte[] { 5, 0, 0, 0, 0 }, session.Cloud.GetRow("Scores", Session.Parent, Session.Token, "child-1", "game-1", "b"));
				Assert.Equal(1, Read(session.Cloud.GetRow("Scores", Session.Parent, Session.Token, "child-1", "game-1", "a"))["Score"].AsInt32);
				// A scope with no rows gives empty arrays, not null, for both outputs.
				session.Cloud.GetRows("Scores", Session.Parent, Session.Token, "child-3", "game-1", out ids, out values);
				Assert.Empty(ids);
				Assert.Empty(values);
			}
		}

		[Fact]
		public void DefaultDataFillsOnlyTheRowsAScopeLacks()
		{
			using (var session = new Session())
			{
				var defaults = new BsonDocument("Levels", new BsonDocument("game-1", new BsonDocument {
					{ "easy", new BsonDocument("Speed", 1) }, { "hard", new BsonDocument("Speed", 3) } }));
				session.Cloud.InsertLocalDefaultData(defaults.ToBson());
				session.Cloud.SetRow("Levels", Session.Parent, Session.Token, "", "game-1", "hard", Row("Speed", 9));

				session.Cloud.MergeInDefaultData("Levels", Session.Parent, Session.Token, "", "game-1");

				Assert.Equal(1, Read(session.Cloud.GetRow("Levels", Session.Parent, Session.Token, "", "game-1", "easy"))["Speed"].AsInt32);
				Assert.Equal(9, Read(session.Cloud.GetRow("Levels", Session.Parent, Session.Token, "", "game-1", "hard"))["Speed"].AsInt32);
				Assert.Equal(3, Read(session.Cloud.GetRow("Levels", "", "", "", "game-1", "hard"))["Speed"].AsInt32);
			}
		}

		[Fact]
		public void PushAndUpdateCarryAParentsRowsBetweenLocalStores()
		{
			using (var session = new Session())
			{
				session.Cloud.SetRow("Notes", Session.Parent, Session.Token, "", "", "shared", Row("Text", "pushed"));
				session.Cloud.SetRow("Notes", "parent-2", "", "", "", "other", Row("Text", "not pushed"));
				session.Cloud.PushTablesToServer(Session.Parent, Session.Token);

				session.Restart("device-2");
				session.Cloud.SetRow("Notes", Session.Parent, Session.Token, "", "", "shared", Row("Text", "local"));
				session.Cloud.SetRow("Notes", Session.Parent, Session.Token, "", "", "mine", Row("Text", "local only"));
				session.Cloud.UpdateTablesFromServer("", "");
				Assert.Equal("local", Read(session.Cloud.GetRow("Notes", Session.Parent, Session.Token, "", "", "shared"))["Text"].AsString);

				session.Cloud.UpdateTablesFromServer(Session.Parent, Session.Token);
				Assert.Equal("pushed", Read(session.Cloud.GetRow("Notes", Session.Parent, Session.Token, "", "", "shared"))["Text"].AsString);
				Assert.Equal("local only", Read(session.Cloud.GetRow("Notes", Session.Parent, Session.Token, "", "", "mine"))["Text"].AsString);
				session.Cloud.UpdateTablesFromServer("parent-2", "");
				Assert.Equal(5, session.Cloud.GetRow("Notes", "parent-2", "", "", "", "other").Length);
			}
		}

		[Fact]
		public void BinaryPushedFromOneStoreIsDownloadedInAnother()
		{
			using (var session = new Session())
			{
				session.Cloud.StoreBinary("guid-1", new byte[] { 1, 2, 3 });
				Assert.True(session.Cloud.IsBinaryDownloaded("guid-1"));
				session.Cloud.PushTablesToServer(Session.Parent, Session.Token);

				session.Restart("device-2");
				Assert.False(session.Cloud.IsBinaryDownloaded("guid-1"));
				Assert.Empty(session.Cloud.GetBinary("guid-1"));
				var completed = new List<int>();
				// The last argument, 7, is handed back unchanged to the completion callback, so a
				// caller can tell concurrent downloads apart.
				session.Cloud.DownloadBinary(Session.Parent, Session.Token, "guid-1", data => completed.Add(data), 7);

				Assert.Equal(new[] { 7 }, completed);
				Assert.True(session.Cloud.IsBinaryDownloaded("guid-1"));
				Assert.Equal(new byte[] { 1, 2, 3 }, session.Cloud.GetBinary("guid-1"));
			}
		}

		[Fact]
		public void DownloadBinariesCompletesOnceAfterEveryDownload()
		{
			using (var session = new Session())
			{
				session.Cloud.StoreBinary("guid-1", new byte[] { 1 });
				session.Cloud.PushTablesToServer(Session.Parent, Session.Token);

				session.Restart("device-2");
				var downloadedAtCompletion = new List<bool>();
				session.Api.GetBinaryManager().DownloadBinaries(new[] { "", "guid-1" }, () => downloadedAtCompletion.Add(session.Cloud.IsBinaryDownloaded("guid-1")));
				Assert.Equal(new[] { true }, downloadedAtCompletion);
			}
		}
	}
}
