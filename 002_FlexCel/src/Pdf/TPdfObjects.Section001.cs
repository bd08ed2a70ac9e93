/*
 * Turns bytes and text into PDF content-stream output. Byte arrays become literal strings with
 * delimiters and control bytes escaped, and names become printable ASCII with #hex escapes.
 * StartDragDrop walks a text span, picks a font for each character (falling back from the main
 * font when needed) and hands each same-font run to WriteRun. WriteRun gets glyphs from that font
 * and writes show commands, moves and kerning arrays. The pen position X, Y and the accumulators
 * are passed by ref through these calls, so the next run starts where the last one ended.
 * CaptureProxy writes the object headers, endings and references around such content.
 */
using System;
using System.IO;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal static class FastSerializer
	{
		/// <summary>
		/// Escapes the whole array without adding the open and close delimiters.
		/// </summary>
		public static byte[] IsTask(byte[] Data)
		{
            return Grouping2(Data, false);
		}

		public static byte[] Grouping2(byte[] Data, bool IsString)
		{
			return EmitEvents(Data, IsString, 0, Data.Length);
		}

		/// <summary>
		/// Output grows only through escapes. For example, bytes a ( b \n with delimiters become (
		/// a escape ( b escape n ), ten bytes from four. The initial capacity of 1.2 times the
		/// input length is only a hint, since the stream grows past it. The range
		/// StartIndex..StartIndex+Count must lie inside Data or indexing throws.
		/// </summary>
		public static byte[] EmitEvents(byte[] Data, bool AddDelimiters, int StartIndex, int Count)
		{
			using (MemoryStream ms = new MemoryStream((int)(Data.Length * 1.2)))
			{
				// The checked cast throws OverflowException if a token's first character is above
				// 255, so it can never be truncated into a wrong byte.
				byte cOpenString = checked((byte)TPdfTokens.GetString(TPdfToken.OpenString)[0]);
				byte cCloseString = checked((byte)TPdfTokens.GetString(TPdfToken.CloseString)[0]);
				byte cescapeString = checked((byte)TPdfTokens.GetString(TPdfToken.EscapeString)[0]);

				if (AddDelimiters) ms.WriteByte(cOpenString);

				for (int i = StartIndex; i < checked(StartIndex + Count); i++)
				{
					byte cCurr = Data[i];
					switch (cCurr)
					{
						// Each control byte becomes the escape byte plus a letter, so line breaks
						// and tabs never appear raw inside the string.
						case 10: //\n
							ms.WriteByte(cescapeString); ms.WriteByte(110);
							break;

						case 12: //\f
							ms.WriteByte(cescapeString); ms.WriteByte(102);
							break;

						case 13: //\r
							ms.WriteByte(cescapeString); ms.WriteByte(114);
							break;

						case 9:  //\t
							ms.WriteByte(cescapeString); ms.WriteByte(116);
							break;

						default:
							// Delimiters and the escape byte itself are prefixed with the escape
							// byte so the string stays balanced. Every other byte, including those
							// above 127, is copied unchanged.
							if (cCurr == cOpenString || cCurr == cCloseString || cCurr == cescapeString) ms.WriteByte(cescapeString);
							ms.WriteByte(cCurr);
							break;
					}
				}

				if (AddDelimiters) ms.WriteByte(cCloseString);

				return ms.ToArray();
			}
		}

        /// <summary>
        /// Does nothing for null text, a non-positive Count or an empty glyph list. A vertical
        /// change, or TraceTest being true, closes the current show command and writes a move to
        /// the glyph. A horizontal offset change opens a kerning array. Otherwise, from the second
        /// glyph on, each glyph's string is closed by its own show command.
        /// </summary>
        private static void WriteRun(Int32JsonToken DataStream, ConfirmOrder Text, int StartIndex, int Count, BsonInfo Font, double FontSize, bool LayoutFlag, ref double X, ref double Y, ref double AccumX, ref double AccumY, ref double LastOffset, ref double LastX, ref double LastY)
        {
            if (Text.Secondary == null || Count <= 0) return;

            LoadStopped Glyphs = Font.PopContext(Text, StartIndex, Count, LayoutFlag);
            if (Glyphs.Binary.Count == 0) return;

            bool InArray = false;
            for (int i = 0; i < Glyphs.Binary.Count; i = checked(i + 1))
            {
                InsertFlags Glyph = Glyphs.Binary[i];
                if (Font.TraceTest() || NeedsMove(Glyph.Hashcode, AccumY, LastY))
                {
                    if (i > 0) CloseRun(DataStream, InArray);
                    InArray = false;

                    // The scale is 0.001 times FontSize, so with size 10 a difference of 500 glyph
                    // units moves the pen 5 units.
                    MoveText(DataStream, Glyph.DelayTime, Glyph.Hashcode, LastX, LastY, AccumX, AccumY, ref X, ref Y, 0.001 * FontSize, Font);
                    // After a move, the accumulators restart at zero so the next move is measured
                    // from this glyph.
                    AccumX = 0;
                    AccumY = 0;
                    LastOffset = Glyph.DelayTime;
                    LastX = Glyph.DelayTime;
                    LastY = Glyph.Hashcode;
                }
                else if (NeedsKerning(Glyphs, i, LastOffset))
                {
                    if (!InArray)
                    {
                        if (i > 0) CloseRun(DataStream, InArray);
                        InArray = true;
                        CurrentChain.TryGetMethod(DataStream, TPdfTokens.GetString(TPdfToken.OpenArray));
                    }
                }
                else if (i > 0 && !InArray) CloseRun(DataStream, InArray);

                if (InArray)
                {
                    double Offset = Glyph.DelayTime;
                    // The offset adds the previous glyph's PrimaryContext. A glyph with DelayTime
                    // 30 after one with PrimaryContext 90, and LastOffset 0, writes -120 into the
                    // array.
                    if (i > 0) Offset = Offset + Glyphs.Binary[checked(i - 1)].PrimaryContext;

                    CurrentChain.TryGetMethod(DataStream, ConsoleMain.MiLightRed(-(Offset - LastOffset)));
                    LastOffset = Glyph.DelayTime;
                }

                CurrentChain.TryGetMethod(DataStream, TPdfTokens.GetString(TPdfToken.OpenString));
                DataStream.SetKeyColumns(Glyph.TokenScope);
                CurrentChain.TryGetMethod(DataStream, TPdfTokens.GetString(TPdfToken.CloseString));
                // The accumulators add up each glyph's ReflectedType and Expando, so NeedsMove and
                // MoveText can compare where the pen ended with where the next glyph sits.
                AccumX += Glyph.ReflectedType;
                AccumY += Glyph.Expando;
            }

            // Flushes the last string with a plain or kerned show command, depending on whether an
            // array is open.
            CloseRun(DataStream, InArray);
            InsertFlags LastGlyph = Glyphs.Binary[checked(Glyphs.Binary.Count - 1)];
            // A trailing PrimaryContext or NormalSched on the last glyph triggers a final move, so
            // X and Y end at the true pen position for the next run.
            if (LastGlyph.NormalSched > 0d || LastGlyph.PrimaryContext > 0d)
            {
                MoveText(DataStream, LastGlyph.DelayTime, LastGlyph.Hashcode, LastX, LastY, AccumX, AccumY, ref X, ref Y, 0.001 * FontSize, Font);
                AccumX = 0;
                AccumY = 0;
                LastOffset = LastGlyph.DelayTime;
                LastX = LastGlyph.DelayTime;
                LastY = LastGlyph.Hashcode;
            }
        }

        private static void CloseRun(Int32JsonToken DataStream, bool InArray)
        {
            if (InArray) CurrentChain.TestSelectMany(DataStream, TPdfTokens.GetString(TPdfToken.CloseArray) + TPdfTokens.GetString(TPdfToken.CommandTextKerningWrite));
            else CurrentChain.TestSelectMany(DataStream, TPdfTokens.GetString(TPdfToken.CommandTextWrite));
        }

        private static bool NeedsMove(double GlyphY, double AccumY, double LastY)
        {
            // Uses an exact floating-point compare, so any nonzero difference forces a move.
            return !(GlyphY + AccumY - LastY == 0);
        }

        private static bool NeedsKerning(LoadStopped Glyphs, int Index, double LastOffset)
        {
            double Offset = Glyphs.Binary[Index].DelayTime;
            if (Index > 0) Offset = Offset + Glyphs.Binary[checked(Index - 1)].PrimaryContext;
            return !(Offset - LastOffset == 0);
        }

        private static void MoveText(Int32JsonToken DataStream, double GlyphX, double GlyphY, double LastX, double LastY, double AccumX, double AccumY, ref double X, ref double Y, double Scale, BsonInfo Font)
        {
            // Both deltas are in glyph units until scaled. The font writes the move from the old
            // position to the new one before X and Y are updated.
            double dx = (GlyphX + AccumX - LastX) * Scale;
            double dy = (GlyphY + AccumY - LastY) * Scale;
            Font.OpenStream(DataStream, X + dx, Y + dy, X, Y);
            X = X + dx;
            Y = Y + dy;
        }

        /// <summary>
        /// The loop runs to Count inclusive. The extra pass has no font and differs from LastFont,
        /// which flushes the final run. On the first character LastFont is null, so a zero-length
        /// WriteRun returns at once and only the font is selected.
        /// </summary>
        public static void StartDragDrop(Int32JsonToken DataStream, ConfirmOrder Text, int StartIndex, int Count, double FontSize, BsonInfo Font, ref TransformToSsa FontState, FullUrlModel UsedFallbackFonts, bool LayoutFlag, ref double X, ref double Y, bool FontFlag, TUIPen Pen, TUIBrush Brush, Action<TUIPen, TUIBrush, double> AfterFontChange)
        {
            BsonInfo LastFont = null;
            int RunStart = StartIndex;
            double AccumX = 0;
            double AccumY = 0;
            double LastOffset = 0;
            double LastX = 0;
            double LastY = 0;

            for (int i = 0; i <= Count; i = checked(i + 1))
            {
                BsonInfo NewFont = null;
                bool ZeroWidth = false;
                if (i < Count)
                {
                    ZeroWidth = IsZeroWidthChar(Text.Secondary[checked(i + StartIndex)]);
                    if (!ZeroWidth)
                    {
                        // When GetPageHtml holds for this position, the previous font is kept
                        // instead of looking one up for this character.
                        if (FakeProcessor.GetPageHtml(Text.Secondary, checked(i + StartIndex), RunStart)) NewFont = LastFont;
                        else NewFont = Font.ForwardChar1(FakeProcessor.BitwiseAndTest(Text.Secondary, checked(i + StartIndex)), 0);

                        // If no font is found for the character, the main font is used.
                        if (NewFont == null) NewFont = Font;
                    }
                }

                int RunLength = checked(StartIndex + i - RunStart);
                if (!ReferenceEquals(NewFont, LastFont) || ZeroWidth || IsRunTooLong(RunLength, Text.Secondary, RunStart))
                {
                    WriteRun(DataStream, Text, RunStart, RunLength, LastFont, FontSize, LayoutFlag, ref X, ref Y, ref AccumX, ref AccumY, ref LastOffset, ref LastX, ref LastY);
                    RunStart = checked(StartIndex + i);
                    // The zero-width character is skipped, so it is never written. NewFont stays
                    // null for it, so the current font remains selected.
                    if (ZeroWidth) RunStart = checked(RunStart + 1);

                    if (NewFont != null)
                    {
                        double NewFontSize;
                        // Asymmetric writes the font selection and reports the size used. The
                        // callback receives that size along with the pen and brush.
                        NewFont.Asymmetric(DataStream, FontSize, ref FontState, FontFlag, out NewFontSize);
                        AfterFontChange(Pen, Brush, NewFontSize);

                        // The key joins the main and fallback names with ';', so each pair is
                        // traced only once per dictionary.
                        if (FlexCelTrace.HasListeners && !ReferenceEquals(NewFont, Font) && !UsedFallbackFonts.ContainsKey(Font.PluralName + ";" + NewFont.PluralName))
                        {
                            UsedFallbackFonts.Add(Font.PluralName + ";" + NewFont.PluralName, string.Empty);
                            FlexCelTrace.Write(new TPdfUsedFallbackFontError(FlxMessages.GetString(FlxErr.ErrUsedFallbackFont, new object[] { Font.PluralName, NewFont.PluralName }), Font.PluralName, NewFont.PluralName));
                        }

                        LastFont = NewFont;
                    }
                }
            }
        }

        private static bool IsZeroWidthChar(char c)
        {
            // Control characters take no space
            if (c >= '\u200C' && c <= '\u200F') return true;
            if (c >= '\u202A' && c <= '\u202E') return true;
            if (c == '\u061C') return true;
            // Tab is treated the same way, so tabs are dropped from runs rather than shown.
            if (c >= '\u2066' && c <= '\u2069') return true;
            if (c == '\t') return true;

            return false;
        }

        /// <summary>
        /// Runs are only split at 8000 characters or more. From there a split happens at
        /// whitespace. Past 8900 a split happens unless HttpUrl holds at that position, and past
        /// 9000 always. For example, 8500 characters ending before a letter are not split. The
        /// character checked is the one just after the run.
        /// </summary>
        private static bool IsRunTooLong(int RunLength, string Text, int RunStart)
        {
            if (RunLength < 8000) return false;

            if (char.IsWhiteSpace(Text[checked(RunStart + RunLength)])) return true;

            if (RunLength > 8900 && !FakeProcessor.HttpUrl(Text, checked(RunStart + RunLength))) return true;

            if (RunLength > 9000) return true;

            return false;
        }

        internal static string WrapMessage(string Name)
        {
            if (string.IsNullOrEmpty(Name))
                return "";
            var Result = new StringBuilder(Name.Length);

            for (int i = 0; i < Name.Length; i = checked(i + 1))
            {
                // Printable ASCII is kept except PDF delimiters, '%' and '#'. The remaining
                // characters up to U+00FF become '#' plus two hex digits, so "A B" becomes
                // "A#20B". Characters above U+00FF are dropped.
                if (Name[i] >= '!' && Name[i] <= '~' &&
                    Name[i] != '/' && Name[i] != '(' && Name[i] != ')' && Name[i] != '<' && Name[i] != '>' &&
                    Name[i] != '[' && Name[i] != ']' && Name[i] != '{' && Name[i] != '}' && Name[i] != '/' && Name[i] != '%' && Name[i] != '#')
                    Result.Append(Name[i]);
                else if (Name[i] <= '\u00FF')
                {
                    Result.Append('#' + (((int)Name[i]).ToString("X2")));
                }
            }

            return Result.ToString();
        }
    }

    internal static class CaptureProxy
    {
        /// <summary>
        /// In Diagnostics mode it registers the object through CollectNodes and GetMarshalInfo
        /// instead of writing an object header. Otherwise it calls TryWithKey and writes the header
        /// with the id formatted in invariant culture.
        /// </summary>
        public static void IanaToWindows(ReadOnlySet Objects, Int32JsonToken DataStream, int ObjectId)
        {
            if (DataStream.Diagnostics)
            {
                DataStream.CollectNodes(Objects, ObjectId);
                Objects.GetMarshalInfo(ObjectId, DataStream.SetProcedures(Objects), DataStream.ScriptArgs);
            }
            else
            {
                Objects.TryWithKey(ObjectId, DataStream);

                CurrentChain.TestSelectMany(DataStream, string.Format(System.Globalization.CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.Obj), ObjectId));
            }
        }

        public static void TestSave(Int32JsonToken DataStream)
        {
            // Matches IanaToWindows: the end token is written only when a header was written.
            if (!DataStream.Diagnostics)
                CurrentChain.TestSelectMany(DataStream, TPdfTokens.GetString(TPdfToken.EndObj));
        }

        public static void TestOkTrue(Int32JsonToken DataStream, int ObjectId)
        {
            CurrentChain.TestSelectMany(DataStream, string.Format(System.Globalization.CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.CallObj), ObjectId));
        }

        public static string OnDeleteLine(int ObjectId)
        {
            // Builds the same reference text that TestOkTrue writes, returned as a string instead.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.CallObj), ObjectId);
        }
    }
}
