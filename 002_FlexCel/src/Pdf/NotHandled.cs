/*
 * Turns a span of characters into PDF text-show commands, and escapes bytes for PDF literal
 * strings. AddSourceFile picks a font for each character. When the font changes, a control mark
 * appears or a run grows too long, it hands the pending run to LogException with the previous
 * font. LogException emits plain or kerned show operators and moves the text position through
 * CheckForRequest, sharing the pen state by reference. TestDistinctId separately encodes text as a
 * PDF name.
 */
using System;
using System.Text;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    static class NotHandled
    {
        /// <summary>
        /// Escapes without adding the enclosing parentheses.
        /// </summary>
        public static byte[] ForwardTo(byte[] Text)
        {
            return TryGetViewData(Text, false);
        }

        public static byte[] TryGetViewData(byte[] Text, bool Unicode)
        {
            return Casting(Text, Unicode, 0, Text.Length);
        }

        /// <summary>
        /// Escapes Count bytes starting at Index. Delimiters and backslash get a backslash prefix,
        /// and newline, form feed, return and tab become two-character escapes, so a(b becomes
        /// a\(b. Parentheses wrap the result only when Unicode is true.
        /// </summary>
        public static byte[] Casting(byte[] Text, bool Unicode, int Index, int Count)
        {

            // The 1.2 factor only sizes the initial buffer.
            using (MemoryStream ms = new MemoryStream((int)(Text.Length * 1.2)))
            {

                Byte LP = (byte)TPdfTokens.GetString(TPdfToken.OpenString)[0];
                Byte RP = (byte)TPdfTokens.GetString(TPdfToken.CloseString)[0];
                byte BS = (byte)TPdfTokens.GetString(TPdfToken.EscapeString)[0];

                if (Unicode)
                    ms.WriteByte(LP);

                for (int i = Index; i < Index + Count; i++)
                {
                    byte Data = Text[i];
                    switch (Data)
                    {
                        //these ones are always escaped.
                        case (byte)'\n':
                            ms.WriteByte(BS);
                            ms.WriteByte((byte)'n');
                            continue;
                        case (byte)'\f':
                            ms.WriteByte(BS);
                            ms.WriteByte((byte)'f');
                            continue;
                        case (byte)'\r':
                            ms.WriteByte(BS);
                            ms.WriteByte((byte)'r');
                            continue;
                        case (byte)'\t':
                            ms.WriteByte(BS);
                            ms.WriteByte((byte)'t');
                            continue;
                    }

                    if ((Data == LP) || (Data == RP) || (Data == BS))
                        ms.WriteByte(BS);

                    ms.WriteByte(Data);
                }

                if (Unicode)
                    ms.WriteByte(RP);

                return ms.ToArray();
            }
        }


        #region Send to Adapters
        /// <summary>
        /// Writes the run from StartWord to EndWord in the given font, which splits it into pieces.
        /// A piece off the current baseline, or any piece when AtomDigits is true, closes the
        /// operator and moves the pen. A piece that starts away from Pos opens a kerning array.
        /// </summary>
        private static void LogException(SimpleObjectC Stream, MyBehavior WriteToken, int StartWord, int EndWord, BackingField ValueFont, double HForwardTo, bool IsWinAnsi, ref double WidthX, ref double WidthY, ref double XAdj, ref double YAdj, ref double Pos, ref double OldPosX, ref double TxtRise)
        {
            // An empty run returns before the font is touched, so the font may be null then.
            if ((WriteToken.ExecuteImpl == null) || (EndWord <= 0)) return;

            QuartzServer b = ValueFont.DependsOnIis(WriteToken, StartWord, EndWord, IsWinAnsi);
            if (b.Children.Count == 0) return;

            bool InArray = false;

            CodeException s;
            for (int i = 0; i < b.Children.Count; i++)
            {
                s = b.Children[i];
                if (ValueFont.AtomDigits() || HasSingleUpdate(s.LeftThumb, YAdj, TxtRise))
                {
                    // The operator is closed while InArray still holds its old value, so the
                    // matching closing token is chosen.
                    if (i > 0) EndInSureWal(Stream, InArray);
                    InArray = false;
                    CheckForRequest(Stream, s.FakePublisher, s.LeftThumb, OldPosX, TxtRise, XAdj, YAdj, ref WidthX, ref WidthY,
                        0.001 * HForwardTo, ValueFont);

                    XAdj = 0;
                    YAdj = 0;
                    Pos = s.FakePublisher;
                    OldPosX = s.FakePublisher;
                    TxtRise = s.LeftThumb;
                }
                else if (TestOrderBy(b, i, Pos))
                {
                    if (!InArray)
                    {
                        if (i > 0) EndInSureWal(Stream, InArray);
                        InArray = true;
                        TableItem.Authenticate(Stream, TPdfTokens.GetString(TPdfToken.OpenArray));
                    }
                }
                else if (!InArray && i > 0)
                {
                    EndInSureWal(Stream, InArray);
                }

                if (InArray)
                {
                    // The expected start is FakePublisher plus the previous piece's ConstKey, and
                    // the negated gap from Pos is written. For example, Pos 100, FakePublisher 95
                    // and ConstKey 10 give an expected start of 105 and a kerning number of -5.
                    double HasAfterUpdate = s.FakePublisher;
                    if (i > 0)
                        HasAfterUpdate += (b.Children[i - 1].ConstKey);

                    TableItem.Authenticate(Stream, OAuthProvider.FindBundle(-(HasAfterUpdate - Pos)));
                    Pos = s.FakePublisher;
                }


                TableItem.Authenticate(Stream, TPdfTokens.GetString(TPdfToken.OpenString));
                Stream.GetRuleSet(s.Scheduler);
                TableItem.Authenticate(Stream, TPdfTokens.GetString(TPdfToken.CloseString));
                XAdj = XAdj + s.OAuthTokens;
                YAdj = YAdj + s.HttpWebRequest;

            }
            EndInSureWal(Stream, InArray);


            // A positive FlashKey or ConstKey on the last piece needs one more move after the run.
            s = b.Children[b.Children.Count - 1];
            if ((s.FlashKey > 0) || (s.ConstKey > 0))
                CheckForRequest(Stream, s.FakePublisher, s.LeftThumb, OldPosX, TxtRise, XAdj, YAdj, ref WidthX, ref WidthY,
                    0.001 * HForwardTo, ValueFont);

        }

        /// <summary>
        /// A kerned show closes its array first, and each operator ends with a newline.
        /// </summary>
        private static void EndInSureWal(SimpleObjectC Doc, bool IsInArray)
        {
            if (IsInArray)
                TableItem.FindModelType(Doc, TPdfTokens.GetString(TPdfToken.CloseArray) + TPdfTokens.GetString(TPdfToken.CommandTextKerningWrite));
            else
                TableItem.FindModelType(Doc, TPdfTokens.GetString(TPdfToken.CommandTextWrite));

        }

        /// <summary>
        /// True when the piece's vertical position plus the pending YAdj differs from the current
        /// rise, which requires an explicit move.
        /// </summary>
        private static bool HasSingleUpdate(double TxtMatrix, double YAdj, double TxtRise)
        {
            return (TxtMatrix + YAdj - TxtRise) != 0;
        }

        /// <summary>
        /// Uses the same expected start as the kerning number in LogException.
        /// </summary>
        private static bool TestOrderBy(QuartzServer Field, int sn, double aoldPosUpdate)
        {
            double HasAfterUpdate = Field.Children[sn].FakePublisher;
            if (sn > 0) HasAfterUpdate += (Field.Children[sn - 1].ConstKey);
            return ((HasAfterUpdate - aoldPosUpdate) != 0);
        }

        /// <summary>
        /// Computes the step from the old position plus the pending adjustments, scaled by
        /// aFontScale. It reports the new and previous positions to the font and adds the step to
        /// aWidthX and aWidthY. For example, AWidth 500, aXAdj 20 and aoldPosX 0 at scale 0.01 step
        /// 5.2.
        /// </summary>
        private static void CheckForRequest(SimpleObjectC Doc, double AWidth, double aTxtMatrix, double aoldPosX, double aoldPosY, double aXAdj, double aYAdj,
            ref double aWidthX, ref double aWidthY, double aFontScale, BackingField Profile)
        {
            double Width = (AWidth + aXAdj - aoldPosX) * aFontScale;
            double HForwardTo = (aTxtMatrix + aYAdj - aoldPosY) * aFontScale;
            Profile.TryAddRule(Doc, aWidthX + Width, aWidthY + HForwardTo, aWidthX, aWidthY);

            aWidthX += Width;
            aWidthY += HForwardTo;
        }
        #endregion

        #region Add to Doc
        /// <summary>
        /// Processes TextEnd characters starting at TextStart. The loop runs one step past the end
        /// with no character, so the last pending run can be written.
        /// </summary>
        public static void AddSourceFile(SimpleObjectC Doc, MyBehavior TagBuilder, int TextStart, int TextEnd, double FontSize, BackingField Font, ref CompileSym UsedGlyphs, Model9 GlyphWidths, bool ForceFlag, ref double WidthX, ref double WidthY, bool IgnoreExtraSpacesThisRun, FlexCel.Core.TUIPen DrawPen, FlexCel.Core.TUIBrush DrawBrush, Action<FlexCel.Core.TUIPen, FlexCel.Core.TUIBrush, double> FillText)
        {
            BackingField MainFont = null;
            int StartFace = TextStart;

            double XAdj = 0;
            double YAdj = 0;
            double Pos = 0;
            double OldPosX = 0;
            double TxtRise = 0;

            #region Give Fonts
            for (int sn = 0; sn <= TextEnd; sn++)
            {
                BackingField Temp = null;
                bool ResultObject = false;

                if (sn < TextEnd)
                {
                    // Control and direction marks end the current run and are never written.
                    ResultObject = AddEnumMember(TagBuilder.ExecuteImpl[sn + TextStart]);
                    if (!ResultObject)
                    {
                        // When GetPageDetails is true, the character stays in the current font
                        // without a lookup.
                        if (FakePolicy2.GetPageDetails(TagBuilder.ExecuteImpl, sn + TextStart, StartFace))
                            Temp = MainFont;
                        else
                            Temp = Font.WriteRowCount(FakePolicy2.CountDown(TagBuilder.ExecuteImpl, sn + TextStart), 0);

                        if (null == Temp) //Not found and no fallback
                            Temp = Font; //we will write this character using a glyph of "notdef".
                    }
                }

                // At sn 0 the pending run length si is 0, so the first LogException call returns
                // at once while MainFont is still null.
                int si = TextStart + sn - StartFace;
                if (Temp != MainFont || ResultObject || IsUnderSize(si, TagBuilder.ExecuteImpl, StartFace))
                {
                    LogException(Doc, TagBuilder, StartFace, si, MainFont, FontSize, ForceFlag, ref WidthX, ref WidthY, ref XAdj, ref YAdj, ref Pos, ref OldPosX, ref TxtRise);
                    StartFace = TextStart + sn;
                    if (ResultObject) StartFace++; //the control character itself is not written.


                    //start another show.
                    if (Temp != null)
                    {

                        double DeltaX;
                        Temp.BuildCache(Doc, FontSize, ref UsedGlyphs, IgnoreExtraSpacesThisRun, out DeltaX);
                        FillText(DrawPen, DrawBrush, DeltaX);
                        // GlyphWidths serves as a set of font pairs here. Each fallback from Font
                        // to another font is therefore reported once per set, and only while trace
                        // listeners exist.
                        if (FlexCelTrace.HasListeners && Temp != Font && !GlyphWidths.ContainsKey(Font.CorObjectValue + ";" + Temp.CorObjectValue))
                        {
                            GlyphWidths.Add(Font.CorObjectValue + ";" + Temp.CorObjectValue, string.Empty);
                            FlexCelTrace.Write(new TPdfUsedFallbackFontError(FlxMessages.GetString(FlxErr.ErrUsedFallbackFont, Font.CorObjectValue, Temp.CorObjectValue), Font.CorObjectValue, Temp.CorObjectValue));
                        }

                        MainFont = Temp;
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// True for the zero-width joiner and non-joiner, the left-to-right and right-to-left
        /// marks, bidirectional embeddings, overrides and isolates, the Arabic letter mark, and
        /// tab.
        /// </summary>
        private static bool AddEnumMember(char Dependent)
        {
            return Dependent >= 0x200C && Dependent <= 0x200F
                || Dependent >= 0x202A && Dependent <= 0x202E
                || Dependent == 0x61C //Arabic directionality mark
                || Dependent >= 0x2066 && Dependent <= 0x2069
                || Dependent == '\t';
        }

        /// <summary>
        /// Breaks runs of 8000 or more characters at whitespace. Beyond 8900 it also breaks where
        /// OnInlineSingle is false, and beyond 9000 it always breaks.
        /// </summary>
        private static bool IsUnderSize(int si, string aSource, int StartFace)
        {
            if (si < 8000) return false;
            if (char.IsWhiteSpace(aSource[StartFace + si])) return true;

            if (si > 8900 && !FakePolicy2.OnInlineSingle(aSource, StartFace + si)) return true;
            
            //break when looking too far.
            if (si > 9000) return true;

            return false;
        }

        #endregion


        /// <summary>
        /// Encodes text for a PDF name. Printable ASCII other than delimiters, % and # is copied;
        /// other characters up to 255 become # plus two hex digits, such as #20 for a space; higher
        /// characters are dropped.
        /// </summary>
        internal static string TestDistinctId(string aText)
        {
            if (string.IsNullOrEmpty(aText)) return "";
            StringBuilder sb = new StringBuilder(aText.Length);
            for (int i = 0; i < aText.Length; i++)
            {
                if (aText[i] >= 33 && aText[i] <= 126 && aText[i] != '/' && aText[i] != '(' && aText[i] != ')' && aText[i] != '<' && aText[i] != '>' && aText[i] != '[' && aText[i] != ']' && aText[i] != '{' && aText[i] != '}' && aText[i] != '/' && aText[i] != '%' && aText[i] != '#')
                    sb.Append(aText[i]);
                else if (aText[i] <= 255)
                    sb.Append("#" + ((int)aText[i]).ToString("X2"));

            }

            return sb.ToString();
        }
    }
}
