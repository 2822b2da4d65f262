using System;
using System.IO;
using System.Runtime.InteropServices;
using CurriculumAppAPI.Implementation;
using Xunit;

// The stand-in native library keeps one state per process, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CurriculumAppAPI.Tests
{
	/// <summary>
	/// The stand-in native library's settings and its own exports, which act as the parent inside
	/// the parent area.
	/// </summary>
	static class StandIn
	{
		// .NET's Environment.SetEnvironmentVariable does not reach the native getenv.
		[DllImport("libc.so.6")] static extern int setenv(string name, string value, int overwrite);
		[DllImport("libc.so.6")] static extern int unsetenv(string name);

		public static void Set(string name, string value)
		{
			if (value == null) unsetenv(name); else setenv(name, value, 1);
		}

		[DllImport("IAParentAppAndroid", EntryPoint = "IAParentStub_CloseParentFunctionality")] public static extern void CloseParentFunctionality();
		[DllImport("IAParentAppAndroid", EntryPoint = "IAParentStub_RequestArtifactViewer")] public static extern void RequestArtifactViewer(string artifactId);
		[DllImport("IAParentAppAndroid", EntryPoint = "IAParentStub_RequestShopViewer")] public static extern void RequestShopViewer();
		[DllImport("IAParentAppAndroid", EntryPoint = "IAParentStub_ApproveNextPurchase")] public static extern void ApproveNextPurchase();
		[DllImport("IAParentAppAndroid", EntryPoint = "IAParentStub_HoldNextPurchase")] public static extern void HoldNextPurchase();
		[DllImport("IAParentAppAndroid", EntryPoint = "IAParentStub_GetKeptValue")] public static extern string Kept(string name);
	}

	/// <summary>
	/// A clean local store and server in a folder of their own, a signed-in parent, and the API
	/// started over the Android bridge as a game starts it.
	/// </summary>
	sealed class Session : IDisposable
	{
		public const string Parent = "parent-1";
		public const string Token = "token-1";

		public readonly string Folder = Directory.CreateTempSubdirectory("iaparent-").FullName;
		public APIManager Api { get; private set; }
		public CloudServicesClientCSharp.NativeBridge_Base Cloud { get { return APIManager.NativeBridge.CloudServices; } }
		public int InitCallbacks;

		public Session(string catalogJson = null)
		{
			StandIn.Set("IAPARENT_SERVER_DIR", Folder);
			StandIn.Set("IAPARENT_PARENT_ID", Parent);
			StandIn.Set("IAPARENT_ACCESS_TOKEN", Token);
			StandIn.Set("IAPARENT_SHOP_CATALOG", null);
			if (catalogJson != null)
			{
				File.WriteAllText(Path.Combine(Folder, "catalog.json"), catalogJson);
				StandIn.Set("IAPARENT_SHOP_CATALOG", Path.Combine(Folder, "catalog.json"));
			}
			Start("device-1");
		}

		/// <summary>
		/// Starts a new API on the local store of the named device.
		/// </summary>
		public void Start(string device)
		{
			StandIn.Set("IAPARENT_LOCAL_STORE", Path.Combine(Folder, device + ".sqlite"));
			Api = new APIManager(new NativeBridge_Android());
			Api.Initialize(() => InitCallbacks++, "Android");
		}

		public void Restart(string device)
		{
			Api.Uninitialize();
			Start(device);
		}

		public void Dispose()
		{
			Api.Uninitialize();
			Directory.Delete(Folder, true);
		}
	}
}
