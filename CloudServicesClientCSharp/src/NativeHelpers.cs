/*
 * Loads a native library at runtime and turns its exported functions into managed delegates. It
 * uses the kernel32 LoadLibrary, GetProcAddress and FreeLibrary calls for file names ending in
 * .dll, and dlopen, dlsym and dlclose otherwise. DynamicLibrary records which loader opened its
 * handle so that GetSymbol and Unload call the matching lookup and release functions.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace CloudServicesClientCSharp
{
	public class NativeHelpers
	{
		[DllImport("kernel32.dll", SetLastError=true, CharSet = CharSet.Ansi)]
		static extern IntPtr LoadLibrary([MarshalAs(UnmanagedType.LPStr)]string filename);

		[DllImport("kernel32.dll", SetLastError=true, CharSet = CharSet.Ansi)]
		static extern IntPtr GetProcAddress(IntPtr handle, [MarshalAs(UnmanagedType.LPStr)]string symbol);

		[DllImport("kernel32.dll", SetLastError=true)]
		static extern bool FreeLibrary(IntPtr handle);

		/// <summary>
		/// "__Internal" makes these dl functions resolve against the running process rather than a
		/// named library file.
		/// </summary>
		[DllImport("__Internal")]
		private static extern IntPtr dlopen(String filename, Int32 flags);

		[DllImport("__Internal")]
		private static extern IntPtr dlsym(IntPtr handle, String symbol);

		[DllImport("__Internal")]
		private static extern IntPtr dlerror();

		[DllImport("__Internal")]
		private static extern Int32 dlclose(IntPtr handle);

		public class DynamicLibrary
		{
			IntPtr _handle;
			LibraryType _libraryType;

			private enum LibraryType
			{
				OSX,
				Windows
			}

			/// <summary>
			/// The loader is chosen only by a case-sensitive check for the .dll ending. A failed
			/// load leaves the handle zero, after which GetSymbol returns null and Unload does
			/// nothing.
			/// </summary>
			public DynamicLibrary(string filename)
			{
				if(filename.EndsWith(".dll"))
				{
					_libraryType = LibraryType.Windows;
					_handle = LoadLibrary(filename);
					if (Debug.isDebugBuild) { Debug.Log("Windows DLL handle = " + _handle); }
				}
				else
				{
					_libraryType = LibraryType.OSX;
					_handle = NativeHelpers.dlopen(filename, 2);
					if (Debug.isDebugBuild) { Debug.Log("OSX DLL " + filename + " handle = " + _handle); }
				}
			}

			/// <summary>
			/// Returns null rather than throwing when the handle is zero or the symbol is not
			/// found. The cast goes through object because a Delegate cannot be converted directly
			/// to a type parameter constrained only to class.
			/// </summary>
			public TDelegate GetSymbol<TDelegate>(string symbol) where TDelegate : class
			{
				if (_handle != IntPtr.Zero)
				{
					IntPtr symbolPtr;
					if(_libraryType == LibraryType.Windows)
					{
						symbolPtr = NativeHelpers.GetProcAddress(_handle, symbol);
					}
					else
					{
						symbolPtr = NativeHelpers.dlsym(_handle, symbol);
					}
					if (Debug.isDebugBuild) { Debug.Log("Address of symbol " + symbol + " = " + symbolPtr); }

					// dlerror is consulted only on the dlopen branch, and any message is only
					// logged in debug builds. Whether a delegate is returned still depends solely
					// on symbolPtr.
					var error = _libraryType == LibraryType.OSX ? NativeHelpers.dlerror() : IntPtr.Zero;
					if (error != IntPtr.Zero)
					{
						if (Debug.isDebugBuild) { Debug.Log("Error for getting Symbol " + symbol + " is: " + Marshal.PtrToStringAnsi(error)); }
					}
					if (symbolPtr != IntPtr.Zero)
					{
						return (TDelegate)(object)Marshal.GetDelegateForFunctionPointer(symbolPtr, typeof(TDelegate));
					}
				}

				return null;
			}

			public void Unload()
			{
				if (_handle != IntPtr.Zero)
				{
					if(_libraryType == LibraryType.Windows)
					{
						NativeHelpers.FreeLibrary(_handle);
					}
					else
					{
						NativeHelpers.dlclose(_handle);
					}
					// Zeroing the handle makes repeated Unload calls no-ops, and any later
					// GetSymbol call returns null.
					_handle = IntPtr.Zero;
				}
			}
		}
	}
}
