/*
 * Holds the raw bytes of a string cell record that also carries formatting runs. GetFakePeoples
 * parses the text from offset 6, then the run list after it, and returns a TRichString. The binary
 * writer copies the bytes back unchanged, and the OOXML writer parses only the text.
 */
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;

#nullable enable

namespace FlexCel.XlsAdapter
{
	internal sealed class TRichInlineStringCell : TCellValueRecord
	{
		/// <summary>
		/// Whole record as given; parsing begins at offset 6, and the run list follows the string.
		/// </summary>
		private readonly byte[] KeyByte;

        internal TRichInlineStringCell(byte[] data)
		{
			KeyByte = data;
		}


		internal override int RecordId{ get { return 214; }}

		internal override byte AwaitResult()
		{
			return 4;
		}

        internal override object GetFakePeoples(ISharedFormulaSource context, ref FermionTerm term)
		{
			TXlsRecord record = new TXlsRecord(RecordId, KeyByte, null);
			int position = 6;
			TXlsString reader = new TXlsString(TStringLengthType.TwoBytes, ref record, ref position);
            
            // Reused for every two-byte field read below; position carries on from where the
            // string reader stopped.
            byte[] buffer = new byte[2];

            TContinuedRecordData.ReadAll(ref record, ref position, buffer);
            // The run count comes first, then each run as two two-byte values, FirstChar then
            // FontIndex. Example: a count of 2 reads 2 + 2×4 = 10 bytes after the text, and a
            // count of 0 gives an empty array.
            TRTFRun[] runs = new TRTFRun[ByteArrayConverter.GetUInt16(buffer, 0)];
            for (int i = 0; i < runs.Length; i++)
            {
                TContinuedRecordData.ReadAll(ref record, ref position, buffer);
                runs[i].FirstChar = ByteArrayConverter.GetUInt16(buffer, 0);
                TContinuedRecordData.ReadAll(ref record, ref position, buffer);
                runs[i].FontIndex = ByteArrayConverter.GetUInt16(buffer, 0);
            }

            return new TRichString(reader.OperatorsMask, runs, context.Globals.Xls);
        }

        internal override double StartEditing(out TCellType cellType, out TFlxFormulaErrorValue errorValue)
		{
            cellType = TCellType.String;
            errorValue = TFlxFormulaErrorValue.ErrBinaryEncoding;
			if (TRecordStrings.FromGammaValue(true, KeyByte, 6, false, 0) != 0) return 1.0;
			return 0;
		}

        internal override void SaveToStream(IXlsStreamWriter writer, TSaveData saveData, int row)
		{
            // Record bytes after the six-byte header are copied as stored, runs included, matching
            // the size added in TotalDataSize.
            writer.ResetVisited(KeyByte, 6, unchecked(KeyByte.Length) - 6);
        }

        internal override int TotalDataSize()
		{
            // Example: a 30-byte record with two runs adds 24 bytes, the text and the run list
            // together.
            return base.TotalDataSize() + unchecked(KeyByte.Length) - 6;
		}

        internal override void CreateProvider(TOpenXmlWriter writer, int row, TCellList cellData, MetadataTable options)
		{
			TXlsRecord record = new TXlsRecord(RecordId, KeyByte, null);
			int position = 6;
			// Only the text is parsed here; the runs after it are left unread.
			TXlsString reader = new TXlsString(TStringLengthType.TwoBytes, ref record, ref position);

            writer.LoadBindings("t", "inlineStr");
            writer.Test1747("is");

            writer.TestDayOfWeek(reader, cellData.raa8d0e13a17e47d69b10d0541b4ef24c, options.HandCursor);
            writer.BothWays();
		}
	}
}
