/*
 * Picks one of four font kinds for a font by matching its name against token name lists, then
 * serves widths, metrics, text segments and the font dictionary for that kind. The constructor
 * must run first, because FontKind indexes every metrics table and CharWidths and KerningPairs
 * feed both GetCallback and FlipVertical. GetCallback splits text into groups at kerning pairs,
 * while FlipVertical measures a run through AdalTokenCache.ProcessScript.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	#region Symbol

    internal class Symbol : SymbolProvider
    {
        private readonly CompareFiles FontKind;
        private readonly int[] CharWidths;

        [Borrower]
        private readonly SpritedImage KerningPairs;
        public Symbol(TUIFont aFont, int faceIndex, bool aUseKerning, ScriptCsArgs aSubSetMap)
            : base(aFont, faceIndex, aUseKerning, aSubSetMap)
        {

            // Spaces are removed, the name is upper-cased with the invariant culture and it is
            // wrapped in semicolons, so "Times New Roman" becomes ";TIMESNEWROMAN;". A match
            // therefore needs semicolons on both sides in the list string, and a name that is only
            // part of a longer entry doesn't match.
            string upperName = ";" + aFont.Name.Replace(" ", string.Empty).ToUpperInvariant() + ";";
            // The lists are tried in the order symbol, serif, fixed, so a name found in several
            // lists takes the first match. Any unmatched name falls through to the last branch.
            if (TPdfTokens.GetString(TPdfToken.StSymbolFonts).IndexOf(upperName, System.StringComparison.Ordinal) >= 0)
            {
                this.Pipeline = TPdfTokens.GetString(TPdfToken.PsSymbol);
                FontKind = CompareFiles.StartTimeout;
            }
            else if (TPdfTokens.GetString(TPdfToken.StSerifFonts).IndexOf(upperName, System.StringComparison.Ordinal) >= 0)
            {
                this.Pipeline = TPdfTokens.GetString(TPdfToken.PsTimes);
                FontKind = CompareFiles.ErrorDebugging;
            }
            else if (TPdfTokens.GetString(TPdfToken.StFixedFonts).IndexOf(upperName, System.StringComparison.Ordinal) >= 0)
            {
                this.Pipeline = TPdfTokens.GetString(TPdfToken.PsCourier);
                FontKind = CompareFiles.CbLocals;
            }
            else
            {
                this.Pipeline = TPdfTokens.GetString(TPdfToken.PsHelvetica);
                FontKind = CompareFiles.AssemblyScope;
            }

            // The widths are looked up from both FontKind and the style in ClusterSizeCmd.
            CharWidths = Dispatch.ItemStar1(FontKind, this.ClusterSizeCmd);

            // Kerning pairs are loaded only when Retval is set; otherwise KerningPairs stays null.
            if (this.Retval)
            {
                KerningPairs = Dispatch.GetCurrentDate(FontKind, this.ClusterSizeCmd);
            }
        }

        protected override TUIFontStyle ShowAsPopup => TUIFontStyle.Regular;

        /// <summary>
        /// With Kern on and Count &gt; 0, this returns one item per group, split at kerning pairs.
        /// For example, "abc" with a pair only for (a,b) worth k yields [a] with width w(a) and
        /// kerning k, then [b,c] with width w(b)+w(c) and kerning 0. Otherwise the whole run is one
        /// segment measured by FlipVertical.
        /// </summary>
        internal override Thoroughfare GetCallback(NamedModule aFontData, int offset, int Count, bool Kern)
		{
			if (Kern && Count > 0)
			{
			    var Result = new Thoroughfare();
			    int GroupStart = 0;
			    double GroupWidth = 0;
			    // Each pair (previous, current) that has a kerning entry closes the group just
			    // before it and carries that kerning value. GroupWidth holds the widths of the
			    // characters in the group.
			    for (int i = 1; i < Count; i++)
			    {
			        GroupWidth += AdalTokenCache.Overflow(aFontData.ElementNames[offset + i - 1], CharWidths);
			        uint Pair = AdalTokenCache.VisitText(aFontData.ElementNames[offset + i - 1], aFontData.ElementNames[offset + i]);
			        if (KerningPairs.TryGetValue(Pair, out int nKernAfter))
			        {
			            Result.REFVALUE.Add(new ItemBase(
			                CanvasPad.SomeMethod(
			                    SocketArgsPool.ImportField(aFontData.ElementNames, offset + GroupStart, i - GroupStart)),
			                0,
			                0,
			                GroupWidth,
			                nKernAfter,
			                0,
			                0));

			            GroupStart = i;
			            GroupWidth = 0;
			        }
			    }

			    // The loop adds only the width of character i-1, so the last character's width is
			    // added here. The final group always carries kerning 0.
			    GroupWidth += AdalTokenCache.Overflow(aFontData.ElementNames[offset + Count - 1], CharWidths);
			    Result.REFVALUE.Add(new ItemBase(
			        CanvasPad.SomeMethod(
			            SocketArgsPool.ImportField(aFontData.ElementNames, offset + GroupStart, Count - GroupStart)),
			        0, 0, GroupWidth, 0, 0, 0));

			    return Result;
			}

		    return new Thoroughfare(CanvasPad.SomeMethod(
		            SocketArgsPool.ImportField(aFontData.ElementNames, offset, Count)),
		        FlipVertical(aFontData, Kern, offset, Count));
		}

		/// <summary>
		/// The result is "/" + Pipeline plus a style suffix. The Compare call checks Pipeline
		/// (RealEncoding from index 1) against PsTimes. The Times branch always appends a suffix,
		/// using Roman for the regular style. Other fonts use the Oblique names and add nothing for
		/// regular; for example, bold italic Courier gives "/" + PsCourier + PsBoldOblique.
		/// </summary>
		private string GetBaseFontName()
		{
			string RealEncoding = "/" + Pipeline;
			if (string.Compare(RealEncoding, 1, TPdfTokens.GetString(TPdfToken.PsTimes), 0, RealEncoding.Length, StringComparison.Ordinal) == 0)
			{
				if ((this.ClusterSizeCmd & TUIFontStyle.Italic) != 0)
				{
					if ((this.ClusterSizeCmd & TUIFontStyle.Bold) != 0)
					{
						RealEncoding += TPdfTokens.GetString(TPdfToken.PsBoldItalic);
					}
					else
					{
						RealEncoding += TPdfTokens.GetString(TPdfToken.PsItalic);
					}
				}
				else
				{
					if ((this.ClusterSizeCmd & TUIFontStyle.Bold) != 0)
					{
						RealEncoding += TPdfTokens.GetString(TPdfToken.PsBold);
					}
					else
					{
						RealEncoding += TPdfTokens.GetString(TPdfToken.PsRoman);
					}
				}
			}
			else
			{
				if ((this.ClusterSizeCmd & TUIFontStyle.Italic) != 0)
				{
					if ((this.ClusterSizeCmd & TUIFontStyle.Bold) != 0)
					{
						RealEncoding += TPdfTokens.GetString(TPdfToken.PsBoldOblique);
					}
					else
					{
						RealEncoding += TPdfTokens.GetString(TPdfToken.PsOblique);
					}
				}
				else
				{
					if ((this.ClusterSizeCmd & TUIFontStyle.Bold) != 0)
					{
						RealEncoding += TPdfTokens.GetString(TPdfToken.PsBold);
					}
				}
			}

			return RealEncoding;
		}

		private static string GetEncoding()
		{
			return TPdfTokens.GetString(TPdfToken.WinAnsiEncodingName);
		}

		/// <summary>
		/// Returns this when SocketArgsPool.GetSomeList accepts aChar. Otherwise it takes the next
		/// provider from CreateEvents(aLevel) and retries there with aLevel + 1, returning null
		/// when there is no next provider.
		/// </summary>
		public override SymbolProvider GetTwoArgs(int aChar, int aLevel)
		{
			if (SocketArgsPool.GetSomeList(aChar)) return this;

			SymbolProvider Next = this.CreateEvents(aLevel);
			if (Next != null) return Next.GetTwoArgs(aChar, aLevel + 1);

			return null;
		}

		public override double FlipVertical(NamedModule aFontData, bool Kern, int StartIndex, int Length)
		{
			byte[] list = SocketArgsPool.ImportField(aFontData.ElementNames, StartIndex, Length);
			int[] codes = new int[list.Length];
			bool[] dependant = new bool[list.Length];
			for (int i = 0; i < list.Length; i++)
			{
				codes[i] = list[i];
			}

			return AdalTokenCache.ProcessScript(codes, Kern, CharWidths, this.KerningPairs, 1000, dependant);
		}

		/// <summary>
		/// Each metrics table below has four entries read at (int)FontKind, so the CompareFiles
		/// values set in the constructor must fall in 0–3. Line gap and underline values are the
		/// same for every kind; only ascent and descent differ.
		/// </summary>
		static readonly int[] LineGapValues = new int[] { 150, 150, 150, 150 };
		public override double TestOneTwo()
		{
			return LineGapValues[(int)FontKind];
		}

		static readonly int[] AscentValues = new int[] { 683, 718, 693, 629 };
		public override double Donate()
		{
			return AscentValues[(int)FontKind];
		}

		static readonly int[] DescentValues = new int[] { 217, 207, 216, 157 };
		public override double ClearBundles()
		{
			return DescentValues[(int)FontKind];
		}

		static readonly int[] UnderlinePositionValues = new int[] { -100, -100, -100, -100 };
		public override double BindWhere()
		{
			return UnderlinePositionValues[(int)FontKind];
		}

		static readonly int[] UnderlineThicknessValues = new int[] { 50, 50, 50, 50 };
		public override double GetUsername()
		{
			return UnderlineThicknessValues[(int)FontKind];
		}

		public override double FixHoleLinkage()
		{
			return 0;
		}

		public override double GetParamProps()
		{
			return 0;
		}

		/// <summary>
		/// Writes a Type1 font dictionary with BaseFont from GetBaseFontName and the Encoding
		/// token, inside the object at NewPos. No widths or descriptor are written.
		/// </summary>
		public override void ConvertToShort(AsyncAction Writer, Return front)
		{
			FadeInFunction.Unprocessed(front, Writer, this.NewPos);

			DateAuto.GetUserState(Writer);
			DateAuto.WriteIntPtr(Writer, TPdfToken.TypeName, TPdfToken.FontName);
			DateAuto.WriteIntPtr(Writer, TPdfToken.SubtypeName, TPdfToken.Type1Name);
			DateAuto.Current(Writer, TPdfToken.BaseFontName, GetBaseFontName());
			DateAuto.Current(Writer, TPdfToken.EncodingName, GetEncoding());
			DateAuto.NestedGenerics(Writer);
			FadeInFunction.PutAsString(Writer);
		}
	}


	#endregion
}
