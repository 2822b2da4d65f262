// Stand-in for the Unity engine (UnityEngine and AOT), which is not rebuilt here: only the members
// that the two parts call, enough to let the project's code build and run outside Unity.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public class Object
	{
	}

	public static class Debug
	{
		// Runs as a release build of the game: the debug-only logs stay quiet.
		public static bool isDebugBuild { get { return false; } }

		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		public static void LogError(object message)
		{
			Console.Error.WriteLine(message);
		}
	}

	public static class Application
	{
		// The folder the running program's files stand in.
		public static string dataPath { get { return AppContext.BaseDirectory; } }
	}

	public static class SystemInfo
	{
		// Computed from this machine's name and user, so it stays the same on every run.
		public static string deviceUniqueIdentifier
		{
			get
			{
				using (var sha1 = SHA1.Create())
				{
					byte[] hash = sha1.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
					return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
				}
			}
		}
	}
}

namespace AOT
{
	[AttributeUsage(AttributeTargets.Method)]
	public class MonoPInvokeCallbackAttribute : Attribute
	{
		public MonoPInvokeCallbackAttribute(Type type)
		{
		}
	}
}
