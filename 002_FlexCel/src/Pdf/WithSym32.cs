/*
 * Turns bytes and text into PDF content fragments: Test2x2x1 escapes bytes for a string body, and
 * GoToNextTab escapes a name. DrawTab walks a slice of text and picks a ReadEventsBody for each
 * character. It cuts the slice into segments wherever that choice changes, a listed control
 * character or tab appears, or a segment grows too long. SafeStart writes each segment's strings
 * with write commands, kerning arrays and position moves. The offsets stX, stY, rtlX, rtlY and
 * prevStDir live in DrawTab and are passed by reference, so each segment's moves build on the
 * previous one.
 */
#pragma warning disable 1591

using System.IO;
using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal static class WithSym32
    {
        public static byte[] FillPolygonal(byte[] buff)
        {
            return EndOperation(buff, false);
        }

        public static byte[] EndOperation(byte[] buff, bool hexStrings)
        {
            return Test2x2x1(buff, hexStrings, 0, buff.Length);
        }

        public static byte[] Test2x2x1(byte[] buff,
            bool hexStrings,
            int index, int length)
        {
            // Capacity is only an estimate, 20% above the whole buffer's length; the stream grows
            // past it when needed.
            using var MS = new MemoryStream((int)(buff.Length * 1.2)); //estimated size. 
            // Only the first character of each token's text is used as the open, close and escape
            // byte.
            byte b0 = (byte)SizeOf.CreateMiniNode(TPdfToken.OpenString)[0];
            byte b1 = (byte)SizeOf.CreateMiniNode(TPdfToken.CloseString)[0];
            byte b2 = (byte)SizeOf.CreateMiniNode(TPdfToken.EscapeString)[0];
            // With hexStrings true the result is wrapped in the open and close bytes; otherwise
            // only the escaped body is returned.
            if (hexStrings) MS.WriteByte(b0);

            // Reads buff[index] through buff[index + length - 1]; FillPolygonal and EndOperation
            // pass the whole buffer.
            for (int i = index; i < index + length; i++)
            {
                byte b = buff[i];

                switch(b)
                {
                    // Line feed, form feed, carriage return and tab each become two bytes: the
                    // escape byte plus n, f, r or t.
                    case 10: MS.WriteByte(b2); MS.WriteByte((byte)'n'); break;
                    case 12: MS.WriteByte(b2); MS.WriteByte((byte)'f'); break;
                    case 13: MS.WriteByte(b2); MS.WriteByte((byte)'r'); break;
                    case 9: MS.WriteByte(b2); MS.WriteByte((byte)'t'); break;

                    default:
                        // The open, close and escape bytes are kept but preceded by the escape
                        // byte, so an escape byte in the input comes out doubled; all other bytes
                        // are copied unchanged.
                        if (b == b0 || b == b1 || b == b2)
                        {//escape ( and ) and  escape char
                            MS.WriteByte(b2); 
                        }

                        MS.WriteByte(b);
                        break;
                }
            }

            if (hexStrings) MS.WriteByte(b1);
            return MS.ToArray();
        }

        private static void SafeStart(
            AddNoiseEffect stObj, InputTarget st, int i, int breakChars,
            ReadEventsBody shBase, double sheetScale, bool lastLineNumber,
            ref double shX, ref double shY, ref double stX, ref double stY, ref double rtlX, ref double rtlY, 
            ref double prevStDir)
        {
            // Nothing is written for an empty range. This also covers DrawTab's first step, where
            // shBase is still null but breakChars is 0.
            if (st.LineInput == null || breakChars <= 0) return;

            Invocation lines = shBase.ReadByName(st, i, breakChars, lastLineNumber);
            if (lines.Summary.Count == 0)
                return;

            // isString is true while a kerning array is open. In that state each string is
            // preceded by its offset number, and the group ends with the array form of the write
            // command.
            bool isString = false;

            for (int k = 0; k < lines.Summary.Count; k ++)
            {
                GoogleClient ln = lines.Summary[k];
                // HasMoved compares LastTop + stY with prevStDir, so 5 + 0 - 5 = 0 keeps the
                // position. On a move, the pending group is closed first and the offsets restart
                // from this entry.
                if (shBase.EndOfWord1() || HasMoved(ln.LastTop, stY, prevStDir))
                {
                    if (k > 0)
                    {
                        CheckBox(stObj, isString); 
                    }
                    isString = false;
                    MoveTextPosition(stObj, ln.Gender, ln.LastTop, rtlY, prevStDir, stX, stY, ref shX, ref shY, 0.001 * sheetScale, shBase);
                    stX = 0;
                    stY = 0;
                    rtlX = ln.Gender;
                    rtlY = ln.Gender;
                    prevStDir = ln.LastTop;
                }
                else if (NeedsKerning(lines, k, rtlX))
                {
                    if (!isString)
                    {
                        if (k > 0)
                        {
                            CheckBox(stObj, isString);
                        }
                       
                        isString = true;
                        DatabaseSchema.IsJsonType(stObj, SizeOf.CreateMiniNode(TPdfToken.OpenArray));
                    }
                }
                else if (k > 0 && !isString)
                {
                    CheckBox(stObj, isString);
                }

                if (isString)
                {
                    double wordSpacing = ln.Gender;
                    if (k > 0)
                        wordSpacing += lines.Summary[k - 1].Criteria;

                    // With rtlX 10, Gender 12 and previous Criteria 1 the sum is 13, so -3 is
                    // written, and rtlX then becomes 12, not 13.
                    double wordSpacing1 = -(wordSpacing - rtlX);
                    DatabaseSchema.IsJsonType(stObj, EventModel.UsingNamespace(wordSpacing1));
                    rtlX = ln.Gender;
                }

                DatabaseSchema.IsJsonType(stObj, SizeOf.CreateMiniNode(TPdfToken.OpenString));
                stObj.SetEnabled(ln.EventFilter);
                DatabaseSchema.IsJsonType(stObj, SizeOf.CreateMiniNode(TPdfToken.CloseString));
                // stX and stY sum the advances since the last move, and MoveTextPosition adds them
                // into the next offset.
                stX = stX + ln.ChunkFooter;
                stY = stY + ln.SymMethod;
            }
           
            // Closes the last group; together with the closes above, every string written ends up
            // under exactly one write command.
            CheckBox(stObj, isString);

            GoogleClient lastLn = lines.Summary[lines.Summary.Count - 1];
            // If the last entry has WitRefName or Criteria above zero, the position is moved once
            // more using the accumulated stX and stY.
            if(lastLn.WitRefName > 0 || lastLn.Criteria > 0)
            {
                MoveTextPosition(stObj, lastLn.Gender, lastLn.LastTop, rtlY, prevStDir, stX, stY, ref shX, ref shY, 0.001 * sheetScale, shBase);
            }
        }

        private static void CheckBox(AddNoiseEffect anObj, bool wantsToBreakAString)
        {
            // Inside an array, the close-array token plus the kerning write command end the group;
            // otherwise the plain write command does.
            if (wantsToBreakAString)
             DatabaseSchema.TestRgba(anObj, SizeOf.CreateMiniNode(TPdfToken.CloseArray) + SizeOf.CreateMiniNode(TPdfToken.CommandTextKerningWrite));
            else
            DatabaseSchema.TestRgba(anObj, SizeOf.CreateMiniNode(TPdfToken.CommandTextWrite));
        }

        private static bool HasMoved(double shDir, double stDir, double rtlDir)
        {
            // The comparison is exact, so any nonzero difference counts as a move.
            return shDir + stDir - rtlDir != 0;
        }
        
        private static bool NeedsKerning(Invocation ans, int i, double rtlDir)
        {
            // The gap is this entry's Gender plus the previous entry's Criteria; for example, 12 +
            // 1 against an rtlDir of 13 needs no kerning.
            double wordSpacing = ans.Summary[i].Gender;
            if (i > 0)
                wordSpacing += ans.Summary[i - 1].Criteria;

            return wordSpacing - rtlDir != 0;
        }

        private static void MoveTextPosition
                                   (AddNoiseEffect stObj, double shDir, double stDir, double rtlDir, double prevStDir, double prevRtlDir, double rtlDir1, ref double shX, ref double shY, double scale, ReadEventsBody shBase)
        {
            // In SafeStart's calls, x = (Gender + stX - rtlY) * scale and y = (LastTop + stY -
            // prevStDir) * scale, so Gender 100, stX 500, rtlY 0 and scale 0.012 give x = 7.2.
            double x = (shDir + prevRtlDir - rtlDir) * scale;
            double y = (stDir + rtlDir1 - prevStDir) * scale;
            // CanConvertFrom receives the new and old positions before shX and shY are updated, so
            // the caller's totals stay absolute.
            shBase.CanConvertFrom(stObj, shX + x, shY + y, shX, shY);

            shX = shX + x;
            shY = shY + y;
        }

        #region TextWrapping

        /// <summary>
        /// Writes a text to the pdf page, parsing it first for linebreaks and special breaking characters.
        /// </summary>
        public static void DrawTab
            (AddNoiseEffect anObj, InputTarget indicesToSplit, int numPages, int numCrs, double ascent, ReadEventsBody shBase, ref CFLAGSYM_FLAGS maxSplits, MockNormalMode priority, bool force, ref double shX, ref double shY, bool isActive, FlexCel.Core.TUIPen pen, FlexCel.Core.TUIBrush brush, Action<FlexCel.Core.TUIPen, FlexCel.Core.TUIBrush, double> onDraw)
        {
            ReadEventsBody lastExp = null;

            // lastI is the start of the pending segment; numPages is where the slice starts and
            // numCrs is its length.
            int lastI = numPages;
            double stX = 0, stY = 0, rtlX = 0, rtlY = 0, prevStDir = 0;
            // The loop runs one step past the slice. On that step currentExp stays null, which
            // flushes the pending segment whenever lastExp is set.
            for (int k = 0; k <= numCrs; k++)
            {
                ReadEventsBody currentExp = null;
                bool retainsLinebreak = false;

                if (k < numCrs)
                {
                    // Characters that TestOkMissing accepts force a flush, and the lastI++ below
                    // leaves them out of every segment.
                    retainsLinebreak = TestOkMissing(indicesToSplit.LineInput[k + numPages]);
                    if (!retainsLinebreak)
                    {
                        if (InsertedBlock.PutBuffer(indicesToSplit.LineInput, k + numPages, lastI))
                        {
                            currentExp = lastExp;
                        }
                        else
                        {
                            currentExp = shBase.PragmaWarning(InsertedBlock.ProcessEnum(indicesToSplit.LineInput, k + numPages), 0);
                        }
                        if (currentExp == null) currentExp = shBase;
                    }
                }

                //**** 
                //* If the next expansion class ends here, or this section has space or <br> we have to execute this line.
                //* Note that expansion class of <br> might be nonbreak as well, so we have to force it if that is the case
                //****
                int charsInCurrentLine = k + numPages - lastI;
                if (!ReferenceEquals(currentExp, lastExp) || retainsLinebreak ||
                     GetEncodedPath(charsInCurrentLine, indicesToSplit.LineInput, lastI))
                {
                    // The pending text runs from lastI up to, but not including, the current
                    // character, and is written with lastExp, the choice that applied to it.
                    SafeStart(anObj, indicesToSplit, lastI, charsInCurrentLine, lastExp, ascent, force, ref shX, ref shY, ref stX, ref stY, ref rtlX, ref rtlY, ref prevStDir);
                    lastI = numPages + k;
                    if (retainsLinebreak) lastI++;
                    
                    // A retained character leaves currentExp null, so lastExp carries over
                    // unchanged and onDraw is not called.
                    if (currentExp != null)
                    {
                        currentExp.NextLong(anObj, ascent, ref maxSplits, isActive, out double newWidth);
                        onDraw.Invoke(pen, brush, newWidth);
                        // Each shBase/currentExp pair is reported only once per priority map,
                        // keyed by the two Reason values joined by a semicolon.
                        if (FlexCelTrace.CommentUri && !ReferenceEquals(currentExp, shBase) && !priority.ContainsKey(shBase.Reason + ";" + currentExp.Reason))
                        {
                            priority.Add(shBase.Reason + ";" + currentExp.Reason, string.Empty);
                            FlexCelTrace.UnFrameData(new TPdfUsedFallbackFontError(FlxMessages.GetString(FlxErr.ErrUsedFallbackFont, shBase.Reason, currentExp.Reason), shBase.Reason, currentExp.Reason));
                        }

                        lastExp = currentExp;
                    }
                }
            }
        }

        private static bool TestOkMissing(char txIn)
        {
            // Returns true for tab, for characters in the listed ranges, and for the single value
            // 1564.
            if ((txIn < 8204 || txIn > 8207) && (txIn < 8234 || txIn > 8238) && txIn != 1564 && (txIn < 8294 || txIn > 8297) && txIn != '\t')
                return false;

            return true;
        }

        private static bool GetEncodedPath(int charsInCurrentLine, string txIn, int currentLine)
        {
            // Segments under 8000 characters are never split here. From 8000 a split waits for
            // whitespace; above 8900 a spot where BuildRoutes is false also splits, so 8950
            // characters with BuildRoutes false split; above 9000 any spot splits.
            if (charsInCurrentLine < 8000) return false;
            if (char.IsWhiteSpace(txIn[currentLine + charsInCurrentLine])) return true;
            if (charsInCurrentLine > 8900 && !InsertedBlock.BuildRoutes(txIn, currentLine + charsInCurrentLine)) return true;
            if (charsInCurrentLine > 9000) return true;
            return false;
        }
        #endregion

        #region Macros
        internal static string GoToNextTab(string IsClass)
        {
            // A null or empty name gives an empty result.
            if (string.IsNullOrEmpty(IsClass)) return "";

            var result = new System.Text.StringBuilder(IsClass.Length);
            for (int i = 0; i < IsClass.Length; i++)
            {
                // Characters from '!' to '~' pass unless they are a listed delimiter, '%' or '#'.
                // Other characters up to 255 become '#' plus two uppercase hex digits, so a space
                // becomes #20, and characters above 255 are dropped.
                if (IsClass[i] >= '!' && IsClass[i] <= '~' && IsClass[i] != '/' && IsClass[i] != '(' && IsClass[i] != ')' && IsClass[i] != '<' && IsClass[i] != '>' && IsClass[i] != '[' && IsClass[i] != ']' && IsClass[i] != '{' && IsClass[i] != '}' && IsClass[i] != '/' && IsClass[i] != '%' && IsClass[i] != '#')
                { 
                    result.Append(IsClass[i]);                    
                }				
				else if (IsClass[i] <= 255)
					result.Append("#" + ((int)IsClass[i]).ToString("X2"));
            }

            return result.ToString();
        }
		
        #endregion
    }
}
