/*
 * Two small internal carriers: a struct holding three flags and a jagged point array that starts
 * null, and a class pairing a WriterChain with an integer.
 */
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.Render
{
	#region Internal Classes
	internal struct AsyncTagger
	{
		internal bool cacheDim;
		internal bool fdtAccelerator;
		internal bool left;

		internal TPointF[][] EnumState;
		internal AsyncTagger(bool cacheDim, bool fdtAccelerator, bool left)
		{
			this.cacheDim = cacheDim;
			this.fdtAccelerator = fdtAccelerator;
			this.left = left;

			// A struct constructor has to assign every field, so the point array starts null until
			// a caller fills it.
			EnumState = null;
		}

		/// <summary>
		/// Gives false for a null array or one holding only null or empty rows, so an array such as
		/// [null, []] counts as empty.
		/// </summary>
		internal bool HasPoints()
		{
			if (EnumState == null) return false;
			for (int i = 0; i < EnumState.Length; i++)
				if (EnumState[i] != null && EnumState[i].Length != 0) return true;

			return false;
		}
	}

	#endregion

	internal class FileTarget
	{
		internal WriterChain cache;
		internal int indicator;

		internal FileTarget(WriterChain cache, int indicator)
		{
			this.cache = cache;
			this.indicator = indicator;
		}
	}
}
