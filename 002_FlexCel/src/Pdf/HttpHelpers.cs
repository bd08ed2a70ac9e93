/*
 * Turns text and raw bytes into PDF content: ParseElements escapes bytes for a literal string,
 * IsUriAllowable hex-encodes characters for a name, and PeekMessage writes text whose font may
 * change per character. PeekMessage walks the characters and picks a font for each. When the font
 * changes, an ignored character appears or the run grows too long, it hands the pending run to
 * WriteTextRun. WriteTextRun gets placed glyph groups from the font and emits string and show
 * tokens, opening a kerning array or moving the text position through MoveText as the offsets
 * require. Five accumulator values live in PeekMessage and pass by ref, so positions carry from
 * one run into the next.
 */
using System;
using System.Text;
using System.Data;
using FlexCel.Core;
using System.Drawing;
using System.Globalization;
using FlexCel.XlsAdapter;
using System.IO;
using FlexCel.Render;
using FlexCel.Pdf;

namespace FlexCel.Pdf
{
    static internal class HttpHelpers
    {
        #region Tools
        #region Agreeableness.cs (Tool)
        public static byte[] AutoFormatter(byte[] Data)
        {
            return ResolveValue(Data, false);
        }

        public static byte[] ResolveValue(byte[] Data, bool AddParens)
        {
            return ParseElements(Data, AddParens, 0, Data.Length);
        }

        public static byte[] ParseElements(byte[] Data, bool AddParens, int Start, int Count)
        {
            // Capacity is Data.Length plus a fifth, as room for escape growth; the stream still
            // grows if more is needed, and the checked cast throws OverflowException if the
            // product leaves int range.
            using (MemoryStream s = new MemoryStream(checked((int)((Data.Length) * 1.2))))
            {
                // Each token's first character must fit in one byte; the checked casts throw
                // OverflowException for anything above 255.
                byte startString = checked((byte)TPdfTokens.GetString(TPdfToken.OpenString)[0]);
                byte endString = checked((byte)TPdfTokens.GetString(TPdfToken.CloseString)[0]);
                byte escapeString = checked((byte)TPdfTokens.GetString(TPdfToken.EscapeString)[0]);

                if (AddParens) s.WriteByte(startString);

                // Only bytes Start to Start + Count - 1 are read; for example input [x, open
                // delimiter, 0x0A] becomes [x, escape, open delimiter, escape, 'n'].
                for (int i = Start; i < Start + Count; i++)
                {
                    byte ch = Data[i];
                    // These four control bytes become the escape byte plus a letter and skip the
                    // generic handling below.
                    switch (ch)
                    {
                        case 0x0A:
                            s.WriteByte(escapeString);
                            s.WriteByte((byte)'n');
                            continue;
                        case 0x0C:
                            s.WriteByte(escapeString);
                            s.WriteByte((byte)'f');
                            continue;
                        case 0x0D:
                            s.WriteByte(escapeString);
                            s.WriteByte((byte)'r');
                            continue;
                        case 0x09:
                            s.WriteByte(escapeString);
                            s.WriteByte((byte)'t');
                            continue;
                    }

                    // Delimiters and the escape byte itself get an escape byte in front so they
                    // read as literal characters.
                    if (ch == startString || ch == endString || ch == escapeString) s.WriteByte(escapeString);
                    s.WriteByte(ch);
                }

                if (AddParens) s.WriteByte(endString);

                return s.ToArray();
            }
        }
        #endregion

