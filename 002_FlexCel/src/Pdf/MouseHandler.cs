/*
 * Measures and writes a font limited to the standard PDF base fonts, with no embedded font data.
 * The constructor picks one of four font families from the font name and loads that family's glyph
 * widths; when DefinesJson is set it also loads kerning pairs. The family index then selects a row
 * from each static metric table. ProcessPost and SplitValues measure text from those widths,
 * Homogenize passes characters this font rejects along the fallback chain, and HttpsRequest writes
 * a Type1 font dictionary that names the family plus a style suffix.
 */
using System;
using System.Runtime;
using FlexCel.Core;
using System.Drawing.Imaging;
using FlexCel.Pdf;

namespace FlexCel.Pdf
{
	/// <summary>
	/// This encoder supports the 14 PDF standard fonts, with its WinANSI encoding.
	/// </summary>
	internal class MouseHandler: DialogTrace
	{
		/// <summary>
		/// Each metric table is indexed by (int)fontIndex, so every table holds four entries.
		/// </summary>
		static private readonly int[] afmCapHeights = new int[]{683, 718, 693, 629};
		static private readonly int[] afmXHeights = new int[]{217, 207, 216, 157};

		static private readonly int[] descents = new int[]{-100, -100, -100, -100};
		static private readonly int[] stemvs = new int[]{50, 50, 50, 50};
		static private readonly int[] leadings = new int[]{150, 150, 150, 150};

		/// <summary>
		/// Family chosen in the constructor; it selects the width and kerning tables and the row
		/// used from every metric table.
		/// </summary>
		private readonly CallbackPair fontIndex;
		private readonly int[] charWidths;
		/// <summary>
		/// Kerning amounts keyed by a character pair id; this is only loaded when DefinesJson is
		/// set.
		/// </summary>
		[Borrower]
		private readonly LeafCobol0 adjustments;

		public MouseHandler(TUIFont iFont, int symbolOffset, bool considerNotDef, BehaviorGraph considerNotDefAsUnicode): base(iFont, symbolOffset, considerNotDef, considerNotDefAsUnicode)
		{
			// Spaces are removed and the name is upper-cased and wrapped in semicolons, so "Times
			// New Roman" is looked up as ";TIMESNEWROMAN;" and a short name cannot match inside a
			// longer entry. Symbol fonts are tested first, then serif, then fixed, and any other
			// name falls back to the Helvetica family.
			string fName = ";" + iFont.Name.Replace(" ", String.Empty).ToUpperInvariant() + ";";
			if  (TPdfTokens.GetString(TPdfToken.StSymbolFonts).IndexOf(fName, StringComparison.Ordinal) >= 0)
			{
				NewSaltLength = TPdfTokens.GetString(TPdfToken.PsSymbol);
				fontIndex = CallbackPair.ErrorPages;
			}
			else if (TPdfTokens.GetString(TPdfToken.StSerifFonts).IndexOf(fName, StringComparison.Ordinal) >= 0)
			{
				NewSaltLength = TPdfTokens.GetString(TPdfToken.PsTimes);
				fontIndex = CallbackPair.NumLoBounds;
			}
			else if (TPdfTokens.GetString(TPdfToken.StFixedFonts).IndexOf(fName, StringComparison.Ordinal) >= 0)
			{
				NewSaltLength = TPdfTokens.GetString(TPdfToken.PsCourier);
				fontIndex = CallbackPair.EmptyRuleSet;
			}
			else
			{
				NewSaltLength = TPdfTokens.GetString(TPdfToken.PsHelvetica);
				fontIndex = CallbackPair.FirstPage;
			}

			// Widths depend on both the family and the style.
			charWidths = DockPosition.CompileFormat(fontIndex, SharedKeyLite);
			if (DefinesJson)
			{
				adjustments = DockPosition.OnToggle(fontIndex, SharedKeyLite);
			}
		}

		private string PdfFontStyle
		{
			get
			{
				// The comparison skips the leading slash. Times styles end in a Roman, Italic,
				// Bold or BoldItalic token, while the other families add Oblique variants and
				// nothing at all for a regular face.
				string name = "/" + NewSaltLength;
				if (String.Compare(name, 1, TPdfTokens.GetString(TPdfToken.PsTimes), 0, name.Length, StringComparison.Ordinal) == 0)
				{
					if ((SharedKeyLite & TUIFontStyle.Italic) != 0)
						if  ((SharedKeyLite & TUIFontStyle.Bold) != 0)
							name += TPdfTokens.GetString(TPdfToken.PsBoldItalic);
						else
							name += TPdfTokens.GetString(TPdfToken.PsItalic);
     
					else if  ((SharedKeyLite & TUIFontStyle.Bold) != 0)
						name += TPdfTokens.GetString(TPdfToken.PsBold);
					else
						name += TPdfTokens.GetString(TPdfToken.PsRoman);
				}
				else
				{
					if ((SharedKeyLite & TUIFontStyle.Italic) != 0)
						if  ((SharedKeyLite & TUIFontStyle.Bold) != 0)
							name += TPdfTokens.GetString(TPdfToken.PsBoldOblique);
						else
							name += TPdfTokens.GetString(TPdfToken.PsOblique);
     
					else if  ((SharedKeyLite & TUIFontStyle.Bold) != 0)
						name += TPdfTokens.GetString(TPdfToken.PsBold);
				}
				return name;
			}
		}
 
