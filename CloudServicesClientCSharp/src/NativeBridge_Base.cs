/*
 * Defines the platform-neutral contract for the CloudServices native bridge, with every operation
 * declared as an abstract member. NativeBridge_Android and NativeBridge_IOS each implement all of
 * them over P/Invoke, passing row and binary data as byte arrays and identifying each request by
 * parent, child and game ID strings plus an access token.
 */
using System;

namespace CloudServicesClientCSharp
{
	public abstract class NativeBridge_Base
	{
		public abstract void Initialize (string serverAddress, string serverAuth);
		public abstract void Deinitialize ();
		public abstract void InsertLocalDefaultData (byte[] bsonData);
		public abstract byte[] GetRow (string tableName, string parentID, string parentAccessToken, string childID, string gameID, string objectID);
		public abstract void GetRows (string tableName, string parentID, string parentAccessToken, string childID, string gameID, out string[] rowIDs, out byte[][] rowValues);
		public abstract void SetRow (string tableName, string parentID, string parentAccessToken, string childID, string gameID, string objectID, byte[] bsonData);
		public abstract void DeleteRow (string tableName, string parentID, string parentAccessToken, string childID, string gameID, string objectID);
		public abstract void MergeInDefaultData (string tableName, string parentID, string parentAccessToken, string childID, string gameID);
		public abstract void PushTablesToServer (string parentID, string parentAccessToken);
		public abstract void UpdateTablesFromServer (string parentID, string parentAccessToken);
		public abstract void UpdateGameDataFromServer (string parentID, string parentAccessToken, string childID, string gameID, MergeCallback mergeCallback);
		public abstract void StoreBinary (string guid, byte[] data);
		public abstract bool IsBinaryDownloaded (string guid);
		public abstract void DownloadBinary (string parentID, string parentAccessToken, string guid, DownloadBinaryCallback completeCallback, int callbackData);
		public abstract byte[] GetBinary (string guid);

		/// <summary>
		/// NativeBridge_Android and NativeBridge_IOS leave both of these empty, since DllImport
		/// binds their functions.
		/// </summary>
		public abstract void LoadFunctions ();
		public abstract void UnloadFunctions ();

		/// <summary>
		/// Native code calls this with the local and remote buffers, each given as a pointer plus a
		/// length; the handler must set both out parameters to a merged buffer and its byte length.
		/// </summary>
		public delegate void MergeCallback (IntPtr _localBsonArray, int _localBsonArrayLength, IntPtr _remoteBsonArray, int _remoteBsonArrayLength, out IntPtr _mergedBsonData, out int _mergedBsonDataLength);

		/// <summary>
		/// The handler receives only an int, so any context it needs must be encoded in that value
		/// or held elsewhere.
		/// </summary>
		public delegate void DownloadBinaryCallback (int callbackData);
		
	}
}
