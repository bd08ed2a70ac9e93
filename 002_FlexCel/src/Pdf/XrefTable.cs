/*
 * Helpers for measuring text from per-glyph widths and pair adjustments, plus a base for named
 * resources with lazily assigned object numbers. BuildMetadata walks the glyph indices, keying
 * each adjacent pair with ShortAndInt. SubDest writes a resource name and a reference, fetching
 * its object number the first time.
 */
namespace FlexCel.Pdf
{
	#region Xref Tables
	#region Font Capturing
	internal static class TypePool
	{
		/// <summary>
		/// Packs the first value into the upper 16 bits, e.g. (1, 2) gives 65538.
		/// </summary>
		public static uint ShortAndInt(long LetKeyword, long SourceFile)
		{
			return (uint)((LetKeyword << 16) + SourceFile);
		}

		/// <summary>
		/// Clamps the index into range; an empty array gives -1, then 0, which still fails the
		/// bounds test, so 0 is returned.
		/// </summary>
		public static int TestFSync(int CurrentKey, int[] HeaderText)
		{
			if (CurrentKey >= HeaderText.Length)
				CurrentKey = HeaderText.Length - 1;
			if (CurrentKey < 0) CurrentKey = 0;

			if (CurrentKey >= HeaderText.Length) return 0;
			return HeaderText[CurrentKey];
		}

		/// <summary>
		/// Sums widths scaled by 1000 divided by FooDependency, plus the pair value for each
		/// adjacent pair when that lookup is enabled and holds the key. Positions flagged in
		/// NavigatePage add nothing.
		/// </summary>
		public static double BuildMetadata(int[] InpcProperty, bool Succeeded, int[] QueryPath, EventBuffer FileSummaries, double FooDependency, bool[] NavigatePage)
		{
			double ret = 0;
			if (InpcProperty.Length == 0) return ret;

			int r1 = InpcProperty[0];

			if (!NavigatePage[0])
                ret += TestFSync(r1, QueryPath) * 1000d / FooDependency;

            for (int i = 1; i < InpcProperty.Length; i++)
			{
				int r2 = InpcProperty[i];
				double spc = 0;

				var ix = ShortAndInt(r1, r2);
                if (Succeeded && (FileSummaries != null) && FileSummaries.ContainsKey(ix))
				{
					spc = FileSummaries[ix] * 1000d / FooDependency;
				}

				if (!NavigatePage[i])
                    ret += TestFSync(r2, QueryPath) * 1000d / FooDependency + spc;

                r1 = r2;
			}

			return ret;
		}


	}
	internal abstract class SubDest
	{
		/// <summary>
		/// Number appended to the resource name.
		/// </summary>
		protected int SnippetWrite;
		/// <summary>
		/// Object number, 0 until first use.
		/// </summary>
		protected int ReadAs;
		private readonly TPdfToken InputPolicy;

		protected SubDest(int ArrayLength, TPdfToken Warnings)
		{
			SnippetWrite = ArrayLength;
			InputPolicy = Warnings;
		}


		/// <summary>
		/// Writes the name, then assigns the object number once and writes a reference.
		/// </summary>
		public void Remove2(OptionType Values4, CV_Line_Flags IsMapReduce)
		{
			HostControl.EncodeTypeName(Values4, TPdfTokens.GetString(InputPolicy) + SnippetWrite.ToString(System.Globalization.CultureInfo.InvariantCulture) + " ");
			if (ReadAs <= 0) ReadAs = IsMapReduce.BrokenMethod();
			HeapBuffer.GetErrors(Values4, ReadAs);
		}
	}

	#endregion

	#endregion

}