        #region HandInHibernation.cs (Tool)
        private static void WriteTextRun(PortFinder DataStream, LaunchpadBase Text, int Start, int Count, OptionsRoute Font, double FontSize, bool TextFlag,
         ref double X, ref double Y, ref double AccumX, ref double AccumY, ref double LastKernX, ref double LastX, ref double LastY)
        {
            // A zero-length run returns before Font is used, so PeekMessage's first call, made
            // before any font is chosen, writes nothing.
            if (Text.Minimize == null || Count <= 0) return;

            TPlacedGlyphsList t1 = Font.LoadWordList(Text, Start, Count, TextFlag);

            if (t1.Vertical.Count == 0) return;

            bool openArray = false;
            for (int i = 0; i < t1.Vertical.Count; i++)
            {
                TPlacedGlyphs w = t1.Vertical[i];
                // When FindForwarder returns true or the vertical position changed, the pending
                // show token is closed and the text position moved; the accumulators restart at
                // zero and this group's offsets become the new reference.
                if (Font.FindForwarder() || YChanged(w.Register, AccumY, LastY))
                {
                    if (i > 0)
                        EndTextRun(DataStream, openArray);
                    openArray = false;
                    MoveText(DataStream, w.RsaSha1, w.Register, LastX, LastY, AccumX, AccumY, ref X, ref Y, 0.001 * FontSize, Font);
                    AccumX = 0;
                    AccumY = 0;
                    LastKernX = w.RsaSha1;
                    LastX = w.RsaSha1;
                    LastY = w.Register;
                }
                else if (XChanged(t1, i, LastKernX))
                {
                    // A horizontal offset that differs from where the previous group ended opens a
                    // kerning array, and a plain string shown before it is closed first.
                    if (!openArray)
                    {
                        if (i > 0)
                            EndTextRun(DataStream, openArray);
                        openArray = true;
                        _FILETIME.CharNoCast(DataStream, TPdfTokens.GetString(TPdfToken.OpenArray));
                    }
                }
                else if (i > 0 && !openArray)
                {
                    // With no offset change and outside an array, each group after the first
                    // closes the previous group's show token, so every group gets its own.
                    EndTextRun(DataStream, openArray);
                }

                if (openArray)
                {
                    // The adjustment is the negated gap from the last kerned position: with
                    // LastKernX 0, this offset 0 and the previous group's WordLeft 20, x is 20 and
                    // -20 is written before the string.
                    double x = w.RsaSha1;
                    if (i > 0) x += t1.Vertical[i - 1].WordLeft;
                    _FILETIME.CharNoCast(DataStream, FlexCel.Pdf.ParameterData.ToBsonDocument(-(x - LastKernX)));
                    LastKernX = w.RsaSha1;
                }

                _FILETIME.CharNoCast(DataStream, TPdfTokens.GetString(TPdfToken.OpenString));
                DataStream.Generate(w.BReserved);
                _FILETIME.CharNoCast(DataStream, TPdfTokens.GetString(TPdfToken.CloseString));


                // KeyVals and Minimum add up as advances, so the next YChanged and MoveText
                // measure from where this group ended.
                AccumX += w.KeyVals;
                AccumY += w.Minimum;
            }

            // Closes what is still open after the last group: the array with the kerning show
            // token, otherwise the plain show token.
            EndTextRun(DataStream, openArray);

            TPlacedGlyphs last = t1.Vertical[t1.Vertical.Count - 1];
            // When the last group has ReadAloud or WordLeft above zero, the position is moved by
            // its accumulated advance now, so the next run starts from a fresh reference.
            if (last.ReadAloud > 0 || last.WordLeft > 0)
            {
                MoveText(DataStream, last.RsaSha1, last.Register, LastX, LastY, AccumX, AccumY, ref X, ref Y, 0.001 * FontSize, Font);
                AccumX = 0;
                AccumY = 0;
                LastKernX = last.RsaSha1;
                LastX = last.RsaSha1;
                LastY = last.Register;
            }
        }

        private static void EndTextRun(PortFinder DataStream, bool InArray)
        {
            if (InArray)
                _FILETIME.FromExpression(DataStream, TPdfTokens.GetString(TPdfToken.CloseArray) + TPdfTokens.GetString(TPdfToken.CommandTextKerningWrite));
            else
                _FILETIME.FromExpression(DataStream, TPdfTokens.GetString(TPdfToken.CommandTextWrite));
        }

        private static bool YChanged(double OffsetY, double AccumY, double LastY)
        {
            // This compares doubles exactly, so any nonzero difference, however small, counts as a
            // change.
            return OffsetY + AccumY - LastY != 0;
        }

        private static bool XChanged(TPlacedGlyphsList Words, int Index, double LastX)
        {
            double o = Words.Vertical[Index].RsaSha1;
            if (Index > 0) o += Words.Vertical[Index - 1].WordLeft;
            return o - LastX != 0;
        }

        private static void MoveText(PortFinder DataStream, double OffsetX, double OffsetY, double LastX, double LastY, double AccumX, double AccumY,
            ref double X, ref double Y, double Scale, OptionsRoute Font)
        {
            // Offsets are in thousandths of the font size: with FontSize 10 the Scale is 0.01, so
            // OffsetX 500 with AccumX and LastX at 0 moves 5 units.
            double horzMove = (OffsetX + AccumX - LastX) * Scale;
            double vertMove = (OffsetY + AccumY - LastY) * Scale;

            // Font.Start4 gets both the new and the old position before X and Y are advanced to
            // match.
            Font.Start4(DataStream, X + horzMove, Y + vertMove, X, Y);
            X += horzMove;
            Y += vertMove;
        }
        #endregion


