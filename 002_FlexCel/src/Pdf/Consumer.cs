/*
 * Maps a font onto one of four standard PDF base families (Symbol, Times, Courier, or Helvetica as
 * the fallback) and writes it as a Type1 font dictionary. The constructor picks the family from
 * the font name and loads that family's glyph width table for the current style. When SourceUrl is
 * set, it also loads a table of kerning values for glyph pairs. LoadWordList and TestDecimal
 * measure text and split it into pieces using those tables, while the metric overrides index
 * static arrays by the chosen family. SaveToDisk emits the dictionary, taking its BaseFont name
 * from ReadParameter.
 */
using System;
using System.Text;

namespace FlexCel.Pdf
{
	internal class Consumer: OptionsRoute
	{
		#region Fields and constant
		/// <summary>
		/// Each metric array has four entries, one per family, and every getter below indexes them
		/// with the int value of ReplyEnvelope, so that value must lie in 0..3.
		/// </summary>
		private static readonly int[] PackageIds = new int[]{683, 718, 693, 629};
		private static readonly int[] Namespaces = new int[]{217, 207, 216, 157};
		private static readonly int[] Position2 = new int[]{-100, -100, -100, -100};
		private static readonly int[] PropertySender = new int[]{50, 50, 50, 50};
		private static readonly int[] BestFitEnabled = new int[]{150, 150, 150, 150};
		/// <summary>
		/// Family chosen by the constructor; it selects the width and kerning tables and is the
		/// index into the metric arrays.
		/// </summary>
		private readonly VBParser ReplyEnvelope;
		/// <summary>
		/// Per-glyph width table for the chosen family and style, read by LoadWordList and
		/// TestDecimal.
		/// </summary>
		private readonly int[] Buttons;

		/// <summary>
		/// Kerning values keyed by TGlyphWidths.GetPairKey of two adjacent glyphs; assigned only
		/// when SourceUrl is true and null otherwise.
		/// </summary>
		[FlexCel.Core.Borrower]
		private readonly MySQLDelegate ShowHelpJson;
		#endregion

		#region Public Methods	
		public Consumer(FlexCel.Core.TUIFont font, int fontIndex, bool embedded, ContextStrings subset)
			:base(font, fontIndex, embedded, subset)
		{
			// Wrapping the space-free, upper-cased name in semicolons means the IndexOf checks
			// below only match where the token list holds exactly that name between semicolons;
			// for example "Times New Roman" becomes ";TIMESNEWROMAN;".
			string name = ";" + font.Name.Replace(" ", string.Empty).ToUpperInvariant() + ";";

			// The lists are tried in the order symbol, serif, fixed, and a name found in none of
			// them gets Helvetica.
			if (TPdfTokens.GetString(TPdfToken.StSymbolFonts).IndexOf(name, StringComparison.Ordinal) >= 0)
			{
				PixAutoHide = TPdfTokens.GetString(TPdfToken.PsSymbol);
                ReplyEnvelope = VBParser.Corlib;
			}
			else if (TPdfTokens.GetString(TPdfToken.StSerifFonts).IndexOf(name, StringComparison.Ordinal) >= 0)
			{
				PixAutoHide = TPdfTokens.GetString(TPdfToken.PsTimes);
                ReplyEnvelope = VBParser.HashCodeMethod;
			}
			else if (TPdfTokens.GetString(TPdfToken.StFixedFonts).IndexOf(name, StringComparison.Ordinal) >= 0)
			{
				PixAutoHide = TPdfTokens.GetString(TPdfToken.PsCourier);
                ReplyEnvelope = VBParser.NButton;
			}
			else
			{
				PixAutoHide = TPdfTokens.GetString(TPdfToken.PsHelvetica);
                ReplyEnvelope = VBParser.OwinVersion;
			}

            // Both tables depend on the family and on the style flags in WebSocketFunc, so they
            // are loaded once here and reused for every measurement.
            Buttons = PUTAttribute.Clear2(ReplyEnvelope, WebSocketFunc);
            if (SourceUrl) ShowHelpJson = PUTAttribute.LoadModule(ReplyEnvelope, WebSocketFunc);
		}

		protected override FlexCel.Core.TUIFontStyle HeaderText
		{
			get 
			{
				return FlexCel.Core.TUIFontStyle.Regular;
			}
		}
		#endregion

