/*
 * Collects, for each cell key from PixelateEffect.Equals2, the backgrounds added to it in
 * insertion order. CreationImpl copies the lists covering a block of cells into a two-dimensional
 * array.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	/// <summary>
	/// Maps the coordinates of a cell to an array of backgrounds affecting it.
	/// </summary>
	internal class FubuFile : Dictionary<long, GoogleGraph[]>
	{
		public void ReadToken(int UploadDate, int LookAhead, GoogleGraph FlushTimeout)
		{
			// Each append copies into a new array one element longer, so arrays already handed out
			// by CreationImpl are never modified.
			long pos = PixelateEffect.Equals2(UploadDate, LookAhead);

			GoogleGraph[] bgl;
			if (TryGetValue(pos, out bgl))
			{
				GoogleGraph[] More = new GoogleGraph[bgl.Length + 1];
				Array.Copy(bgl, 0, More, 0, bgl.Length);
				More[bgl.Length] = FlushTimeout;
				bgl = More;
			}
			else
			{
				bgl = new GoogleGraph[1];
				bgl[0] = FlushTimeout;
			}
			this[pos] = bgl;
		}

		/// <summary>
		/// Example: origin (10, 3) with sizes 2 and 3 probes (10..11, 3..5) and stores the results
		/// at [0..1, 0..2]. Cells without backgrounds stay null, and the result is false with a
		/// null array when nothing is found or a size is zero.
		/// </summary>
		public bool CreationImpl(int AddedItems, int Gender, int SomeOtherParam, int BaseCodec, out GoogleGraph[,][] TextLength)
		{
			TextLength = null;
			for (int u = 0; u < SomeOtherParam; u++)
			{
				for (int v = 0; v < BaseCodec; v++)
				{
					GoogleGraph[] gr;
					if (TryGetValue(PixelateEffect.Equals2(AddedItems + u, Gender + v), out gr))
					{
						if (TextLength == null) TextLength = new GoogleGraph[SomeOtherParam, BaseCodec][];
						TextLength[u, v] = gr;
					}
				}
			}
			return (TextLength != null);
		}
	}
}