		static private string GetEncodingName()
		{
			return TPdfTokens.GetString(TPdfToken.WinAnsiEncodingName);
		}

		protected override TUIFontStyle BindByName
		{
			get
			{
				return TUIFontStyle.Regular;
			}		
		}

		/// <summary>
		/// When per-character state is requested, the text is cut into runs wherever adjustments
		/// holds a kern for a pair of neighbours; each run carries the summed widths of its
		/// characters and the kern that follows it. With three characters where only the first pair
		/// kerns, i=1 emits the first character alone with that kern and i=2 emits nothing, so the
		/// last run holds the second and third widths with kern 0.
		/// </summary>
		internal override BigInt ProcessPost(OperationBase flags, int start, int length, bool returnStateForEachChar)
		{
			if ((returnStateForEachChar) && length > 0)
			{
				BigInt result = new BigInt();
				double origSum = 0;
				int currPos = 0;
				for (int i = 1; i < length; i++)
				{
					origSum += PutUserData.MakeRegion(flags.Reflection[start + i - 1], charWidths);
					uint pid = PutUserData.TestUsername(flags.Reflection[start + i - 1], flags.Reflection[start + i]);
					int kern;
					if (adjustments.TryGetValue(pid, out kern))
					{
						result.FlashKey.Add(new AsExpression(ProcessorMatch.LoggedCatch(ETagTuple.GetFilenameFor(flags.Reflection, start + currPos, i - currPos)), 0, 0, origSum, kern, 0, 0));
						currPos = i;
						origSum = 0;
					}
				}
				// The last character has no following pair, so its width is added here and the
				// final run closes with no kern.
				origSum += PutUserData.MakeRegion(flags.Reflection[start + length - 1], charWidths);
				result.FlashKey.Add(new AsExpression(ProcessorMatch.LoggedCatch(ETagTuple.GetFilenameFor(flags.Reflection, start + currPos, length - currPos)), 0, 0, origSum, 0, 0, 0));

				return result;
			}
			// Otherwise a single run holds the whole span, measured by SplitValues.
			return new BigInt(ProcessorMatch.LoggedCatch(ETagTuple.GetFilenameFor(flags.Reflection, start, length)), SplitValues(flags, returnStateForEachChar, start, length));
		}

		public override DialogTrace Homogenize(int character, int fallbackIndex)
		{
			// When ETagTuple.BoolComplex accepts the character, this font is used. Otherwise the
			// fallback at fallbackIndex is asked and continues from the next index, so null means
			// no font in the chain took the character.
			if (ETagTuple.BoolComplex(character))
			{
				return this;
			}

			DialogTrace fallback = PutBlockList(fallbackIndex);
			if (fallback != null)
			{
				return fallback.Homogenize(character, fallbackIndex + 1);
			}
			return null;
		}
	 
		public override double SplitValues(OperationBase page, bool approximate, int start, int length)
		{
			byte[] s = ETagTuple.GetFilenameFor(page.Reflection, start, length);
			// Bytes are widened to ints for EndOperation; the diff array stays all false, and 1000
			// is the scale passed along with the widths.
			int[] scaledValue = new int[s.Length];
			bool[] diff = new bool[s.Length];
			for (int i = 0; i < s.Length; i++)
			{
				scaledValue[i] = s[i];
			}

			return PutUserData.EndOperation(scaledValue, approximate, charWidths, adjustments, 1000d, diff);
		}

		/// <summary>
		/// Each metric is the entry for the chosen family; the leading, descent and stem width
		/// tables hold the same value for every family.
		/// </summary>
		public override double OpenText()
		{
			return leadings[(int)fontIndex];
		}

		public override double GetPercentile()
		{
			return afmCapHeights[(int)fontIndex];
		}

		public override double Reverse()
		{
			return afmXHeights[(int)fontIndex];
		}

		public override double AddDashes()
		{
			return descents[(int)fontIndex];
		}

		public override double UpdateContent()
		{
			return stemvs[(int)fontIndex];
		}

		/// <summary>
		/// Both of these values are fixed at zero for these fonts.
		/// </summary>
		public override double Containing()
		{
			return 0;
		}

		public override double VerifyName()
		{
			return 0;
		}

		public override void HttpsRequest(CronTrigger page, DropModel writer)
		{
			// Opens the object with MyRuntime as its id, writes the dictionary entries between
			// LoadResource and GetLogger, then closes the object with GetMvid.
			FakeProducer.MaxLinesTest(writer, page, MyRuntime);
			Topics.LoadResource(page);
			Topics.GetNamedValue(page, TPdfToken.TypeName, TPdfToken.FontName);
			Topics.GetNamedValue(page, TPdfToken.SubtypeName, TPdfToken.Type1Name);
			Topics.LoadDefault(page, TPdfToken.BaseFontName, PdfFontStyle);
			Topics.LoadDefault(page, TPdfToken.EncodingName, GetEncodingName());
			Topics.GetLogger(page);
			FakeProducer.GetMvid(page);
		}
	}
}
