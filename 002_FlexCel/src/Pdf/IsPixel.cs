/*
 * BsonDefaults holds an inclusive ushort range, XmlFileName to TheDescription, plus a StartCol
 * value. IsPixel orders such ranges so a binary search can find the one containing a code.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
	internal struct BsonDefaults
	{
		public ushort XmlFileName;
		public ushort TheDescription;
		public ushort StartCol;

		public BsonDefaults(ushort EntityType, ushort NumberOne, ushort PropertyKeys)
		{
			XmlFileName = EntityType;
			TheDescription = NumberOne;
			StartCol = PropertyKeys;
		}
	}

	internal class IsPixel: IComparer<BsonDefaults>
	{
		public static IsPixel ChildBody = new IsPixel();
		/// <summary>
		/// Overlapping ranges compare equal. For example, probe 5..5 against 3..8 returns 0, and
		/// against 9..12 returns -1.
		/// </summary>
		public int Compare(BsonDefaults HmacLength, BsonDefaults NLogDir)
		{
			if (HmacLength.TheDescription < NLogDir.XmlFileName )
				return -1;
			if (NLogDir.TheDescription < HmacLength.XmlFileName)
				return 1;
			return 0;
		}
	}
}
