/*
 * Exposes a cloud-services native library to managed code in the Windows editor by implementing
 * the NativeBridge_Base overrides as thin forwards to function pointers. LoadFunctions opens the
 * library through NativeHelpers.DynamicLibrary and fills the static delegate fields, one per
 * exported function. Every other override calls the matching field, so LoadFunctions must run
 * before any of them and UnloadFunctions after the last. Inputs cross as ANSI strings and byte
 * arrays with explicit lengths. Outputs come back as native pointers that this class copies into
 * managed arrays and then frees. Because the fields and the library handle are static, all
 * instances share one loaded library.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Runtime.InteropServices;

namespace CloudServicesClientCSharp
{
	public class NativeBridge_WindowsEditor : NativeBridge_Base
	{
		/// <summary>
		/// Each delegate type mirrors one exported C function with the Cdecl convention. The raw
		/// symbol address is cast to this type without any signature check, so parameter order and
		/// marshaling must match the native declaration exactly.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void DELEGATE_CloudServices_Initialize(
			[MarshalAs(UnmanagedType.LPStr)] string serverAddress,
			[MarshalAs(UnmanagedType.LPStr)] string serverAuth);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void DELEGATE_CloudServices_Deinitialize();

		/// <summary>
		/// SizeParamIndex=1 tells the marshaler to take the element count from the second
		/// parameter, which InsertLocalDefaultData fills from bsonData.Length.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void DELEGATE_CloudServices_InsertLocalDefaultData(
			[MarshalAs(UnmanagedType.LPArray, SizeParamIndex=1)] byte[] bsonData,
			int _arrayLength_bsonData);

		/// <summary>
		/// The two out parameters receive a buffer allocated on the native side and its byte count,
		/// which GetRow copies and then frees.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void DELEGATE_CloudServices_GetRow(
			[MarshalAs(UnmanagedType.LPStr)] string tableName,
			[MarshalAs(UnmanagedType.LPStr)] string parentID,
			[MarshalAs(UnmanagedType.LPStr)] string parentAccessToken,
			[MarshalAs(UnmanagedType.LPStr)] string childID,
			[MarshalAs(UnmanagedType.LPStr)] string gameID,
			[MarshalAs(UnmanagedType.LPStr)] string objectID,
			out IntPtr _returnArray,
			out int _returnArrayLength);

		/// <summary>
		/// The row value lengths come back as a pointer to a block of ints rather than a single
		/// int. GetRows reads that block's layout.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void DELEGATE_CloudServices_GetRows(
			[MarshalAs(UnmanagedType.LPStr)] string tableName,
			[MarshalAs(UnmanagedType.LPStr)] string parentID,
			[MarshalAs(UnmanagedType.LPStr)] string parentAccessToken,
			[MarshalAs(UnmanagedType.LPStr)] string childID,
			[MarshalAs(UnmanagedType.LPStr)] string gameID,
			out IntPtr rowIDs,
			out int _arrayLength_rowIDs,
			out IntPtr rowValues,
			out IntPtr _arrayLength_rowValues);

		/// <summary>
		/// SizeParamIndex counts from zero, so 7 refers to _arrayLength_bsonData, the eighth
		/// parameter.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void DELEGATE_CloudServices_SetRow(
			[MarshalAs(UnmanagedType.LPStr)] string tableName,
			[MarshalAs(UnmanagedType.LPStr)] string parentID,
			[MarshalAs(UnmanagedType.LPStr)] string parentAccessToken,
			[MarshalAs(UnmanagedType.LPStr)] string childID,
			[MarshalAs(UnmanagedType.LPStr)] string gameID,
			[MarshalAs(UnmanagedType.LPStr)] string objectID,
			[MarshalAs(UnmanagedType.LPArray, SizeParamIndex=7)] byte[] bsonData,
			int _arrayLength_bsonData);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void DELEGATE_CloudServices_DeleteRow(
			[MarshalAs(UnmanagedType.LPStr)] string tableName,
			[MarshalAs(UnmanagedType.LPStr)] string parentID,
			[MarshalAs(UnmanagedType.LPStr)] string parentAccessToken,
			[MarshalAs(UnmanagedType.LPStr)] string childID,
			[MarshalAs(UnmanagedType.LPStr)] string gameID,
			[MarshalAs(UnmanagedType.LPStr)] string objectID);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void DELEGATE_CloudServices_MergeInDefaultData(
			[MarshalAs(UnmanagedType.LPStr)] string tableName,
			[MarshalAs(UnmanagedType.LPStr)] string parentID,
			[MarshalAs(UnmanagedType.LPStr)] string parentAccessToken,
			[MarshalAs(UnmanagedType.LPStr)] string childID,
			[MarshalAs(UnmanagedType.LPStr)] string gameID);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void DELEGATE_CloudServices_PushTablesToServer(
			[MarshalAs(UnmanagedType.LPStr)] string parentID,
			[MarshalAs(UnmanagedType.LPStr)] string parentAccessToken);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void DELEGATE_CloudServices_UpdateTablesFromServer(
			[MarshalAs(UnmanagedType.LPStr)] string parentID,
			[MarshalAs(UnmanagedType.LPStr)] string parentAccessToken);

		/// <summary>
		/// The MergeCallback delegate is marshaled to a native function pointer for the duration of
		/// the call.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void DELEGATE_CloudServices_UpdateGameDataFromServer(
			[MarshalAs(UnmanagedType.LPStr)] string parentID,
			[MarshalAs(UnmanagedType.LPStr)] string parentAccessToken,
			[MarshalAs(UnmanagedType.LPStr)] string childID,
			[MarshalAs(UnmanagedType.LPStr)] string gameID,
			MergeCallback mergeCallback);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void DELEGATE_CloudServices_StoreBinary(
			[MarshalAs(UnmanagedType.LPStr)] string guid,
			[MarshalAs(UnmanagedType.LPArray, SizeParamIndex=2)] byte[] data,
			int _arrayLength_data);

		/// <summary>
		/// With no MarshalAs on the return value, bool uses the default four-byte native boolean.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate bool DELEGATE_CloudServices_IsBinaryDownloaded(
			[MarshalAs(UnmanagedType.LPStr)] string guid);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void DELEGATE_CloudServices_DownloadBinary(
			[MarshalAs(UnmanagedType.LPStr)] string parentID,
			[MarshalAs(UnmanagedType.LPStr)] string parentAccessToken,
			[MarshalAs(UnmanagedType.LPStr)] string guid,
			DownloadBinaryCallback completeCallback,
			int callbackData);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void DELEGATE_CloudServices_GetBinary(
			[MarshalAs(UnmanagedType.LPStr)] string guid,
			out IntPtr _returnArray,
			out int _returnArrayLength);

		/// <summary>
		/// These stay null until LoadFunctions assigns them. GetSymbol also leaves a field null
		/// when lookup fails, and any wrapper that then uses that field throws
		/// NullReferenceException.
		/// </summary>
		public static DELEGATE_CloudServices_Initialize CloudServices_Initialize;
		public static DELEGATE_CloudServices_Deinitialize CloudServices_Deinitialize;
		public static DELEGATE_CloudServices_InsertLocalDefaultData CloudServices_InsertLocalDefaultData;
		public static DELEGATE_CloudServices_GetRow CloudServices_GetRow;
		public static DELEGATE_CloudServices_GetRows CloudServices_GetRows;
		public static DELEGATE_CloudServices_SetRow CloudServices_SetRow;
		public static DELEGATE_CloudServices_DeleteRow CloudServices_DeleteRow;
		public static DELEGATE_CloudServices_MergeInDefaultData CloudServices_MergeInDefaultData;
		public static DELEGATE_CloudServices_PushTablesToServer CloudServices_PushTablesToServer;
		public static DELEGATE_CloudServices_UpdateTablesFromServer CloudServices_UpdateTablesFromServer;
		public static DELEGATE_CloudServices_UpdateGameDataFromServer CloudServices_UpdateGameDataFromServer;
		public static DELEGATE_CloudServices_StoreBinary CloudServices_StoreBinary;
		public static DELEGATE_CloudServices_IsBinaryDownloaded CloudServices_IsBinaryDownloaded;
		public static DELEGATE_CloudServices_DownloadBinary CloudServices_DownloadBinary;
		public static DELEGATE_CloudServices_GetBinary CloudServices_GetBinary;

		/// <summary>
		/// Owns the native handle. LoadFunctions sets it and UnloadFunctions releases it through
		/// Unload.
		/// </summary>
		private static NativeHelpers.DynamicLibrary DynamicLibrary;

		public override void Initialize(string serverAddress, string serverAuth)
		{
			CloudServices_Initialize(
				serverAddress,
				serverAuth);
		}

		public override void Deinitialize()
		{
			CloudServices_Deinitialize();
		}

		/// <summary>
		/// A null array throws at bsonData.Length, before anything reaches the native side.
		/// </summary>
		public override void InsertLocalDefaultData(byte[] bsonData)
		{
			CloudServices_InsertLocalDefaultData(
				bsonData,
				bsonData.Length);
		}

		/// <summary>
		/// The native side allocates the result. This method copies returnArrayLength bytes into a
		/// new managed array, then releases the native buffer with FreeCoTaskMem, so that buffer
		/// must come from an allocator that call can free. A length of 0 yields an empty array.
		/// </summary>
		public override byte[] GetRow(string tableName, string parentID, string parentAccessToken, string childID, string gameID, string objectID)
		{
			IntPtr returnArray;
			int returnArrayLength;
			CloudServices_GetRow(
				tableName,
				parentID,
				parentAccessToken,
				childID,
				gameID,
				objectID,
				out returnArray,
				out returnArrayLength);

			byte[] returnMarshalled = new byte[returnArrayLength];
			Marshal.Copy(returnArray, returnMarshalled, 0, returnArrayLength);
			Marshal.FreeCoTaskMem(returnArray);
			return returnMarshalled;
		}

		/// <summary>
		/// Converts two native outputs into managed arrays: an array of ANSI string pointers for
		/// the row IDs, and an array of byte buffers whose lengths sit in a separate int block.
		/// Every native allocation is freed once its contents are copied.
		/// </summary>
		public override void GetRows(string tableName, string parentID, string parentAccessToken, string childID, string gameID, out string[] rowIDs, out byte[][] rowValues)
		{
			IntPtr rowIDs_temp;
			int _arrayLength_rowIDs_temp;
			IntPtr rowValues_temp;
			IntPtr _arrayLength_rowValues_temp;
			CloudServices_GetRows(
				tableName,
				parentID,
				parentAccessToken,
				childID,
				gameID,
				out rowIDs_temp,
				out _arrayLength_rowIDs_temp,
				out rowValues_temp,
				out _arrayLength_rowValues_temp);
			
			// rowIDs_temp points to _arrayLength_rowIDs_temp string pointers. Each string is read
			// as ANSI and freed, and the pointer array itself is freed after the loop.
			IList<string> tempRetListStringRowIDs = new List<string>();
			IntPtr[] tempPtrArrayRowIDs = new IntPtr[_arrayLength_rowIDs_temp];
			Marshal.Copy(rowIDs_temp, tempPtrArrayRowIDs, 0, _arrayLength_rowIDs_temp);
			for(int i = 0; i < _arrayLength_rowIDs_temp; i++)
			{
				tempRetListStringRowIDs.Add(Marshal.PtrToStringAnsi(tempPtrArrayRowIDs[i]));
				Marshal.FreeCoTaskMem(tempPtrArrayRowIDs[i]);
			}
			Marshal.FreeCoTaskMem(rowIDs_temp);
			rowIDs = tempRetListStringRowIDs.ToArray();
			
			IList<byte[]> tempRetListByteArrayRowValues = new List<byte[]>();
			// The first int of the length block is one more than the row count, and one int per
			// row follows it. For example, a block of 3, 10, 20 gives a count of 2, with row 0 at
			// 10 bytes and row 1 at 20 bytes.
			int[] _arrayLength_rowValues = new int[1];
			int count = 0;
			Marshal.Copy(_arrayLength_rowValues_temp, _arrayLength_rowValues, 0, 1);
			count = _arrayLength_rowValues[0] - 1;
			int[] _arrayLength = new int[count];
			// Adding 4 bytes to the block address skips its leading int, so _arrayLength[i] lines
			// up with row i.
			Marshal.Copy((IntPtr)((Int64)_arrayLength_rowValues_temp+4), _arrayLength, 0, count);
			IntPtr[] tempPtrArrayRowValues = new IntPtr[count];
			// rowValues_temp holds count pointers, one native buffer per row. Each buffer is freed
			// right after its bytes are copied.
			Marshal.Copy(rowValues_temp, tempPtrArrayRowValues, 0, count);
			for(int i = 0; i < count; i++)
			{
				byte[] tempByteArray = new byte[_arrayLength[i]];
				Marshal.Copy(tempPtrArrayRowValues[i], tempByteArray, 0, _arrayLength[i]);
				Marshal.FreeCoTaskMem(tempPtrArrayRowValues[i]);
				tempRetListByteArrayRowValues.Add(tempByteArray);
			}
			// The outer pointer array and the length block are released only after every row
			// buffer has been freed, because the loop still reads from both.
			Marshal.FreeCoTaskMem(rowValues_temp);
			Marshal.FreeCoTaskMem(_arrayLength_rowValues_temp);
			rowValues = tempRetListByteArrayRowValues.ToArray();
		}

		/// <summary>
		/// The bsonData.Length argument supplies the count that SizeParamIndex=7 tells the
		/// marshaler to use. A null array throws before the call.
		/// </summary>
		public override void SetRow(string tableName, string parentID, string parentAccessToken, string childID, string gameID, string objectID, byte[] bsonData)
		{
			CloudServices_SetRow(
				tableName,
				parentID,
				parentAccessToken,
				childID,
				gameID,
				objectID,
				bsonData,
				bsonData.Length);
		}

		public override void DeleteRow(string tableName, string parentID, string parentAccessToken, string childID, string gameID, string objectID)
		{
			CloudServices_DeleteRow(
				tableName,
				parentID,
				parentAccessToken,
				childID,
				gameID,
				objectID);
		}

		public override void MergeInDefaultData(string tableName, string parentID, string parentAccessToken, string childID, string gameID)
		{
			CloudServices_MergeInDefaultData(
				tableName,
				parentID,
				parentAccessToken,
				childID,
				gameID);
		}

		public override void PushTablesToServer(string parentID, string parentAccessToken)
		{
			CloudServices_PushTablesToServer(
				parentID,
				parentAccessToken);
		}

		public override void UpdateTablesFromServer(string parentID, string parentAccessToken)
		{
			CloudServices_UpdateTablesFromServer(
				parentID,
				parentAccessToken);
		}

		/// <summary>
		/// This method keeps no reference to mergeCallback. If native code invokes the pointer
		/// after the call returns, the caller must keep the delegate reachable so the garbage
		/// collector does not collect it.
		/// </summary>
		public override void UpdateGameDataFromServer(string parentID, string parentAccessToken, string childID, string gameID, MergeCallback mergeCallback)
		{
			CloudServices_UpdateGameDataFromServer(
				parentID,
				parentAccessToken,
				childID,
				gameID,
				mergeCallback);
		}

		public override void StoreBinary(string guid, byte[] data)
		{
			CloudServices_StoreBinary(
				guid,
				data,
				data.Length);
		}

		public override bool IsBinaryDownloaded(string guid)
		{
			bool returnMarshalled = CloudServices_IsBinaryDownloaded(
				guid);

			return returnMarshalled;
		}

		/// <summary>
		/// The same reachability rule as for UpdateGameDataFromServer applies to completeCallback.
		/// callbackData is passed through unchanged beside it.
		/// </summary>
		public override void DownloadBinary(string parentID, string parentAccessToken, string guid, DownloadBinaryCallback completeCallback, int callbackData)
		{
			CloudServices_DownloadBinary(
				parentID,
				parentAccessToken,
				guid,
				completeCallback,
				callbackData);
		}

		/// <summary>
		/// Uses the same copy-then-FreeCoTaskMem sequence as GetRow, so the buffer ownership rule
		/// there holds here too.
		/// </summary>
		public override byte[] GetBinary(string guid)
		{
			IntPtr returnArray;
			int returnArrayLength;
			CloudServices_GetBinary(
				guid,
				out returnArray,
				out returnArrayLength);

			byte[] returnMarshalled = new byte[returnArrayLength];
			Marshal.Copy(returnArray, returnMarshalled, 0, returnArrayLength);
			Marshal.FreeCoTaskMem(returnArray);

			return returnMarshalled;
		}

		/// <summary>
		/// In the editor, Application.dataPath is the project's Assets folder, so the library is
		/// loaded from a Bundles folder beside it. The .dll ending sends DynamicLibrary down its
		/// LoadLibrary branch. A missing library or symbol does not throw here; it only leaves the
		/// affected fields null.
		/// </summary>
		public override void LoadFunctions()
		{
			DynamicLibrary = new NativeHelpers.DynamicLibrary(
				UnityEngine.Application.dataPath + "/../Bundles/CloudServicesClient.dll");
			CloudServices_Initialize = DynamicLibrary.GetSymbol<DELEGATE_CloudServices_Initialize>("CloudServices_Initialize");
			CloudServices_Deinitialize = DynamicLibrary.GetSymbol<DELEGATE_CloudServices_Deinitialize>("CloudServices_Deinitialize");
			CloudServices_InsertLocalDefaultData = DynamicLibrary.GetSymbol<DELEGATE_CloudServices_InsertLocalDefaultData>("CloudServices_InsertLocalDefaultData");
			CloudServices_GetRow = DynamicLibrary.GetSymbol<DELEGATE_CloudServices_GetRow>("CloudServices_GetRow");
			CloudServices_GetRows = DynamicLibrary.GetSymbol<DELEGATE_CloudServices_GetRows>("CloudServices_GetRows");
			CloudServices_SetRow = DynamicLibrary.GetSymbol<DELEGATE_CloudServices_SetRow>("CloudServices_SetRow");
			CloudServices_DeleteRow = DynamicLibrary.GetSymbol<DELEGATE_CloudServices_DeleteRow>("CloudServices_DeleteRow");
			CloudServices_MergeInDefaultData = DynamicLibrary.GetSymbol<DELEGATE_CloudServices_MergeInDefaultData>("CloudServices_MergeInDefaultData");
			CloudServices_PushTablesToServer = DynamicLibrary.GetSymbol<DELEGATE_CloudServices_PushTablesToServer>("CloudServices_PushTablesToServer");
			CloudServices_UpdateTablesFromServer = DynamicLibrary.GetSymbol<DELEGATE_CloudServices_UpdateTablesFromServer>("CloudServices_UpdateTablesFromServer");
			CloudServices_UpdateGameDataFromServer = DynamicLibrary.GetSymbol<DELEGATE_CloudServices_UpdateGameDataFromServer>("CloudServices_UpdateGameDataFromServer");
			CloudServices_StoreBinary = DynamicLibrary.GetSymbol<DELEGATE_CloudServices_StoreBinary>("CloudServices_StoreBinary");
			CloudServices_IsBinaryDownloaded = DynamicLibrary.GetSymbol<DELEGATE_CloudServices_IsBinaryDownloaded>("CloudServices_IsBinaryDownloaded");
			CloudServices_DownloadBinary = DynamicLibrary.GetSymbol<DELEGATE_CloudServices_DownloadBinary>("CloudServices_DownloadBinary");
			CloudServices_GetBinary = DynamicLibrary.GetSymbol<DELEGATE_CloudServices_GetBinary>("CloudServices_GetBinary");
		}

		/// <summary>
		/// The delegate fields are not cleared and still hold pointers into the released library.
		/// No wrapper may be called after this until LoadFunctions runs again.
		/// </summary>
		public override void UnloadFunctions()
		{
			DynamicLibrary.Unload();
		}
	}
}
