/*
 * Wraps the raw bytes of one string cell record and serves them to readers and writers: the text
 * is parsed from offset 6 as a string with a two-byte length. The binary writer copies those bytes
 * back unchanged, and the OOXML writer re-parses them. Nothing is cached, so each call parses
 * ProcessedInput again.
 */
using FlexCel.Core;
using System;
using System.Diagnostics.CodeAnalysis;

#nullable enable

namespace FlexCel.XlsAdapter
{
	internal sealed class TInlineStringCell : TCellValueRecord
	{
		/// <summary>
		/// Whole record as given to the constructor; the string starts at offset 6, and everything
		/// from there on is written back unchanged.
		/// </summary>
		private readonly byte[] ProcessedInput;
		internal override int RecordId{ get { return 516; }}

		internal override byte AwaitResult()
		{
			return 4;
		}


		internal TInlineStringCell(byte[] data)
            : base(data)
		{
			ProcessedInput = data;
		}

        internal override object GetFakePeoples(ISharedFormulaSource context, ref FermionTerm term)
		{
			TXlsRecord record = new TXlsRecord(RecordId, ProcessedInput, null);
			int position = 6;
			// position is passed by reference, so the reader can move it past the string.
			TXlsString reader = new TXlsString(TStringLengthType.TwoBytes, ref record, ref position);
            
            return reader.OperatorsMask;
        }

        internal override double StartEditing(out TCellType cellType, out TFlxFormulaErrorValue errorValue)
		{
            cellType = TCellType.String;
            errorValue = TFlxFormulaErrorValue.ErrBinaryEncoding;
			// The result is only ever 1.0 or 0, decided by whether FromGammaValue on the bytes
			// from offset 6 is non-zero.
			if (TRecordStrings.FromGammaValue(true, ProcessedInput, 6, false, 0) != 0) return 1.0;
			return 0;
		}

        internal override void SaveToStream(IXlsStreamWriter writer, TSaveData saveData, int row)
		{
            // The stored bytes after the header are written unchanged, so TotalDataSize adds the same
            // length.
            writer.ResetVisited(ProcessedInput, 6, unchecked(ProcessedInput.Length) - 6);
        }

        internal override int TotalDataSize()
		{
            // Example: a 20-byte record adds 14 bytes to the base size, the same count
            // SaveToStream writes.
            return base.TotalDataSize() + unchecked(ProcessedInput.Length) - 6;
		}

        internal override void CreateProvider(TOpenXmlWriter writer, int row, TCellList cellData, MetadataTable options)
		{
			TXlsRecord record = new TXlsRecord(RecordId, ProcessedInput, null);
			int position = 6;
			TXlsString reader = new TXlsString(TStringLengthType.TwoBytes, ref record, ref position);

			// The t/inlineStr pair and the is name are the OOXML markup for a cell that holds its
			// own string instead of a shared-string index.
			writer.LoadBindings("t", "inlineStr");
			writer.Test1747("is");

			writer.TestDayOfWeek(reader, cellData.raa8d0e13a17e47d69b10d0541b4ef24c, options.HandCursor);
			writer.BothWays();
		}
	}
}
