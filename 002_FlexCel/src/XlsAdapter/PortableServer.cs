/*
 * Saves a table style section's font, fill and border settings into a shared record list and later
 * copies them back. GetUnvisited turns the section's TTableFormat into a DefaultModel and passes
 * it to recordWriter.Broadcast.StructComplex. It keeps the returned int together with the style
 * type and section size. ChooseNamePart later looks that int up in recordReader.Broadcast, copies
 * the saved parts onto a section's format, then restores the section size. The stored index only
 * means something against the Broadcast list that produced it.
 */
using FlexCel.Core;
using System.Drawing;
using FlexCel.XlsAdapter;
using FlexCel.Render;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Immutable holder: all three values are set only in the constructor, and AddForwarder copies
	/// them unchanged into a new instance.
	/// </summary>
	internal class PortableServer
	{
        internal readonly TTableStyleType AssigmentsId;
        /// <summary>
        /// Section size taken from the source section; ChooseNamePart writes it back to
        /// SectionSize.
        /// </summary>
        internal readonly int SlotToken;
        /// <summary>
        /// Int returned by StructComplex; a negative value makes Test2x2 restore nothing while the
        /// section size is still written back.
        /// </summary>
        internal readonly int QueueNotEmpty;

		public PortableServer(TTableStyleType type, int styleId, int databaseId)
        {
            AssigmentsId = type;
            SlotToken = styleId;
            QueueNotEmpty = databaseId;
		}

		public PortableServer AddForwarder()
		{
            return new PortableServer(AssigmentsId, SlotToken, QueueNotEmpty);
		}

        internal static PortableServer GetUnvisited(TTableStyleType streamType, TCustomTableStyleSection section, AsyncTagger recordWriter)
        {
            // A null section gives null rather than a holder, so callers must check before calling
            // ChooseNamePart on the result.
            if (section == null) return null;

            return new PortableServer(streamType, section.SectionSize, WriteWords(section.Format, recordWriter));
        }

        /// <summary>
        /// A null format still passes an empty DefaultModel to StructComplex, so the returned int
        /// refers to a record with no font, fill or border parts.
        /// </summary>
        private static int WriteWords(TTableFormat tableFormat, AsyncTagger recordWriter)
        {
            DefaultModel savedProperties = new DefaultModel();

            if (tableFormat != null)
            {
                if (tableFormat.HasFontBlock)
                {
                    // Only color, style and underline carry over: the font gets the name "." and
                    // size 0, the Name and Size20 apply flags are false, and Test2x2 restores
                    // neither name nor size.
                    savedProperties.LoggingName = new TFlxFont(".", 0, tableFormat.Font.Color, tableFormat.Font.Style, tableFormat.Font.Underline, 0, 0, TFontScheme.None);
                    savedProperties.TheSecondChain = new TFlxApplyFont();
                    savedProperties.TheSecondChain.Name = false;
                    savedProperties.TheSecondChain.Size20 = false;
                    savedProperties.TheSecondChain.Color = tableFormat.ApplyFont.Color;
                    // PopObject folds the single BoldAndItalic flag and the Strikeout flag into
                    // one style mask.
                    savedProperties.TheSecondChain.StyleEx = PopObject(tableFormat.ApplyFont.BoldAndItalic, tableFormat.ApplyFont.Strikeout);
                    savedProperties.TheSecondChain.Underline = tableFormat.ApplyFont.Underline;
                }

                // Fill is stored whenever the format is non-null, with no has-block check, unlike
                // font and borders.
                savedProperties.VersionElement = new TCondFmtApplyFill(tableFormat.ApplyFill.Pattern, tableFormat.ApplyFill.FgColor, tableFormat.ApplyFill.BgColor);
                savedProperties.ResponseBytes = tableFormat.Fill.Clone();

                if (tableFormat.HasBorderBlock)
                {
                    // All three border objects are created together in this block; Test2x2 checks
                    // only the first two before reading CopyIdMismatch, so they must stay paired.
                    savedProperties.Unreachable502 = new TFlxApplyBorders();
                    savedProperties.Picture = new TFlxBorders();
                    savedProperties.Unreachable502.Top = tableFormat.ApplyBorders.Top;
                    savedProperties.Picture.Top = tableFormat.Borders.Top;
                    savedProperties.Unreachable502.Left = tableFormat.ApplyBorders.Left;
                    savedProperties.Picture.Left = tableFormat.Borders.Left;
                    savedProperties.Unreachable502.Bottom = tableFormat.ApplyBorders.Bottom;
                    savedProperties.Picture.Bottom = tableFormat.Borders.Bottom;
                    savedProperties.Unreachable502.Right = tableFormat.ApplyBorders.Right;
                    savedProperties.Picture.Right = tableFormat.Borders.Right;
                    // Inside vertical and inside horizontal borders, with their apply flags, go
                    // into a separate object rather than into Picture.
                    savedProperties.CopyIdMismatch = new ManyRegSym2();
                    savedProperties.CopyIdMismatch.DebugFlags = tableFormat.ApplyBorders.InsideVertical;
                    savedProperties.CopyIdMismatch.GlobalIgnore = tableFormat.Borders.InsideVertical;
                    savedProperties.CopyIdMismatch.AnalyzedEvent = tableFormat.ApplyBorders.InsideHorizontal;
                    savedProperties.CopyIdMismatch.CredUi32 = tableFormat.Borders.InsideHorizontal;
                }
            }

            bool isLast;
            // The isLast output is discarded; only the returned int is kept, as QueueNotEmpty.
            return recordWriter.Broadcast.StructComplex(savedProperties, out isLast);

        }

        /// <summary>
        /// Example: boldAndItalic true and strikeOut false gives Bold | Italic; both false gives
        /// None; both true gives all three flags.
        /// </summary>
        private static TFlxFontStyles PopObject(bool boldAndItalic, bool strikeOut)
        {
            TFlxFontStyles style = TFlxFontStyles.None;
            if (boldAndItalic)
                style |= TFlxFontStyles.Bold | TFlxFontStyles.Italic;
            if (strikeOut)
                style |= TFlxFontStyles.StrikeOut;
            return style;
        }

        /// <summary>
        /// section.Format must be non-null whenever the saved record has a font, fill or border
        /// part, because those parts are written straight into it.
        /// </summary>
        internal void ChooseNamePart(TCustomTableStyleSection section, AsyncTagger recordReader)
        {
            Test2x2(QueueNotEmpty, section.Format, recordReader);
            section.SectionSize = SlotToken;
        }

        /// <summary>
        /// Each part is copied only when its objects in the record are non-null, so a part that was
        /// never saved leaves the current format values as they are.
        /// </summary>
        private static void Test2x2(int recordIndex, TTableFormat tableFormat, AsyncTagger recordReader)
        {
            if (recordIndex < 0) return;
            DefaultModel savedProperties = recordReader.Broadcast[recordIndex];   
        
            if (savedProperties.TheSecondChain != null && savedProperties.LoggingName != null)
            {
                tableFormat.ApplyFont.Color = savedProperties.TheSecondChain.Color;
                tableFormat.Font.Color = savedProperties.LoggingName.Color;
                tableFormat.ApplyFont.BoldAndItalic = savedProperties.TheSecondChain.ReadSignature();
                tableFormat.ApplyFont.Strikeout = savedProperties.TheSecondChain.HasStyleStrikeout();
                tableFormat.Font.Style = savedProperties.LoggingName.Style;
                tableFormat.ApplyFont.Underline = savedProperties.TheSecondChain.Underline;
                tableFormat.Font.Underline = savedProperties.LoggingName.Underline;
            }

            // Fill is copied only when present, because a record written for a null format has none.
            if (savedProperties.VersionElement != null && savedProperties.ResponseBytes != null)
            {
                tableFormat.ApplyFill = new TTableApplyFill(savedProperties.VersionElement.Pattern, savedProperties.VersionElement.FgColor, savedProperties.VersionElement.BgColor);
                tableFormat.Fill = savedProperties.ResponseBytes.Clone();
            }

            if (savedProperties.Unreachable502 != null && savedProperties.Picture != null)
            {
                tableFormat.ApplyBorders.Left = savedProperties.Unreachable502.Left;
                tableFormat.Borders.Left = savedProperties.Picture.Left;
                tableFormat.ApplyBorders.Right = savedProperties.Unreachable502.Right;
                tableFormat.Borders.Right = savedProperties.Picture.Right;
                tableFormat.ApplyBorders.Top = savedProperties.Unreachable502.Top;
                tableFormat.Borders.Top = savedProperties.Picture.Top;
                tableFormat.ApplyBorders.Bottom = savedProperties.Unreachable502.Bottom;
                tableFormat.Borders.Bottom = savedProperties.Picture.Bottom;
                tableFormat.ApplyBorders.InsideVertical = savedProperties.CopyIdMismatch.DebugFlags;
                tableFormat.Borders.InsideVertical = savedProperties.CopyIdMismatch.GlobalIgnore;
                tableFormat.ApplyBorders.InsideHorizontal = savedProperties.CopyIdMismatch.AnalyzedEvent;
                tableFormat.Borders.InsideHorizontal = savedProperties.CopyIdMismatch.CredUi32;

            }

        }
	}
}
