/*
 * Holds one string as it is stored in the string records: the text, an option-flags byte
 * (Nternal), an optional formatting-run block (OwnerTree) and an optional extra block (Implicit).
 * One constructor parses these from a record chain through TContinuedRecordData, moving sst and
 * stringId forward as it reads. The other constructor builds them from text and runs.
 * OpenReadAsync gives the stored size, and ReadCustomMod writes the fields back in the same order
 * they are read.
 */
using System;
using FlexCel.Core;
using System.Text;
using System.IO;

namespace FlexCel.XlsAdapter
{
	internal class TXlsString
	{
		private readonly TStringLengthType m_StringLengthType;
		internal readonly byte Nternal;

		internal readonly string OperatorsMask;
		internal readonly byte[] OwnerTree;
		internal readonly byte[] Implicit;

        private readonly int m_HashCode;

        internal TXlsString(TStringLengthType stringLengthType, ref TXlsRecord sst, ref int stringId)
		{
			this.m_StringLengthType = stringLengthType;

            // Fields are read in stored order: length, flags, run count, extra size, characters,
            // runs, then extra data.
            byte[] sllengthArray = new byte[(int)this.m_StringLengthType];
            int stringLengthInBits = 0;
            TContinuedRecordData.ReadAll(ref sst, ref stringId, sllengthArray);
			// The length field is one byte for OneByte and two bytes otherwise; its width is
			// the numeric value of the mode.
			if (m_StringLengthType == TStringLengthType.OneByte) stringLengthInBits = sllengthArray[0];
			else stringLengthInBits = BitConverter.ToUInt16(sllengthArray, 0);
			// A zero length with no continue record left and stringId equal to ReferenceDepth
			// gives an empty string with zero flags and null blocks, and the flags byte is not
			// read.
			if (stringLengthInBits == 0 && sst.NextContinue == null && stringId == sst.ReferenceDepth)
			{
				OperatorsMask = string.Empty;
                this.m_HashCode = OperatorsMask.GetHashCode();
				return;
			}
			
			Nternal = 0;
            byte[] optionFlags = new byte[1];
			TContinuedRecordData.ReadAll(ref sst, ref stringId, optionFlags);
			Nternal = optionFlags[0];
			
			if (HasPh) 
			{
                byte[] fReadBlock = new byte[2];
                TContinuedRecordData.ReadAll(ref sst, ref stringId, fReadBlock);
                // Each run takes four bytes, so a stored count of 3 gives a 12-byte OwnerTree;
                // ReadCustomMod writes Length / 4 back as the count.
                this.OwnerTree = new byte[checked(4 * BitConverter.ToUInt16(fReadBlock, 0))]; 
			}
            else this.OwnerTree = null;

            int implicitSize = 0;
            if (HasImplicit) 
			{
                byte[] implicitLength = new byte[4];
                TContinuedRecordData.ReadAll(ref sst, ref stringId, implicitLength);
                implicitSize = (int)checked((uint)FlexCel.Core.ByteArrayConverter.GetUInt32(implicitLength, 0)); 
			}

            StringBuilder sb = new StringBuilder(stringLengthInBits);

            TRecordStrings.TestAndNoArgs(ref sst, ref stringId, sb, Nternal, ref Nternal, stringLengthInBits);

			OperatorsMask = sb.ToString();

			if (OwnerTree != null)
                TContinuedRecordData.ReadAll(ref sst, ref stringId, OwnerTree);

			if (HasImplicit) 
                this.Implicit = ReadImplicitBlock(ref sst, ref stringId, implicitSize);
			else Implicit = null;

            this.m_HashCode = OperatorsMask.GetHashCode();
		}

        /// <summary>
        /// Reads length bytes in pieces of at most 8224. For 10000 bytes it reads 8224, then a new
        /// 1776-byte buffer, and returns all 10000 bytes joined. For 8224 or fewer, zero included,
        /// a single read fills and returns the buffer itself.
        /// </summary>
        private static byte[] ReadImplicitBlock(ref TXlsRecord sst, ref int stringId, int length)
        {
            const int ChunkSize = 8224;
            byte[] chunk = new byte[Math.Min(length, ChunkSize)];
            if (chunk.Length == length)
            {
                TContinuedRecordData.ReadAll(ref sst, ref stringId, chunk);
                return chunk;
            }

            using (MemoryStream ms = new MemoryStream())
            {
                int remaining = length;
                while (remaining > 0)
                {
                    if (remaining < chunk.Length) chunk = new byte[remaining];
                    TContinuedRecordData.ReadAll(ref sst, ref stringId, chunk);
                    ms.Write(chunk, 0, chunk.Length);
                    remaining -= chunk.Length;
                }
                return ms.ToArray();
            }
        }

		/// <summary>
		/// A plain string: no formatting runs and no phonetic data.
		/// </summary>
		internal TXlsString(TStringLengthType stringLengthType, string operatorsMask)
			: this(stringLengthType, operatorsMask, null, false)
		{
		}

