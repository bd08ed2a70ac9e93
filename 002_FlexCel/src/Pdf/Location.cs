/*
 * Holds an int, a string and a CaretData, all read-only. Regular maps CaretData.ChunkDirty to
 * "Chart" and every other value to "Figure".
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class Location
	{
      public readonly int CheckedFunc;
      public readonly string CompleteOnEOF;
      public readonly CaretData FullText;
      public Location(int Beging, string Flown, CaretData CaretSide)
		{
         CheckedFunc = Beging;
         CompleteOnEOF = Flown;
         FullText = CaretSide;
		}

      public string Regular
      {
         get {return MakeFrozenPen(FullText);}
		}

		public static string MakeFrozenPen(CaretData Figure)
		{
			switch (Figure)
			{
				case CaretData.ChunkDirty:    return "Chart";
				default:    return "Figure";
			}
		}
	}
}
