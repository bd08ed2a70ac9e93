/*
 * Reads an extended style record whose bytes carry flags at offset 12, a category at 13, a
 * built-in index and level at 14 and 15, a UTF-16 name length at 16 and the name from 18, followed
 * by trailing bytes. Getters decode these fixed offsets, and the StyleName setter rebuilds the
 * whole buffer around a new name.
 */
using System;
using System.Text;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.XlsAdapter
{
	internal class AccountDebited : TXlsRecord
	{
		internal AccountDebited(int hwPos, byte[] buffer, TContinueRecord eCallback)
			: base(hwPos, buffer, eCallback)
		{
		}


		internal bool IsBuiltIn => (RecordData[12] & 0x01) != 0;
		internal bool IsHidden => (RecordData[12] & 0x02) != 0;
		internal bool IsCustom => (RecordData[12] & 0x04) != 0;
		internal byte StyleCategory => RecordData[13];
		internal byte BuiltInIndex => RecordData[14];

		internal byte[] EndPattern
		{
			get
			{
				int cch = GenericEnum(16) * 2;
				int posEndPattern = 18 + cch;
				// Returns null when nothing follows the name, or when the trailing part is 7000
				// bytes or more.
				if (posEndPattern >= RecordData.Length || RecordData.Length - posEndPattern >= 7000) return null;

				byte[] endPattern = new byte[RecordData.Length - posEndPattern];
				Array.Copy(RecordData, posEndPattern, endPattern, 0, endPattern.Length);
				return endPattern;
			}
		}

		internal string StyleName
		{
			get { 
				// Built-in entries with a recognised index get a name built from index and level
				// instead of the stored text.
				if (IsBuiltIn && UnCheckedExpr.NewTestEvent(RecordData[14])) 
					return UnCheckedExpr.AddUrlSegment(RecordData[14], RecordData[15]);

				int cch = GenericEnum(16);
				return Encoding.Unicode.GetString(RecordData, 18, cch*2); 
			}
			set
			{
				int cch = GenericEnum(16) * 2;

				byte[] bytes = Encoding.Unicode.GetBytes(value);
				// For example, an old 3-character name (6 bytes) replaced by "Ab" (4 bytes)
				// shrinks the buffer by 2, while the bytes after the name are kept.
				byte[] res = new byte[RecordData.Length - cch + bytes.Length];
				// The first 16 bytes are copied, including index and level at 14 and 15,
				// then the new length is set at 16.
				Array.Copy(RecordData, 0, res, 0, 16);
				FlexCel.Core.ByteArrayConverter.SetUInt16(res, 16, bytes.Length / 2);
				Array.Copy(bytes, 0, res, 18, bytes.Length);
				Array.Copy(RecordData, 18 + cch, res, 18 + bytes.Length, RecordData.Length - (18 + cch));
				RecordData = res;
			}
		}

	}
}
