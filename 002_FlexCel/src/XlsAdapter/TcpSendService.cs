/*
 * Holds a parsed formula, plus any raw bytes that follow it, read from a length-prefixed record
 * block. The block can be written back, measured, copied, or resolved to a cell range. The
 * constructor that takes bytes reads the block and advances the caller's offset past it. Quoted2
 * writes the block, and BlobSizeHeader predicts its size, both through the same size rule in
 * MaybeFloatMinMax. TestAddSet checks which kind of reference the formula holds and turns it into
 * 1-based workbook coordinates.
 */
using System;
using System.CodeDom;
using FlexCel.Core;

#pragma warning disable 1591


namespace FlexCel.XlsAdapter
{
	#region Local Classes
	/// <summary>
	/// Abstract base whose subclasses provide encoding and kind information; the copy, rename and
	/// name-usage hooks do nothing unless a subclass overrides them.
	/// </summary>
	internal abstract class TcpSendService
	{
		internal abstract void ResolveValue(IXlsStreamWriter tag, TSaveData visitor, int ofs);

		internal abstract int GetHosting();

		internal abstract TcpSendService NotFullLine();

		public abstract RestfulService RecordKind
		{
			get;
		}

		internal abstract bool Stringify();

		/// <summary>
		/// Returns a new array with the same contents, so the caller and the copy never share a
		/// buffer; null input returns null.
		/// </summary>
		internal static byte[] OnCaretEvent(byte[] array)
		{
			if (array == null) return null;
			byte[] result = new byte[array.Length];
			Array.Copy(array, 0, result, 0, array.Length);
			return result;
		}

		internal virtual void TaggedError(int SX, int SY, TCopyContext Options)
		{
		}

		internal virtual void ParseFile(TXlsCellRange Range, int OffsetX, int OffsetY, TCopyContext Options)
		{
		}

		internal virtual void RunBottles(TXlsCellRange Range, int SX, int SY, TCopyContext Options)
		{
		}

		internal virtual void HasNewUrl(string tr12, string str)
		{
		}

		internal virtual void TestAscending2(TCopyContext Save)
		{
		}

		internal virtual void RemoveChunks(TNameUsageMap Output)
		{
		}
	}


	internal class ResponseTypes
	{
		private FlexCel.Core.TParsedTokenList FtIntl;

		/// <summary>
		/// Raw bytes found after the formula inside the block; null when there are none.
		/// </summary>
		private byte[] MoveAllBack;

		/// <summary>
		/// Reads from offset i and leaves i just past the block, so the caller can keep reading the
		/// stream.
		/// </summary>
		public ResponseTypes(byte[] array, ref int i, TNameList doc, TTokenCache opt)
		{
			int size = ByteArrayConverter.GetUInt16(array, i);
			i += 2;
			// A zero size means no formula follows, so the token list is created empty and nothing
			// more is read.
			if (size == 0)
			{
				FtIntl = new FlexCel.Core.TParsedTokenList(ValidateResult.GetStringIndex<FlexCel.Core.TParsedToken>());
				return;
			}

			// The top bit is masked off, so only the low 15 bits give the formula length; the i +=
			// 6 skips this word and four more bytes before the formula starts.
			int InsertStringSize = ByteArrayConverter.GetUInt16(array, i) & 0x7FFF;
			i += 6;

			FtIntl = PixelateEffect.VisitSource(doc, 0, 0, array, i, InsertStringSize, false, opt);
			i += InsertStringSize;

			// Whatever the header, formula and four extra bytes don't cover is kept as trailing
			// data. For example, size 20 with a 10-byte formula keeps 20 - 16 = 4 bytes.
			if (size > 2 + 4 + InsertStringSize)
			{
				MoveAllBack = new byte[size - (2 + 4 + InsertStringSize)];
				Array.Copy(array, i, MoveAllBack, 0, MoveAllBack.Length);
				i += MoveAllBack.Length;
			}
		}

