/*
 * Rewrites a token byte stream into an ordered list of byte chunks plus a trailing block of extra
 * data. OnCaretEvent walks the tokens from a start offset. ProcessDefault flushes untouched runs
 * as they are, and each token it changes becomes an array built by RemoveElevated (AddCollection
 * path) or ErrorTest (Generics path). Some tokens are dropped, and some get a zero byte inserted
 * after them. Bytes past the token area live in iIldata, which AsInLastLine edits as certain
 * tokens are met. A caller reads SerializedType to size a buffer, then calls IsInReplace2 to write
 * the chunks followed by that block.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Diagnostics;
using System.Text;

namespace FlexCel.XlsAdapter
{
    internal class MsgMessage
    {
        /// <summary>
        /// Output pieces in order: verbatim runs copied by ProcessDefault interleaved with
        /// rewritten token bodies. Nothing here clears it, so a second conversion on the same
        /// instance appends after the first.
        /// </summary>
        private readonly List<byte[]> ResponseStream;
        /// <summary>
        /// Bytes that follow the token area of the source. They are written after all chunks and
        /// are rewritten in place by AsInLastLine.
        /// </summary>
        private byte[] iIldata;

        internal MsgMessage()
        {
            ResponseStream = new List<byte[]>();
            iIldata = ArraySeq.AddDeclarator<byte>();
        }

        #region Private methods
        /// <summary>
        /// Copies one reference (bLname false) or a pair (true), splitting bits 14–15 of each
        /// two-byte value into their own byte. Each value keeps only its low 14 bits, then the next
        /// source byte is copied, then a byte holding the old bits 14–15 in bits 6–7. Example:
        /// 0xC005 followed by 0x02 is written as 0x0005, then 0x02, then 0xC0. The source advances
        /// 3 or 6 bytes, and the output grows 4 or 8.
        /// </summary>
        private static void MakeAvailable(byte[] r, byte[] buff, ref int iRefStack, ref int iOffBuff, bool bLname)
        {
            int iRef1Result = StringPair.FromGammaValue(r, iRefStack);

            StringPair.AddLineItem(buff, iOffBuff, iRef1Result & 0x3FFF);
            iOffBuff += 2;
            iRefStack += 2;

            int iRef2Result = 0;
            if (bLname)
            {
                iRef2Result = StringPair.FromGammaValue(r, iRefStack);
                int ik = iRef2Result & 0x3FFF;
                // An all-ones 14-bit second value is widened to 0xFFFF unless FlxConsts.FireMethod
                // is set.
                if (ik == 0x3FFF && !FlxConsts.FireMethod) ik = 0xFFFF;
                StringPair.AddLineItem(buff, iOffBuff, ik);
                iOffBuff += 2;
                iRefStack += 2;
            }
            buff[iOffBuff] = r[iRefStack];
            iOffBuff++;
            iRefStack++;

            // Shifting by 8 moves bits 8–15 into the low byte, and the ~0x3f mask drops the six
            // bits that belong to the 14-bit value, leaving the former bits 14–15.
            buff[iOffBuff] = (byte)((iRef1Result >> 8) & ~0x3f);
            iOffBuff++;

            if (bLname)
            {
                buff[iOffBuff] = r[iRefStack];
                iOffBuff++;
                iRefStack++;

                buff[iOffBuff] = (byte)((iRef2Result >> 8) & ~0x3f);
                iOffBuff++;
            }
        }

        /// <summary>
        /// Handles the 14-byte leading field of the NotExtended, ColorInLow, Secret and Listeners
        /// tokens. Both branches consume 14 source bytes and reserve 2 output bytes. A non-negative
        /// leading Int16 leaves the output zero and, unless MinAgeAttribute is set, adds 2 to the
        /// token byte. A negative one maps the two values found 10 bytes further through
        /// Re.ThrowFrozen and writes the returned index.
        /// </summary>
        private void GetParameter(bool MinAgeAttribute, bool CheckProperties, TokenHelpers Re, byte iVal, byte[] ActualWidth, byte[] RomanceFromString, ref int AssemblyName, ref int InnerList)
        {
            bool IsDateValue = (Int16)StringPair.FromGammaValue(ActualWidth, AssemblyName) >= 0;
            if (IsDateValue)
            {
                if (!MinAgeAttribute)
                {
                    // Both branches add 2 to the token byte already written to the output.
                    if (CheckProperties)
                        GetStartOffset(iVal + 2);
                    else
                        GetStartOffset(iVal + 2);
                }
                // The 2 output bytes stay zero because the caller allocates a fresh array.
                AssemblyName += 7 * 2;
                InnerList += 1 * 2;
            }
            else
            {
                AssemblyName += 10;
                // The pair read here sits at bytes 10–13 of the field, so 10 + 4 = 14 bytes are
                // consumed, the same as the other branch.
                StringPair.AddLineItem(RomanceFromString, InnerList, (Int16)Re.ThrowFrozen(StringPair.FromGammaValue(ActualWidth, AssemblyName), StringPair.FromGammaValue(ActualWidth, AssemblyName + 2)));
                AssemblyName += 2 * 2;
                InnerList += 1 * 2;
            }
        }
        #endregion

        /// <summary>
        /// AddCollection-path rewrite of one token whose byte already ends the last chunk. The
        /// token is grouped by TNameUsageMap.OutputToJson into b, and GetStartOffset rebases it
        /// while keeping the distance iVal − b: if iVal is b + 32, the RedLevels 6-byte form writes
        /// 57 + 32 = 89. The method advances i past the source body and returns the replacement
        /// body. SF3 is the row captured from token 26 (−1 otherwise), and CallService forces the
        /// prefixed forms.
        /// </summary>
        private byte[] RemoveElevated(TokenHelpers _like, WindowsNewLine xlsxStyles, byte iVal, byte[] TableOptions, ref int i, ref int InShort, Encoding iFlags, int IndexReference, bool CallService, int SF3)
        {
            // Write cursor inside aRes, separate from the caller's cursor, which arrives as
            // InShort.
            int iPas = 0;
            byte[] aRes;

            ConditionType b = TNameUsageMap.OutputToJson((ConditionType)iVal);
            switch (b)
            {
                case ConditionType.RedLevels:
                    // With a captured row, the 6-byte form (ThrowFrozen(0,0) index, then the
                    // source value) is used only when parsers and styles exist,
                    // GetStructField(SF3) is false and AddRule(SF3) is true. Any other
                    // captured-row case gets TraceWindow's 4 zero bytes.
                    if (SF3 >= 0)
                    {
                        if (xlsxStyles != null && _like != null && !xlsxStyles.GetStructField(SF3))
                        {
                            if (xlsxStyles.AddRule(SF3))
                            {
                                GetStartOffset(iVal - (int)b + 57);
                                aRes = new byte[6];

                                StringPair.AddLineItem(aRes, 0, _like.ThrowFrozen(0, 0));
                                StringPair.AddLineItem(aRes, 2, StringPair.FromGammaValue(TableOptions, i));
                            }
                            else
                            {
                                aRes = TraceWindow(iVal, b);
                            }
                        }
                        else
                        {
                            aRes = TraceWindow(iVal, b);
                        }
                    }
                    else
                    {
                        // Outside a captured block the 2-byte value is kept, and the other two
                        // bytes are zero.
                        aRes = new byte[4];
                        StringPair.AddLineItem(aRes, 0, StringPair.FromGammaValue(TableOptions, i));
                    }

                    // The source body is 7, 10 or 14 bytes depending on Layout, and any other
                    // Layout raises ErrInternal.
                    switch (IndexReference)
                    {
                        case 2: i += 7; break;
                        case 3:
                        case 4: i += 10; break;
                        case 5: i += 14; break;
                        default:
                            XlsMessages.ThrowException(XlsErr.ErrInternal);
                            break;
                    }

                    return aRes;
                case ConditionType.Volatiles:
                    // The value 10 bytes into the 24-byte source body lands at offset 2 of a
                    // 6-byte result, and the rest stays zero.
                    aRes = new byte[6];
                    StringPair.AddLineItem(aRes, 2, StringPair.FromGammaValue(TableOptions, i + 10));
                    i += 24;
                    return aRes;
                case ConditionType.ExampleType:
                case ConditionType.First32Mask:
                    // CallService or a captured row selects the prefixed form: the token is
                    // rebased to 58, and a 2-byte index from GetParameterValue precedes
                    // MakeAvailable's 4 bytes.
                    if (CallService || SF3 >= 0)
                    {
                        GetStartOffset(iVal - (int)b + 58);
                        aRes = new byte[6];
                        GetParameterValue(_like, xlsxStyles, SF3, TableOptions, aRes, ref iPas);
                        MakeAvailable(TableOptions, aRes, ref i, ref iPas, false);
                        return aRes;
                    }
                    else
                    {
                        aRes = new byte[4];
                        MakeAvailable(TableOptions, aRes, ref i, ref iPas, false);
                        return aRes;
                    }
                case ConditionType.BuildinEvents:
                case ConditionType.Worker:
                    if (CallService || SF3 >= 0)
                    {
                        // Pair version of the case above: 2 + 8 = 10 bytes, or 8 without the
                        // prefix.
                        GetStartOffset(iVal - (int)b + 59);
                        aRes = new byte[10];
                        GetParameterValue(_like, xlsxStyles, SF3, TableOptions, aRes, ref iPas);
                        MakeAvailable(TableOptions, aRes, ref i, ref iPas, true);
                        return aRes;
                    }
                    else
                    {
                        aRes = new byte[8];
                        MakeAvailable(TableOptions, aRes, ref i, ref iPas, true);
                        return aRes;
                    }
                case ConditionType.TpType:
                    if (CallService || SF3 >= 0)
                    {
                        GetStartOffset(iVal - (int)b + 60);
                        aRes = new byte[6];
                        // The prefixed form holds 0xFFFF followed by 4 zero bytes, and the 3-byte
                        // source body is dropped either way.
                        StringPair.AddLineItem(aRes, iPas, UInt16.MaxValue);
                        iPas += 2;
                        i += 3;
                        return aRes;
                    }
                    i += 3;
                    return new byte[4];
                case ConditionType.EndOfDocument:
                    if (CallService || SF3 >= 0)
                    {
                        GetStartOffset(iVal - (int)b + 61);
                        aRes = new byte[10];
                        // Same as TpType for a 6-byte source body: 0xFFFF then 8 zero bytes, or 8
                        // zero bytes unprefixed.
                        StringPair.AddLineItem(aRes, iPas, UInt16.MaxValue);
                        iPas += 2;
                        i += 6;
                        return aRes;
                    }
                    i += 6;
                    return new byte[8];

				case ConditionType.NotExtended:
				case ConditionType.ColorInLow:
					aRes = new byte[6];
					// GetParameter writes 2 bytes and MakeAvailable 4, for 6 in total. Because
					// ColorInLow is passed as MinAgeAttribute, that token keeps its byte.
					GetParameter(b == ConditionType.ColorInLow, true, _like, iVal, TableOptions, aRes, ref i, ref iPas);
					MakeAvailable(TableOptions, aRes, ref i, ref iPas, false);
					return aRes;
				case ConditionType.Secret:
				case ConditionType.Listeners:
					aRes = new byte[10];
					// Pair version: 2 + 8 = 10 output bytes, and Listeners keeps its token byte.
					GetParameter(b == ConditionType.Listeners, false, _like, iVal, TableOptions, aRes, ref i, ref iPas);
					MakeAvailable(TableOptions, aRes, ref i, ref iPas, true);
					return aRes;
                case ConditionType.HandleCount:
                    // Skips the body (6 bytes for Layout 2, 7 for 3–5), then lets AsInLastLine
                    // edit the trailing block at the caller's cursor and move it on. The body
                    // becomes 7 zero bytes.
                    switch (IndexReference)
                    {
                        case 2: i += 6; break;
                        case 3:
                        case 4:
                        case 5: i += 7; break;
                        default:
                            XlsMessages.ThrowException(XlsErr.ErrInternal);
                            break;
                    }

                    InShort = AsInLastLine(InShort, iFlags);
                    return new byte[7];
                default:
                    XlsMessages.ThrowException(XlsErr.ErrBadToken, iVal);
                    return null;
            }
        }

        /// <summary>
        /// Fallback for a captured row that cannot be mapped: rebases the token to 42 and returns 4
        /// zero bytes.
        /// </summary>
        private byte[] TraceWindow(byte iVal, ConditionType b)
        {
            GetStartOffset(iVal - (int)b + 42);
            return new byte[4];
        }

        /// <summary>
        /// Writes the 2-byte index that prefixes rewritten references and always moves InnerList by
        /// 2; the field stays zero when Re is null.
        /// </summary>
        private void GetParameterValue(TokenHelpers Re, WindowsNewLine xlsxStyles, int SF3, byte[] Token, byte[] RomanceFromString, ref int InnerList)
        {
            // If no mapping is possible, or AddRule succeeds, the reference becomes the entry for
            // (0,0), or stays zero when there is no parser; otherwise it is looked up or added by
            // its two names.
            if (Re == null || xlsxStyles == null || SF3 < 0 || xlsxStyles.AddRule(SF3))
            {
                if (Re != null)
                    StringPair.AddLineItem(RomanceFromString, InnerList, (Int16)Re.ThrowFrozen(0, 0));
            }
            else
            {
                string t = xlsxStyles.MatchAny(SF3);
                string n = xlsxStyles.Without(SF3);
                // The second name goes in as both second and third argument, so a StubAdapter
                // entry matches only if its last two names both equal it, ignoring case.
                StringPair.AddLineItem(RomanceFromString, InnerList, (Int16)Re.DependsOn(t, n, n));
            }
            InnerList += 2;
        }
        /// <summary>
        /// Overwrites the last byte of the newest chunk, so the list must be non-empty. Callers
        /// flush through the token byte first, which makes that byte the token itself; values above
        /// 255 keep only their low byte.
        /// </summary>
        private void GetStartOffset(int Value)
        {
            byte[] r = ResponseStream[ResponseStream.Count - 1];
            r[r.Length - 1] = (byte)Value;
        }

        /// <summary>
        /// Edits one record of the trailing block at src and returns the offset just past it. The
        /// first byte is a block count (0 means 256) and the next two a branch count; both stored
        /// counts are decremented, but the loops use the values read before. Each of the branches ×
        /// blocks entries starts with a type byte: 0, 1, 4 and 16 skip 8 bytes, 2 is a string
        /// re-encoded through StopBuilder, and anything else raises ErrBadToken.
        /// </summary>
        private int AsInLastLine(int src, Encoding iFlags)
        {
            int iBlocks = iIldata[src];
            if (iBlocks == 0) iBlocks = 256;
            iIldata[src] = (byte)(iBlocks - 1);
            int iBranches = StringPair.FromGammaValue(iIldata, src + 1);
            // unchecked lets a stored branch count of 0 wrap to 0xFFFF, and the loop then runs
            // zero times.
            unchecked { StringPair.AddLineItem(iIldata, src + 1, (UInt16)(iBranches - 1)); }
            src += 3;
            // Works on a list copy because re-encoded strings can change length; iIldata is
            // replaced only after the whole record has been walked.
            List<byte> iStack = new List<byte>(iIldata);

            for (int iBranch = 0; iBranch < iBranches; iBranch++)
            {
                for (int i = 0; i < iBlocks; i++)
                {
                    byte iPartition = iStack[src]; src++;
                    switch (iPartition)
                    {
                        case 0:
                            src += 8; break;
                        case 1:
                            src += 8; break;
                        case 2:
                            int l = iStack[src];
                            string s = UshortParser.ResolveType(false, iStack.ToArray(), src, iFlags);
                            StopBuilder p = new StopBuilder(JsonToken.TheContentType, s, null, false);
                            byte[] c = new byte[p.ReadIdent()];
                            p.MyMethod(c, 0);
                            // The l + 1 bytes starting at the length byte are replaced by the
                            // encoded bytes. src then moves past the new bytes, so later offsets
                            // follow the new length.
                            iStack.RemoveRange(src, l + 1);
                            iStack.InsertRange(src, c);
                            src += c.Length;
                            break;
                        case 4:
                            src += 8; break;
                        case 16:
                            src += 8; break;
                        default:
                            XlsMessages.ThrowException(XlsErr.ErrBadToken, iPartition);
                            break;
                    }
                }
            }

            iIldata = iStack.ToArray();
            return src;
        }

        /// <summary>
        /// Generics-path packing of one reference (3 bytes from 4) or a pair (6 bytes from 8). Any
        /// first value above 0x3FFF returns false, which makes the whole conversion fail. Each
        /// second value's bits from 14 up are merged above the first value's low 14 bits, then the
        /// second value's low byte follows. Example: 0x0010 and 0xC003 give 0xC010, then 0x03.
        /// </summary>
        private static bool AssignSeats(byte[] Props, byte[] subEx, ref int iRefStack, ref int iOffBuff, bool DRound)
        {
            int iFirstRow1 = StringPair.FromGammaValue(Props, iRefStack);
            if (iFirstRow1 > 0x3FFF) return false;
            iRefStack += 2;
            int iFirstRow2 = 0;
            
            if (DRound)
            {
                iFirstRow2 = StringPair.FromGammaValue(Props, iRefStack);
                if (iFirstRow2 > 0x3FFF) return false;
                iRefStack += 2;
            }

            int iLastRow1 = StringPair.FromGammaValue(Props, iRefStack);
            iRefStack += 2;
            int iLastRow2 = 0;
            if (DRound)
            {
                iLastRow2 = StringPair.FromGammaValue(Props, iRefStack);
                iRefStack += 2;
            }

            StringPair.AddLineItem(subEx, iOffBuff, (iFirstRow1 & 0x3FFF) | (iLastRow1 & ~0x3FFF));
            iOffBuff += 2;
            if (DRound)
            {
                StringPair.AddLineItem(subEx, iOffBuff, (iFirstRow2 & 0x3FFF) | (iLastRow2 & ~0x3FFF));
                iOffBuff += 2;
            }

            subEx[iOffBuff] = (byte)(iLastRow1 & 0xFF);
            iOffBuff++;
            if (DRound)
            {
                subEx[iOffBuff] = (byte)(iLastRow2 & 0xFF);
                iOffBuff++;
            }
            return true;
        }

        /// <summary>
        /// Builds the 14-byte leading field of the external-reference forms: 0xFFFF, 8 zero bytes,
        /// then two 2-byte sheet indexes. The source index is resolved by _books into two names,
        /// which are looked up in wb.LoginPrompt.TokenScope. An ambiguous resolution, or an index
        /// that is negative or 255 or more, returns false.
        /// </summary>
        private static bool GetPixel(OwinHttpWriter wb, UnixNewLine _books, byte iVal, byte[] Token, byte[] ServiceContext, ref int iRefStack, ref int iOffBuff)
        {
            StringPair.AddLineItem(ServiceContext, iOffBuff, 0xFFFF);
            iOffBuff += 2;
            Array.Clear(ServiceContext, iOffBuff, 8);
            iOffBuff += 8;
            string name1;
            string name2;
            int sheet1;
            int sheet2;
            bool InternalAmb;
            string erro;

            _books.ResolveValue(StringPair.FromGammaValue(Token, iRefStack), out sheet1, out sheet2, out InternalAmb, out erro);
            // iRefStack is not advanced until after ReOpenDb, so both calls read the same value.
            if (InternalAmb) return false;

            _books.ReOpenDb(StringPair.FromGammaValue(Token, iRefStack), wb, out name1, out name2);
            iRefStack += 2;

            int i3d1 = wb.LoginPrompt.TokenScope[name1];
            if (i3d1 < 0) return false;
            int i3d2 = wb.LoginPrompt.TokenScope[name2];
            if (i3d2 < 0) return false;

            if (i3d1 >= 255) return false;
            if (i3d2 >= 255) return false;
            StringPair.AddLineItem(ServiceContext, iOffBuff, i3d1);
            iOffBuff += 2;
            StringPair.AddLineItem(ServiceContext, iOffBuff, i3d2);
            iOffBuff += 2;
            return true;
        }

        /// <summary>
        /// Generics-path rewrite of one token: it returns the new body and advances i, or returns
        /// null when the token cannot be converted. The RedLevels body grows from 4 to 14 bytes,
        /// with the value first. The Volatiles body grows from 6 to 24 bytes, with 0xFFFF at 0 and
        /// the value at 10.
        /// </summary>
        private static byte[] ErrorTest(OwinHttpWriter wb,
            UnixNewLine startsheet, byte iVal, byte[] Token,
            ref int i)
        {
            byte[] aRes;
            int iOff2 = 0;
            switch (TNameUsageMap.OutputToJson((ConditionType)iVal))
            {
                case ConditionType.RedLevels:
                    aRes = new byte[14];
                    StringPair.AddLineItem(aRes, 0, StringPair.FromGammaValue(Token, i));
                    i += 2 * 2;
                    return aRes;
                case ConditionType.Volatiles:
                    aRes = new byte[24];
                    StringPair.AddLineItem(aRes, 0, UInt16.MaxValue);
                    StringPair.AddLineItem(aRes, 10, StringPair.FromGammaValue(Token, i + 2));
                    i += 3 * 2;
                    return aRes;
                case ConditionType.ExampleType:
                case ConditionType.First32Mask:
                    aRes = new byte[3 + 0];
                    if (!AssignSeats(Token, aRes, ref i, ref iOff2, false)) return null;
                    return aRes;

                case ConditionType.BuildinEvents:
                case ConditionType.Worker:
                    aRes = new byte[3 + 3];
                    if (!AssignSeats(Token, aRes, ref i, ref iOff2, true)) return null;
                    return aRes;
                case ConditionType.TpType:
                    i += 2 * 2;
                    return new byte[3];
                case ConditionType.EndOfDocument:
                    i += 4 * 2;
                    return new byte[6];
                case ConditionType.NotExtended:
                case ConditionType.ColorInLow:
                    // The 14 bytes from GetPixel plus the 3 from AssignSeats fill the 17-byte
                    // array exactly.
                    aRes = new byte[6 + 11];
                    if (!GetPixel(wb, startsheet, iVal, Token, aRes, ref i, ref iOff2)) return null;
                    if (!AssignSeats(Token, aRes, ref i, ref iOff2, false)) return null;
                    return aRes;

                case ConditionType.Secret:
                case ConditionType.Listeners:
                    // 14 + 6 = 20 bytes for the pair version.
                    aRes = new byte[8 + 12];
                    if (!GetPixel(wb, startsheet, iVal, Token, aRes, ref i, ref iOff2)) return null;
                    if (!AssignSeats(Token, aRes, ref i, ref iOff2, true)) return null;
                    return aRes;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Flushes the untouched bytes from iSRet up to Offset as a new chunk and moves iSRet to
        /// Offset. It does nothing when nothing is pending, so a repeat call at one spot adds no
        /// empty chunk.
        /// </summary>
        private void ProcessDefault(byte[] Variables, ref int iSRet, int Offset)
        {
            if (iSRet < Offset)
            {
                byte[] toAdd = new byte[Offset - iSRet];
                Array.Copy(Variables, iSRet, toAdd, 0, Offset - iSRet);
                ResponseStream.Add(toAdd);
                iSRet = Offset;
            }
        }

        #region Public Methods
                
        /// <summary>
        /// Scans LabelFont from BufferOffset to iStore, with i as the read position and iSRet as
        /// the start of the run not yet copied. A kept token just advances i. A dropped token is
        /// flushed before and skipped by setting iSRet after it. A replaced token is flushed
        /// through and followed by a new chunk. Returns null on success, or a DoubleParser holding
        /// the first token byte it cannot handle.
        /// </summary>
        private DoubleParser OnCaretEvent(byte[] LabelFont, int BufferOffset, int iStore, InflectorRule iOperation, CV_LVARFLAGS SFormat, TokenHelpers _aRefParsers, WindowsNewLine _aRefStyles, OwinHttpWriter _wb, UnixNewLine _books, Encoding iFlags, int Layout, bool aFeedback)
        {
            // Bytes after iStore become the trailing block; otherwise iIldata keeps its current
            // contents.
            if (iStore < LabelFont.Length)
            {
                iIldata = new byte[LabelFont.Length - iStore];
                Array.Copy(LabelFont, iStore, iIldata, 0, iIldata.Length);
            }
            // Cursor into iIldata, moved forward by HandleCount tokens through AsInLastLine.
            int iPas = 0;
            int i = BufferOffset;
            int iSRet = BufferOffset;
            // Row from token 26 minus one, or −1 outside such a block; passed to RemoveElevated as
            // SF3.
            int StartRow = -1;
            while (i < iStore)
            {
                byte iVal = LabelFont[i];
                // In the Generics mode, token bytes 0–2 end the scan as unsupported.
                if (iOperation == InflectorRule.ConfigPrefix && iVal < 3)
                    return new DoubleParser(iVal);

                // Tokens 3–22 are single bytes kept unchanged.
                if (iVal >= 3 && iVal <= 22)
                    i++;
                else
                    if (IconCache.EmitMethods(iVal))
                    {
                        // The token byte is flushed with the pending run so that GetStartOffset
                        // can rewrite it in the last chunk.
                        i++;
                        ProcessDefault(LabelFont, ref iSRet, i);
                        if (iOperation == InflectorRule.OBJECT)
                            ResponseStream.Add(RemoveElevated(_aRefParsers, _aRefStyles, iVal, LabelFont, ref i, ref iPas, iFlags, Layout, aFeedback, StartRow));
                        else
                        {
                            byte[] k = ErrorTest(_wb, _books, iVal, LabelFont, ref i);
                            if (k == null) return new DoubleParser(iVal);
                            ResponseStream.Add(k);
                        }
                        // The source body is skipped; only the appended chunk stands for it.
                        iSRet = i;
                    }
                    else
                        switch (iVal)
                        {
                            case 1: case 2:
                                // Layout 2 keeps 4 bytes and inserts a zero byte after them; other
                                // layouts keep 5 bytes as they are.
                                if (Layout == 2)
                                {
                                    i += 4;
                                    ProcessDefault(LabelFont, ref iSRet, i);
                                    ResponseStream.Add(new byte[1]);
                                    break;
                                }
                                else
                                    i += 5;
                                break;
                            case 23:
                                // With Families, the length-prefixed string is decoded with iFlags
                                // and re-encoded by StopBuilder, replacing the length byte and
                                // text while the token byte stays flushed. Otherwise the string is
                                // skipped by IListCount's length plus one.
                                if (SFormat == CV_LVARFLAGS.Families)
                                {
                                    i++;
                                    ProcessDefault(LabelFont, ref iSRet, i);
                                    string strOp = iFlags.GetString(LabelFont, i + 1, LabelFont[i]); StopBuilder krtr = new StopBuilder(JsonToken.CmapLength, strOp, null, false); byte[] gram = new byte[krtr.ReadIdent()]; krtr.MyMethod(gram, 0);
                                    ResponseStream.Add(gram);
                                    i += LabelFont[i] + 1;
                                    iSRet = i;
                                }
                                else
                                    i += 1 + (int)UshortParser.IListCount(false, LabelFont, i + 1, false, 0);
                                break;
                            case 28: case 29:
                                i += 2;
                                break;
                            case 26:
                                ProcessDefault(LabelFont, ref iSRet, i);
                                // Token 26 is dropped. StartRow is byte 5 (Layout 2) or byte 7 of
                                // the token minus 1, and 8 or 11 bytes are skipped. Example:
                                // Layout 2 with byte 5 equal to 3 gives StartRow 2.
                                StartRow = Layout == 2 ? LabelFont[i + 5] - 1 : LabelFont[i + 7] - 1;
                                i += Layout == 2 ? 8 : 11;
                                iSRet = i;
                                break;
                            case 27:
                                // Token 27 closes the block: 4 or 5 bytes are dropped and StartRow
                                // returns to −1.
                                ProcessDefault(LabelFont, ref iSRet, i);
                                i += Layout == 2 ? 4 : 5;
                                iSRet = i;
                                StartRow = -1;
                                break;
                            case 30:
                                i += 3;
                                break;
                            case 33:
                            case 65:
                            case 97:
                                // LookupFile skips 2 or 3 bytes, one more for 34/66/98, and
                                // appends a zero byte for Layouts 2 and 3.
                                LookupFile(LabelFont, Layout, ref i, ref iSRet, 0);
                                break;
                            case 34:
                            case 66:
                            case 98:
                                LookupFile(LabelFont, Layout, ref i, ref iSRet, 1);
                                break;
                            case 31:
                                i += 9;
                                break;
                            case 25:
                                // Token 25 is dropped when its flag byte has any of 2, 4 or 8 set,
                                // or 64 with Layout 3 or lower. Flag 4 also skips count + 1
                                // entries counted at i + 2: 1 byte each under Layout 2, 2
                                // otherwise. Example: Layout 2, flags 0x04 and count 3 drop 4 + 3
                                // = 7 bytes.
                                bool WriteTemp = false;
                                if ((LabelFont[i + 1] & 14) != 0)
                                {
                                    ProcessDefault(LabelFont, ref iSRet, i);
                                    WriteTemp = true;
                                }
                                if (Layout <= 3 && (LabelFont[i + 1] & 64) != 0)
                                {
                                    ProcessDefault(LabelFont, ref iSRet, i);
                                    WriteTemp = true;
                                }
                                if ((LabelFont[i + 1] & 4) == 4)
                                    if (Layout == 2)
                                        i += (LabelFont[i + 2] + 1) * 1;
                                    else
                                        i += (StringPair.FromGammaValue(LabelFont, i + 2) + 1) * 2;
                                if (Layout == 2)
                                    i += 3;
                                else
                                    i += 4;
                                if (WriteTemp) iSRet = i;
                                // A kept token 25 under Layout 2 gets a zero byte appended after
                                // its 3 bytes.
                                if (Layout == 2 && !WriteTemp)
                                {
                                    ProcessDefault(LabelFont, ref iSRet, i);
                                    ResponseStream.Add(new byte[1]);
                                }
                                break;
                            case 41: case 46: case 47:
                            case 73: case 78: case 79:
                            case 105: case 110: case 111:
                                // These tokens are dropped: 2 bytes under Layout 2, 3 otherwise.
                                ProcessDefault(LabelFont, ref iSRet, i);
                                if (Layout == 2)
                                    i += 2;
                                else
                                    i += 3;
                                iSRet = i;
                                break;
                            case 38: case 39: case 40:
                            case 70: case 71: case 72:
                            case 102: case 103: case 104:
                                // These tokens are dropped: 5 bytes under Layout 2, 7 otherwise.
                                ProcessDefault(LabelFont, ref iSRet, i);
                                if (Layout == 2)
                                    i += 5;
                                else
                                    i += 7;
                                iSRet = i;
                                break;
                            default:
                                // In either mode, an unlisted token byte ends the scan and is
                                // reported to the caller.
                                return new DoubleParser(iVal);
                        }
            }

            // Copies the run left after the last handled token.
            ProcessDefault(LabelFont, ref iSRet, i);
            return null;
        }

        /// <summary>
        /// Offset carries the layout here: 2 and 3 skip 2 + AttrOffset bytes and insert a zero
        /// byte, 4 and 5 skip 3 + AttrOffset bytes, and anything else raises ErrInternal.
        /// </summary>
        private void LookupFile(byte[] Token, int Offset, ref int i, ref int iSRet, int AttrOffset)
        {
            switch (Offset)
            {
                case 2:
                case 3:
                    i += 2 + AttrOffset;
                    ProcessDefault(Token, ref iSRet, i);
                    ResponseStream.Add(new byte[1]);
                    break;
                case 4:
                case 5:
                    i += 3 + AttrOffset;
                    break;
                default:
                    XlsMessages.ThrowException(XlsErr.ErrInternal);
                    break;
            }
        }

        /// <summary>
        /// Converts Src from sourceStart up to offset SourceLen and keeps the bytes after SourceLen
        /// as the trailing block. An unhandled token is raised as ErrBadToken.
        /// </summary>
        internal void AddCollection(byte[] Src, int sourceStart, int SourceLen, TokenHelpers AName, WindowsNewLine ALabel, CV_LVARFLAGS SFormat, Encoding iFlags, int Layout, bool aFeedback)
        {
            DoubleParser p = OnCaretEvent(Src, sourceStart, SourceLen, InflectorRule.OBJECT, SFormat, AName, ALabel, null, null, iFlags, Layout, aFeedback);
            if (p != null) XlsMessages.ThrowException(XlsErr.ErrBadToken, p.ModifierKeys);
        }

        /// <summary>
        /// Converts the whole array with Layout 5 and the 1252 code page. Returns null on success
        /// or the DoubleParser for the first unconvertible token, which callers must check.
        /// </summary>
        internal DoubleParser Generics(byte[] LabelFont, int BufferOffset, OwinHttpWriter wb, UnixNewLine _books)
        {
            return OnCaretEvent(LabelFont, BufferOffset, LabelFont.Length, InflectorRule.ConfigPrefix, CV_LVARFLAGS.DisplayOrder, null, null, wb, _books, EncodingHelper.GetEncoding(1252), 5, false);
        }

        /// <summary>
        /// Chunks plus trailing block; IsInReplace2 needs this many bytes free from iTo.
        /// </summary>
        internal int SerializedType
        {
            get
            {
                int res = iIldata.Length;
                for (int i = ResponseStream.Count - 1; i >= 0; i--)
                    res += ResponseStream[i].Length;
                return res;
            }
        }

        /// <summary>
        /// Writes the chunks in list order, then the trailing block, starting at iTo.
        /// </summary>
        internal void IsInReplace2(byte[] Index, int iTo)
        {
            int iDest = iTo;
            for (int i = 0; i < ResponseStream.Count; i++)
            {
                byte[] k = ResponseStream[i];
                Array.Copy(k, 0, Index, iDest, k.Length);
                iDest += k.Length;
            }
            Array.Copy(iIldata, 0, Index, iDest, iIldata.Length);
            iDest += iIldata.Length;
        }

        /// <summary>
        /// Length of the trailing block alone.
        /// </summary>
        public int LastCallToGo
        {
            [DebuggerStepThrough]
            get { return iIldata.Length; }
        }
        #endregion
    }
}
