/*
 * Binds the same CloudServices C entry points for iOS and implements every abstract member of
 * NativeBridge_Base with wrappers identical to the Android ones. The only difference is where the
 * symbols come from: the __Internal library name, which looks them up in the application's own
 * executable. Outgoing calls append array lengths to byte arrays, and incoming results arrive as
 * native pointers that are copied into managed memory and then freed with Marshal.FreeCoTaskMem.
 * The caller therefore never handles native memory.
 */
using System;
using System.Runtime.InteropServices;
using System.Linq;
using System.Collections.Generic;

namespace CloudServicesClientCSharp
{
	public class NativeBridge_IOS : NativeBridge_Base
	{
		/// <summary>
		/// __Internal makes the runtime look up each symbol in the application's own image, which
		/// is how a statically linked native library is reached on iOS.
		/// </summary>
		[DllImport ("__Internal", EntryPoint = "CloudServices_Initialize")]
		public static extern void CloudServices_Initialize ([MarshalAs (UnmanagedType.LPStr)] string serverAddress, [MarshalAs (UnmanagedType.LPStr)] string serverAuth);

		[DllImport ("__Internal", EntryPoint = "CloudServices_Deinitialize")]
		public static extern void CloudServices_Deinitialize ();

		/// <summary>
		/// The count for bsonData is read from the zero-based second parameter (SizeParamIndex =
		/// 1), which the wrapper fills with bsonData.Length.
		/// </summary>
		[DllImport ("__Internal", EntryPoint = "CloudServices_InsertLocalDefaultData")]
		public static extern void CloudServices_InsertLocalDefaultData ([MarshalAs (UnmanagedType.LPArray, SizeParamIndex = 1)] byte[] bsonData, int _arrayLength_bsonData);
		
		[DllImport ("__Internal", EntryPoint = "CloudServices_GetRow")]
		public static extern void CloudServices_GetRow ([MarshalAs (UnmanagedType.LPStr)] string tableName, [MarshalAs (UnmanagedType.LPStr)] string parentID, [MarshalAs (UnmanagedType.LPStr)] string parentAccessToken, [MarshalAs (UnmanagedType.LPStr)] string childID, [MarshalAs (UnmanagedType.LPStr)] string gameID, [MarshalAs (UnmanagedType.LPStr)] string objectID, out IntPtr _returnArray, out int _returnArrayLength);

		/// <summary>
		/// The last out parameter points to an int block whose first value is the row-value count
		/// plus one, followed by one byte length per row value.
		/// </summary>
		[DllImport ("__Internal", EntryPoint = "CloudServices_GetRows")]
		public static extern void CloudServices_GetRows ([MarshalAs (UnmanagedType.LPStr)] string tableName, [MarshalAs (UnmanagedType.LPStr)] string parentID, [MarshalAs (UnmanagedType.LPStr)] string parentAccessToken, [MarshalAs (UnmanagedType.LPStr)] string childID, [MarshalAs (UnmanagedType.LPStr)] string gameID, out IntPtr rowIDs, out int _arrayLength_rowIDs, out IntPtr rowValues, out IntPtr _arrayLength_rowValues);

		[DllImport ("__Internal", EntryPoint = "CloudServices_SetRow")]
		public static extern void CloudServices_SetRow ([MarshalAs (UnmanagedType.LPStr)] string tableName, [MarshalAs (UnmanagedType.LPStr)] string parentID, [MarshalAs (UnmanagedType.LPStr)] string parentAccessToken, [MarshalAs (UnmanagedType.LPStr)] string childID, [MarshalAs (UnmanagedType.LPStr)] string gameID, [MarshalAs (UnmanagedType.LPStr)] string objectID, [MarshalAs (UnmanagedType.LPArray, SizeParamIndex = 7)] byte[] bsonData, int _arrayLength_bsonData);
		
		[DllImport ("__Internal", EntryPoint = "CloudServices_DeleteRow")]
		public static extern void CloudServices_DeleteRow ([MarshalAs (UnmanagedType.LPStr)] string tableName, [MarshalAs (UnmanagedType.LPStr)] string parentID, [MarshalAs (UnmanagedType.LPStr)] string parentAccessToken, [MarshalAs (UnmanagedType.LPStr)] string childID, [MarshalAs (UnmanagedType.LPStr)] string gameID, [MarshalAs (UnmanagedType.LPStr)] string objectID);

		[DllImport ("__Internal", EntryPoint = "CloudServices_MergeInDefaultData")]
		public static extern void CloudServices_MergeInDefaultData ([MarshalAs (UnmanagedType.LPStr)] string tableName, [MarshalAs (UnmanagedType.LPStr)] string parentID, [MarshalAs (UnmanagedType.LPStr)] string parentAccessToken, [MarshalAs (UnmanagedType.LPStr)] string childID, [MarshalAs (UnmanagedType.LPStr)] string gameID);

		[DllImport ("__Internal", EntryPoint = "CloudServices_PushTablesToServer")]
		public static extern void CloudServices_PushTablesToServer ([MarshalAs (UnmanagedType.LPStr)] string parentID, [MarshalAs (UnmanagedType.LPStr)] string parentAccessToken);

