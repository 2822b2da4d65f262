/*
 * Lets native cloud-services code call a managed merge function when game data from the server
 * must be reconciled with the local copy. The constructor stores the managed callback statically,
 * and UpdateGameDataFromServer passes a static native-compatible delegate plus the ids from
 * APIManager to the native bridge. Merge copies the local and remote BSON buffers into managed
 * arrays, runs the stored callback, and copies its result into newly allocated unmanaged memory.
 * Being static, the most recently constructed instance's callback serves every instance.
 */
using System;
using System.Runtime.InteropServices;
using AOT;
using CloudServicesClientCSharp;
using Native = CloudServicesClientCSharp.NativeBridge_Base;
using static CloudServicesClientCSharp.NativeHelpers;
using CurriculumAppAPI.Interfaces;
using MongoDB.Bson;

namespace CurriculumAppAPI.Implementation
{
    public class GameDataCloudServices
    {
        public delegate byte[] GameDataMergeCallback(byte[] localBson, byte[] remoteBson);

        static DynamicLibrary DynamicLibrary;

        /// <summary>
        /// Kept in a static field so the delegate handed to native code stays referenced and is not
        /// garbage collected.
        /// </summary>
        static Native.MergeCallback s_NativeMergeCallback;

        public GameDataCloudServices(GameDataMergeCallback callback)
        {
            s_GameDataMerge = callback;
        }

        public void UpdateGameDataFromServer(string gameID)
        {
            if (s_NativeMergeCallback == null)
            {
                s_NativeMergeCallback = Merge;
            }

            APIManager.NativeBridge.CloudServices.UpdateGameDataFromServer(APIManager.Instance.ParentIdForCloudServer,
                                                            APIManager.Instance.ParentAccessTokenForCloudServer,
                                                            APIManager.Instance.ChildIdForCloudServer,
                                                            gameID,
                                                            s_NativeMergeCallback);
        }

        static GameDataMergeCallback s_GameDataMerge;

        [MonoPInvokeCallback(typeof(Native.MergeCallback))]
        static void Merge(IntPtr _localBsonArray, int _localBsonArrayLength, IntPtr _remoteBsonArray, int _remoteBsonArrayLength, out IntPtr _mergedBsonData, out int _mergedBsonDataLength)
        {
            byte[] localBson = new byte[_localBsonArrayLength];
            Marshal.Copy(_localBsonArray, localBson, 0, _localBsonArrayLength);
            byte[] remoteBson = new byte[_remoteBsonArrayLength];
            Marshal.Copy(_remoteBsonArray, remoteBson, 0, _remoteBsonArrayLength);

            byte[] mergedBson = s_GameDataMerge(localBson, remoteBson);
            // The pointer and length return through the out parameters; this method does not free
            // the block.
            _mergedBsonData = Marshal.AllocHGlobal(mergedBson.Length);
            _mergedBsonDataLength = mergedBson.Length;
            Marshal.Copy(mergedBson, 0, _mergedBsonData, mergedBson.Length);
        }
    }
}