		#region  Protected Methods 

		/// <summary>
		/// When FirstName is true, the text is cut after every adjacent glyph pair that has a
		/// kerning entry, so each piece carries its own width plus the kern to apply before the
		/// next piece; otherwise the whole range becomes one piece whose width comes from
		/// TestDecimal.
		/// </summary>
		internal override TPlacedGlyphsList LoadWordList(LaunchpadBase SpaRoom15, int HasStackTrace, int IsDateTime, bool FirstName)
		{
			if (FirstName)
			{
			    TPlacedGlyphsList LookupAsyncCached = new TPlacedGlyphsList();

				int TypesToCheck = 0;
				double PersistFile = 0;
				// Each pass looks at the pair (i-1, i); TypesToCheck marks where the current piece
				// starts and PersistFile holds its width so far. Example with "AVo" and a kern
				// only for A,V: at i=1 the piece "A" is emitted with A's width and that kern, and
				// TypesToCheck becomes 1; at i=2 there is no kern, so V's width is carried
				// forward.
				for(int i = 1; i < IsDateTime; i++)
				{
					PersistFile += TGlyphWidths.GetWidth(SpaRoom15.Minimize[HasStackTrace + i - 1], Buttons);
					uint pairKey = TGlyphWidths.GetPairKey(SpaRoom15.Minimize[HasStackTrace + i - 1], 
						SpaRoom15.Minimize[HasStackTrace + i]);
					
					int kern;
					if (ShowHelpJson.TryGetValue(pairKey, out kern))
					{
						LookupAsyncCached.Vertical.Add(new TPlacedGlyphs(HttpHelpers.AutoFormatter(Core.Installation.Colours(SpaRoom15.Minimize, HasStackTrace + TypesToCheck, i - TypesToCheck)), 
							0, 0, PersistFile, kern, 0, 0)); 
						TypesToCheck = i;
						PersistFile = 0;
					}
				}

				// The last glyph never starts a pair, so its width is added here and the remaining
				// piece ("Vo" in the example) is emitted with a kern of 0.
				PersistFile += TGlyphWidths.GetWidth(SpaRoom15.Minimize[HasStackTrace + IsDateTime - 1], Buttons);
				LookupAsyncCached.Vertical.Add(new TPlacedGlyphs(HttpHelpers.AutoFormatter(Core.Installation.Colours(SpaRoom15.Minimize, HasStackTrace + TypesToCheck, IsDateTime - TypesToCheck)), 
					0, 0, PersistFile, 0, 0, 0)); 
				return LookupAsyncCached;
			}
			else
			{
				return new TPlacedGlyphsList(HttpHelpers.AutoFormatter(Core.Installation.Colours(SpaRoom15.Minimize, HasStackTrace, IsDateTime)), TestDecimal(SpaRoom15,  FirstName, HasStackTrace , IsDateTime));
			}
		}

        /// <summary>
        /// Builds the BaseFont name as a slash plus the family name plus a style suffix. The Times
        /// family uses the Roman, Italic, Bold and BoldItalic suffixes, so even regular text gets
        /// one. The other families use Oblique, Bold and BoldOblique, and add nothing for regular
        /// style.
        /// </summary>
        private string ReadParameter()
        {
            string Trigger = "/" + PixAutoHide;
            // Compares the name, skipping its leading slash, against the Times token.
            if (string.Compare(Trigger, 1, TPdfTokens.GetString(TPdfToken.PsTimes), 0, Trigger.Length, StringComparison.Ordinal) == 0)
            {
                if ((WebSocketFunc & FlexCel.Core.TUIFontStyle.Italic) != 0)
                {
                    if ((WebSocketFunc & FlexCel.Core.TUIFontStyle.Bold) != 0) Trigger += TPdfTokens.GetString(TPdfToken.PsBoldItalic);
                    else Trigger += TPdfTokens.GetString(TPdfToken.PsItalic);
                }
                else if ((WebSocketFunc & FlexCel.Core.TUIFontStyle.Bold) != 0) Trigger += TPdfTokens.GetString(TPdfToken.PsBold);
                else Trigger += TPdfTokens.GetString(TPdfToken.PsRoman);
            }
            else
            {
                if ((WebSocketFunc & FlexCel.Core.TUIFontStyle.Italic) != 0)
                {
                    if ((WebSocketFunc & FlexCel.Core.TUIFontStyle.Bold) != 0) Trigger += TPdfTokens.GetString(TPdfToken.PsBoldOblique);
                    else Trigger += TPdfTokens.GetString(TPdfToken.PsOblique);
                }
                else if ((WebSocketFunc & FlexCel.Core.TUIFontStyle.Bold) != 0) Trigger += TPdfTokens.GetString(TPdfToken.PsBold);
            }
            return Trigger;
        }