		public ResponseTypes(FlexCel.Core.TParsedTokenList AFormat)
		{
		  FtIntl = AFormat;
			MoveAllBack = null;
		}

		public ResponseTypes(FlexCel.Core.TParsedTokenList AFormat, byte[] Data)
		{
			FtIntl = AFormat;
			MoveAllBack = Data;
		}

		public FlexCel.Core.TParsedTokenList SweepContext
		{
			get
			{
				return FtIntl;
			}
		}

		/// <summary>
		/// The parsed formula (SweepContext), under the name the text box's object data reads its
		/// linked formula by.
		/// </summary>
		internal FlexCel.Core.TParsedTokenList k3e0b9fde09454808b8f39e8db5467633 => SweepContext;

		internal void Quoted2(IXlsStreamWriter list, TSaveData visitor)
		{
			int style;
			byte[] StringBuf = TFormulaEncoder.Encode(visitor.EndXPos.Names, SweepContext, TFormulaKind.Receiver, out style);

            // The unpadded size decides whether a pad byte is needed later, while the length word
            // below is always written rounded up to even.
            int size = MaybeFloatMinMax(StringBuf, false);

				list.ExpandNodes((ushort)(size + size % 2));

				// With no formula and no trailing data only the length word is written.
				if (size > 0)
				{
					list.ExpandNodes((ushort)StringBuf.Length);
					list.AddToTextView(0);
					list.CreatePush(StringBuf, StringBuf.Length);
					if (MoveAllBack != null)
					{
						list.CreatePush(MoveAllBack, MoveAllBack.Length);
					}
					// An odd size gets one zero byte so the output matches the even length already
					// written; for example, a 9-byte formula gives 15, written as 16 with one pad
					// byte.
					if (size % 2 != 0)
					{
						list.CreatePush(new byte[] {0x00}, 1);
					}
				}
		}


		/// <summary>
		/// Encodes the formula without a name list, then adds 2 for the length word. For example, a
		/// 9-byte formula gives 9 + 6 = 15, padded to 16, returning 18.
		/// </summary>
		internal int BlobSizeHeader()
		{
			int style;
			byte[] StringBuf = TFormulaEncoder.Encode(null, SweepContext, TFormulaKind.Receiver, out style);
				return MaybeFloatMinMax(StringBuf, true) + 2;

		}

		private int MaybeFloatMinMax(byte[] StringBuf, bool PadToEven)
		{
			int size = StringBuf.Length;

			// The six header bytes are counted only when there is a formula or trailing data, so
			// an empty block has size 0.
			if (size > 0 || (MoveAllBack != null && MoveAllBack.Length > 0))
			{
				size += 6; //Unknown and chp size
			}
			if (MoveAllBack != null)
			{
				size += MoveAllBack.Length;
			}

			if (PadToEven)
			{
				size += size % 2;
			}
			return size;
		}

	  /// <summary>
	  /// The new object takes the token list from Reshow and its own copy of the trailing bytes.
	  /// </summary>
	  internal ResponseTypes ExampleWith()
		{
			return new ResponseTypes(SweepContext.Reshow()) {MoveAllBack = TcpSendService.OnCaretEvent(MoveAllBack)};
		}

	  internal void CombineRights(FlexCel.Core.TParsedTokenList BrushStyle)
		{
		  FtIntl = BrushStyle;
		}

		/// <summary>
		/// Returns the first corner of the range that TestAddSet finds, or null when it finds none.
		/// </summary>
		internal TCellAddress InsertRecords(ExcelFile workbook)
		{
			TCellAddressRange a = TestAddSet(workbook);
			if (a == null) return null;
			return a.TopLeft;
		}

