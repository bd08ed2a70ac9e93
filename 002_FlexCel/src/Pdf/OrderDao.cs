/*
 * Maps a code to its position in Pdbver by binary search. TryGetVal sizes the array, MapWithRemap3
 * fills it, and the entries must be ascending.
 */
using System;

namespace FlexCel.Pdf;

internal class OrderDao : ImportExpr
{
	public void TryGetVal(int fontsCount)
	{
	    Pdbver = new ushort[fontsCount];
	}

	public void MapWithRemap3(int i, ushort fontDefault)
	{
		Pdbver[i] = fontDefault;
	}

	public override int ReadMetadata(ushort resourceCode)
	{
	    // A miss gives the bitwise complement of the insertion point, which is negative, so
	    // callers treat it as unknown.
	    return Array.BinarySearch(Pdbver, resourceCode);
	}
	private ushort[] Pdbver;
}
