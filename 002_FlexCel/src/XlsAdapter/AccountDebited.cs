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


		internal bool IsBuiltIn => (StateField[12] & 0x01) != 0;
		internal bool IsHidden => (StateField[12] & 0x02) != 0;
		internal bool IsCustom => (StateField[12] & 0x04) != 0;
		internal byte StyleCategory => StateField[13];
		internal byte BuiltInIndex => StateField[14];

		internal byte[] EndPattern
		{
			get
			{
				// The name length at offset 16 counts UTF-16 characters, so it is doubled to get
				// bytes; the name starts at 18.
				int cch = GenericEnum(16) * 2;
				int posEndPattern = 18 + cch;
				// Returns null when nothing follows the name or when 7000 or more bytes follow it.
				if (posEndPattern >= StateField.Length || StateField.Length - posEndPattern >= 7000) return null;

				byte[] endPattern = new byte[StateField.Length - posEndPattern];
				Array.Copy(StateField, posEndPattern, endPattern, 0, endPattern.Length);
				return endPattern;
			}
		}

		internal string StyleName
		{
			get { 
				// Built-in styles with a known index take their name from index and level rather
				// than from the stored text.
				if (IsBuiltIn && UnCheckedExpr.NewTestEvent(StateField[14])) 
					return UnCheckedExpr.AddUrlSegment(StateField[14], StateField[15]);

				int cch = GenericEnum(16);
				return Encoding.Unicode.GetString(StateField, 18, cch*2); 
			}
			set
			{
				int cch = GenericEnum(16) * 2;

				byte[] bytes = Encoding.Unicode.GetBytes(value);
				byte[] res = new byte[StateField.Length - cch + bytes.Length];
				// The first 16 bytes are copied, including index and level at 14 and 15,
				// then the new length is set at 16.
				Array.Copy(StateField, 0, res, 0, 16);
				FlexCel.Core.LeafMFunc.CreateIdMap(res, 16, bytes.Length / 2);
				Array.Copy(bytes, 0, res, 18, bytes.Length);
				Array.Copy(StateField, 18 + cch, res, 18 + bytes.Length, StateField.Length - (18 + cch));
				StateField = res;
			}
		}

	}
}
