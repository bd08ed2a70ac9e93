/*
 * Converts a custom table style section to and from a compact record. The record holds the style
 * type, the section size, and an index into the list reached through MongoIndex.StopOnEof.
 * GetCertificate copies the section's font, fill and border settings into a ReplayAdal and
 * registers it with PasswordPrompt to obtain that index. Test3x1 reads the entry back by its index
 * and writes it into a section.
 */
namespace FlexCel.XlsAdapter
{
	internal class MongoUrl
	{

		/// <summary>
		/// All fields are readonly, so ParseDateIso's field-by-field copy equals the original.
		/// </summary>
		internal readonly FlexCel.Core.TTableStyleType UniqueChains;
		internal readonly int PlusMe;
		internal readonly int ValueFactory;

		public MongoUrl(FlexCel.Core.TTableStyleType DecimalRange, int IncrementValue, int BarValue2)
        {
			UniqueChains = DecimalRange;
			PlusMe = IncrementValue;
			ValueFactory = BarValue2;
		}

		public MongoUrl ParseDateIso()
		{
            return new MongoUrl(UniqueChains, PlusMe, ValueFactory);
		}

		internal static MongoUrl GetCertificate(FlexCel.Core.TTableStyleType NotFor, FlexCel.Core.TCustomTableStyleSection Levels, MongoIndex LineId)
		{
			// A missing section yields no record, rather than one with default values.
			if (Levels == null) return null;

			return new MongoUrl(NotFor, Levels.SectionSize, ListBlobsImpl(Levels.Format, LineId));
		}


		/// <summary>
		/// A null format still registers an empty ReplayAdal, so an index is always returned. The
		/// fill is always set when a format is present, while the font and border parts depend on
		/// HasFontBlock and HasBorderBlock. The out value from PasswordPrompt is ignored.
		/// </summary>
		private static int ListBlobsImpl(FlexCel.Core.TTableFormat FooValue, MongoIndex ModuleCompiled)
		{
            ReplayAdal Conditional = new ReplayAdal();

			if (FooValue != null)
			{
                if (FooValue.HasFontBlock)
				{
                    Conditional.FNoDbgInfo = new FlexCel.Core.TFlxFont(".", 0, FooValue.Font.Color, FooValue.Font.Style, FooValue.Font.Underline, 0, 0, FlexCel.Core.TFontScheme.None);
                    // Name and Size20 are marked as not applied, so only color, style and
                    // underline carry over.
                    Conditional.Release = new FlexCel.Core.TFlxApplyFont { Name = false, Size20 = false, Color = FooValue.ApplyFont.Color, StyleEx = SetBreakpoint(FooValue.ApplyFont.BoldAndItalic, FooValue.ApplyFont.Strikeout), Underline = FooValue.ApplyFont.Underline };
                }

                Conditional.IsPrimary = new FlexCel.Core.TCondFmtApplyFill(FooValue.ApplyFill.Pattern, FooValue.ApplyFill.FgColor, FooValue.ApplyFill.BgColor);
                Conditional.LiteralDouble = FooValue.Fill.Clone();

				if (FooValue.HasBorderBlock)
				{
                    Conditional.Custom = new FlexCel.Core.TFlxApplyBorders { Top = FooValue.ApplyBorders.Top, Left = FooValue.ApplyBorders.Left, Bottom = FooValue.ApplyBorders.Bottom, Right = FooValue.ApplyBorders.Right };
					Conditional.InputLength = new FlexCel.Core.TFlxBorders { Top = FooValue.Borders.Top, Left = FooValue.Borders.Left, Bottom = FooValue.Borders.Bottom, Right = FooValue.Borders.Right };
                    Conditional.Caption = new GenericImpl { ValidateServer = FooValue.ApplyBorders.InsideVertical, RootLocations = FooValue.Borders.InsideVertical, Fixtures = FooValue.ApplyBorders.InsideHorizontal, HwndParent = FooValue.Borders.InsideHorizontal };
				}
			}

            bool _;
			return ModuleCompiled.StopOnEof.PasswordPrompt(Conditional, out _);
		}

		/// <summary>
		/// One bold-and-italic flag sets both styles. For example, (true, false) gives Bold |
		/// Italic.
		/// </summary>
		private static FlexCel.Core.TFlxFontStyles SetBreakpoint(bool ProgressColour, bool ActualSize)
		{
			FlexCel.Core.TFlxFontStyles Result = FlexCel.Core.TFlxFontStyles.None;

			if (ProgressColour) Result |= FlexCel.Core.TFlxFontStyles.Bold | FlexCel.Core.TFlxFontStyles.Italic;
			if (ActualSize) Result |= FlexCel.Core.TFlxFontStyles.StrikeOut;

			return Result;
		}

		/// <summary>
		/// Writes into an existing section, whose Format must not be null.
		/// </summary>
		internal void Test3x1(FlexCel.Core.TCustomTableStyleSection InfoMessages, MongoIndex TestUtterances)
		{
			CreateResolved(ValueFactory, InfoMessages.Format, TestUtterances);
			InfoMessages.SectionSize = PlusMe;
		}

        private static void CreateResolved(int LocalName, FlexCel.Core.TTableFormat IsComplex, MongoIndex NameChanged)
		{
			// With a negative index the format is left as it is, but Test3x1 still sets the
			// section size.
			if (LocalName < 0) return;
			
			ReplayAdal Pull = NameChanged.StopOnEof[LocalName];

            // The font is copied only when both font parts are present; otherwise the format keeps
            // its own font.
            if (Pull.Release != null && Pull.FNoDbgInfo != null)
			{
				IsComplex.ApplyFont.Color = Pull.Release.Color;
				IsComplex.Font.Color = Pull.FNoDbgInfo.Color;
				IsComplex.ApplyFont.BoldAndItalic = Pull.Release.AbsoluteUrls();
				IsComplex.ApplyFont.Strikeout = Pull.Release.HasStyleStrikeout();
				IsComplex.Font.Style = Pull.FNoDbgInfo.Style;
				IsComplex.ApplyFont.Underline = Pull.Release.Underline;
				IsComplex.Font.Underline = Pull.FNoDbgInfo.Underline;
			}

			IsComplex.ApplyFill = new FlexCel.Core.TTableApplyFill(Pull.IsPrimary.Pattern, Pull.IsPrimary.FgColor, Pull.IsPrimary.BgColor);
            IsComplex.Fill = Pull.LiteralDouble.Clone();

            // Borders follow the same rule as fonts. The inside borders come from Caption, which
            // ListBlobsImpl sets together with the other two.
            if (Pull.Custom != null && Pull.InputLength != null)
			{
				IsComplex.ApplyBorders.Left = Pull.Custom.Left;
				IsComplex.Borders.Left = Pull.InputLength.Left;
				IsComplex.ApplyBorders.Right = Pull.Custom.Right;
				IsComplex.Borders.Right = Pull.InputLength.Right;
				IsComplex.ApplyBorders.Top = Pull.Custom.Top;
				IsComplex.Borders.Top = Pull.InputLength.Top;
				IsComplex.ApplyBorders.Bottom = Pull.Custom.Bottom;
				IsComplex.Borders.Bottom = Pull.InputLength.Bottom;

                IsComplex.ApplyBorders.InsideVertical = Pull.Caption.ValidateServer;
                IsComplex.Borders.InsideVertical = Pull.Caption.RootLocations;
                IsComplex.ApplyBorders.InsideHorizontal = Pull.Caption.Fixtures;
                IsComplex.Borders.InsideHorizontal = Pull.Caption.HwndParent;
			}
		}
	}
}