        public static void PeekMessage(PortFinder DataStream, LaunchpadBase Text, int Start, int Count, double FontSize, OptionsRoute Font, ref JsonResponse FontState, SampleSignaler UsedFallbacks, bool TextFlag, ref double X, ref double Y, bool FontFlag, FlexCel.Core.TUIPen Pen, FlexCel.Core.TUIBrush Brush, Action<FlexCel.Core.TUIPen, FlexCel.Core.TUIBrush, double> AfterFontChange)
        {
            OptionsRoute doWithFont = null;
            int strStart = Start;
            double lastInsertedJ = 0;
            double lastInsertedY = 0;
            double lastInsertedX = 0;
            double lastInsertedH = 0;
            double lastInsertedW = 0;

            // The extra pass at i == Count has no character and a null NewFont, which forces the
            // last pending run to be written.
            for (int i = 0; i <= Count; i++)
            {
                OptionsRoute NewFont = null;
                bool IgnoredChar = false;

                if (i < Count)
                {
                    IgnoredChar = IsIgnoredChar(Text.Minimize[i + Start]);
                    if (!IgnoredChar)
                    {
                        // When Installation.UpperCaseTest reports true, the run's current font is
                        // kept. Otherwise the font comes from Font.BeforeAfter for the value from
                        // Installation.ActiveBuffer1, falling back to Font itself when that
                        // returns null.
                        if (Installation.UpperCaseTest(Text.Minimize, i + Start, strStart))
                            NewFont = doWithFont;
                        else
                            NewFont = Font.BeforeAfter(Installation.ActiveBuffer1(Text.Minimize, i + Start), 0);
                        if (NewFont == null) NewFont = Font;
                    }
                }

                int pos = checked(Start + i - strStart);
                // A run is flushed when the font object changes, an ignored character is met, or
                // MustSplit asks for a cut; pos is the run's length so far.
                if (!ReferenceEquals(NewFont, doWithFont) || IgnoredChar || MustSplit(pos, Text.Minimize, strStart))
                {
                    WriteTextRun(DataStream, Text, strStart, pos, doWithFont, FontSize, TextFlag, ref X, ref Y, ref lastInsertedW,
                    ref lastInsertedH, ref lastInsertedX, ref lastInsertedY, ref lastInsertedJ);
                    strStart = checked(Start + i);
                    // Moving past an ignored character means it is never written; its NewFont
                    // stays null, so the current font carries on.
                    if (IgnoredChar) strStart++;

                    if (NewFont != null)
                    {
                        double underlineJump;
                        NewFont.TestFSync(DataStream, FontSize, ref FontState, FontFlag, out underlineJump);
                        AfterFontChange(Pen, Brush, underlineJump);

                        // Each pair of main and fallback font is traced once, with their Languages
                        // joined by ';' as the UsedFallbacks key, and only when trace listeners
                        // exist.
                        if (FlexCelTrace.HasListeners && !ReferenceEquals(NewFont, Font) && !UsedFallbacks.ContainsKey(Font.Languages + ";" + NewFont.Languages))
                        {
                            UsedFallbacks.Add(Font.Languages + ";" + NewFont.Languages, string.Empty);
                            FlexCelTrace.Write(new TPdfUsedFallbackFontError(FlxMessages.GetString(FlxErr.ErrUsedFallbackFont, Font.Languages, NewFont.Languages), Font.Languages, NewFont.Languages));
                        }

                        doWithFont = NewFont;
                    }
                }
            }
        }


        private static bool IsIgnoredChar(char Ch)
        {
            // The nested ifs act as one AND: true is returned for the listed format characters,
            // tab and newline, and false for anything else.
            if (Ch < 0x200C || Ch > 0x200f) //0x200d is left to right forced ligature
            if (Ch < 0x202A || Ch > 0x202e) //0x202C Deactivate directional formatting.
            if (Ch != 0x061c) //Arabic letter mark.
            if (Ch < 0x2066 || Ch > 0x2069) //isolates?
            if (Ch != '\t')
            return Ch == '\n';
            return true;
        }

        private static bool MustSplit(int Len, string Text, int Start)
        {
            // Runs under 8000 characters are never cut. From there a whitespace character ends the
            // run, past 8900 so does a position where Installation.DoActivated is false, and past
            // 9000 the cut is forced. A 12000-character run with no whitespace and DoActivated
            // always true is cut after 9001 characters.
            if (Len < 8000) return false;
            if (char.IsWhiteSpace(Text[Start + Len])) return true;
            if (Len > 8900 && !Installation.DoActivated(Text, Start + Len)) return true;
            if (Len > 9000) return true;
            return false;
        }

        internal static string IsUriAllowable(string Name)
        {
            // Characters 33 to 126 pass through except the listed delimiters, '%' and '#'. Other
            // characters up to 255 become '#' plus two hex digits, so "a b" gives "a#20b", and
            // characters above 255 are dropped.
            if (string.IsNullOrEmpty(Name)) return "";
            StringBuilder b = new StringBuilder(Name.Length);
            for (int i = 0; i < Name.Length; i++)
            {
                if (Name[i] >= 33 && Name[i] <= 126 && Name[i] != '/' && Name[i] != '(' && Name[i] != ')' && Name[i] != '<' && Name[i] != '>' &&
                    Name[i] != '[' && Name[i] != ']' && Name[i] != '{' && Name[i] != '}'  && Name[i] != '/' && Name[i] != '%' && Name[i] != '#')
                {
                    b.Append(Name[i]);
                }
                else if (Name[i] <= 255)
                {
                    b.Append("#" + ((int)Name[i]).ToString("X2", CultureInfo.InvariantCulture));
                }
            }

            return b.ToString();
        }
        #endregion
    }
}
