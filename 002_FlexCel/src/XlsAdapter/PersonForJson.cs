/*
 * Builds a shape-options drawing record from this record's data, whose first 8 bytes are the
 * drawing header. When the data runs past this record, reading continues into the following
 * records of the FooLayout list.
 */
using System;
using System.Linq;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.XlsAdapter
{
	internal class PersonForJson : TChartDataRecord
	{
		internal PersonForJson(int maxStack, byte[] expressionArray, TContinueRecord table)
			: base(maxStack, expressionArray, table)
		{
		}

		internal TShapeOptionsRecord ExecuteLine(FooLayout textGlyph, ref int sheetIndex, TRecordLoader id)
		{
            TXlsRecord value = this;
            // Reading in this record starts right after the 8-byte header.
            int statePtr = 8;
            byte[] workingBufferLocal = new byte[8];
            Array.Copy(RecordData, 0, workingBufferLocal, 0, 8);

			return WithFlags(textGlyph, ref sheetIndex, id, workingBufferLocal, ref value, ref statePtr);
		}

		private static TShapeOptionsRecord WithFlags(FooLayout dispatcher, ref int sheetIndex, TRecordLoader propActionName, byte[] expressionCache, ref TXlsRecord node, ref int statePtr)
		{
			TShapeOptionsRecord Back = new TShapeOptionsRecord(new TDrawingRecordHeader(expressionCache), null, null, null);

			// Loops until AddMatcher returns true; each pass loads more from node, starting at
			// statePtr.
			while(!Back.AddMatcher())
			{
                NullTarget.PixelAlign(Back, Back.ImportSpan(), ref node, ref statePtr, false, true, propActionName);
                if (!Back.AddMatcher())
				{
					// sheetIndex is passed by reference, so the caller learns which record the
					// read ended on.
					sheetIndex++;
					// Running past the list end, or reaching a record that is not a TXlsRecord, is
					// treated as an Escher loading error.
					if (sheetIndex >= dispatcher.Count) XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);
					node = dispatcher[sheetIndex] as TXlsRecord;
					if (node == null) XlsMessages.ThrowException(XlsErr.ErrLoadingEscher);

					// A following record is read from its start.
					statePtr = 0;
				}
			}

			Back.CastAndInvoke(null);
			return Back;
		}

	}
}