		[DllImport ("__Internal", EntryPoint = "CloudServices_UpdateTablesFromServer")]
		public static extern void CloudServices_UpdateTablesFromServer ([MarshalAs (UnmanagedType.LPStr)] string parentID, [MarshalAs (UnmanagedType.LPStr)] string parentAccessToken);

		/// <summary>
		/// The marshalled function pointer is only valid while the delegate stays reachable; a
		/// caller whose callback may fire after this returns must keep the delegate referenced.
		/// </summary>
		[DllImport ("__Internal", EntryPoint = "CloudServices_UpdateGameDataFromServer")]
		public static extern void CloudServices_UpdateGameDataFromServer ([MarshalAs (UnmanagedType.LPStr)] string parentID, [MarshalAs (UnmanagedType.LPStr)] string parentAccessToken, [MarshalAs (UnmanagedType.LPStr)] string childID, [MarshalAs (UnmanagedType.LPStr)] string gameID, MergeCallback mergeCallback);

		[DllImport ("__Internal", EntryPoint = "CloudServices_StoreBinary")]
		public static extern void CloudServices_StoreBinary ([MarshalAs (UnmanagedType.LPStr)] string guid, [MarshalAs (UnmanagedType.LPArray, SizeParamIndex = 2)] byte[] data, int _arrayLength_data);
		
		/// <summary>
		/// The bool return is marshalled as a 4-byte BOOL by default, so the native side must
		/// return an int-sized value.
		/// </summary>
		[DllImport ("__Internal", EntryPoint = "CloudServices_IsBinaryDownloaded")]
		public static extern bool CloudServices_IsBinaryDownloaded ([MarshalAs (UnmanagedType.LPStr)] string guid);

		/// <summary>
		/// completeCallback is subject to the same delegate lifetime rule as mergeCallback.
		/// </summary>
		[DllImport ("__Internal", EntryPoint = "CloudServices_DownloadBinary")]
		public static extern void CloudServices_DownloadBinary ([MarshalAs (UnmanagedType.LPStr)] string parentID, [MarshalAs (UnmanagedType.LPStr)] string parentAccessToken, [MarshalAs (UnmanagedType.LPStr)] string guid, DownloadBinaryCallback completeCallback, int callbackData);
		
		[DllImport ("__Internal", EntryPoint = "CloudServices_GetBinary")]
		public static extern void CloudServices_GetBinary ([MarshalAs (UnmanagedType.LPStr)] string guid, out IntPtr _returnArray, out int _returnArrayLength);


		public override void Initialize (string serverAddress, string serverAuth)
		{
			CloudServices_Initialize (serverAddress, serverAuth);
		}
		
		public override void Deinitialize ()
		{
			CloudServices_Deinitialize ();
		}
		
		public override void InsertLocalDefaultData (byte[] bsonData)
		{
			// A null array fails on .Length with NullReferenceException before reaching native
			// code.
			CloudServices_InsertLocalDefaultData (bsonData, bsonData.Length);
		}

		public override byte[] GetRow (string tableName, string parentID, string parentAccessToken, string childID, string gameID, string objectID)
		{
			IntPtr returnArray = IntPtr.Zero;
			int returnArrayLength = 0;
			// The native side allocates the returned buffer; a zero length produces an empty
			// array.
			CloudServices_GetRow (tableName, parentID, parentAccessToken, childID, gameID, objectID, out returnArray, out returnArrayLength);
			byte[] returnByteArray = new byte[returnArrayLength];
			// The copy has to precede FreeCoTaskMem, since the pointer is invalid once freed.
			Marshal.Copy (returnArray, returnByteArray, 0, returnArrayLength);
			Marshal.FreeCoTaskMem (returnArray);
			return returnByteArray;
		}