		internal TXlsString(TStringLengthType stringLengthType, string operatorsMask, TRTFRun[] runs, bool hasPh)
		{
			this.m_StringLengthType = stringLengthType;

			// A one-byte length field cannot count past 255 characters.
			if (m_StringLengthType == TStringLengthType.OneByte && operatorsMask.Length > 255)
				XlsMessages.ThrowException(XlsErr.ErrInvalidStringRecord);

			Nternal = 0;
			// Bit 1 makes StringBytesPerChar 2, and it is set when hasPh is true or ReadEvents
			// returns true for the text. Bit 8 marks runs. Bit 4 is never set here, so Implicit
			// stays null.
			if (hasPh || TRecordStrings.ReadEvents(operatorsMask)) Nternal |= 1;

			if (runs != null && runs.Length > 0)
			{
				Nternal |= 8;
				OwnerTree = TRTFRun.ToByteArray(runs);
			}
			else OwnerTree = null;

			Implicit = null;
			OperatorsMask = operatorsMask;

            this.m_HashCode = OperatorsMask.GetHashCode();
		}

		/// <summary>
		/// Only the text feeds the hash. Equals also checks the flags and both blocks, so objects
		/// that are equal always hash alike.
		/// </summary>
		public override int GetHashCode()
		{
            return this.m_HashCode;
		}

		public override bool Equals(object obj)
		{
			TXlsString p = obj as TXlsString;
			if (p == null) return false;
			return p.Nternal == Nternal && p.OperatorsMask == OperatorsMask && FlexCel.Core.ByteArrayConverter.SameBytes(p.OwnerTree, OwnerTree) && FlexCel.Core.ByteArrayConverter.SameBytes(p.Implicit, Implicit);
		}

		internal bool HasImplicit
		{
			get	{return (Nternal & 4) == 4;}
		}

		internal bool HasPh
		{
			get	{return (Nternal & 8) == 8;}
		}

		/// <summary>
		/// The string has formatting runs (<see cref="HasPh"/>), under the name the string records
		/// read it by when they write the runs count and the runs.
		/// </summary>
		internal bool HasRelativeZero
		{
			get { return HasPh; }
		}

		/// <summary>
		/// The string has extra (phonetic) data (<see cref="HasImplicit"/>), under the name the string
		/// records read it by when they write its size and the data.
		/// </summary>
		internal bool HasRelativeOne
		{
			get { return HasImplicit; }
		}

		internal int StringBytesPerChar
		{
			get
			{
				if ((Nternal & 1) == 0) return 1; else return 2;
			}
		}

        /// <summary>
        /// Stored size: length field, one flag byte, the characters, 2 + runs and 4 + extra data.
        /// With a two-byte length field, "abc" at one byte per char and 8 bytes of runs gives 2 + 1
        /// + 3 + 2 + 8 = 16.
        /// </summary>
        internal int OpenReadAsync()
		{
				return checked((int)m_StringLengthType + 1 //length and option flags
					+ (OperatorsMask.Length * StringBytesPerChar) //string
					+ (HasPh ? 2 + OwnerTree.Length: 0) //formattingRuns
					+ (HasImplicit ? 4 + Implicit.Length: 0));
		}

        internal void BuildKey(byte[] data, int offset)
        {
            ReadCustomMod(data, offset, true);
        }

		/// <summary>
		/// data must have room from offset for every field written: OpenReadAsync() bytes with the
		/// length, or that less the length field without it. A length type other than OneByte or
		/// TwoBytes writes no length.
		/// </summary>
		internal void ReadCustomMod(byte[] data, int offset, bool includeLength)
		{
			if (includeLength)
			{
				switch (m_StringLengthType)
				{
					case TStringLengthType.OneByte:
						data[offset] = checked((byte)OperatorsMask.Length); 
                        offset = checked(offset + 1);
						break;

					case TStringLengthType.TwoBytes:
                        FlexCel.Core.ByteArrayConverter.SetUInt16(data, offset, OperatorsMask.Length); 
                        offset = checked(offset + 2);
						break;
				}
			}

			data[offset] = Nternal;
            offset = checked(offset + 1);

			if (HasPh) 
			{
                FlexCel.Core.ByteArrayConverter.SetUInt16(data, offset, OwnerTree.Length / (2 * 2)); 
                offset = checked(offset + 2);
			}
			if (HasImplicit)
			{
                FlexCel.Core.ByteArrayConverter.SetUInt32(data, offset, Implicit.Length);
                offset = checked(offset + 4);
			}
			if (OperatorsMask.Length > 0)
			{
                if (StringBytesPerChar == 1)
                {
                    // Single-byte text goes through TRecordStrings.AddOrReplace, and a false
                    // result throws ErrInvalidStringRecord.
                    if (!TRecordStrings.AddOrReplace(OperatorsMask, data, offset))
                        XlsMessages.ThrowException(XlsErr.ErrInvalidStringRecord);
                    offset = checked(offset + OperatorsMask.Length);
                }
                else
                {
                    // Two-byte text is written as UTF-16 little-endian, two bytes per char.
                    Encoding.Unicode.GetBytes(OperatorsMask, 0, OperatorsMask.Length, data, offset);
                    offset = checked(offset + OperatorsMask.Length * StringBytesPerChar);
                }
			}

			// Runs and then extra data follow the characters, matching the order the parsing
			// constructor reads them.
			if (HasPh) {OwnerTree.CopyTo(data, offset); offset = checked(offset + OwnerTree.Length);}
			if (HasImplicit) {Implicit.CopyTo(data, offset); offset = checked(offset + Implicit.Length);}
		}
	}
}
