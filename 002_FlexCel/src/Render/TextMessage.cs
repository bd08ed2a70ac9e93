/*
 * Draws a shape's text stretched to fill its bounds. Successful reads the text and SetLastCommand
 * builds its font from the shape options. InputText splits the text into lines and measures them.
 * It then scales so the measured block matches ParseError and draws each line horizontally
 * centred. ReadUntil opens the drawing state, and GetFrameType always closes it.
 */
using System;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Render
{
    class TextMessage : MvxSingleton
    {
        public TextMessage(AfterPipeline TotalIndexSize, ExcelFile LookAhead, TShapeProperties IsOperator, ContainsASrc ForeachToken, TUIRectangle MotionUtil, double Stepper, TClippingStyle Param1)
            : base(TotalIndexSize, LookAhead, IsOperator, ForeachToken, MotionUtil, Stepper, Param1)
        {
        }

        /// <summary>
        /// Unicode text wins over RTF text. A shape with no options, or with neither string, yields
        /// an empty string, never null.
        /// </summary>
        static internal string Successful(TShapeProperties UserHeaders)
        {
            if (UserHeaders.ShapeOptions == null) return string.Empty;
            string RequiredFailedLog = UserHeaders.ShapeOptions.AsUnicodeString(TShapeOption.gtextUNICODE, null);
            if (RequiredFailedLog != null) return RequiredFailedLog;

            string FileSystem = UserHeaders.ShapeOptions.AsUnicodeString(TShapeOption.gtextRTF, null);
            if (FileSystem != null) return FileSystem;

            return String.Empty;
        }

        /// <summary>
        /// With no options the font is Arial 10. Otherwise the size is gtextSize read as a 16.16
        /// value, 36 when absent, and the face is gtextFont, Arial when absent.
        /// </summary>
        static internal TUIFont SetLastCommand(TShapeProperties VisibilityMask)
        {
            if (VisibilityMask.ShapeOptions == null) return TUIFont.Create("Arial", 10);

            double UnitDisplay = VisibilityMask.ShapeOptions.As1616(TShapeOption.gtextSize, 36);
            string TooltipXPos = VisibilityMask.ShapeOptions.AsUnicodeString(TShapeOption.gtextFont, "Arial");
            TUIFontStyle Voip = TUIFontStyle.Regular;
            // Bold and italic both come from the gtextFStrikethrough option, bit 5 and bit 4
            // respectively.
            if (VisibilityMask.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 5)) Voip |= TUIFontStyle.Bold;
            if (VisibilityMask.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 4)) Voip |= TUIFontStyle.Italic;

            return ExcelFont.CreateFont(TooltipXPos, UnitDisplay, Voip);
        }

        internal void InputText()
        {
            string StringStmt = Successful(WriteAs);
            if (StringStmt == null) return;
            // Line feeds are dropped and carriage returns split lines. "A\r\nB\r\n" becomes "A",
            // "B", "" and the trailing empty piece is not counted, giving two lines. Empty text
            // yields zero lines and draws nothing.
            StringStmt = StringStmt.Replace("\n", string.Empty);
            string[] Lines = StringStmt.Split('\r');

            if (Lines == null || Lines.Length <= 0) return;

            int LinesCnt = (Lines[Lines.Length - 1].Length == 0 ? Lines.Length - 1 : Lines.Length);

            if (LinesCnt <= 0) return;

            using (TUIFont CreateFont = SetLastCommand(WriteAs))
            using (TUIPen CreatePen = SetColumns())
            {
                DatabasePath.ReadUntil();

                try
                {
                    // The TestPassives value is taken off the first line's height but used as the
                    // starting Y. The first line is still placed at its full height, while the
                    // total height used for scaling excludes it.
                    double Offset = DatabasePath.TestPassives(CreateFont);
                    TUISize[] LSize = new TUISize[LinesCnt];
                    LSize[0] = DatabasePath.AddPInvokeInfo(Lines[0], CreateFont);
                    LSize[0].Height -= Offset;
                    TUISize TotalSize = LSize[0];

                    for (int i = 1; i < LinesCnt; i++)
                    {
                        LSize[i] = DatabasePath.AddPInvokeInfo(Lines[i], CreateFont);
                        // The block is as wide as its widest line and as tall as the sum of the
                        // line heights.
                        if (LSize[i].Width > TotalSize.Width) TotalSize.Width = LSize[i].Width;

                        TotalSize.Height += LSize[i].Height;
                    }

                    // Guards the divisions below. The finally block still runs on this return.
                    if (TotalSize.Width <= 0 || TotalSize.Height <= 0 || ParseError.Width <= 0 || ParseError.Height <= 0) return;

                    // Bounds 200 wide and a block 50 wide give a factor of 4. Positions are passed
                    // divided by the factor passed to FromBytes, so a left edge of 100 becomes 25.
                    double WidthPage = ParseError.Width / TotalSize.Width;
                    double HeightPage = ParseError.Height / TotalSize.Height;

                    DatabasePath.FromBytes(WidthPage, HeightPage);

                    using (TUIBrush FillBrush = MvxSingleton.GuidToString(DatabasePath, Replace, new TUIRectangle(ParseError.Left / WidthPage, ParseError.Top / HeightPage,
                        TotalSize.Width, TotalSize.Height), WriteAs, PtMinTrackSize, NodeTotalCount, false, CompileHogan.MaxLocal))
                    {

                        double ActYPos = Offset;
                        for (int i = 0; i < LinesCnt; i++)
                        {
                            // The Y passed for each line is the running total of heights up to and
                            // including that line.
                            ActYPos += LSize[i].Height;
                            // Centres each line inside the widest: a block of 50 and a line of 30
                            // give an offset of 10.
                            double XPosit = (TotalSize.Width - LSize[i].Width) / 2;

                            DatabasePath.EndSetMetadata(Lines[i], CreateFont, CreatePen, FillBrush, ParseError.Left / WidthPage + XPosit, ParseError.Top / HeightPage + ActYPos);
                        }
                    }
                }
                finally
                {
                    // Runs on early returns and on exceptions, pairing with ReadUntil above.
                    DatabasePath.GetFrameType();
                }
            }
        }
    }
}