        private static string AddRectangle()
        {
            return TPdfTokens.GetString(TPdfToken.WinAnsiEncodingName);
        }

        /// <summary>
        /// Returns this font when Core.Installation.WriteRID accepts TimedOut. Otherwise it follows
        /// the font returned by ParsePageRange, calling it with the index increased by one. The
        /// result is the first font in that chain that accepts the value, or null once
        /// ParsePageRange returns null.
        /// </summary>
        public override OptionsRoute BeforeAfter(int TimedOut, int IsSparse)
        {
            if (Core.Installation.WriteRID(TimedOut)) return this;

            OptionsRoute MethodBuilder = ParsePageRange(IsSparse);
            
            if (MethodBuilder != null)
            {
                return MethodBuilder.BeforeAfter(TimedOut, IsSparse + 1);
            }
            return null;
        }
        #endregion

        #region Overrides
    public override double TestDecimal(LaunchpadBase CurrentName, bool QueryProtocol, int PrivateGetter, int ToStringHelper)
		{
			// The encoded bytes are widened to ints because GetTextWidth takes an int array; the
			// all-false array passed with it has one slot per byte.
			byte[] HexBuffer = Core.Installation.Colours(CurrentName.Minimize, PrivateGetter, ToStringHelper); 
			int[] RemainingDays = new int[HexBuffer.Length];
			for (int i = 0; i < HexBuffer.Length; i++)
			{
				RemainingDays[i] = HexBuffer[i];
			}

			return TGlyphWidths.GetTextWidth(RemainingDays, QueryProtocol, Buttons, ShowHelpJson, 1000,  new bool[HexBuffer.Length]);
		}
		
		/// <summary>
		/// These getters return fixed per-family values from the static arrays; GetReason and
		/// Exactly always return 0 for these fonts.
		/// </summary>
		public override double PersistChanges()
		{
			return BestFitEnabled[(int)ReplyEnvelope];
		}
		
		public override double UpdateSize()
		{
			return PackageIds[(int)ReplyEnvelope];
		}

		public override double GetIndentLevel()
		{
			return Namespaces[(int)ReplyEnvelope];
		}

		public override double ChangeUserId()
		{
			return Position2[(int)ReplyEnvelope];
		}

		public override double TestCompareTo()
		{
			return PropertySender[(int)ReplyEnvelope];
		}
		
		public override double GetReason()
		{
			return 0;
		}

		public override double Exactly()
		{
			return 0;
		}
		#endregion

		#region  Public Methods 



		/// <summary>
		/// Writes the dictionary inside object LineItems with Type Font, Subtype Type1, the
		/// BaseFont name from ReadParameter and the WinAnsi encoding name. The entries are placed
		/// between ResumeJob and ChooseNextTest.
		/// </summary>
		public override void SaveToDisk(PortFinder TypeKeyword, SimpleMessage FormIndex)
		{
			ZoomTool.CreateAsync(FormIndex, TypeKeyword, LineItems);

			CaseStatement.ResumeJob(TypeKeyword);
			CaseStatement.JsonInput3(TypeKeyword, TPdfToken.TypeName, TPdfToken.FontName);
			CaseStatement.JsonInput3(TypeKeyword, TPdfToken.SubtypeName, TPdfToken.Type1Name);
			CaseStatement.EnumTest(TypeKeyword, TPdfToken.BaseFontName, ReadParameter());
			CaseStatement.EnumTest(TypeKeyword, TPdfToken.EncodingName, AddRectangle());
			CaseStatement.ChooseNextTest(TypeKeyword);
			ZoomTool.TestFindModulo(TypeKeyword);
		}



		#endregion
	}
}
