/*
 * Holds a sheet-tab color plus two flag bits, read from a raw body and written as a fixed 40-byte
 * body. The constructor first takes the 7-bit indexed code at offset 16. It uses the fuller color
 * at offset 24 only when the body is long enough and its index agrees. The writer turns the color
 * back into an index code and a type-specific block, followed by the tint.
 */
using System;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class ParseMaster: TBaseRecord
	{
	
		#region Public
		#region Constructors

		internal ParseMaster(int id, byte[] data) 
		{
			PrivacyLink = id;

			// Only the low seven bits are the indexed color code.
			int flags = data.GetUInt16(16) & 0x7F;
			UsingVariable = TExcelColor.IsCoreTable(flags);

			// Short bodies hold only the indexed color; the flags get the same defaults as a new
			// record.
			if (data.Length < 40)
			{
				Figures = true;
				IsDependency = false;
				return;
			}

			// The fuller color is used only when its index code at offset 20 equals the one at
			// offset 16.
			if ((data.GetUInt16(20) & 0x7F) == flags)
			{
				UsingVariable = TExcelColor.EatWhitespace(data, 24, 32, 28, 28, false, -1);
			}
			Figures = ((data[20] & 0x80) != 0);
			IsDependency = ((data[21] & 0x01) != 0);
		}

		internal ParseMaster(TExcelColor theme)
		{
			PrivacyLink = 2146;
			UsingVariable =  theme;

			Figures = true;
			IsDependency = false;
		}
		#endregion
	
		#region Properties
		#endregion

		#region Methods

		internal TExcelColor LocalTimeTest()
		{
			return UsingVariable;
		}

		internal void RenderContacts(TExcelColor value)
		{
			UsingVariable = value;
		}
		#endregion

		#region ICloneable Members
		protected override TBaseRecord DoCopy(TCopyContext evaluator)
		{
			return (TBaseRecord)this.MemberwiseClone();
		}
		#endregion
		#endregion

		#region Internal
		internal override int RecordId
		{
			get
			{
				return PrivacyLink;
			}
		}
		internal override void SaveToStream(IXlsStreamWriter wb, TSaveData funcs, int dxfsIndex)
		{
			 wb.MakeVariable((ushort)PrivacyLink, (ushort)TotalDataSize());
			wb.ExpandNodes((ushort)PrivacyLink);
			wb.CreatePush(new byte[10], 10);
			wb.SetReadRole((uint)TotalDataSize());

			int coreId = UsingVariable.AsSucceeded(funcs.AdditionMask, TAutomaticColor.SheetTab);
			// Codes outside 8..0x3f become 0x7f; e.g. 5 is written as 0x7f.
			if (coreId < 8 || coreId > 0x3f) coreId = 0x7f;

			wb.SetReadRole((uint)coreId);
			uint flags = (uint)coreId;
			// These bits match the reader: 0x80 is bit 7 of byte 20, and 0x100 is bit 0 of byte
			// 21.
			if (Figures) flags |= 0x80;
			if (IsDependency) flags |= 0x100;

			wb.SetReadRole(flags);


			switch (UsingVariable.ColorType)
			{
				case TColorType.RGB:
					wb.AddToTextView(2);
                    uint rgb = (uint)(UsingVariable.RGB);
                    // Swaps the red and blue bytes and sets alpha to FF; e.g. 0x123456 becomes
                    // 0xFF563412.
                    uint rgb2 = 0xFF000000U | (rgb & 0xFF00U) | ((rgb & 0xFF0000U) >> 16) | ((rgb& 0xFFU) << 16);
					wb.SetReadRole(rgb2);
					break;

				case TColorType.Automatic:
					wb.AddToTextView(0);
					wb.AddToTextView(0);
					break;

				case TColorType.Theme:
					wb.AddToTextView(3);
					wb.AddToTextView(UsingVariable.TestCreateNull());
					break;

				case TColorType.Indexed:
					wb.AddToTextView(1);
					wb.SetReadRole((uint)coreId);
					break;

				default:
					// A color type not handled above can't be written.
					XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
					break;
			}

			// Tint is a double, so exactly 8 bytes are written; this completes the 40-byte body
			// given by TotalDataSize.
			wb.CreatePush(BitConverter.GetBytes(UsingVariable.Tint), 8);
		} 

		internal override int TotalDataSize()
		{
			return 4*10;
		}

		internal override int TotalStreamSize()
		{
			return TotalDataSize() + 4;
		}
		#endregion

		#region Fields
		internal int PrivacyLink;
		internal TExcelColor UsingVariable;
		internal bool Figures;
		internal bool IsDependency;
		#endregion
	}
}
