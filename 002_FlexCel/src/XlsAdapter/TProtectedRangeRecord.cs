/*
 * Reads and writes record 2152, which holds cell ranges, an optional password hash, a name and an
 * optional security descriptor. GetStream reads the fields in record order, passing a running
 * position between helpers. WithOptions sizes the record so OnStartAsync can write the header
 * length before the body. The offsets GetStream reads match the bytes OnStartAsync writes: range
 * count at 19, ranges from 27, and the hash four bytes after the ranges.
 */
using System;
using FlexCel.Core;
using System.Globalization;
using System.IO.Compression;

namespace FlexCel.XlsAdapter
{
	internal class TProtectedRangeRecord : TFlagRecord
	{
		#region Public Methods
		/// <summary>
		/// True only when the first word is 2152 and the word at offset 12 is 2, the value
		/// OnStartAsync writes there.
		/// </summary>
		internal static bool SendToAsync(byte[] data)
		{
			if (FlexCel.Core.ByteArrayConverter.GetUInt16(data, 0) != 2152) return false;
			return (FlexCel.Core.ByteArrayConverter.GetUInt16(data, 12) == 2);
		}

		internal static TProtectedRange GetStream(byte[] data, TContinueRecord encoding)
		{
			TProtectedRange ret = new TProtectedRange();

			int pos;
			// pos comes back just past the ranges. TestClone reads from it without moving it, so
			// AllProperties still starts at the 8-byte flag-and-hash block and skips it before
			// reading the name.
			ret.Ranges = BeginProperty(data, encoding, out pos);
			ret.PasswordHash = TestClone(data, encoding, pos);
			ret.Name = AllProperties(data, encoding, ref pos);
			ret.SecurityDescriptorXLS = ParseFatMethod(data, encoding, pos);

			return ret;
		}

		#endregion

		#region Private Methods
		private static TXlsCellRange[] BeginProperty(byte[] data, TContinueRecord encoding, out int pos)
		{
			// Each range takes 8 bytes: four words in the order OnStartAsync writes Top, Bottom,
			// Left, Right. Example: with 2 ranges the data spans bytes 27 to 42, so pos becomes
			// 43.
			int nRanges = FlexCel.Core.ByteArrayConverter.GetUInt16(data, 19);
			TXlsCellRange[] Ranges = new TXlsCellRange[nRanges];
			for (int i = 0; i < nRanges; i++)
			{
				int p = 27 + i * 8;
				Ranges[i] = new TXlsCellRange(FlexCel.Core.ByteArrayConverter.GetUInt16(data, p), FlexCel.Core.ByteArrayConverter.GetUInt16(data, p + 4), TIndexChecks.Test3Keys(FlexCel.Core.ByteArrayConverter.GetUInt16(data, p + 2)), TIndexChecks.Repeat1(FlexCel.Core.ByteArrayConverter.GetUInt16(data, p + 6)));
			}
			pos = 27 + nRanges * 8;
			return Ranges;
		}

		static string TestClone(byte[] data, TContinueRecord encoding, int pos)
		{
			long Password = FlexCel.Core.ByteArrayConverter.GetUInt32(data, pos + 4);
			// A zero hash means no password and returns null. Otherwise the hash becomes
			// upper-case hex of at least four digits, which OnStartAsync parses back.
			return Password == 0 ? null : String.Format(CultureInfo.InvariantCulture, "{0:X4}", Password);
		}

		private static string AllProperties(byte[] data, TContinueRecord encoding, ref int pos)
		{
			pos += 8;
			string name;
			long usedBytes;
			TRecordStrings.GetSession(true, data, pos, false, 0, out name, out usedBytes);
			pos += (int)usedBytes;
			return name;
		}

		private static byte[] ParseFatMethod(byte[] data, TContinueRecord encoding, int startOfSecurityDescriptor)
		{
			// Every byte after the name belongs to the descriptor. If none are left, the result is
			// null rather than an empty array.
			if (startOfSecurityDescriptor >= data.Length) return null;
			byte[] sec = new byte[data.Length - startOfSecurityDescriptor];
			Array.Copy(data, startOfSecurityDescriptor, sec, 0, sec.Length);
			return sec;
		}
		
		#endregion

		#region Send Records
		internal static int WithOptions(TProtectedRange range)
		{
			TXlsString b = new TXlsString(TStringLengthType.TwoBytes, range.Name, null, false);

            int nRanges = range.Ranges == null ? 0 : range.Ranges.Length;
			int secDescLength = range.SecurityDescriptorXLS == null ? 0 : range.SecurityDescriptorXLS.Length;

			// 31 covers the 4-byte header plus the 27 bytes before the ranges, and 8 more hold the
			// descriptor flag and the hash. Example: one range and no descriptor give 47 plus the
			// name's bytes.
			return 31 + nRanges * 8 + 8 + b.OpenReadAsync() + secDescLength;
		}

        internal static void OnStartAsync(IXlsStreamWriter seq, TProtectedRange range)
		{
			byte[] sqref = new byte[8];

			// The length in the header excludes the header's own 4 bytes.
			seq.MakeVariable(2152, (ushort)(WithOptions(range) - 4));
			seq.AddToTextView(2152);

            seq.CreatePush(sqref, 8);

            seq.ExpandNodes(0x0002);
            seq.CreatePush(sqref, 5);

            int nRanges = range.Ranges == null ? 0 : range.Ranges.Length;
			seq.ExpandNodes((ushort)nRanges);
			seq.CreatePush(sqref, 6);
			
			if (range.Ranges != null)
				for (int i = 0; i < range.Ranges.Length; i++)
				{
					TIndexChecks.ToLinkedList(range.Ranges[i].Top);
					// The checked casts throw OverflowException for values above 65535.
					seq.ExpandNodes(checked((ushort)range.Ranges[i].Top));
					seq.ExpandNodes(checked((ushort)TIndexChecks.ApplyChanges(range.Ranges[i].Bottom)));
					TIndexChecks.BuildPartial(range.Ranges[i].Left);
					seq.ExpandNodes(checked((ushort)range.Ranges[i].Left));
					seq.ExpandNodes(checked((ushort)TIndexChecks.TryFocus(range.Ranges[i].Right)));
				}

			int hasSecurityDescriptor = (range.SecurityDescriptorXLS == null || range.SecurityDescriptorXLS.Length == 0) ? 0 : 1;
			seq.AddToTextView(hasSecurityDescriptor);

			// UInt32.Parse throws FormatException if the stored hash is not hex.
			uint passwordHash = String.IsNullOrEmpty(range.PasswordHash) ? 0 : UInt32.Parse(range.PasswordHash, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			seq.SetReadRole(passwordHash);

			TXlsString b = new TXlsString(TStringLengthType.TwoBytes, range.Name, null, false);
			byte[] name = new byte[b.OpenReadAsync()];
			b.BuildKey(name, 0);
			seq.CreatePush(name, name.Length);

			if (range.SecurityDescriptorXLS != null)
			{
				seq.CreatePush(range.SecurityDescriptorXLS, range.SecurityDescriptorXLS.Length);
			}
		}
		#endregion
	}
}
