/*
 * Stands in for a requested font with one of the PDF standard fonts, referenced only by base font
 * name. The constructor maps the name to a family and loads that family's widths and, with kerning
 * on, its kerning data; measuring uses those tables, and fixed arrays supply ascent, descent,
 * underline and line gap values. It records no used characters and reserves no descriptor, so
 * CanCutOrCopy writes only a short Type1 dictionary.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	#region SMHasher

	internal class SMHasher : PosMap
	{
		#region Variables

		//14 Standard Fonts
		private AFunction StandardFont;
		private int[] Widths;
		private VdirInput Kerning;

		/// <summary>
		/// Indexed by the integer value of StandardFont, so each array needs an entry for every
		/// AFunction value the constructor assigns. Only Ascents and Descents differ between the
		/// four entries.
		/// </summary>
		private readonly static int[] Ascents = new int[] { 683, 718, 693, 629 };
		private readonly static int[] Descents = new int[] { 217, 207, 216, 157 };
		private readonly static int[] UnderlinePositions = new int[] { -100, -100, -100, -100 };
		private readonly static int[] UnderlineThicknesses = new int[] { 50, 50, 50, 50 };
		private readonly static int[] LineGaps = new int[] { 150, 150, 150, 150 };
		#endregion
		
		#region Constructors
		public SMHasher(TUIFont font, int fontIndex, bool useKerning, MvxContentType fallbackFonts)
			: base(font, fontIndex, useKerning, fallbackFonts)
		{
		
			// Wrapping the spaceless upper-case name in semicolons means a match has to be bounded
			// by semicolons on both sides; e.g. "Courier New" becomes ";COURIERNEW;". Symbol is
			// checked before serif and fixed, and anything unmatched maps to Helvetica.
			string test = ";" + font.Name.Replace(" ", string.Empty).ToUpperInvariant() + ";"; //do not localize

			if (IsExpression.EmitArrayNew(TPdfToken.StSymbolFonts).IndexOf(test, StringComparison.Ordinal) >= 0)
			{
				FontName = IsExpression.EmitArrayNew(TPdfToken.PsSymbol);
				StandardFont = AFunction.JumpList;
			}
			else 
			{
				if (IsExpression.EmitArrayNew(TPdfToken.StSerifFonts).IndexOf(test, StringComparison.Ordinal) >= 0)
				{
					FontName = IsExpression.EmitArrayNew(TPdfToken.PsTimes);
					StandardFont = AFunction.TaggerFactory;
				}
				else
				{
					if (IsExpression.EmitArrayNew(TPdfToken.StFixedFonts).IndexOf(test, StringComparison.Ordinal) >= 0)
					{
						FontName = IsExpression.EmitArrayNew(TPdfToken.PsCourier);
						StandardFont = AFunction.REMOVE;
					}
					else
					{
						FontName = IsExpression.EmitArrayNew(TPdfToken.PsHelvetica);
						StandardFont = AFunction.Resolving;
					}
				}
			}

			// Kerning stays null when UseKerning is false and is passed as null to the measuring
			// calls.
			Widths = MvxException.OnConnection(StandardFont, FontStyle);
			if (UseKerning)
			{
				Kerning = MvxException.GetChunkFor(StandardFont, FontStyle);
			}
		}
		#endregion

		#region Private methods
		private string GetBaseFontName()
		{
			string res = "/" + FontName;

			// Compares the name after the leading slash with the Times name; Times takes Roman,
			// Italic, Bold or BoldItalic suffixes, other families Oblique, Bold, BoldOblique, or
			// nothing when regular.
			if (string.Compare(res, 1, IsExpression.EmitArrayNew(TPdfToken.PsTimes), 0, res.Length, StringComparison.CurrentCulture) == 0)
			{
				if ((FontStyle & TUIFontStyle.Italic) != 0)
				{
					if ((FontStyle & TUIFontStyle.Bold) != 0)
						res += IsExpression.EmitArrayNew(TPdfToken.PsBoldItalic);
					else
						res += IsExpression.EmitArrayNew(TPdfToken.PsItalic);
				}
				else if ((FontStyle & TUIFontStyle.Bold) != 0)
					res += IsExpression.EmitArrayNew(TPdfToken.PsBold);
				else 
					res += IsExpression.EmitArrayNew(TPdfToken.PsRoman);
			}
			else
			{
				if ((FontStyle & TUIFontStyle.Italic) != 0)
				{
					if ((FontStyle & TUIFontStyle.Bold) != 0)
						res += IsExpression.EmitArrayNew(TPdfToken.PsBoldOblique);
					else
						res += IsExpression.EmitArrayNew(TPdfToken.PsOblique);
				}
				else if ((FontStyle & TUIFontStyle.Bold) != 0)
					res += IsExpression.EmitArrayNew(TPdfToken.PsBold);
			}

			return res;
		}

		private static string GetEncoding() 
		{
			return IsExpression.EmitArrayNew(TPdfToken.WinAnsiEncodingName);
		}
		#endregion

		#region Overrides

		public override PosMap MD5BigDataTest(int ch, int fallbackIndex)
		{
			// Returns this font when GetListRoot accepts ch; otherwise each fallback font is asked
			// in turn, one index deeper per step, and null comes back when the chain ends.
			if (FlexCel.Core.LeafProc.GetListRoot(ch))
			{
				return this;
			}
			else
			{
				PosMap res = WriteChunk(fallbackIndex);
				if (res != null)
				{
					return res.MD5BigDataTest(ch, fallbackIndex + 1);
				}
				else
				{
					return null;
				}
			}
		}
		public override AnyActionMatch[] PopContext(string s)
		{
			// Characters pass through FindElement into single bytes, which serve as the codes for
			// the kerning lookup.
			byte[] defaultChars = FlexCel.Core.LeafProc.FindElement(s);
			int[] utf32 = new int[defaultChars.Length];
			for (int i = 0; i < s.Length; i++)
				utf32[i] = defaultChars[i];

			return TextAnchor.SumOfQueries(s, utf32, Kerning, 1000);
		}

		public override double NotTest(string s)
		{
			byte[] defaultChars = FlexCel.Core.LeafProc.FindElement(s);
			int[] utf32 = new int[defaultChars.Length];
			// specialLatin stays all false, since no character is handed to a fallback font while
			// measuring.
			bool[] specialLatin = new bool[defaultChars.Length];

			for (int i = 0; i < s.Length; i++)
				utf32[i] = defaultChars[i];
			

			return TextAnchor.GetSetting(utf32, Widths, Kerning, 1000, specialLatin);
		}

		internal override byte[] TestBsonInt32(string s)
		{
			return FlexCel.Core.LeafProc.FindElement(s);
		}
		public override double TryGetPairFrom()
		{
			// Returns this family's line gap; ResolveAlias and Start1 below return 0.
			return LineGaps[(int)StandardFont];
		}
		public override double InternalCreate()
		{
			return Ascents[(int)StandardFont];
		}

		public override double SwapPoints()
		{
			return Descents[(int)StandardFont];
		}

		public override double TestOneDouble()
		{
			return UnderlinePositions[(int)StandardFont];
		}
		public override double BuildSections()
		{
			return UnderlineThicknesses[(int)StandardFont];
		}
		public override double ResolveAlias()
		{
			return 0;
		}
		public override double Start1()
		{
			return 0;
		}
		/// <summary>
		/// Only type, Type1 subtype, base font name and encoding are written; there is no width
		/// array or descriptor reference.
		/// </summary>
		public override void CanCutOrCopy(SpinLock2 dataStream, BlackBranchVal xRef)
		{
			PdbLine.Exception2(xRef, dataStream, FontObjId);

			//font dictionary
			Printf.AsText(dataStream);
			Printf.SetUiManager(dataStream, TPdfToken.TypeName, TPdfToken.FontName);
			Printf.SetUiManager(dataStream, TPdfToken.SubtypeName, TPdfToken.Type1Name);

			Printf.MakeShared(dataStream, TPdfToken.BaseFontName, GetBaseFontName());
			Printf.MakeShared(dataStream, TPdfToken.EncodingName, GetEncoding());
			Printf.TestSkip(dataStream);

			PdbLine.SetShouldRaise(dataStream);
			//end font dictionary
		}

		/// <summary>
		/// Always false, and EntryPoint is empty, so this font keeps no record of used characters.
		/// </summary>
		public override bool FixHoleLinkage(int c, int i)
		{
			return false;
		}

		public override void EntryPoint(string s)
		{
		}
		#endregion
	}

	#endregion
}
