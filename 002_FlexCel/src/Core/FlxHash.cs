using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Combines the hash codes of the fields of a value, for GetHashCode.
	/// </summary>
	internal static class FlxHash
	{
		/// <summary>
		/// A hash code of all the values, in order: the same values give the same code, and swapping two of
		/// them usually changes it. Null values count as 0.
		/// </summary>
		public static int HashCodes(params object[] values)
		{
			unchecked
			{
				int Result = 17;
				for (int i = 0; i < values.Length; i++)
				{
					Result = Result * 31 + (values[i] == null ? 0 : values[i].GetHashCode());
				}
				return Result;
			}
		}
	}
}
