/*
 * Implements NativeBridge_Base by forwarding every call through P/Invoke to the native
 * CloudServicesClient.dll, passing strings as ANSI and byte arrays together with their lengths.
 * Results that come back as native buffers (GetRow, GetRows, GetBinary) are copied into managed
 * arrays and then released with Marshal.FreeCoTaskMem, so the native side has to allocate them
 * with the COM task allocator. Callbacks are handed straight to the native library. LoadFunctions
 * and UnloadFunctions are empty because DllImport resolves each entry point when it is first
 * called.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using System.Linq;

namespace CloudServicesClientCSharp
{
	public class NativeBridge_Metro : NativeBridge_Base
	{		
		// Importing all of the native methods from the CloudServices DLL.

		[DllImport("CloudServicesClient.dll")]
		public static extern void CloudServices_Initialize([MarshalAs(UnmanagedType.LPStr)]string serverAddress, [MarshalAs(UnmanagedType.LPStr)]string serverAuth);
		/// <summary>
		/// All string parameters of these imports use LPStr, so they are converted to
		/// null-terminated ANSI strings for the duration of each call.
		/// </summary>
		[DllImport("CloudServicesClient.dll")]
		public static extern void CloudServices_Deinitialize();

		/// <summary>
		/// SizeParamIndex=1 tells the marshaler that the second parameter holds the element count
		/// of bsonData, so the wrapper must pass the array's real length.
		/// </summary>
		[DllImport("CloudServicesClient.dll")]
		public static extern void CloudServices_InsertLocalDefaultData([MarshalAs(UnmanagedType.LPArray, SizeParamIndex=1)]byte[] bsonData, int _arrayLength_bsonData);
		
		/// <summary>
		/// The native side returns a buffer pointer and its length through the out parameters, and
		/// the caller becomes responsible for freeing that buffer.
		/// </summary>
		[DllImport("CloudServicesClient.dll")]
		public static extern void CloudServices_GetRow([MarshalAs(UnmanagedType.LPStr)]string tableName, [MarshalAs(UnmanagedType.LPStr)]string parentID, [MarshalAs(UnmanagedType.LPStr)]string parentAccessToken, [MarshalAs(UnmanagedType.LPStr)]string childID, [MarshalAs(UnmanagedType.LPStr)]string gameID, [MarshalAs(UnmanagedType.LPStr)]string objectID, out System.IntPtr _returnArray, out int _returnArrayLength);
		/// <summary>
		/// Row IDs come back as a pointer to an array of string pointers plus a count. The last out
		/// parameter is a pointer, not a count: GetRows reads it as an int block that begins with a
		/// header followed by one length per value buffer.
		/// </summary>
		[DllImport("CloudServicesClient.dll")]
		public static extern void CloudServices_GetRows([MarshalAs(UnmanagedType.LPStr)]string tableName, [MarshalAs(UnmanagedType.LPStr)]string parentID, [MarshalAs(UnmanagedType.LPStr)]string parentAccessToken, [MarshalAs(UnmanagedType.LPStr)]string childID, [MarshalAs(UnmanagedType.LPStr)]string gameID, out System.IntPtr rowIDs, out int _arrayLength_rowIDs, out System.IntPtr rowValues, out System.IntPtr _arrayLength_rowValues);
		/// <summary>
		/// SizeParamIndex=7 refers to the eighth parameter, _arrayLength_bsonData.
		/// </summary>
		[DllImport("CloudServicesClient.dll")]
		public static extern void CloudServices_SetRow([MarshalAs(UnmanagedType.LPStr)]string tableName, [MarshalAs(UnmanagedType.LPStr)]string parentID, [MarshalAs(UnmanagedType.LPStr)]string parentAccessToken, [MarshalAs(UnmanagedType.LPStr)]string childID, [MarshalAs(UnmanagedType.LPStr)]string gameID, [MarshalAs(UnmanagedType.LPStr)]string objectID, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex=7)]byte[] bsonData, int _arrayLength_bsonData);
		[DllImport("CloudServicesClient.dll")]
		public static extern void CloudServices_DeleteRow([MarshalAs(UnmanagedType.LPStr)]string tableName, [MarshalAs(UnmanagedType.LPStr)]string parentID, [MarshalAs(UnmanagedType.LPStr)]string parentAccessToken, [MarshalAs(UnmanagedType.LPStr)]string childID, [MarshalAs(UnmanagedType.LPStr)]string gameID, [MarshalAs(UnmanagedType.LPStr)]string objectID);
		[DllImport("CloudServicesClient.dll")]
		public static extern void CloudServices_MergeInDefaultData([MarshalAs(UnmanagedType.LPStr)]string tableName, [MarshalAs(UnmanagedType.LPStr)]string parentID, [MarshalAs(UnmanagedType.LPStr)]string parentAccessToken, [MarshalAs(UnmanagedType.LPStr)]string childID, [MarshalAs(UnmanagedType.LPStr)]string gameID);
		[DllImport("CloudServicesClient.dll")]
		public static extern void CloudServices_PushTablesToServer([MarshalAs(UnmanagedType.LPStr)]string parentID, [MarshalAs(UnmanagedType.LPStr)]string parentAccessToken);
		[DllImport("CloudServicesClient.dll")]
		public static extern void CloudServices_UpdateTablesFromServer([MarshalAs(UnmanagedType.LPStr)]string parentID, [MarshalAs(UnmanagedType.LPStr)]string parentAccessToken);
		/// <summary>
		/// The delegate is marshaled as a function pointer that does not keep it alive. If the
		/// native code calls it after this call returns, the caller must hold a reference to the
		/// delegate.
		/// </summary>
		[DllImport("CloudServicesClient.dll")]
		public static extern void CloudServices_UpdateGameDataFromServer([MarshalAs(UnmanagedType.LPStr)]string parentID, [MarshalAs(UnmanagedType.LPStr)]string parentAccessToken, [MarshalAs(UnmanagedType.LPStr)]string childID, [MarshalAs(UnmanagedType.LPStr)]string gameID, MergeCallback mergeCallback);

		[DllImport("CloudServicesClient.dll")]
		public static extern void CloudServices_StoreBinary([MarshalAs(UnmanagedType.LPStr)]string guid, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex=2)]byte[] data, int _arrayLength_data);
		/// <summary>
		/// With default marshaling, a bool return is read as a 4-byte Win32 BOOL.
		/// </summary>
		[DllImport("CloudServicesClient.dll")]
		public static extern bool CloudServices_IsBinaryDownloaded([MarshalAs(UnmanagedType.LPStr)]string guid);
		/// <summary>
		/// The same delegate-lifetime rule as for UpdateGameDataFromServer applies to
		/// completeCallback.
		/// </summary>
		[DllImport("CloudServicesClient.dll")]
		public static extern void CloudServices_DownloadBinary([MarshalAs(UnmanagedType.LPStr)]string parentID, [MarshalAs(UnmanagedType.LPStr)]string parentAccessToken, [MarshalAs(UnmanagedType.LPStr)]string guid, DownloadBinaryCallback completeCallback, int callbackData);
		[DllImport("CloudServicesClient.dll")]
		public static extern void CloudServices_GetBinary([MarshalAs(UnmanagedType.LPStr)]string guid, out System.IntPtr _returnArray, out int _returnArrayLength);	
		
		// METRO IMPLEMENTATIONS:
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
			// A null bsonData throws NullReferenceException on .Length before any native call is
			// made.
			CloudServices_InsertLocalDefaultData(bsonData, bsonData.Length);
		}

		
		public override byte[] GetRow(string tableName, string parentID, string parentAccessToken, string childID, string gameID, string objectID)
		{	
			System.IntPtr returnArray = System.IntPtr.Zero;
			int returnArrayLength = 0;
			CloudServices_GetRow(tableName, parentID, parentAccessToken, childID, gameID, objectID, out returnArray, out returnArrayLength);
			
			// A returned length of zero gives an empty managed array.
			byte[] output = new byte[returnArrayLength];
			Marshal.Copy(returnArray, output, 0, returnArrayLength);
			// The bytes are copied out first so the native buffer can be freed immediately after.
			Marshal.FreeCoTaskMem(returnArray);
			
			return output;
		}
		
		public override void GetRows(string tableName, string parentID, string parentAccessToken, string childID, string gameID, out string[] rowIDs, out byte[][] rowValues)
		{
			System.IntPtr rowStringsRaw = System.IntPtr.Zero;
			int stringArrayLength = 0;
			System.IntPtr rowBinariesRaw = System.IntPtr.Zero;
			// lengthArray receives a pointer to the length block, and lengthArrayLength is
			// overwritten from that block's header further down.
			System.IntPtr lengthArray = System.IntPtr.Zero;
			int lengthArrayLength = 0;
			
			CloudServices_GetRows(tableName, parentID, parentAccessToken, childID, gameID, out rowStringsRaw, out stringArrayLength, out rowBinariesRaw, out lengthArray);
			
			// NOTE: This is some scary, scary code. Be warned!
			
			// Retrieve row ids.
			System.Collections.Generic.IList<string> returnRowIDs = new System.Collections.Generic.List<string> ();
			
			System.IntPtr []tempRowStrings = new System.IntPtr[stringArrayLength];
			// Copies the native array of string pointers, one IntPtr per row ID, before any of
			// them is read.
			Marshal.Copy(rowStringsRaw, tempRowStrings, 0, stringArrayLength);
			
			for(int i = 0; i < stringArrayLength; ++i)
			{
				returnRowIDs.Add(Marshal.PtrToStringAnsi(tempRowStrings[i]));
				// Each native string is copied into a managed string before its own memory is
				// freed. The outer pointer array is freed only after the loop, because the loop
				// still reads from it.
				Marshal.FreeCoTaskMem(tempRowStrings[i]);
			}
			
			Marshal.FreeCoTaskMem(rowStringsRaw);
			
			rowIDs = returnRowIDs.ToArray();
			
			// Retrieve row values.
			System.Collections.Generic.IList<byte []> returnRowBinaries = new System.Collections.Generic.List<byte []> ();
			
			int[] intTemp = new int[1];
			// Reads just the header int of the length block.
			Marshal.Copy(lengthArray, intTemp, 0, 1);
			// The header counts every int in the block, itself included. For a block [4, 10, 20,
			// 30], the header 4 gives 3 values, with lengths 10, 20 and 30.
			lengthArrayLength = intTemp[0] - 1;
			
			int[] lengthArrays = new int[lengthArrayLength];
			// The lengths start 4 bytes in, just past the header int.
			Marshal.Copy(new System.IntPtr(lengthArray.ToInt64() + 4), lengthArrays, 0, lengthArrayLength);
			
			System.IntPtr []rowBinariesRawArray = new System.IntPtr [lengthArrayLength];
			// The number of value pointers read here comes from the length header, while rowIDs
			// was sized by stringArrayLength. Keeping the two counts in step is left to the native
			// side.
			Marshal.Copy(rowBinariesRaw, rowBinariesRawArray, 0, lengthArrayLength);
			
			for(int i = 0; i < lengthArrayLength; ++i)
			{
				byte []data = new byte[lengthArrays[i]];
				// Copies exactly lengthArrays[i] bytes from the i-th native buffer, and the next
				// line frees that buffer.
				Marshal.Copy(rowBinariesRawArray[i], data, 0, lengthArrays[i]);
				Marshal.FreeCoTaskMem(rowBinariesRawArray[i]);
				returnRowBinaries.Add(data);
			}
			
			// The outer pointer array and the length block are freed only after every inner buffer
			// has been copied and released.
			Marshal.FreeCoTaskMem(rowBinariesRaw);
			Marshal.FreeCoTaskMem(lengthArray);
			
			rowValues = returnRowBinaries.ToArray();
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
			CloudServices_UpdateTablesFromServer(parentID, parentAccessToken);
		}

		public override void UpdateGameDataFromServer(string parentID, string parentAccessToken, string childID, string gameID, MergeCallback mergeCallback)
		{
			// mergeCallback is passed through unchanged, so its lifetime must be managed as
			// described for the import.
			CloudServices_UpdateGameDataFromServer(parentID, parentAccessToken, childID, gameID, mergeCallback);
		}
		
		public override void StoreBinary(string guid, byte[] data)
		{
			// A null data array throws on .Length here.
			CloudServices_StoreBinary(guid, data, data.Length);
		}
		public override bool IsBinaryDownloaded(string guid)
		{
			return CloudServices_IsBinaryDownloaded(guid);
		}
		public override void DownloadBinary(string parentID, string parentAccessToken, string guid, DownloadBinaryCallback completeCallback, int callbackData)
		{
			// callbackData is passed through unchanged together with completeCallback.
			CloudServices_DownloadBinary(parentID, parentAccessToken, guid, completeCallback, callbackData);
		}
		public override byte[] GetBinary(string guid)
		{
			System.IntPtr returnArray = System.IntPtr.Zero;
			int returnArrayLength = 0;
			// This follows the same copy-then-free pattern as GetRow, so the native buffer must
			// come from the COM task allocator.
			CloudServices_GetBinary(guid, out returnArray, out returnArrayLength);
			
			byte[] output = new byte[returnArrayLength];
			Marshal.Copy(returnArray, output, 0, returnArrayLength);
			Marshal.FreeCoTaskMem(returnArray);
			
			return output;
		}
		
		/// <summary>
		/// Nothing needs to be bound by hand here, since each DllImport entry point is resolved on
		/// its first use.
		/// </summary>
		public override void LoadFunctions(){}
		public override void UnloadFunctions(){}
	}
}
