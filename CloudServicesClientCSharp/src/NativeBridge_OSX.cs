/*
 * Loads a native macOS bundle at run time and routes every cloud-services call of the base bridge
 * to it. LoadFunctions opens the library and looks up each exported function by name, keeping it
 * in a static delegate field. Each override then passes its arguments to the matching delegate,
 * with strings sent as ANSI C strings and byte arrays sent with an explicit length. Calls that
 * return data get native buffers through out pointers, copy them into managed arrays and release
 * them with FreeCoTaskMem. LoadFunctions must run before any other member, because the delegate
 * fields are null until then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using CloudServicesClientCSharp;

namespace CloudServicesClientCSharp
{
    /// <summary>
    /// The delegate fields and the library handle are static, so all instances share one loaded
    /// library, and a second LoadFunctions call replaces every field for all of them.
    /// </summary>
    public class NativeBridge_OSX : NativeBridge_Base
    {
        /// <summary>
        /// Each delegate type mirrors one exported C function. Cdecl matches the native calling
        /// convention, and LPStr sends each string as a null-terminated ANSI char pointer.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DELEGATE_CloudServices_Deinitialize();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DELEGATE_CloudServices_DeleteRow([MarshalAs(UnmanagedType.LPStr)] string tableName, [MarshalAs(UnmanagedType.LPStr)] string parentID, [MarshalAs(UnmanagedType.LPStr)] string parentAccessToken, [MarshalAs(UnmanagedType.LPStr)] string childID, [MarshalAs(UnmanagedType.LPStr)] string gameID, [MarshalAs(UnmanagedType.LPStr)] string objectID);

        /// <summary>
        /// Only a function pointer for completeCallback reaches native code, so the caller must
        /// keep the delegate object referenced for as long as native code may still call it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DELEGATE_CloudServices_DownloadBinary([MarshalAs(UnmanagedType.LPStr)] string parentID, [MarshalAs(UnmanagedType.LPStr)] string parentAccessToken, [MarshalAs(UnmanagedType.LPStr)] string guid, NativeBridge_Base.DownloadBinaryCallback completeCallback, int callbackData);

        /// <summary>
        /// The native side writes a buffer pointer and its byte length into the two out parameters.
        /// GetBinary then copies that buffer and frees it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DELEGATE_CloudServices_GetBinary([MarshalAs(UnmanagedType.LPStr)] string guid, out System.IntPtr _returnArray, out int _returnArrayLength);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DELEGATE_CloudServices_GetRow([MarshalAs(UnmanagedType.LPStr)] string tableName, [MarshalAs(UnmanagedType.LPStr)] string parentID, [MarshalAs(UnmanagedType.LPStr)] string parentAccessToken, [MarshalAs(UnmanagedType.LPStr)] string childID, [MarshalAs(UnmanagedType.LPStr)] string gameID, [MarshalAs(UnmanagedType.LPStr)] string objectID, out System.IntPtr _returnArray, out int _returnArrayLength);

        /// <summary>
        /// The last out parameter is a pointer, not an int. It points to a native int block that
        /// holds a leading count followed by one byte size per row value, which GetRows decodes.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DELEGATE_CloudServices_GetRows([MarshalAs(UnmanagedType.LPStr)] string tableName, [MarshalAs(UnmanagedType.LPStr)] string parentID, [MarshalAs(UnmanagedType.LPStr)] string parentAccessToken, [MarshalAs(UnmanagedType.LPStr)] string childID, [MarshalAs(UnmanagedType.LPStr)] string gameID, out System.IntPtr rowIDs, out int _arrayLength_rowIDs, out System.IntPtr rowValues, out System.IntPtr _arrayLength_rowValues);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DELEGATE_CloudServices_Initialize([MarshalAs(UnmanagedType.LPStr)] string serverAddress, [MarshalAs(UnmanagedType.LPStr)] string serverAuth);

        /// <summary>
        /// SizeParamIndex = 1 tells the marshaller to take the array length from the second
        /// parameter, so that parameter must equal bsonData.Length.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DELEGATE_CloudServices_InsertLocalDefaultData([MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] byte[] bsonData, int _arrayLength_bsonData);

        /// <summary>
        /// With default marshalling the bool return is read as a 4-byte Win32 BOOL, so the native
        /// function must return a value of that width.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool DELEGATE_CloudServices_IsBinaryDownloaded([MarshalAs(UnmanagedType.LPStr)] string guid);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DELEGATE_CloudServices_MergeInDefaultData([MarshalAs(UnmanagedType.LPStr)] string tableName, [MarshalAs(UnmanagedType.LPStr)] string parentID, [MarshalAs(UnmanagedType.LPStr)] string parentAccessToken, [MarshalAs(UnmanagedType.LPStr)] string childID, [MarshalAs(UnmanagedType.LPStr)] string gameID);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DELEGATE_CloudServices_PushTablesToServer([MarshalAs(UnmanagedType.LPStr)] string parentID, [MarshalAs(UnmanagedType.LPStr)] string parentAccessToken);

        /// <summary>
        /// SizeParamIndex = 7 is zero-based and names _arrayLength_bsonData, the eighth parameter,
        /// which sits right after the array.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DELEGATE_CloudServices_SetRow([MarshalAs(UnmanagedType.LPStr)] string tableName, [MarshalAs(UnmanagedType.LPStr)] string parentID, [MarshalAs(UnmanagedType.LPStr)] string parentAccessToken, [MarshalAs(UnmanagedType.LPStr)] string childID, [MarshalAs(UnmanagedType.LPStr)] string gameID, [MarshalAs(UnmanagedType.LPStr)] string objectID, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 7)] byte[] bsonData, int _arrayLength_bsonData);

        /// <summary>
        /// SizeParamIndex = 2 points at _arrayLength_data, the third parameter.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DELEGATE_CloudServices_StoreBinary([MarshalAs(UnmanagedType.LPStr)] string guid, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] byte[] data, int _arrayLength_data);

        /// <summary>
        /// As with DownloadBinary, the caller must keep mergeCallback alive for as long as native
        /// code may invoke it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DELEGATE_CloudServices_UpdateGameDataFromServer([MarshalAs(UnmanagedType.LPStr)] string parentID, [MarshalAs(UnmanagedType.LPStr)] string parentAccessToken, [MarshalAs(UnmanagedType.LPStr)] string childID, [MarshalAs(UnmanagedType.LPStr)] string gameID, NativeBridge_Base.MergeCallback mergeCallback);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DELEGATE_CloudServices_UpdateTablesFromServer([MarshalAs(UnmanagedType.LPStr)] string parentID, [MarshalAs(UnmanagedType.LPStr)] string parentAccessToken);

        #region Fields

        /// <summary>
        /// Each field stays null until LoadFunctions assigns it, so a call before loading throws
        /// NullReferenceException.
        /// </summary>
        public static NativeBridge_OSX.DELEGATE_CloudServices_Initialize CloudServices_Initialize;
        public static NativeBridge_OSX.DELEGATE_CloudServices_Deinitialize CloudServices_Deinitialize;
        public static NativeBridge_OSX.DELEGATE_CloudServices_InsertLocalDefaultData CloudServices_InsertLocalDefaultData;
        public static NativeBridge_OSX.DELEGATE_CloudServices_GetRow CloudServices_GetRow;
        public static NativeBridge_OSX.DELEGATE_CloudServices_GetRows CloudServices_GetRows;
        public static NativeBridge_OSX.DELEGATE_CloudServices_SetRow CloudServices_SetRow;
        public static NativeBridge_OSX.DELEGATE_CloudServices_DeleteRow CloudServices_DeleteRow;
        public static NativeBridge_OSX.DELEGATE_CloudServices_MergeInDefaultData CloudServices_MergeInDefaultData;
        public static NativeBridge_OSX.DELEGATE_CloudServices_PushTablesToServer CloudServices_PushTablesToServer;
        public static NativeBridge_OSX.DELEGATE_CloudServices_UpdateTablesFromServer CloudServices_UpdateTablesFromServer;
        public static NativeBridge_OSX.DELEGATE_CloudServices_UpdateGameDataFromServer CloudServices_UpdateGameDataFromServer;
        public static NativeBridge_OSX.DELEGATE_CloudServices_StoreBinary CloudServices_StoreBinary;
        public static NativeBridge_OSX.DELEGATE_CloudServices_IsBinaryDownloaded CloudServices_IsBinaryDownloaded;
        public static NativeBridge_OSX.DELEGATE_CloudServices_DownloadBinary CloudServices_DownloadBinary;
        public static NativeBridge_OSX.DELEGATE_CloudServices_GetBinary CloudServices_GetBinary;
        /// <summary>
        /// The library handle is kept so that UnloadFunctions can release the same library that
        /// LoadFunctions opened.
        /// </summary>
        private static NativeHelpers.DynamicLibrary DynamicLibrary;

        #endregion Fields

        public override void Initialize(string serverAddress, string serverAuth)
        {
            CloudServices_Initialize(serverAddress, serverAuth);
        }

        public override void Deinitialize()
        {
            CloudServices_Deinitialize();
        }

        public override void InsertLocalDefaultData(byte[] bsonData)
        {
            // The length comes from the array itself, so a null bsonData throws here before native
            // code is reached.
            CloudServices_InsertLocalDefaultData(bsonData, bsonData.Length);
        }

        public override byte[] GetRow(string tableName, string parentID, string parentAccessToken, string childID, string gameID, string objectID)
        {
            // The out pointer and length start as zero only because C# requires them to be
            // assigned. The native call overwrites both.
            System.IntPtr _return = System.IntPtr.Zero;
            int _returnArrayLength = 0;
            CloudServices_GetRow(tableName, parentID, parentAccessToken, childID, gameID, objectID, out _return, out _returnArrayLength);
            // The result is copied into a managed array so the native buffer can be freed right
            // away. A reported length of 0 gives an empty array.
            byte[] _returnMarshalled = new byte[_returnArrayLength];
            Marshal.Copy(_return, _returnMarshalled, 0, _returnArrayLength);
            // Ownership of the buffer passes to this method, so the native side must allocate it
            // in a way FreeCoTaskMem can release. Freeing it again elsewhere would double-free.
            Marshal.FreeCoTaskMem(_return);
            return _returnMarshalled;
        }

        public override void GetRows(string tableName, string parentID, string parentAccessToken, string childID, string gameID, out string[] rowIDs, out byte[][] rowValues)
        {
            // _return receives an array of char pointers, one per row ID. _return2 receives an
            // array of value buffer pointers. _return2ArrayLength receives the int block that
            // holds the value count and sizes.
            System.IntPtr _return = System.IntPtr.Zero;
            int _returnArrayLength = 0;
            System.IntPtr _return2 = System.IntPtr.Zero;
            System.IntPtr _return2ArrayLength = System.IntPtr.Zero;
            int _return2ArrayLengthMarshalled = 0;
            CloudServices_GetRows(tableName, parentID, parentAccessToken, childID, gameID, out _return, out _returnArrayLength, out _return2, out _return2ArrayLength);
            IList<string> _returnMarshalled = new List<string>();
            // All pointers in the ID array are copied into managed memory first, so each string
            // can be read and its native memory freed one by one.
            IntPtr[] _returnArrayMarshalled = new IntPtr[_returnArrayLength];
            Marshal.Copy(_return, _returnArrayMarshalled, 0, _returnArrayLength);
            for (int _l = 0; (_l < _returnArrayLength); _l = (_l + 1))
            {
                _returnMarshalled.Add(Marshal.PtrToStringAnsi(_returnArrayMarshalled[_l]));
                // Each ID string is freed right after it is copied. The pointer array that held
                // them is freed only after the loop, because the loop still reads from its managed
                // copy.
                Marshal.FreeCoTaskMem(_returnArrayMarshalled[_l]);
            }
            Marshal.FreeCoTaskMem(_return);
            rowIDs = _returnMarshalled.ToArray();
            IList<byte[]> _return2Marshalled = new List<byte[]>();
            int[] _return2ArrayMarshalled = new int[1];
            // Only the leading int of the size block is read at first, because it sets how many
            // sizes follow.
            Marshal.Copy(_return2ArrayLength, _return2ArrayMarshalled, 0, 1);
            // The leading int is one more than the number of row values. For example, a block
            // holding [3, 10, 25] gives 3 - 1 = 2 values, of 10 and 25 bytes.
            _return2ArrayLengthMarshalled = (_return2ArrayMarshalled[0] - 1);
            int[] _return2SizeArrayMarshalled = new int[_return2ArrayLengthMarshalled];
            // The sizes start 4 bytes past the block start, which skips the leading int. In the
            // example this reads [10, 25].
            Marshal.Copy(new System.IntPtr((_return2ArrayLength.ToInt64() + 4)), _return2SizeArrayMarshalled, 0, _return2ArrayLengthMarshalled);
            IntPtr[] _returnArray2Marshalled = new IntPtr[_return2ArrayLengthMarshalled];
            // The value pointer array is read with the same derived count, so it must hold exactly
            // that many pointers.
            Marshal.Copy(_return2, _returnArray2Marshalled, 0, _return2ArrayLengthMarshalled);
            for (int _k = 0; (_k < _return2ArrayLengthMarshalled); _k = (_k + 1))
            {
                // Each value buffer is copied using its own size from the block, then freed. Row
                // k's size and pointer are matched by position.
                byte[] _return2Object = new byte[_return2SizeArrayMarshalled[_k]];
                Marshal.Copy(_returnArray2Marshalled[_k], _return2Object, 0, _return2SizeArrayMarshalled[_k]);
                Marshal.FreeCoTaskMem(_returnArray2Marshalled[_k]);
                _return2Marshalled.Add(_return2Object);
            }
            // The pointer array and the size block are released last, once every buffer they
            // describe has been copied and freed.
            Marshal.FreeCoTaskMem(_return2);
            Marshal.FreeCoTaskMem(_return2ArrayLength);
            // The ID count and the value count come from separate outputs and are used
            // independently of each other.
            rowValues = _return2Marshalled.ToArray();
        }

        public override void SetRow(string tableName, string parentID, string parentAccessToken, string childID, string gameID, string objectID, byte[] bsonData)
        {
            // A null bsonData throws on .Length before the native call.
            CloudServices_SetRow(tableName, parentID, parentAccessToken, childID, gameID, objectID, bsonData, bsonData.Length);
        }

        public override void DeleteRow(string tableName, string parentID, string parentAccessToken, string childID, string gameID, string objectID)
        {
            CloudServices_DeleteRow(tableName, parentID, parentAccessToken, childID, gameID, objectID);
        }

        public override void MergeInDefaultData(string tableName, string parentID, string parentAccessToken, string childID, string gameID)
        {
            CloudServices_MergeInDefaultData(tableName, parentID, parentAccessToken, childID, gameID);
        }

        public override void PushTablesToServer(string parentID, string parentAccessToken)
        {
            CloudServices_PushTablesToServer(parentID, parentAccessToken);
        }

        public override void UpdateTablesFromServer(string parentID, string parentAccessToken)
        {
            // This forwards straight to native code. Any work or results stay on the native side,
            // and nothing is returned here.
            CloudServices_UpdateTablesFromServer(parentID, parentAccessToken);
        }

        public override void UpdateGameDataFromServer(string parentID, string parentAccessToken, string childID, string gameID, NativeBridge_Base.MergeCallback mergeCallback)
        {
            // mergeCallback is handed over unchanged, so the keep-alive rule for the delegate type
            // applies to the caller.
            CloudServices_UpdateGameDataFromServer(parentID, parentAccessToken, childID, gameID, mergeCallback);
        }

        public override void StoreBinary(string guid, byte[] data)
        {
            // A null data throws on .Length before the native call.
            CloudServices_StoreBinary(guid, data, data.Length);
        }

        public override bool IsBinaryDownloaded(string guid)
        {
            // The native bool is returned as is, with no caching on the managed side.
            return CloudServices_IsBinaryDownloaded(guid);
        }

        public override void DownloadBinary(string parentID, string parentAccessToken, string guid, NativeBridge_Base.DownloadBinaryCallback completeCallback, int callbackData)
        {
            // completeCallback and callbackData are passed through unchanged. Any invocation of
            // the callback happens from native code.
            CloudServices_DownloadBinary(parentID, parentAccessToken, guid, completeCallback, callbackData);
        }

        public override byte[] GetBinary(string guid)
        {
            // This works the same way as GetRow: the native buffer is copied into a managed array
            // and then freed here, so the native allocation must be one FreeCoTaskMem can release.
            System.IntPtr _return = System.IntPtr.Zero;
            int _returnArrayLength = 0;
            CloudServices_GetBinary(guid, out _return, out _returnArrayLength);
            byte[] _returnMarshalled = new byte[_returnArrayLength];
            Marshal.Copy(_return, _returnMarshalled, 0, _returnArrayLength);
            Marshal.FreeCoTaskMem(_return);
            return _returnMarshalled;
        }

        public override void LoadFunctions()
        {
            // The path goes one folder up from Unity's Application.dataPath into Bundles and
            // points at the executable inside the CloudServicesOSX bundle, so the bundle must be
            // shipped at that relative location.
            NativeBridge_OSX.DynamicLibrary = new NativeHelpers.DynamicLibrary((UnityEngine.Application.dataPath + "/../Bundles/CloudServicesOSX.bundle/Contents/MacOS/CloudServicesOSX"));
            // Each lookup uses the exact exported C symbol name. A renamed native export breaks
            // only the field that refers to it.
            NativeBridge_OSX.CloudServices_Initialize = NativeBridge_OSX.DynamicLibrary.GetSymbol<NativeBridge_OSX.DELEGATE_CloudServices_Initialize>("CloudServices_Initialize");
            NativeBridge_OSX.CloudServices_Deinitialize = NativeBridge_OSX.DynamicLibrary.GetSymbol<NativeBridge_OSX.DELEGATE_CloudServices_Deinitialize>("CloudServices_Deinitialize");
            NativeBridge_OSX.CloudServices_InsertLocalDefaultData = NativeBridge_OSX.DynamicLibrary.GetSymbol<NativeBridge_OSX.DELEGATE_CloudServices_InsertLocalDefaultData>("CloudServices_InsertLocalDefaultData");
            NativeBridge_OSX.CloudServices_GetRow = NativeBridge_OSX.DynamicLibrary.GetSymbol<NativeBridge_OSX.DELEGATE_CloudServices_GetRow>("CloudServices_GetRow");
            NativeBridge_OSX.CloudServices_GetRows = NativeBridge_OSX.DynamicLibrary.GetSymbol<NativeBridge_OSX.DELEGATE_CloudServices_GetRows>("CloudServices_GetRows");
            NativeBridge_OSX.CloudServices_SetRow = NativeBridge_OSX.DynamicLibrary.GetSymbol<NativeBridge_OSX.DELEGATE_CloudServices_SetRow>("CloudServices_SetRow");
            NativeBridge_OSX.CloudServices_DeleteRow = NativeBridge_OSX.DynamicLibrary.GetSymbol<NativeBridge_OSX.DELEGATE_CloudServices_DeleteRow>("CloudServices_DeleteRow");
            NativeBridge_OSX.CloudServices_MergeInDefaultData = NativeBridge_OSX.DynamicLibrary.GetSymbol<NativeBridge_OSX.DELEGATE_CloudServices_MergeInDefaultData>("CloudServices_MergeInDefaultData");
            NativeBridge_OSX.CloudServices_PushTablesToServer = NativeBridge_OSX.DynamicLibrary.GetSymbol<NativeBridge_OSX.DELEGATE_CloudServices_PushTablesToServer>("CloudServices_PushTablesToServer");
            NativeBridge_OSX.CloudServices_UpdateTablesFromServer = NativeBridge_OSX.DynamicLibrary.GetSymbol<NativeBridge_OSX.DELEGATE_CloudServices_UpdateTablesFromServer>("CloudServices_UpdateTablesFromServer");
            NativeBridge_OSX.CloudServices_UpdateGameDataFromServer = NativeBridge_OSX.DynamicLibrary.GetSymbol<NativeBridge_OSX.DELEGATE_CloudServices_UpdateGameDataFromServer>("CloudServices_UpdateGameDataFromServer");
            NativeBridge_OSX.CloudServices_StoreBinary = NativeBridge_OSX.DynamicLibrary.GetSymbol<NativeBridge_OSX.DELEGATE_CloudServices_StoreBinary>("CloudServices_StoreBinary");
            NativeBridge_OSX.CloudServices_IsBinaryDownloaded = NativeBridge_OSX.DynamicLibrary.GetSymbol<NativeBridge_OSX.DELEGATE_CloudServices_IsBinaryDownloaded>("CloudServices_IsBinaryDownloaded");
            NativeBridge_OSX.CloudServices_DownloadBinary = NativeBridge_OSX.DynamicLibrary.GetSymbol<NativeBridge_OSX.DELEGATE_CloudServices_DownloadBinary>("CloudServices_DownloadBinary");
            NativeBridge_OSX.CloudServices_GetBinary = NativeBridge_OSX.DynamicLibrary.GetSymbol<NativeBridge_OSX.DELEGATE_CloudServices_GetBinary>("CloudServices_GetBinary");
        }

        public override void UnloadFunctions()
        {
            // Only the library is released. The static delegate fields are not reset and still
            // point into the unloaded library, so LoadFunctions must run again before any further
            // call.
            NativeBridge_OSX.DynamicLibrary.Unload();
        }
    }
}
