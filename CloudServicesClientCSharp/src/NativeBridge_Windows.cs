/*
 * Implements the native bridge base class for Windows by forwarding each call to the unmanaged
 * CloudServicesClient.dll through P/Invoke. Strings go out as ANSI (LPStr), and byte arrays go out
 * with their element count passed as a separate argument. Results that native code returns as raw
 * pointers are copied into managed arrays and then released with Marshal.FreeCoTaskMem, so the
 * native side must allocate them with the COM task allocator. LoadFunctions and UnloadFunctions
 * are left empty because DllImport resolves each entry point on its first call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace CloudServicesClientCSharp {
    public class NativeBridge_Windows : NativeBridge_Base {

		#region External Library
        /// <summary>
        /// No CallingConvention is given, so every import here uses the platform default (Winapi,
        /// which is stdcall on 32-bit Windows), and the native exports must be declared to match
        /// it.
        /// </summary>
        [DllImport("CloudServicesClient.dll", EntryPoint = "CloudServices_Initialize")]
        public static extern void CloudServices_Initialize(
            [MarshalAs(UnmanagedType.LPStr)] string serverAddress,
            [MarshalAs(UnmanagedType.LPStr)] string serverAuth);

        [DllImport("CloudServicesClient.dll", EntryPoint = "CloudServices_Deinitialize")]
        public static extern void CloudServices_Deinitialize();

        /// <summary>
        /// SizeParamIndex = 1 tells the marshaler that the second argument holds the element count
        /// to marshal; the managed wrapper fills it with bsonData.Length.
        /// </summary>
        [DllImport("CloudServicesClient.dll", EntryPoint = "CloudServices_InsertLocalDefaultData")]
        public static extern void CloudServices_InsertLocalDefaultData(
            [MarshalAs(UnmanagedType.LPArray, SizeParamIndex  = 1)] byte[] bsonData,
            int _arrayLength_bsonData);

        /// <summary>
        /// On return, _returnArray points to a native buffer of _returnArrayLength bytes that the
        /// caller owns and must free with FreeCoTaskMem.
        /// </summary>
        [DllImport("CloudServicesClient.dll", EntryPoint = "CloudServices_GetRow")]
        public static extern void CloudServices_GetRow(
            [MarshalAs(UnmanagedType.LPStr)] string tableName,
            [MarshalAs(UnmanagedType.LPStr)] string parentID,
            [MarshalAs(UnmanagedType.LPStr)] string parentAccessToken,
            [MarshalAs(UnmanagedType.LPStr)] string childID,
            [MarshalAs(UnmanagedType.LPStr)] string gameID,
            [MarshalAs(UnmanagedType.LPStr)] string objectID,
            out IntPtr _returnArray,
            out int _returnArrayLength);

        /// <summary>
        /// Returns parallel arrays: rowIDs is an array of ANSI string pointers with its count in
        /// _arrayLength_rowIDs, and rowValues is an array of buffer pointers. Despite its name, the
        /// last argument is a pointer to an int block whose first int is the row count plus one,
        /// followed by one byte length per row.
        /// </summary>
        [DllImport("CloudServicesClient.dll", EntryPoint = "CloudServices_GetRows")]
        public static extern void CloudServices_GetRows(
            [MarshalAs(UnmanagedType.LPStr)] string tableName,
            [MarshalAs(UnmanagedType.LPStr)] string parentID,
            [MarshalAs(UnmanagedType.LPStr)] string parentAccessToken,
            [MarshalAs(UnmanagedType.LPStr)] string childID,
            [MarshalAs(UnmanagedType.LPStr)] string gameID,
            out IntPtr rowIDs,
            out int _arrayLength_rowIDs,
            out IntPtr rowValues,
            out IntPtr _arrayLength_rowValues);

        [DllImport("CloudServicesClient.dll", EntryPoint = "CloudServices_SetRow")]
        public static extern void CloudServices_SetRow(
            [MarshalAs(UnmanagedType.LPStr)] string tableName,
            [MarshalAs(UnmanagedType.LPStr)] string parentID,
            [MarshalAs(UnmanagedType.LPStr)] string parentAccessToken,
            [MarshalAs(UnmanagedType.LPStr)] string childID,
            [MarshalAs(UnmanagedType.LPStr)] string gameID,
            [MarshalAs(UnmanagedType.LPStr)] string objectID,
            [MarshalAs(UnmanagedType.LPArray, SizeParamIndex  = 7)] byte[] bsonData,
            int _arrayLength_bsonData);

        [DllImport("CloudServicesClient.dll", EntryPoint = "CloudServices_DeleteRow")]
        public static extern void CloudServices_DeleteRow(
            [MarshalAs(UnmanagedType.LPStr)] string tableName,
            [MarshalAs(UnmanagedType.LPStr)] string parentID,
            [MarshalAs(UnmanagedType.LPStr)] string parentAccessToken,
            [MarshalAs(UnmanagedType.LPStr)] string childID,
            [MarshalAs(UnmanagedType.LPStr)] string gameID,
            [MarshalAs(UnmanagedType.LPStr)] string objectID);

        [DllImport("CloudServicesClient.dll", EntryPoint = "CloudServices_MergeInDefaultData")]
        public static extern void CloudServices_MergeInDefaultData(
            [MarshalAs(UnmanagedType.LPStr)] string tableName,
            [MarshalAs(UnmanagedType.LPStr)] string parentID,
            [MarshalAs(UnmanagedType.LPStr)] string parentAccessToken,
            [MarshalAs(UnmanagedType.LPStr)] string childID,
            [MarshalAs(UnmanagedType.LPStr)] string gameID);

        [DllImport("CloudServicesClient.dll", EntryPoint = "CloudServices_PushTablesToServer")]
        public static extern void CloudServices_PushTablesToServer(
            [MarshalAs(UnmanagedType.LPStr)] string parentID,
            [MarshalAs(UnmanagedType.LPStr)] string parentAccessToken);

        [DllImport("CloudServicesClient.dll", EntryPoint = "CloudServices_UpdateTablesFromServer")]
        public static extern void CloudServices_UpdateTablesFromServer(
            [MarshalAs(UnmanagedType.LPStr)] string parentID,
            [MarshalAs(UnmanagedType.LPStr)] string parentAccessToken);

        /// <summary>
        /// The delegate is marshaled to a native function pointer; if native code calls it after
        /// this call returns, the caller must keep the delegate referenced so the garbage collector
        /// does not collect it first.
        /// </summary>
        [DllImport("CloudServicesClient.dll", EntryPoint = "CloudServices_UpdateGameDataFromServer")]
        public static extern void CloudServices_UpdateGameDataFromServer(
            [MarshalAs(UnmanagedType.LPStr)] string parentID,
            [MarshalAs(UnmanagedType.LPStr)] string parentAccessToken,
            [MarshalAs(UnmanagedType.LPStr)] string childID,
            [MarshalAs(UnmanagedType.LPStr)] string gameID,
            MergeCallback mergeCallback);

        [DllImport("CloudServicesClient.dll", EntryPoint = "CloudServices_StoreBinary")]
        public static extern void CloudServices_StoreBinary(
            [MarshalAs(UnmanagedType.LPStr)] string guid,
            [MarshalAs(UnmanagedType.LPArray, SizeParamIndex  = 2)] byte[] data,
            int _arrayLength_data);

        /// <summary>
        /// With no MarshalAs on the return, bool is marshaled as a 4-byte Win32 BOOL, where any
        /// nonzero value means true.
        /// </summary>
        [DllImport("CloudServicesClient.dll", EntryPoint = "CloudServices_IsBinaryDownloaded")]
        public static extern bool CloudServices_IsBinaryDownloaded(
            [MarshalAs(UnmanagedType.LPStr)] string guid);

        /// <summary>
        /// The same delegate lifetime rule applies to completeCallback; callbackData is passed
        /// through to native code unchanged.
        /// </summary>
        [DllImport("CloudServicesClient.dll", EntryPoint = "CloudServices_DownloadBinary")]
        public static extern void CloudServices_DownloadBinary(
            [MarshalAs(UnmanagedType.LPStr)] string parentID,
            [MarshalAs(UnmanagedType.LPStr)] string parentAccessToken,
            [MarshalAs(UnmanagedType.LPStr)] string guid,
            DownloadBinaryCallback completeCallback,
            int callbackData);

        [DllImport("CloudServicesClient.dll", EntryPoint = "CloudServices_GetBinary")]
        public static extern void CloudServices_GetBinary(
            [MarshalAs(UnmanagedType.LPStr)] string guid,
            out IntPtr _returnArray,
            out int _returnArrayLength);
        #endregion

        public override void Initialize(string serverAddress, string serverAuth) {
            CloudServices_Initialize(serverAddress, serverAuth);
        }

        public override void Deinitialize() {
            CloudServices_Deinitialize();
        }

        public override void InsertLocalDefaultData(byte[] bsonData) {
            // A null bsonData throws here when Length is read, before any native call is made.
            CloudServices_InsertLocalDefaultData(bsonData, bsonData.Length);
        }

        /// <summary>
        /// Calls the native function, then copies the returned buffer into a managed array and
        /// releases the native memory, so the caller never sees a native pointer.
        /// </summary>
        public override byte[] GetRow(string tableName, string parentID, string parentAccessToken, string childID, string gameID, string objectID) {
            IntPtr pointer = IntPtr.Zero;
            int returnLength = 0;
            CloudServices_GetRow(tableName, parentID, parentAccessToken, childID, gameID, objectID, out pointer, out returnLength);

            byte[] returnValue = new byte[returnLength];
            // The bytes must be copied before the free on the next line, because the pointer is no
            // longer valid once its memory is released.
            Marshal.Copy(pointer, returnValue, 0, returnLength);
            Marshal.FreeCoTaskMem(pointer);

            return returnValue;
        }

        /// <summary>
        /// Unpacks three native allocations into managed rowIDs and rowValues, freeing each inner
        /// pointer after it is read and each outer block last.
        /// </summary>
        public override void GetRows(string tableName, string parentID, string parentAccessToken, string childID, string gameID, out string[] rowIDs, out byte[][] rowValues) {
            IntPtr rowIDsPointer = IntPtr.Zero;
            int rowIDsLength = 0;
            IntPtr rowValuesPointer = IntPtr.Zero;
            IntPtr rowValuesArrayPointer = IntPtr.Zero;
            // This starting value is never used; it is overwritten with the count derived from the
            // length block.
            int rowValuesLength = 0;
            CloudServices_GetRows(tableName, parentID, parentAccessToken, childID, gameID, out rowIDsPointer, out rowIDsLength, out rowValuesPointer, out rowValuesArrayPointer);

            IList<string> rowIDsReturnValue = new List<string>();
            // Each element is a pointer to a null-terminated ANSI string, so the outer array is
            // first copied as IntPtr values, whose width follows the process bitness.
            IntPtr[] rowIDsStrArray = new IntPtr[rowIDsLength];
            Marshal.Copy(rowIDsPointer, rowIDsStrArray, 0, rowIDsLength);
            for (int i = 0; i < rowIDsLength; i++) {
                rowIDsReturnValue.Add(Marshal.PtrToStringAnsi(rowIDsStrArray[i]));
                // Each string is freed right after it is converted. The outer array is freed only
                // after the loop, because the loop still reads pointers from it.
                Marshal.FreeCoTaskMem(rowIDsStrArray[i]);
            }
            Marshal.FreeCoTaskMem(rowIDsPointer);
            rowIDs = rowIDsReturnValue.ToArray();

            IList<byte[]> rowValuesReturnValue = new List<byte[]>();

            int[] rowValuesLengths = new int[1];
            // Reads just the first int of the length block to learn how many per-row lengths
            // follow it.
            Marshal.Copy(rowValuesArrayPointer, rowValuesLengths, 0, 1);
            // The leading int holds the count plus one. For example, a block of [4, 10, 20, 30]
            // gives three rows of 10, 20 and 30 bytes.
            rowValuesLength = rowValuesLengths[0] - 1;

            int[] rowValuesArrayLengths = new int[rowValuesLength];
            // The 4-byte offset skips the leading count int. Address arithmetic goes through
            // ToInt64 so the pointer is not truncated in a 64-bit process.
            Marshal.Copy(new IntPtr(rowValuesArrayPointer.ToInt64() + 4), rowValuesArrayLengths, 0, rowValuesLength);

            IntPtr[] rowValuesArray = new IntPtr[rowValuesLength];
            // The row pointer array is read using the count from the length block, not
            // _arrayLength_rowIDs, so both blocks must describe the same number of rows.
            Marshal.Copy(rowValuesPointer, rowValuesArray, 0, rowValuesLength);
            for (int i = 0; i < rowValuesLength; i++) {
                byte[] rowValue = new byte[rowValuesArrayLengths[i]];
                // The copy length for each row comes from the matching slot in the length block;
                // the buffer is freed only after its bytes are copied.
                Marshal.Copy(rowValuesArray[i], rowValue, 0, rowValuesArrayLengths[i]);
                Marshal.FreeCoTaskMem(rowValuesArray[i]);
                rowValuesReturnValue.Add(rowValue);
            }

            // The two outer blocks are freed last, after every inner pointer they held has been
            // read and released.
            Marshal.FreeCoTaskMem(rowValuesPointer);
            Marshal.FreeCoTaskMem(rowValuesArrayPointer);
            rowValues = rowValuesReturnValue.ToArray();
        }

        public override void SetRow(string tableName, string parentID, string parentAccessToken, string childID, string gameID, string objectID, byte[] bsonData) {
            // Passes the array together with its length so native code knows how many bytes to
            // read; a null array throws before the call.
            CloudServices_SetRow(tableName, parentID, parentAccessToken, childID, gameID, objectID, bsonData, bsonData.Length);
        }

        public override void DeleteRow(string tableName, string parentID, string parentAccessToken, string childID, string gameID, string objectID) {
            CloudServices_DeleteRow(tableName, parentID, parentAccessToken, childID, gameID, objectID);
        }

        public override void MergeInDefaultData(string tableName, string parentID, string parentAccessToken, string childID, string gameID) {
            CloudServices_MergeInDefaultData(tableName, parentID, parentAccessToken, childID, gameID);
        }

        public override void PushTablesToServer(string parentID, string parentAccessToken) {
            CloudServices_PushTablesToServer(parentID, parentAccessToken);
        }

        public override void UpdateTablesFromServer(string parentID, string parentAccessToken) {
            CloudServices_UpdateTablesFromServer(parentID, parentAccessToken);
        }

        public override void UpdateGameDataFromServer(string parentID, string parentAccessToken, string childID, string gameID, MergeCallback mergeCallback) {
            CloudServices_UpdateGameDataFromServer(parentID, parentAccessToken, childID, gameID, mergeCallback);
        }

        public override void StoreBinary(string guid, byte[] data) {
            // As with SetRow, the length travels with the data, and a null array throws
            // NullReferenceException here.
            CloudServices_StoreBinary(guid, data, data.Length);
        }

        public override bool IsBinaryDownloaded(string guid) {
            return CloudServices_IsBinaryDownloaded(guid);
        }

        public override void DownloadBinary(string parentID, string parentAccessToken, string guid, DownloadBinaryCallback completeCallback, int callbackData) {
            CloudServices_DownloadBinary(parentID, parentAccessToken, guid, completeCallback, callbackData);
        }

        /// <summary>
        /// Follows the same copy-then-free sequence as GetRow: the native buffer is copied into a
        /// managed array of returnLength bytes, then released with FreeCoTaskMem.
        /// </summary>
        public override byte[] GetBinary(string guid) {
            IntPtr pointer = IntPtr.Zero;
            int returnLength = 0;
            CloudServices_GetBinary(guid, out pointer, out returnLength);

            byte[] returnValue = new byte[returnLength];
            Marshal.Copy(pointer, returnValue, 0, returnLength);
            Marshal.FreeCoTaskMem(pointer);

            return returnValue;
        }

        /// <summary>
        /// Left empty because DllImport binds each entry point the first time it is called, so
        /// there is nothing to load or unload by hand.
        /// </summary>
        public override void LoadFunctions() {}

        public override void UnloadFunctions() {}
    }
}
