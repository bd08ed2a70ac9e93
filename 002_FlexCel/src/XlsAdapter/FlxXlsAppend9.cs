/*
 * Builds, caches, reads and writes BIFF-style records made of a 4-byte header (little-endian
 * 16-bit id, then 16-bit data size) and a payload. A string can become one 0x207 record, or a
 * 0x207 record followed by 0x3c continuation records when it is too long. Retail holds every part
 * with its header already filled in and writes them in order. FieldBase holds such a string as a
 * parsed record but writes nothing itself. HttpHelper keeps ExportedType entries keyed by
 * RequestMinimum, with the first entry for a key kept.
 */
using System.Collections.Generic;
using FlexCel.Core;
using Color = System.Drawing.Color;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Pairs a ulong key with a token list built by UsageVector.TestNoArgs from the name list, the
    /// byte array and the two ints; the parameterless constructor leaves both fields at their
    /// defaults.
    /// </summary>
    internal class ExportedType
    {
        internal ulong RequestMinimum;
        internal TParsedTokenList FormBoundary;

        internal ExportedType()
        {
        }

        internal ExportedType(TNameList nameList,
            ulong requestMinimum,
            byte[] objects, int getargsMethod, int getKwargsMethod, TTokenCache ppFrame)
        {
            RequestMinimum = requestMinimum;
            UsageVector strict = new UsageVector(ppFrame);
            FormBoundary = strict.TestNoArgs(nameList, -1, -1, objects, getargsMethod, getKwargsMethod, true);
        }
    }

    internal class HttpHelper
    {
        /// <summary>
        /// Keyed by each entry's RequestMinimum.
        /// </summary>
        private readonly Dictionary<ulong, ExportedType> HZTerms;
        internal HttpHelper()
        {
            HZTerms = new Dictionary<ulong, ExportedType>();
        }


        internal bool ExecuteAction(ulong key, out ExportedType result)
        {
            return HZTerms.TryGetValue(key, out result);
        }

        internal void OnAgeChanging(ExportedType t)    //always assume there is one of each format with all the same value.
        {
            // Keeps the first entry for a key; later entries with the same key are dropped
            // silently instead of making Dictionary.Add throw.
            if (HZTerms.ContainsKey(t.RequestMinimum)) return;
            HZTerms.Add(t.RequestMinimum, t);
        }
    }

    internal class IsKeyword
    {
        /// <summary>
        /// Always 4 bytes: id in bytes 0-1 and size in bytes 2-3, low byte first.
        /// </summary>
        private readonly byte[] HeaderSize;

        internal IsKeyword ()
        {
            HeaderSize = new byte[4];
        }

        internal IsKeyword(int id, int size)
        {
            HeaderSize = new byte[4];
            EncodeId = id;
            DecodeSize = size;
        }

        internal byte[] VObjIDField
        {
            get
            {
                return HeaderSize;
            }
        }

        //recordID
        internal int EncodeId
        {
            get
            {
                // Little-endian read: bytes 0x07, 0x02 give 0x07 + (0x02 << 8) = 0x207.
                return checked(HeaderSize[0] + (HeaderSize[1] << 8));
            }
            set
            {
                HeaderSize.SetUInt16(0, value);
            }
        }

        //recordSize
        internal long DecodeSize
        {
            get
            {
                int c = checked(HeaderSize[2] + (HeaderSize[3] << 8));
                // Reading fails for any size above 0x2029; the setter does no such check.
                if (c > 0x2029) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid); //Don't accept records > 8233 (not in spec).

                return c;
            }
            set
            {
                HeaderSize.SetUInt16(2, checked((int)value));
            }
        }

        internal int RTFPlaceholder
        {
            // Always 4, since the array is created with that length in both constructors.
            get { return HeaderSize.Length; }
        }
    }

    /// <summary>
    /// Exposes the record data read at offsets 0 and 4 through TryPeekAnyOf, and at offsets 8 and
    /// 10 through GenericEnum.
    /// </summary>
    internal class CorSymVarFlag : TXlsRecord
    {
        internal CorSymVarFlag(int sz, byte[] dbg, TContinueRecord prv)
            : base(sz, dbg, prv) { }

        internal long ToConvertible()
        {
            return TryPeekAnyOf(0);
        }

        internal long OnEndWrite()
        {
            return TryPeekAnyOf(4);
        }

        internal int Tokenize()
        {
            return GenericEnum(8);
        }
        internal int BuildModule()
        {
            return GenericEnum(10);
        }
    }

    internal class FieldBase : TXlsRecord
    {
        internal FieldBase(int sz, byte[] dbg, TContinueRecord prv) : base(sz, dbg, prv) { }
        /// <summary>
        /// Builds a 0x207 record whose data is the string written with a two-byte length; the
        /// buffer is sized from OpenReadAsync before the bytes are filled in.
        /// </summary>
        internal FieldBase(string s): base(0x207, null, null)
        {
            TXlsString b = new TXlsString(TStringLengthType.TwoBytes, s);
            RecordData = new byte[b.OpenReadAsync()];
            b.ReadCustomMod(RecordData, 0, true);
        }

        /// <summary>
        /// Writes nothing and reports zero sizes; the stream output for this string comes from a
        /// Retail built from it.
        /// </summary>
        internal override void SaveToStream(IXlsStreamWriter v, TSaveData data, int id) { }
        protected override TBaseRecord DoCopy(TCopyContext copyFrom)
        {
            return null;
        }

        internal override int TotalStreamSize()
        {
            return 0;
        }

        internal override int TotalDataSize()
        {
            return 0;
        }

        internal string RunEmbedded()
        {
            TXlsRecord dm = this;
            int toSkip = 0;

            // Reads from offset 0 of this record, with dm passed by ref so the string can carry on
            // into the continuation records after it.
            TXlsString r = new TXlsString(TStringLengthType.TwoBytes, ref dm, ref toSkip);
            return r.OperatorsMask;
        }
    }

    internal class Retail
    {
        private readonly byte[][] PopupDefault;

        /// <summary>
        /// Counts the record plus its NextContinue chain first so the array can be sized, then
        /// walks the chain again to copy each part.
        /// </summary>
        internal Retail(FieldBase d)
        {
            TXlsRecord dm = d;
            int len = 0;

            while (dm != null)
            {
                len = checked(len + 1);
                dm = dm.NextContinue;
            }

            PopupDefault = new byte[len][];

            dm = d;
            int c = 0;
            while (dm != null)
            {
                PopupDefault[c] = GetIntDefault(dm.OriginalAsset, dm.RecordData);
                c = checked(c + 1);
                dm = dm.NextContinue;
            }
        }

        private static byte[] GetIntDefault(int origId, byte[] data)
        {
            // Prepends a header: 10 data bytes with id 0x3c give a 14-byte array with id 0x3c and
            // size 10.
            byte[] result = new byte[checked(data.Length + 4)];
            result.SetUInt16(0, origId);
            result.SetUInt16(2, checked(result.Length - 4));
            System.Array.Copy(data, 0, result, 4, data.Length);

            return result;
        }

        internal Retail(string p)
        {
            TXlsString b = new TXlsString(TStringLengthType.TwoBytes, p);
            // The first 4 bytes are left free for the header; BuildKey writes the string from
            // offset 4.
            byte[] data = new byte[checked(b.OpenReadAsync() + 4)];
            b.BuildKey(data, 4);
            // pos is the end of the first part: 8223 bytes, that is 4 header bytes plus 8219 data
            // bytes.
            int pos = 8228 - 5; //includes Header Size of 4; 1 byte for the rec size
            int partCount = 1;
            // Each further part takes 8218 string bytes. For data.Length 10000: pos 8223 < 10000
            // gives 2 parts, then pos 16441 ends the loop.
            while (pos < data.Length)
            {
                pos = checked(pos + 8223 - 5);
                partCount = checked(partCount + 1);
            }

            PopupDefault = new byte[partCount][];
            // One part happens when data.Length is at most 8223; the buffer then becomes the
            // record itself.
            if (partCount == 1)
            {
                PopupDefault[0] = data;
                PopupDefault[0].SetUInt16(0, 0x207);
                PopupDefault[0].SetUInt16(2, checked(PopupDefault[0].Length - 4));
                return;
            }

            PopupDefault[0] = new byte[8223]; //4 header + 8219 data.
            PopupDefault[0].SetUInt16(0, 0x207);
            PopupDefault[0].SetUInt16(2, checked (PopupDefault[0].Length - 4));
            System.Array.Copy(data, 4, PopupDefault[0], 4, 8228 - 4 - 5);

            pos = 8228 - 5; //includes Header Size; 1 byte for the rec size
            int nPart = 1;
            while (pos < data.Length)
            {
                // Each part has a 4-byte header, 1 grbit byte and at most 8218 data bytes. With
                // data.Length 10000 and pos 8223: min(8223, 1782) = 1782 bytes, copying 1777 bytes
                // to reach the end of data.
                PopupDefault[nPart] = new byte[System.Math.Min(8223, checked(data.Length - pos + 4 + 1))];    //1 byte for the rec size
                PopupDefault[nPart].SetUInt16(0, 0x3c);
                PopupDefault[nPart].SetUInt16(2, checked(PopupDefault[nPart].Length - 4));
                PopupDefault[nPart][4] = data[6]; //Continue records must start with the same grbit byte as the first record.
                System.Array.Copy(data, pos, PopupDefault[nPart], 5, checked(PopupDefault[nPart].Length - 5));

                pos = checked(pos + 8223 - 5);
                nPart = checked(nPart + 1);
            }
        }

        internal void EmitAssign(IXlsStreamWriter o)
        {
            foreach (byte[] b in PopupDefault)
            {
                checked
                {
                    // Sends the id and size taken from each part's own header, then the payload
                    // that follows the header.
                    o.MakeVariable((ushort)(b[0] + (b[1] << 8)), (ushort)(b[2] + (b[3] << 8)));
                }
                o.ResetVisited(b, 4, checked (b.Length - 4));
            }
        }

        internal void WriteBySize(TPxlStream script)
        {
            // A split string writes nothing to script.
            if (PopupDefault.Length != 1) return; //we only try to parse a non CONTINUEd record.

            script.WriteByte(1 + 6); //1 because the modification is after the first byte of string count.

            byte[] b = PopupDefault[0];
            // Parses the string from offset 4, just past the header of the single part.
            TRecordStrings.GetSession(true, b, 4, false, 0,
            out string s, out long _);

            script.WriteString16(s);
        }

        internal int cb
        {
            get
            {
                int len = 0;
                foreach (byte[] b in PopupDefault)
                {
                    // Headers are counted, so the total is the data size plus 4 bytes per part.
                    len = checked(len + b.Length);
                }

                return len;
            }
        }

        /// <summary>
        /// The bytes written (<see cref="cb"/>), under the name the formula cells add it to their
        /// size by.
        /// </summary>
        internal int c53cd5532d3b74709a58268197751f680
        {
            get { return cb; }
        }
    }
}
