/*
 * Holds a first int and an optional array of further ints. DataSource counts all the values, and
 * ConvertCatch(0) returns the first int while ConvertCatch(k) returns Field2[k − 1].
 */
using FlexCel.Pdf;

#pragma warning disable 1591 

namespace FlexCel.Pdf
{
	#region PressErrBindTyp
	internal struct Sprite
	{
		
		public readonly int PasswordKey;
		public readonly int[] Field2;

		public Sprite(int TextMarkers)
		{
			PasswordKey = TextMarkers;
			Field2 = null;
		}

		public Sprite(int Location, int[] Ordinal)
		{
			PasswordKey = Location;
			Field2 = Ordinal;
		}

		public int DataSource { get { if (Field2 == null) return 1; return 1 + Field2.Length; } }

		internal int ConvertCatch(int SomeBool)
		{
			if (SomeBool == 0) return PasswordKey;
			return Field2[SomeBool - 1];
		}
	}
	#endregion
}
#pragma warning restore 1591 
