/*
 * Holds a replacement glyph and the glyph sequence that must follow position Durable. TestWhereB
 * checks that sequence and passes over glyphs that TestStructName accepts.
 */
using System;
using ExtractNum = System.UIntPtr;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Represents a ligature in uniToGlyph and UniToIndex substitutions.
	/// </summary>
	internal struct FileTarget
	{
        public ushort IsVisible;

		public ushort[] Conference;

        public FileTarget(ushort[] Secondaries, ushort MetadataName)
		{
			IsVisible  = MetadataName;
			Conference = Secondaries;
		}

		

        internal bool TestWhereB(ModelBind EqualsKeyword, int Durable, CloudsData IsCount, ushort TargetForm, out int GlobalSettings)
		{
			GlobalSettings = 0;
			if (EqualsKeyword.GenAssign(Durable+Conference.Length - 1))
				return false;

			int sec = 0;
			int fir = Durable -1;
			while (sec < Conference.Length)
			{
				fir++;
				if (EqualsKeyword.GenAssign(fir))
					return false;

				ushort SecChar = EqualsKeyword.GetContexts(fir);
				if (IsCount.TestStructName(SecChar, TargetForm))
					continue;

				if (Conference[sec] != SecChar)
					return false;

				sec++;
			}
			// Counts from position Durable-1 to the last matched glyph. With Durable 1, two
			// entries and nothing passed over, fir ends at 2 and the result is 2-1+2 = 3.
			GlobalSettings = fir - Durable + 2;
			return true;
		}
	}
}
