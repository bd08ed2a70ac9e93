/*
 * Holds one shared string: its TXlsString, a count of the cells using it, and the stream positions
 * recorded while writing it. ImportScope lays the string into a fixed-size record buffer and calls
 * UnscaleScalar to flush into a new record whenever the buffer fills. With a null writer the same
 * steps only measure the size. CompareTo and Equals order and match entries by their string data.
 * Cells refer to the entry through InitObj when saving xls or xlsx, and DoCopy and TestGUID raise
 * and lower the use count.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal sealed  class TSharedString : TCellValueRecord, IComparable
    {
        /// <summary>
        /// Use count: Concatenate and ResolveMember change it by one, and both MemberAnalysis and
        /// the differently named property read it.
        /// </summary>
        private int AddressOfRole;
        private readonly TXlsString ImATeapot;

        public TXlsString EffortLength { get { return ImATeapot; } }
        /// <summary>The string (<see cref="EffortLength"/>), under the name the xlsx shared string writer reads it by.</summary>
        internal TXlsString CondImgList { get { return ImATeapot; } }
        /// <summary>
        /// Absolute stream position where ImportScope began this string, set only when a writer is
        /// given; LastFlushSize is its distance from the position UnscaleScalar last recorded,
        /// checked to fit 16 bits.
        /// </summary>
        internal long Newobj;
        internal ushort LastFlushSize;
        /// <summary>
        /// The number SaveToStream hands to the writer and CreateProvider writes as the cell's v
        /// value.
        /// </summary>
        internal uint InitObj;

        #region Parser

        internal void Concatenate() { AddressOfRole += 1; }
        internal void ResolveMember() { AddressOfRole -= 1; }
        internal int MemberAnalysis { get { return AddressOfRole; } }
        /// <summary>
        /// How many cells use this string (<see cref="MemberAnalysis"/>), under the name the shared
        /// string table counts and drops unused entries by.
        /// </summary>
        internal int lb38e229b60ef46a78d006d0b283397ac { get { return AddressOfRole; } }

        #endregion

        #region Sort

        #region Constructors

        /// <summary>
        /// Reads the string with a two-byte character count; TXlsString advances bounds and cap.
        /// </summary>
        internal TSharedString(ref TXlsRecord bounds, ref int cap)
        {
            ImATeapot = new TXlsString(TStringLengthType.TwoBytes, ref bounds, ref cap);
        }


        internal TSharedString(string terms, TRTFRun[] multi, bool prog)
        {
            ImATeapot = new TXlsString(TStringLengthType.TwoBytes, terms, multi, prog);
        }

        #endregion

        /// <summary>
        /// Flushes the buffered record and starts the next one. Bytes 2-3 of propid get the body
        /// length dpMake - 4. The id in bytes 0-1 and that length go to MakeVariable, the body goes
        /// to ResetVisited, then the header becomes id 60 with bytes 4 and 5 zeroed. With or
        /// without a writer, multifractal grows by dpMake and dpMake resets to 4, just past the
        /// header, so a null writer only counts sizes.
        /// </summary>
        private static void UnscaleScalar(IXlsStreamWriter anchor, byte[] propid, ref int dpMake, ref long streamPos, ref long multifractal)
        {
            if (anchor != null)
                {
                FlexCel.Core.ByteArrayConverter.SetUInt16(propid, 2, dpMake - 4);
                anchor.MakeVariable(checked((ushort)(propid[0] + (propid[1] << 8))), checked((ushort)(propid[2] + (propid[3] << 8))));
                anchor.ResetVisited(propid, 4, dpMake - 4);
                streamPos = anchor.ElementLevel;
                FlexCel.Core.ByteArrayConverter.SetUInt16(propid, 0, 60);
                propid[4] = 0;
                propid[5] = 0;
                }

            multifractal += dpMake;
            dpMake = 4;
        }


        private static void AfterScenario(byte[] memo, IXlsStreamWriter button, byte[] output, ref int vm, ref long mtd, ref long n)
        {
            // Copies memo in slices of whole 4-byte units of free space and flushes between
            // slices, so no unit splits across records: with 10 bytes free, 8 are copied and the
            // rest starts the next record. Under 4 free bytes the slice is empty and the flush
            // alone makes room.
            int pp = 0;
            while (pp < memo.Length)
                {
                int mm = (output.Length - vm) / 4 * 4;
                int m = Math.Min(memo.Length - pp, mm);
                Array.Copy(memo, pp, output, vm, m);
                vm += m;
                pp += m;
                if (pp < memo.Length)
                    {
                    UnscaleScalar(button, output, ref vm, ref mtd, ref n);
                    }
                }
        }

        /// <summary>
        /// Writes the character count, option byte, optional run count and extra size, the
        /// characters, then the run and extra bytes, starting at pass. With a null title, pass,
        /// offset and i still advance as if written.
        /// </summary>
        internal void ImportScope(IXlsStreamWriter title, byte[] content, ref int pass, ref long offset, ref long i)
        {
            int cmp = content.Length - pass;
            // Under 32 free bytes the string starts in a fresh record, so its header stays with
            // its first characters.
            if (cmp < 32)
                {
                UnscaleScalar(title, content, ref pass, ref offset, ref i);
                cmp = content.Length - pass;
                }

            if (title != null)
                {
                Newobj = title.ElementLevel + pass;
                LastFlushSize = checked((ushort)(Newobj - offset));
                }

            int operCount = ImATeapot.OperatorsMask.Length;

            if (operCount < 0 || operCount > 32767)
                XlsMessages.ThrowException(XlsErr.ErrStringTooLong, ImATeapot.OperatorsMask, 32767);

            if (title != null) FlexCel.Core.ByteArrayConverter.SetUInt16(content, pass, operCount);
            pass += 2;
            // operPos marks the current option byte; bit 0 is cleared or set per segment for
            // one-byte or two-byte characters.
            int operPos = pass;
            content[pass] = ImATeapot.Nternal;
            pass += 1;
            if (ImATeapot.HasRelativeZero)
                {
                if (title != null) FlexCel.Core.ByteArrayConverter.SetUInt16(content, pass, ImATeapot.OwnerTree.Length >> 2);
                pass += 2;
                }

            if (ImATeapot.HasRelativeOne)
                {
                if (title != null) FlexCel.Core.ByteArrayConverter.SetUInt32(content, pass, ImATeapot.Implicit.Length);
                pass += 4;
                }

            int nn = 0;
            while (nn < operCount)
                {
                cmp = content.Length - pass;

                // len counts characters that fit at one byte each, varlen at two: with 10 bytes
                // free and 20 characters left, len is 10 and varlen 5.
                int len = Math.Min(operCount - nn, cmp);
                int varlen = Math.Min(operCount - nn, cmp / 2);

                // A character above 0xff cuts len at its position: if it is the fourth, len drops
                // to 3, below varlen 5, so the two-byte branch writes 5 characters.
                if (ImATeapot.StringBytesPerChar != 1)
                    {
                    for (int i1 = 0; i1 < len; i1++)
                        {
                        if (ImATeapot.OperatorsMask[nn + i1] > 0xff)
                            {
                            len = i1;
                            break;
                            }
                        }
                    }

                // On a tie one byte per character is chosen, fitting at least as many characters.
                if (len >= varlen)
                    {
                    const byte mask = 0xff - 1;
                    content[operPos] &= mask;

                    if (title != null)
                        {
                        for (int i1 = 0; i1 < len; i1++)
                            {
                            content[pass] = checked((byte)ImATeapot.OperatorsMask[nn + i1]);
                            pass += 1;
                            }
                        }
                    else
                        pass += len;

                    nn += len;

                    // After the flush the next record gets its own option byte, and the next
                    // segment picks its width afresh.
                    if (nn < operCount)
                        {
                        UnscaleScalar(title, content, ref pass, ref offset, ref i);
                        operPos = pass;
                        pass += 1;
                        }
                    }
                else
                    {
                    const byte mask = 1;
                    content[operPos] |= mask;
                    if (title != null)
                        {
                        for (int i1 = 0; i1 < varlen; i1++)
                            {
                            FlexCel.Core.ByteArrayConverter.SetUInt16(content, pass, ImATeapot.OperatorsMask[nn + i1]);
                            pass += 2;
                            }
                        }
                    else
                        pass += varlen * 2;
                    nn += varlen;

                    if (nn < operCount)
                        {
                        UnscaleScalar(title, content, ref pass, ref offset, ref i);
                        operPos = pass;
                        pass += 1;
                        }
                    }
                }

            // Run bytes are 4 per run, matching the count written earlier as OwnerTree.Length >>
            // 2.
            if (ImATeapot.HasRelativeZero)
                AfterScenario(ImATeapot.OwnerTree, title, content, ref pass, ref offset, ref i);

            if (ImATeapot.HasRelativeOne)
                AfterScenario(ImATeapot.Implicit, title, content, ref pass, ref offset, ref i);
        }

        /// <summary>
        /// Orders by option byte, then ordinal text, then run bytes, then extra bytes.
        /// </summary>
        public int CompareTo(object decision)
        {
            TSharedString m = decision as TSharedString;
            // A non-TSharedString always sorts first, and it does so whichever side it is on.
            if (m == null) return -1;

            int cmp = ImATeapot.Nternal.CompareTo(m.ImATeapot.Nternal);
            if (cmp != 0) return cmp;

            cmp = string.Compare(ImATeapot.OperatorsMask, m.ImATeapot.OperatorsMask, StringComparison.Ordinal);
            if (cmp != 0) return cmp;

            cmp = FlexCel.Core.ByteArrayConverter.CompareBytes(ImATeapot.OwnerTree, m.ImATeapot.OwnerTree);
            if (cmp != 0) return cmp;

            cmp = FlexCel.Core.ByteArrayConverter.CompareBytes(ImATeapot.Implicit, m.ImATeapot.Implicit);
            return cmp;
        }

        public override bool Equals(object letter)
        {
            TSharedString m = letter as TSharedString;
            if (m == null) return false;

            return ImATeapot.Equals(m.ImATeapot);
        }

        public override int GetHashCode()
        {
            return ImATeapot.GetHashCode();
        }

        #endregion

        internal override int RecordId { get { return 253; } }

        internal override void SaveToStream(IXlsStreamWriter watcher, TSaveData refer, int che)
        {
            watcher.SetReadRole(InitObj);
        }

        internal override byte AwaitResult()
        {
            return 4;
        }

        internal override void SaveToPxl(TPxlStream role, int evn, TPxlSaveData invariant)
        {
            TestBoolean(role, evn, ImATeapot.OperatorsMask, invariant);
        }

        /// <summary>
        /// Writes at most the first 255 characters, with null written as empty.
        /// </summary>
        internal static void TestBoolean(TPxlStream operands, int dictSize, string robots, TPxlSaveData core)
        {
            if (robots == null) robots = string.Empty;
            if (robots.Length > 255) robots = robots.Substring(0, 255);
            operands.WriteString16(robots);
        }

        /// <summary>
        /// Writes t="s" with v set to InitObj, so the xlsx cell refers to the shared string by that
        /// number.
        /// </summary>
        internal override void CreateProvider(TOpenXmlWriter bits, int cc, TCellList ptr, MetadataTable ia)
        {
            bits.LoadBindings("t", "s");
            bits.ReadAttribute("v", InitObj);
        }

        /// <summary>
        /// Four bytes on top of the base size.
        /// </summary>
        internal override int TotalDataSize()
        {
            return 4 + base.TotalDataSize();
        }

        protected override TBaseRecord DoCopy(TCopyContext unpack)
        {
            // A copy for another workbook is an entry of that workbook's shared strings, with the fonts of its
            // runs added to that workbook's fonts.
            if (unpack.ScssOption != null && unpack.Conditional != null && unpack.ScssOption != unpack.Conditional)
            {
                // Run fonts are read through the source workbook's font list and handed, with the
                // destination's font list, to AssertEquality, whose result is returned.
                TRichString text = ImATeapot.OwnerTree == null || ImATeapot.OwnerTree.Length == 0 ? new TRichString(ImATeapot.OperatorsMask)
                    : new TRichString(ImATeapot.OperatorsMask, TRTFRun.ToRTFRunArray(ImATeapot.OwnerTree), (IFlexCelFontList)unpack.Conditional.FontList);
                return unpack.ScssOption.SharedStrings.AssertEquality(text, (IFlexCelFontList)unpack.ScssOption.FontList);
            }
            // Each DoCopy adds one to the counter and TestGUID takes one away, so the two calls
            // must be paired.
            Concatenate();
            return this;
        }

        internal override void TestGUID()
        {
            ResolveMember();
            base.TestGUID();
        }

        /// <summary>
        /// Gives a rich string with fonts from the globals' font list when the entry has runs,
        /// otherwise the plain text.
        /// </summary>
        internal override object GetFakePeoples(ISharedFormulaSource expected, ref FermionTerm len)
        {
            if (ImATeapot.OwnerTree != null && ImATeapot.OwnerTree.Length != 0)
                return new TRichString(ImATeapot.OperatorsMask, TRTFRun.ToRTFRunArray(ImATeapot.OwnerTree), (IFlexCelFontList)expected.Globals.FontList);

            return ImATeapot.OperatorsMask;
        }

        internal override double StartEditing(out TCellType cellType, out TFlxFormulaErrorValue errorValue)
        {
            cellType = TCellType.String;
            errorValue = (TFlxFormulaErrorValue)0xFF;
            // Null or empty text gives 0, any other text 1.
            return string.IsNullOrEmpty(ImATeapot.OperatorsMask) ? 0 : 1;
        }
    }
}
