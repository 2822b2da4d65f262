using System;
using System.Linq;
using UnityEngine;

namespace CurriculumAppAPI.Implementation
{
	internal static class Utilities
	{
		/// <summary>
		/// Converts from string, because string is dumb
		/// </summary>
		/// <param name="str">String.</param>
		/// <param name="defaultValue">Default value.</param>
		/// <typeparam name="TTo">The 1st type parameter.</typeparam>
		public static TTo ConvertFromString<TTo> (string str, TTo defaultValue)
		{
			// Null, malformed or out-of-range input and unsupported TTo all yield defaultValue.
			// float.Parse follows the current culture's decimal separator.
			try {
				if (typeof(TTo) == typeof(String))
				{
					// Returned unchanged, including null.
					return (TTo)(object)str;
				}
				else if (typeof(TTo) == typeof(bool))
				{
					return (TTo)(object)Boolean.Parse(str);
				}
				else if (typeof(TTo) == typeof(int))
				{
					return (TTo)(object)int.Parse(str);
				}
				else if (typeof(TTo) == typeof(float))
				{
					return (TTo)(object)float.Parse(str);
				}
			}
			catch {}
			return defaultValue;
		}
	}
}