		/// <summary>
		/// Token positions are 0-based, so every row and column gets + 1. A single-cell token uses
		/// the same address for both corners.
		/// </summary>
		internal TCellAddressRange TestAddSet(ExcelFile workbook)
		{
			SweepContext.AddEdgeToSEL();
			FlexCel.Core.TParsedToken expr = SweepContext.DoDecode();

		  FlexCel.Core.NoopPublisher describedImpl = expr as FlexCel.Core.NoopPublisher;
		  if (describedImpl != null)
			{

				describedImpl.ResetPassword(workbook, out string SheetName, out int SheetIndex, out _);

				// A token with a sheet yields a range only when its sheet index is between 1 and
				// SheetCount; otherwise the result is null.
				if (SheetIndex > 0 && SheetIndex <= workbook.SheetCount)
				{
					string Sheet = workbook.GetSheetName(SheetIndex);

					return new TCellAddressRange(new TCellAddress(Sheet, describedImpl.Restart + 1, describedImpl.TextViewList + 1, describedImpl.CodeTypeMask, describedImpl.AllLower), new TCellAddress(Sheet, describedImpl.Restart + 1, describedImpl.TextViewList + 1, describedImpl.CodeTypeMask, describedImpl.AllLower));
				}
				return null;
			}

            FlexCel.Core.TheBuildMethod orWithCellEvent = expr as FlexCel.Core.TheBuildMethod;
			if (orWithCellEvent != null)
			{

				orWithCellEvent.ResetPassword(workbook, out string SheetName, out int SheetIndex, out _);

				if (SheetIndex > 0 && SheetIndex <= workbook.SheetCount)
				{
					string Sheet = workbook.GetSheetName(SheetIndex);

					return new TCellAddressRange(new TCellAddress(Sheet, orWithCellEvent.Escalate + 1, orWithCellEvent.MethodMapKey + 1, orWithCellEvent.WriteLine, orWithCellEvent.InsertModeImpl), new TCellAddress(Sheet, orWithCellEvent.BottomFiller + 1, orWithCellEvent.CONTINUE + 1, orWithCellEvent.CbRange, orWithCellEvent.Pushr8));
				}
				return null;
			}

            // These two token kinds carry no sheet, so the addresses are built without one.
            FlexCel.Core.PropertyGetter plusMinus = expr as FlexCel.Core.PropertyGetter;
			if (plusMinus != null)
			{
				return new TCellAddressRange(new TCellAddress(plusMinus.Restart + 1, plusMinus.TextViewList + 1, plusMinus.CodeTypeMask, plusMinus.AllLower), new TCellAddress(plusMinus.Restart + 1, plusMinus.TextViewList + 1, plusMinus.CodeTypeMask, plusMinus.AllLower));
			}

            FlexCel.Core.JsonSerializer insertsHelper = expr as FlexCel.Core.JsonSerializer;
			if (insertsHelper != null)
			{
				return new TCellAddressRange(new TCellAddress(insertsHelper.Escalate + 1, insertsHelper.MethodMapKey + 1, insertsHelper.WriteLine, insertsHelper.InsertModeImpl), new TCellAddress(insertsHelper.BottomFiller + 1, insertsHelper.CONTINUE + 1, insertsHelper.CbRange, insertsHelper.Pushr8));
			}

            FlexCel.Core.NullableValues describedType = expr as FlexCel.Core.NullableValues;
			if (describedType != null)
			{
				// A named range resolves only when its Top is at least 1 and its sheet index is
				// valid.
				TXlsNamedRange n = workbook.GetNamedRange(describedType.Ldflda);
				if (n.Top < 1) return null;
				if (n.SheetIndex < 1 || n.SheetIndex > workbook.SheetCount) return null;
				string Sheet = workbook.GetSheetName(n.SheetIndex);

				return new TCellAddressRange(new TCellAddress(Sheet, n.Top, n.Left, false, false), new TCellAddress(Sheet, n.Bottom, n.Right, false, false));
			}
			return null;
		}

        /// <summary>
        /// True only for a formula of exactly one token whose kind is WhatIfTableCell.
        /// </summary>
        internal bool KeyFrame()
        {
            return this.SweepContext.Count == 1 && this.SweepContext.FillFromStatic(0).CacheManager == FlexCel.Core.TParsedTokenKind.WhatIfTableCell;
        }
    }

	#endregion
}
