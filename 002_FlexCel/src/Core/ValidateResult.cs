/*
 * Returns the runtime's cached empty array for element type T.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal static class ValidateResult
	{
		public static T[] GetStringIndex<T>() {
			return Array.Empty<T>();
		}
	}
}
