/*
 * Holds two inclusive ranges of indices, each given by a first and a last value, and counts how
 * many of each fall before a given total once the last value is clamped to the total minus one.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class UrlPolicy
    {
       
		internal int IsDisposed;
		internal int ItemProperty;

		internal int DocKey;
		internal int AdalCachePaths;

		internal UrlPolicy(int XapFile, int PropertyA, int PrimaryKey, int LifetimeEvent)
		{
			 IsDisposed = XapFile;
			 ItemProperty = PropertyA;
             DocKey = PrimaryKey;
             AdalCachePaths = LifetimeEvent;
		}
		
		/// <summary>
		/// Clamps the last value of the first range to the final valid index.
		/// </summary>
		internal int ReadBytes(int JobTitle)
		{
			return Math.Min(ItemProperty, JobTitle - 1);
		}

		internal int ParseAstType(int ToolTip)
		{
			return Math.Min(AdalCachePaths, ToolTip - 1);
		}

        /// <summary>
        /// Example: first 2, last 10, total 6 gives min(10, 5) = 5, so 5 - 2 + 1 = 4; a range
        /// starting past the clamp gives 0.
        /// </summary>
        internal int OnInlineNone(int ErrorImagePath)
		{
			int Col2 = ReadBytes(ErrorImagePath);
			if (Col2 >= IsDisposed)
			{
				return Col2 - IsDisposed + 1;
			}

			return 0;
		}

        internal int TestNotEqual(int WriteLineImpl)
        {
            int Row2 = ParseAstType(WriteLineImpl);
            if (Row2 >= DocKey)
            {
                return Row2 - DocKey + 1;
            }

            return 0;
        }

    }
}