		public override void GetRows (string tableName, string parentID, string parentAccessToken, string childID, string gameID, out string[] rowIDs, out byte[][] rowValues)
		{
			IntPtr rowIDsArray = IntPtr.Zero;
			int rowIDsArrayLength = 0;
			IntPtr rowValuesArray = IntPtr.Zero;
			IntPtr rowValuesArrayLength = IntPtr.Zero;
			int rowValuesArrayArrayLength = 0;
			CloudServices_GetRows (tableName, parentID, parentAccessToken, childID, gameID, out rowIDsArray, out rowIDsArrayLength, out rowValuesArray, out rowValuesArrayLength);
			IList<string> rowIDsList = new List<string> ();
			IntPtr[] rowIDsArrayArray = new IntPtr[rowIDsArrayLength];
			// Pointer entries are IntPtr.Size wide, so copying into IntPtr[] reads them correctly
			// in 32-bit and 64-bit processes alike.
			Marshal.Copy (rowIDsArray, rowIDsArrayArray, 0, rowIDsArrayLength);
			for (int count1 = 0; count1 < rowIDsArrayLength; count1++) {
				// Each string is decoded as null-terminated narrow text and its buffer freed
				// immediately; the outer array is freed after the loop.
				rowIDsList.Add (Marshal.PtrToStringAnsi (rowIDsArrayArray [count1]));
				Marshal.FreeCoTaskMem (rowIDsArrayArray [count1]);
			}
			Marshal.FreeCoTaskMem (rowIDsArray);
			rowIDs = rowIDsList.ToArray ();
			IList<byte[]> rowValuesList = new List<byte[]> ();
			int[] rowValuesArrayLengthArray = new int[1];
			// Reads the header int; for a block of 4, 10, 20, 30 the header is 4, so there are
			// three rows of 10, 20 and 30 bytes.
			Marshal.Copy (rowValuesArrayLength, rowValuesArrayLengthArray, 0, 1);
			// The header minus one is the row-value count; a header of 1 gives an empty rowValues,
			// and a header of 0 makes the allocation below throw.
			rowValuesArrayArrayLength = rowValuesArrayLengthArray [0] - 1;
			int[] rowValuesArrayArrayArrayLength = new int[rowValuesArrayArrayLength];
			// Offset 4 skips the header so that only the per-row lengths are read.
			Marshal.Copy (new IntPtr (rowValuesArrayLength.ToInt64 () + 4), rowValuesArrayArrayArrayLength, 0, rowValuesArrayArrayLength);
			IntPtr[] rowValuesArrayArray = new IntPtr[rowValuesArrayArrayLength];
			// The number of row pointers read comes from the int block, independent of the ID
			// count above.
			Marshal.Copy (rowValuesArray, rowValuesArrayArray, 0, rowValuesArrayArrayLength);
			for (int count2 = 0; count2 < rowValuesArrayArrayLength; count2++) {
				byte[] returnByteArray = new byte[rowValuesArrayArrayArrayLength [count2]];
				// Each row is copied using its own recorded length, and its native buffer is
				// released right after.
				Marshal.Copy (rowValuesArrayArray [count2], returnByteArray, 0, rowValuesArrayArrayArrayLength [count2]);
				Marshal.FreeCoTaskMem (rowValuesArrayArray [count2]);
				rowValuesList.Add (returnByteArray);
			}
			// The pointer array and the length block are freed only after all rows have been
			// copied.
			Marshal.FreeCoTaskMem (rowValuesArray);
			Marshal.FreeCoTaskMem (rowValuesArrayLength);
			rowValues = rowValuesList.ToArray ();
		}

		public override void SetRow (string tableName, string parentID, string parentAccessToken, string childID, string gameID, string objectID, byte[] bsonData)
		{
			// bsonData.Length is the argument that SizeParamIndex = 7 designates as the element
			// count.
			CloudServices_SetRow (tableName, parentID, parentAccessToken, childID, gameID, objectID, bsonData, bsonData.Length);
		}
		
		public override void DeleteRow (string tableName, string parentID, string parentAccessToken, string childID, string gameID, string objectID)
		{
			CloudServices_DeleteRow (tableName, parentID, parentAccessToken, childID, gameID, objectID);
		}
		
		public override void MergeInDefaultData (string tableName, string parentID, string parentAccessToken, string childID, string gameID)
		{
			CloudServices_MergeInDefaultData (tableName, parentID, parentAccessToken, childID, gameID);
		}
		
		public override void PushTablesToServer (string parentID, string parentAccessToken)
		{
			CloudServices_PushTablesToServer (parentID, parentAccessToken);
		}
		
		public override void UpdateTablesFromServer (string parentID, string parentAccessToken)
		{
			CloudServices_UpdateTablesFromServer (parentID, parentAccessToken);
		}
		
		public override void UpdateGameDataFromServer (string parentID, string parentAccessToken, string childID, string gameID, MergeCallback mergeCallback)
		{
			CloudServices_UpdateGameDataFromServer (parentID, parentAccessToken, childID, gameID, mergeCallback);
		}
		
		public override void StoreBinary (string guid, byte[] data)
		{
			// data must be non-null, or .Length throws before the native call.
			CloudServices_StoreBinary (guid, data, data.Length);
		}
		
		public override bool IsBinaryDownloaded (string guid)
		{
			return CloudServices_IsBinaryDownloaded (guid);
		}
		
		public override void DownloadBinary (string parentID, string parentAccessToken, string guid, DownloadBinaryCallback completeCallback, int callbackData)
		{
			CloudServices_DownloadBinary (parentID, parentAccessToken, guid, completeCallback, callbackData);
		}
		
		public override byte[] GetBinary (string guid)
		{
			IntPtr returnArray = IntPtr.Zero;
			int returnArrayLength = 0;
			// Follows the same copy-then-free ownership pattern as GetRow.
			CloudServices_GetBinary (guid, out returnArray, out returnArrayLength);
			byte[] returnByteArray = new byte[returnArrayLength];
			Marshal.Copy (returnArray, returnByteArray, 0, returnArrayLength);
			Marshal.FreeCoTaskMem (returnArray);
			return returnByteArray;			
		}

		/// <summary>
		/// Empty, because DllImport resolves each function on its first call.
		/// </summary>
		public override void LoadFunctions ()
		{
		}

		/// <summary>
		/// Empty, since there is nothing bound by LoadFunctions to release.
		/// </summary>
		public override void UnloadFunctions ()
		{
		}

	}
}
